using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One tutorial arrow: the style is drawn in _Rect (768-high layout units) and bobs away from what
/// it points at, up and down when _Vertical, else left and right.
/// </summary>
public class AnimatedArrowDesc
{
	public AnimatedArrowDesc(Rect _Rect, string _Style, bool _Vertical)
	{
		Rect = _Rect;
		Style = _Style;
		Vertical = _Vertical;
	}

	public Rect Rect { get; private set; }
	public string Style { get; private set; }
	public bool Vertical { get; private set; }
}

/// <summary>
/// The battle screen behind every other GUI: a tap that no control took goes, in screen
/// coordinates, to Screen_Tap of the current action; also draws the tutorial arrows.
/// </summary>
[AddComponentMenu("GUI/Scripts/GUIScreen")]
public class GUIScreen : MonoBehaviour
{
	public static GUIScreen instance;

	// A touch that moves further than this (pixels) is a camera drag, not a tap.
	private const float TAP_DISTANCE = 20.0f;

	private List<AnimatedArrowDesc> m_TutorialArrows = new List<AnimatedArrowDesc>();
	private bool m_Tap;
	private Vector2 m_TapPos;

	public List<AnimatedArrowDesc> TutorialArrows
	{
		get { return m_TutorialArrows; }
	}

	/// <summary>
	/// The screen takes input only while no modal window is up.
	/// </summary>
	public bool Active
	{
		get { return !GUIManager.instance.IsHaveModal; }
	}

	void Awake()
	{
		instance = this;
	}

	void OnGUI()
	{
		// A depth above the other GUIs' (0) puts the screen behind them, so it sees a tap only when no
		// control has used it.
		GUI.depth = 10;

		if (!GUIManager.instance.PrepareGUI(0))
			return;

		GUIWrapper.setupScreenMatrix();

		// Real time, so the arrows keep moving while a tutorial message pauses the game.
		float shift = Mathf.Abs(Mathf.Sin(Time.realtimeSinceStartup * Mathf.PI)) * 10.0f;
		foreach (AnimatedArrowDesc arrow in m_TutorialArrows)
		{
			Rect rect = arrow.Rect;
			if (arrow.Vertical)
				rect.y -= shift;
			else
				rect.x += shift;
			GUI.Label(rect, GUIContent.none, arrow.Style);
		}

		GUIWrapper.resetScreenMatrix();

		// Read with the identity matrix, so the position is in screen pixels from the top left.
		Event current = Event.current;
		switch (current.type)
		{
		case EventType.MouseDown:
			m_Tap = true;
			m_TapPos = current.mousePosition;
			break;
		case EventType.MouseDrag:
			if ((current.mousePosition - m_TapPos).magnitude > TAP_DISTANCE)
				m_Tap = false;
			break;
		case EventType.MouseUp:
			if (m_Tap && (current.mousePosition - m_TapPos).magnitude <= TAP_DISTANCE
				&& ActionsPool.Current != null && ActionsPool.Current is IGUICallback)
			{
				(ActionsPool.Current as IGUICallback).Screen_Tap(GUIUtils.ConvertGUIToScreen(current.mousePosition));
			}
			m_Tap = false;
			break;
		}
	}
}
