/*
 * Covers the whole screen with an invisible, unstyled window and registers it as a modal under its
 * instance ID while enabled. It raises and focuses itself whenever GUIManager reports it as the
 * front window.
 */
using UnityEngine;


[AddComponentMenu("GUI/Scripts/GUIBlocker")]
public class GUIBlocker : MonoBehaviour
{
	public static GUIBlocker Instantiate()
	{
		return Utility.CreateObject<GUIBlocker>(null, "BLocker");
	}

	void OnEnable()
	{
		GUIManager.instance.PushModal(GetInstanceID());
	}

	void OnDisable()
	{
		GUIManager.instance.PopModal(GetInstanceID());	
	}

	void OnGUI()
	{
		if (!GUIManager.instance.PrepareGUI(GetInstanceID()))
			return;

		GUI.Window(GetInstanceID(), new Rect(0, 0, Screen.width, Screen.height), DoWindow, GUIContent.none, GUIStyle.none);
	}

	void DoWindow(int _WindowID)
	{
		if (GUIManager.instance.IsFront(GetInstanceID()))
		{
			GUI.FocusWindow(_WindowID);
			GUI.BringWindowToFront(_WindowID);
		}
	}
}
