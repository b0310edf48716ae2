// Stand-in for the Unity engine: Rect (x, y from the top left in GUI space, from the bottom left for a camera).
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
	}
}
