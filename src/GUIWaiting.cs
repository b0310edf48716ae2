using UnityEngine;

/// <summary>
/// Modal waiting overlay: a spinning loader over the dimmed screen, one at a time, optionally
/// pausing the game while it is up.
/// </summary>
[AddComponentMenu("GUI/Windows/GUIWaiting")]
public class GUIWaiting : GUIWindow
{
	private static GUIWaiting m_Instance;

	private bool m_Pause;

	/// <summary>
	/// Replaces the overlay already shown, if any.
	/// </summary>
	public static GUIWaiting Instantiate(bool _Pause)
	{
		Remove();

		m_Instance = Utility.CreateObject<GUIWaiting>(null, "Waiting");

		// Only an overlay that paused the game unpauses it in OnDestroy, so the pause count stays
		// balanced.
		if (_Pause)
		{
			m_Instance.m_Pause = true;
			GameManager.instance.Pause = true;
		}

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

	private void OnDestroy()
	{
		if (m_Pause)
			GameManager.instance.Pause = false;
	}

	private void OnGUI()
	{
		if (!GUIManager.instance.PrepareGUI(GetInstanceID()))
			return;

		GUIWrapper.setupScreenMatrix(GUIWrapper.scaleFactor);

		GUI.Window(GetInstanceID(), new Rect(0, 0, GUIWrapper.screenWidth, GUIWrapper.screenHeight), DoWindow, GUIContent.none, GUIStyle.none);

		GUIWrapper.resetScreenMatrix();
	}

	private void DoWindow(int _ID)
	{
		GUIUtils.DrawFadeBack(_ID);
		GUIUtils.DrawLoader((Vector3)new Vector2(GUIWrapper.screenWidth / 2, GUIWrapper.screenHeight / 2), GUI.skin.GetStyle("waiting"), 360f);

		if (GUIManager.instance.IsFront(_ID))
		{
			GUI.FocusWindow(_ID);
			GUI.BringWindowToFront(_ID);
		}
	}
}
