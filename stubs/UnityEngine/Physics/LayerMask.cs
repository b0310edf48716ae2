// Stand-in for the Unity engine: LayerMask (a bit per layer; converts to and from int).
namespace UnityEngine
{
	public struct LayerMask
	{
		int m_Mask;

		public int value { get { return m_Mask; } set { m_Mask = value; } }

		public static implicit operator int(LayerMask _Mask) { return _Mask.m_Mask; }
		public static implicit operator LayerMask(int _Mask) { LayerMask m = new LayerMask(); m.m_Mask = _Mask; return m; }
	}
}
