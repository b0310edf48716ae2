// Stand-in for the LorbeTec native plug-in (bundle info and the system alert): the bundle
// identifier and version come from the Player's settings, and the alert is printed; the Player's
// `alert N` command presses its button N.
using System;

public static class LorbeTec
{
	public class Button
	{
		public string Text;
		public Action Action;
	}

	public static string BundleIdentifier = "com.example.squadbattle";
	public static string BundleVersion = "1.0";

	/// <summary>
	/// The buttons of the open alert, null when none is open.
	/// </summary>
	public static Button[] OpenAlert;

	public static string getBundleIdentifier()
	{
		return BundleIdentifier;
	}

	public static string getBundleVersion()
	{
		return BundleVersion;
	}

	public static bool showAlertWindow(string _Title, string _Message, Button[] _Buttons)
	{
		Console.WriteLine("[alert] " + _Title + ": " + _Message);
		for(int i = 0; i < _Buttons.Length; ++i) {
			Console.WriteLine("[alert]   " + i + ": " + _Buttons[i].Text);
		}
		OpenAlert = _Buttons;
		return true;
	}

	/// <summary>
	/// Presses button _Index of the open alert, which closes it; false when there is no such button.
	/// </summary>
	public static bool PressAlertButton(int _Index)
	{
		Button[] buttons = OpenAlert;
		if(buttons == null || _Index < 0 || _Index >= buttons.Length) {
			return false;
		}
		OpenAlert = null;
		if(buttons[_Index].Action != null) {
			buttons[_Index].Action();
		}
		return true;
	}
}
