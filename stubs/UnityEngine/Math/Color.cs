// Stand-in for the Unity engine: Color (RGBA floats 0..1).
namespace UnityEngine
{
	/// <summary>
	/// Unlike Unity's Color, this stub has no blue, no grey and no three-argument constructor.
	/// </summary>
	public struct Color
	{
		public float r;
		public float g;
		public float b;
		public float a;

		public Color(float _R, float _G, float _B, float _A) { r = _R; g = _G; b = _B; a = _A; }

		public static Color white { get { return new Color(1f, 1f, 1f, 1f); } }
		public static Color black { get { return new Color(0f, 0f, 0f, 1f); } }
		public static Color red { get { return new Color(1f, 0f, 0f, 1f); } }
		public static Color green { get { return new Color(0f, 1f, 0f, 1f); } }
	}
}
