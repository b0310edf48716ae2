// Stand-in for the Unity engine: Rect (x, y from the top left in GUI space, from the bottom left for a camera).
using System.Globalization;

namespace UnityEngine
{
	public struct Rect
	{
		public float x;
		public float y;
		public float width;
		public float height;

		public Rect(float _Left, float _Top, float _Width, float _Height)
		{
			x = _Left; y = _Top; width = _Width; height = _Height;
		}

		public override string ToString()
		{
			return string.Format(CultureInfo.InvariantCulture, "(x:{0:F2}, y:{1:F2}, width:{2:F2}, height:{3:F2})", x, y, width, height);
		}
	}
}
