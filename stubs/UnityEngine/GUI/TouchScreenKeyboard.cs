// Stand-in for the Unity engine: TouchScreenKeyboard, the device's on-screen keyboard (its text comes from Input.SimulateType).
namespace UnityEngine
{
	public class TouchScreenKeyboard
	{
		private static TouchScreenKeyboard m_Last;

		private readonly TouchScreenKeyboardType m_Type;
		private readonly bool m_Secure;

		private TouchScreenKeyboard(string _Text, TouchScreenKeyboardType _Type, bool _Secure)
		{
			text = _Text ?? string.Empty;
			m_Type = _Type;
			m_Secure = _Secure;
			active = true;
		}

		/// <summary>Shows the keyboard; one that was open before is hidden (one keyboard at a time).</summary>
		public static TouchScreenKeyboard Open(string _Text, TouchScreenKeyboardType _KeyboardType, bool _Autocorrection, bool _Multiline, bool _Secure, bool _Alert)
		{
			if (m_Last != null)
				m_Last.active = false;
			m_Last = new TouchScreenKeyboard(_Text, _KeyboardType, _Secure);
			return m_Last;
		}

		public string text { get; set; }
		/// <summary>Shown; setting false hides it.</summary>
		public bool active { get; set; }
		/// <summary>The user finished typing (the Player's `type` command).</summary>
		public bool done { get; private set; }

		/// <summary>The keyboard on screen now, or null.</summary>
		internal static TouchScreenKeyboard visible
		{
			get { return m_Last != null && m_Last.active && !m_Last.done ? m_Last : null; }
		}

		/// <summary>The user types _Text and presses Done: the keyboard closes.</summary>
		internal void Finish(string _Text)
		{
			text = _Text;
			done = true;
			active = false;
		}

		internal string Describe()
		{
			string shown = m_Secure ? new string('*', text.Length) : text;
			return "keyboard  \"" + shown + "\"  type=" + m_Type + (m_Secure ? "  secure" : string.Empty);
		}

		internal static void Reset()
		{
			m_Last = null;
		}
	}
}
