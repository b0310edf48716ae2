// Stand-in for the Unity engine: RectOffset (a GUIStyle's border, margin, padding, overflow).
namespace UnityEngine
{
	public class RectOffset
	{
		public int left;
		public int right;
		public int top;
		public int bottom;

		public RectOffset() { }
		public RectOffset(int _Left, int _Right, int _Top, int _Bottom)
		{
			left = _Left; right = _Right; top = _Top; bottom = _Bottom;
		}
	}
}
