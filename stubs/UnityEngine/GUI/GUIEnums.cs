// Stand-in for the Unity engine: the enums of the immediate-mode GUI and of input.
namespace UnityEngine
{
	/// <summary>Unity's values: a server gump sends the number of the anchor.</summary>
	public enum TextAnchor
	{
		UpperLeft, UpperCenter, UpperRight,
		MiddleLeft, MiddleCenter, MiddleRight,
		LowerLeft, LowerCenter, LowerRight,
	}

	public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }

	public enum TextClipping { Overflow, Clip }

	public enum ScaleMode { StretchToFill, ScaleAndCrop, ScaleToFit }

	public enum EventType
	{
		MouseDown = 0,
		MouseUp = 1,
		MouseDrag = 3,
		KeyDown = 4,
		Repaint = 7,
		Layout = 8,
		Used = 12,
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public enum TouchScreenKeyboardType
	{
		Default = 0,
		NamePhonePad = 6,
		EmailAddress = 7,
	}
}
