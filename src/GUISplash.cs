using UnityEngine;

/// <summary>
/// Modal full-screen text between turns, one at a time. A splash that does not wait passes a tap
/// to Splash_Tap of the current action; a waiting one only holds the screen until removed.
/// </summary>
[AddComponentMenu("GUI/Scripts/GUISplash")]
public class GUISplash : GUIWindow
{
	private static GUISplash m_Instance;

	private string m_Text;
	private bool m_Waiting;

	/// <summary>
	/// A splash still shown takes the new text, so the next player's splash follows the last one.
	/// </summary>
	public static GUISplash Instantiate(string _Text, bool _Waiting)
	{
		if (m_Instance == null)
		{
			m_Instance = Utility.CreateObject<GUISplash>(null, "Splash");
		}
		m_Instance.m_Text = _Text;
		m_Instance.m_Waiting = _Waiting;
		return m_Instance;
	}

	public static void Remove()
	{
		if (m_Instance != null)
		{
			Destroy(m_Instance.gameObject);
		}
		m_Instance = null;
	}

	private void OnEnable()
	{
		GUIManager.instance.PushModal(GetInstanceID());
	}

	private void OnDisable()
	{
		GUIManager.instance.PopModal(GetInstanceID());
	}

	private void OnGUI()
	{
		if (!GUIManager.instance.PrepareGUI(GetInstanceID()))
			return;

		GUIWrapper.setupScreenMatrix(GUIWrapper.scaleFactor);
		GUI.Window(GetInstanceID(), new Rect(0, 0, GUIWrapper.screenWidth, GUIWrapper.screenHeight), OnWindow, GUIContent.none, GUIStyle.none);
		GUIWrapper.resetScreenMatrix();
	}

	private void OnWindow(int _ID)
	{
		GUIUtils.DrawFadeBack(_ID);

		GUIUtils.DrawOutline(new Rect(0, GUIWrapper.screenHeight / 2 - 20, GUIWrapper.screenWidth, 40), m_Text, GUI.skin.GetStyle("game_over_label"), Color.black, Color.white, 2);

		// An invisible full-screen button takes the tap anywhere on the splash.
		if (!m_Waiting && GUI.Button(new Rect(0, 0, GUIWrapper.screenWidth, GUIWrapper.screenHeight), GUIContent.none, GUIStyle.none)
			&& ActionsPool.Current != null && ActionsPool.Current is IGUICallback)
		{
			(ActionsPool.Current as IGUICallback).Splash_Tap();
		}

		if (GUIManager.instance.IsFront(_ID))
		{
			GUI.FocusWindow(_ID);
			GUI.BringWindowToFront(_ID);
		}
	}
}
