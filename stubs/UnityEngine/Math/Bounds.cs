// Stand-in for the Unity engine: Bounds (axis-aligned box).
namespace UnityEngine
{
	public struct Bounds
	{
		Vector3 m_Center;
		Vector3 m_Extents;

		public Bounds(Vector3 _Center, Vector3 _Size)
		{
			m_Center = _Center;
			m_Extents = _Size * 0.5f;
		}

		public Vector3 min { get { return m_Center - m_Extents; } }
		public Vector3 max { get { return m_Center + m_Extents; } }

		public bool Contains(Vector3 _Point)
		{
			Vector3 lo = min, hi = max;
			return _Point.x >= lo.x && _Point.x <= hi.x && _Point.y >= lo.y && _Point.y <= hi.y && _Point.z >= lo.z && _Point.z <= hi.z;
		}

		/// <summary>Grows to include _Point (a default Bounds already holds the origin).</summary>
		public void Encapsulate(Vector3 _Point)
		{
			Vector3 lo = Vector3.Min(min, _Point), hi = Vector3.Max(max, _Point);
			m_Extents = (hi - lo) * 0.5f;
			m_Center = lo + m_Extents;
		}

		public void Encapsulate(Bounds _Bounds)
		{
			Encapsulate(_Bounds.min);
			Encapsulate(_Bounds.max);
		}
	}
}
