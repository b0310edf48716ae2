// Stand-in for the Unity engine: GUISkin, an asset holding the named GUIStyles.
using System;

namespace UnityEngine
{
	public class GUISkin : Object
	{
		private static GUIStyle m_Error;

		public GUISkin()
		{
			box = new GUIStyle { name = "box" };
			button = new GUIStyle { name = "button" };
			label = new GUIStyle { name = "label" };
			textField = new GUIStyle { name = "textfield" };
			window = new GUIStyle { name = "window" };
			scrollView = new GUIStyle { name = "scrollview" };
			verticalSliderThumb = new GUIStyle { name = "verticalsliderthumb" };
		}

		public GUIStyle box { get; set; }
		public GUIStyle button { get; set; }
		public GUIStyle label { get; set; }
		public GUIStyle textField { get; set; }
		public GUIStyle window { get; set; }
		public GUIStyle scrollView { get; set; }
		public GUIStyle verticalSliderThumb { get; set; }
		public GUIStyle[] customStyles { get; set; } = new GUIStyle[0];

		/// <summary>The style of that name (case ignored), built-in or custom; null if there is none.</summary>
		public GUIStyle FindStyle(string _Name)
		{
			foreach (GUIStyle style in new[] { box, button, label, textField, window, scrollView, verticalSliderThumb })
				if (style != null && string.Equals(style.name, _Name, StringComparison.OrdinalIgnoreCase))
					return style;
			foreach (GUIStyle style in customStyles ?? new GUIStyle[0])
				if (style != null && string.Equals(style.name, _Name, StringComparison.OrdinalIgnoreCase))
					return style;
			return null;
		}

		/// <summary>As FindStyle, but a missing style is logged and replaced by a plain one, as in the engine.</summary>
		public GUIStyle GetStyle(string _Name)
		{
			GUIStyle style = FindStyle(_Name);
			if (style != null)
				return style;
			Debug.LogWarning("Unable to find style '" + _Name + "' in skin '" + name + "'");
			return m_Error ?? (m_Error = new GUIStyle { name = "StyleNotFoundError" });
		}
	}
}
