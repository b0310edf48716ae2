// Stand-in for the Unity engine: GUIContent (what a control shows) and Font.
namespace UnityEngine
{
	public class GUIContent
	{
		public static readonly GUIContent none = new GUIContent();

		public GUIContent() { }
		public GUIContent(string _Text) { text = _Text; }
		internal GUIContent(Texture _Image) { image = _Image; }

		public string text { get; set; } = string.Empty;
		public Texture image { get; set; }
	}

	/// <summary>A font asset: only passed around between styles, nothing is rendered.</summary>
	public class Font : Object
	{
	}
}
