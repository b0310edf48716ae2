// Stand-in for the Unity engine: GUIStyle and GUIStyleState (state only; sizes are a monospace estimate).
using System;

namespace UnityEngine
{
	public class GUIStyleState
	{
		public Texture2D background { get; set; }
		public Color textColor { get; set; }
	}

	public class GUIStyle
	{
		private static GUIStyle m_None;

		public GUIStyle() { }

		public GUIStyle(GUIStyle _Other)
		{
			name = _Other.name;
			normal = new GUIStyleState { background = _Other.normal.background, textColor = _Other.normal.textColor };
			alignment = _Other.alignment;
			font = _Other.font;
			fontSize = _Other.fontSize;
			fontStyle = _Other.fontStyle;
			wordWrap = _Other.wordWrap;
			clipping = _Other.clipping;
			border = Copy(_Other.border);
			overflow = Copy(_Other.overflow);
		}

		/// <summary>The plain style that draws nothing: invisible buttons use it.</summary>
		public static GUIStyle none { get { return m_None ?? (m_None = new GUIStyle()); } }

		/// <summary>The current skin's style of that name, as the engine converts a string argument.</summary>
		public static implicit operator GUIStyle(string _Name)
		{
			return GUI.skin.GetStyle(_Name);
		}

		public string name { get; set; } = string.Empty;
		public GUIStyleState normal { get; set; } = new GUIStyleState();
		public TextAnchor alignment { get; set; }
		public Font font { get; set; }
		/// <summary>0 is the font's default size.</summary>
		public int fontSize { get; set; }
		public FontStyle fontStyle { get; set; }
		public bool wordWrap { get; set; }
		public TextClipping clipping { get; set; }
		public RectOffset border { get; set; } = new RectOffset();
		public RectOffset overflow { get; set; } = new RectOffset();

		public float lineHeight { get { return (float)Math.Round(FontPixels * 1.15f); } }

		/// <summary>No wrapping is estimated, so both widths are the single-line width.</summary>
		public void CalcMinMaxWidth(GUIContent _Content, out float _MinWidth, out float _MaxWidth)
		{
			_MinWidth = _MaxWidth = CalcSize(_Content).x;
		}

		/// <summary>Image size, or every character FontPixels * 0.55 wide and lineHeight per line.</summary>
		internal Vector2 CalcSize(GUIContent _Content)
		{
			if (_Content.image != null)
				return new Vector2(_Content.image.width, _Content.image.height);
			string[] lines = (_Content.text ?? string.Empty).Split('\n');
			int longest = 0;
			foreach (string line in lines)
				longest = Math.Max(longest, line.Length);
			return new Vector2((float)Math.Ceiling(longest * FontPixels * 0.55f), lines.Length * lineHeight);
		}

		private float FontPixels { get { return fontSize > 0 ? fontSize : 14; } }

		private static RectOffset Copy(RectOffset _Offset)
		{
			return new RectOffset(_Offset.left, _Offset.right, _Offset.top, _Offset.bottom);
		}
	}
}
