// Stand-in for the Unity engine: Plane (points p with Dot(normal, p) + distance == 0).
using System;

namespace UnityEngine
{
	public struct Plane
	{
		Vector3 m_Normal;
		float m_Distance;

		public Plane(Vector3 _Normal, float _D)
		{
			m_Normal = _Normal.normalized;
			m_Distance = _D;
		}

		/// <summary>The plane through _Point with normal _Normal.</summary>
		public Plane(Vector3 _Normal, Vector3 _Point)
		{
			m_Normal = _Normal.normalized;
			m_Distance = -Vector3.Dot(m_Normal, _Point);
		}

		/// <summary>True when the ray meets the plane in front of its origin; _Enter is the distance
		/// along the ray (0 for a ray parallel to the plane, negative for a hit behind the origin).</summary>
		public bool Raycast(Ray _Ray, out float _Enter)
		{
			float vdot = Vector3.Dot(_Ray.direction, m_Normal);
			float ndot = -Vector3.Dot(_Ray.origin, m_Normal) - m_Distance;
			if (Math.Abs(vdot) < 1e-6f)
			{
				_Enter = 0f;
				return false;
			}
			_Enter = ndot / vdot;
			return _Enter > 0f;
		}
	}
}
