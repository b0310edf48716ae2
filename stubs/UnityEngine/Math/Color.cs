// Stand-in for the Unity engine: Color (RGBA floats 0..1).
using System.Globalization;

namespace UnityEngine
{
	public struct Color
	{
		public float r;
		public float g;
		public float b;
		public float a;

		public Color(float _R, float _G, float _B, float _A) { r = _R; g = _G; b = _B; a = _A; }
		public Color(float _R, float _G, float _B) { r = _R; g = _G; b = _B; a = 1f; }

		public static Color white { get { return new Color(1f, 1f, 1f, 1f); } }
		public static Color black { get { return new Color(0f, 0f, 0f, 1f); } }
		public static Color red { get { return new Color(1f, 0f, 0f, 1f); } }
		public static Color green { get { return new Color(0f, 1f, 0f, 1f); } }

		public static Color operator *(Color _A, Color _B) { return new Color(_A.r * _B.r, _A.g * _B.g, _A.b * _B.b, _A.a * _B.a); }
		public static Color operator *(Color _A, float _F) { return new Color(_A.r * _F, _A.g * _F, _A.b * _F, _A.a * _F); }

		public static bool operator ==(Color _A, Color _B) { return _A.r == _B.r && _A.g == _B.g && _A.b == _B.b && _A.a == _B.a; }
		public static bool operator !=(Color _A, Color _B) { return !(_A == _B); }
		public override bool Equals(object _Other) { return _Other is Color c && c == this; }
		public override int GetHashCode() { return System.HashCode.Combine(r, g, b, a); }

		public override string ToString()
		{
			return string.Format(CultureInfo.InvariantCulture, "RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a);
		}
	}
}
