// Stand-in for the Unity engine: Physics queries (raycasts, linecasts, sphere overlap) and RaycastHit.
using System.Collections.Generic;

namespace UnityEngine
{
	public struct RaycastHit
	{
		Vector3 m_Point;
		Vector3 m_Normal;
		float m_Distance;
		Collider m_Collider;

		internal RaycastHit(Vector3 _Point, Vector3 _Normal, float _Distance, Collider _Collider)
		{
			m_Point = _Point; m_Normal = _Normal; m_Distance = _Distance; m_Collider = _Collider;
		}

		public Vector3 point { get { return m_Point; } }
		public Vector3 normal { get { return m_Normal; } }
		public float distance { get { return m_Distance; } }
		public Collider collider { get { return m_Collider; } }
		public Transform transform { get { return m_Collider != null ? m_Collider.transform : null; } }
	}

	/// <summary>
	/// Queries over the live colliders of the scene: enabled, on an object active in the hierarchy,
	/// not destroyed, not part of a prefab asset, and on a layer of the mask.
	/// </summary>
	public static class Physics
	{
		/// <summary>Every layer except 2, "Ignore Raycast".</summary>
		const int DefaultRaycastLayers = ~(1 << 2);
		const int AllLayers = -1;

		static List<Collider> Colliders(int _LayerMask)
		{
			List<Collider> list = new List<Collider>();
			// Objects found are alive, active in the hierarchy and in the scene (not prefab assets).
			foreach (Object o in Object.FindObjectsOfType(typeof(Collider)))
			{
				Collider c = (Collider)o;
				if (c.enabled && (_LayerMask & (1 << c.gameObject.layer)) != 0)
					list.Add(c);
			}
			return list;
		}

		public static bool Raycast(Ray _Ray, out RaycastHit _HitInfo, float _Distance = float.PositiveInfinity, int _LayerMask = DefaultRaycastLayers)
		{
			_HitInfo = new RaycastHit();
			bool found = false;
			foreach (Collider c in Colliders(_LayerMask))
			{
				RaycastHit hit;
				if (c.Raycast(_Ray, _Distance, out hit) && (!found || hit.distance < _HitInfo.distance))
				{
					_HitInfo = hit;
					found = true;
				}
			}
			return found;
		}

		public static bool Raycast(Ray _Ray, float _Distance = float.PositiveInfinity, int _LayerMask = DefaultRaycastLayers)
		{
			RaycastHit hit;
			return Raycast(_Ray, out hit, _Distance, _LayerMask);
		}

		public static bool Raycast(Vector3 _Origin, Vector3 _Direction, out RaycastHit _HitInfo, float _Distance = float.PositiveInfinity, int _LayerMask = DefaultRaycastLayers)
		{
			return Raycast(new Ray(_Origin, _Direction), out _HitInfo, _Distance, _LayerMask);
		}

		public static bool Raycast(Vector3 _Origin, Vector3 _Direction, float _Distance = float.PositiveInfinity, int _LayerMask = DefaultRaycastLayers)
		{
			RaycastHit hit;
			return Raycast(new Ray(_Origin, _Direction), out hit, _Distance, _LayerMask);
		}

		/// <summary>True when a collider crosses the segment from _Start to _End.</summary>
		public static bool Linecast(Vector3 _Start, Vector3 _End, int _LayerMask = DefaultRaycastLayers)
		{
			Vector3 delta = _End - _Start;
			return Raycast(new Ray(_Start, delta), delta.magnitude, _LayerMask);
		}

		/// <summary>Colliders touching the sphere.</summary>
		public static Collider[] OverlapSphere(Vector3 _Position, float _Radius, int _LayerMask = AllLayers)
		{
			return Colliders(_LayerMask).FindAll(c => c.Overlaps(_Position, _Radius)).ToArray();
		}
	}
}
