// Stand-in for the Unity engine: Collider and the box, sphere and capsule shapes (queries only, no dynamics).
using System;

namespace UnityEngine
{
	/// <summary>
	/// A shape in its transform's space (position, rotation and scale applied) that Physics queries
	/// test against. A ray starting inside a shape does not hit it, as in the engine.
	/// </summary>
	public abstract class Collider : Component
	{
		bool m_Enabled = true;

		public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }

		/// <summary>Nearest hit along _Ray (unit direction) no farther than _MaxDistance.</summary>
		internal abstract bool Raycast(Ray _Ray, float _MaxDistance, out RaycastHit _Hit);

		/// <summary>True when the shape and the sphere (_Center, _Radius) touch.</summary>
		internal abstract bool Overlaps(Vector3 _Center, float _Radius);

		internal RaycastHit MakeHit(Ray _Ray, float _Distance, Vector3 _Normal)
		{
			return new RaycastHit(_Ray.GetPoint(_Distance), _Normal.normalized, _Distance, this);
		}

		/// <summary>Absolute world scale of the transform.</summary>
		internal Vector3 AbsScale
		{
			get
			{
				Vector3 s = transform.lossyScale;
				return new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z));
			}
		}

		/// <summary>Entry distance of the ray into a sphere; false if missed, behind, or starting inside.</summary>
		internal static bool RaySphere(Ray _Ray, Vector3 _Center, float _Radius, out float _T)
		{
			_T = 0f;
			Vector3 oc = _Ray.origin - _Center;
			float b = Vector3.Dot(oc, _Ray.direction);
			float c = oc.sqrMagnitude - _Radius * _Radius;
			float disc = b * b - c;
			if (c < 0f || disc < 0f)
				return false;
			_T = -b - (float)Math.Sqrt(disc);
			return _T >= 0f;
		}
	}

	public class BoxCollider : Collider
	{
		Vector3 m_Center = Vector3.zero;
		Vector3 m_Size = Vector3.one;

		public Vector3 center { get { return m_Center; } set { m_Center = value; } }
		public Vector3 size { get { return m_Size; } set { m_Size = value; } }

		internal override bool Raycast(Ray _Ray, float _MaxDistance, out RaycastHit _Hit)
		{
			_Hit = new RaycastHit();
			// The ray in local space keeps its parameter: a local t is the world distance.
			Matrix4x4 toLocal = transform.worldToLocalMatrix;
			Vector3 o = toLocal.MultiplyPoint3x4(_Ray.origin);
			Vector3 d = toLocal.MultiplyVector(_Ray.direction);
			Vector3 half = new Vector3(Math.Abs(m_Size.x), Math.Abs(m_Size.y), Math.Abs(m_Size.z)) * 0.5f;
			Vector3 lo = m_Center - half, hi = m_Center + half;
			float tMin = float.NegativeInfinity, tMax = float.PositiveInfinity;
			Vector3 normal = Vector3.zero;
			for (int i = 0; i < 3; i++)
			{
				float oi = Get(o, i), di = Get(d, i), loi = Get(lo, i), hii = Get(hi, i);
				if (Math.Abs(di) < 1e-12f)
				{
					if (oi < loi || oi > hii)
						return false;
					continue;
				}
				float t1 = (loi - oi) / di, t2 = (hii - oi) / di;
				float sign = -1f;
				if (t1 > t2)
				{
					float t = t1; t1 = t2; t2 = t; sign = 1f;
				}
				if (t1 > tMin)
				{
					tMin = t1;
					normal = Vector3.zero;
					Set(ref normal, i, sign);
				}
				tMax = Math.Min(tMax, t2);
			}
			if (tMin > tMax || tMin < 0f || tMin > _MaxDistance)
				return false;
			// Normals go to world space with the inverse transpose.
			Vector3 n = new Vector3(
				toLocal.m00 * normal.x + toLocal.m10 * normal.y + toLocal.m20 * normal.z,
				toLocal.m01 * normal.x + toLocal.m11 * normal.y + toLocal.m21 * normal.z,
				toLocal.m02 * normal.x + toLocal.m12 * normal.y + toLocal.m22 * normal.z);
			_Hit = MakeHit(_Ray, tMin, n);
			return true;
		}

		internal override bool Overlaps(Vector3 _Center, float _Radius)
		{
			// Distance from the sphere's centre to the oriented box, axis by axis.
			Matrix4x4 toWorld = transform.localToWorldMatrix;
			Vector3 delta = _Center - toWorld.MultiplyPoint3x4(m_Center);
			float sq = 0f;
			for (int i = 0; i < 3; i++)
			{
				Vector3 axis = new Vector3(toWorld[0, i], toWorld[1, i], toWorld[2, i]);
				float extent = Math.Abs(Get(m_Size, i)) * 0.5f * axis.magnitude;
				float outside = Math.Abs(Vector3.Dot(delta, axis.normalized)) - extent;
				if (outside > 0f)
					sq += outside * outside;
			}
			return sq <= _Radius * _Radius;
		}

		static float Get(Vector3 _V, int _I) { return _I == 0 ? _V.x : (_I == 1 ? _V.y : _V.z); }
		static void Set(ref Vector3 _V, int _I, float _F) { if (_I == 0) _V.x = _F; else if (_I == 1) _V.y = _F; else _V.z = _F; }
	}

	public class SphereCollider : Collider
	{
		Vector3 m_Center = Vector3.zero;
		float m_Radius = 0.5f;

		public Vector3 center { get { return m_Center; } set { m_Center = value; } }
		public float radius { get { return m_Radius; } set { m_Radius = value; } }

		/// <summary>The sphere stays round: its radius takes the largest scale axis.</summary>
		Vector3 WorldCenter { get { return transform.localToWorldMatrix.MultiplyPoint3x4(m_Center); } }
		float WorldRadius { get { Vector3 s = AbsScale; return Math.Abs(m_Radius) * Math.Max(s.x, Math.Max(s.y, s.z)); } }

		internal override bool Raycast(Ray _Ray, float _MaxDistance, out RaycastHit _Hit)
		{
			_Hit = new RaycastHit();
			Vector3 c = WorldCenter;
			float t;
			if (!RaySphere(_Ray, c, WorldRadius, out t) || t > _MaxDistance)
				return false;
			_Hit = MakeHit(_Ray, t, _Ray.GetPoint(t) - c);
			return true;
		}

		internal override bool Overlaps(Vector3 _Center, float _Radius)
		{
			return Vector3.Distance(_Center, WorldCenter) <= WorldRadius + _Radius;
		}
	}

	public class CapsuleCollider : Collider
	{
		Vector3 m_Center = Vector3.zero;
		float m_Radius = 0.5f;
		float m_Height = 2f;
		int m_Direction = 1;

		public Vector3 center { get { return m_Center; } set { m_Center = value; } }
		public float radius { get { return m_Radius; } set { m_Radius = value; } }
		public float height { get { return m_Height; } set { m_Height = value; } }
		/// <summary>The axis of the capsule: 0 = X, 1 = Y, 2 = Z.</summary>
		public int direction { get { return m_Direction; } set { m_Direction = value; } }

		/// <summary>The world segment between the centres of the end caps, and the world radius
		/// (the larger scale of the two other axes; the height takes the scale of its own axis).</summary>
		void WorldShape(out Vector3 _A, out Vector3 _B, out float _Radius)
		{
			Vector3 s = AbsScale;
			Vector3 axis = m_Direction == 0 ? Vector3.right : (m_Direction == 2 ? Vector3.forward : Vector3.up);
			float axisScale = m_Direction == 0 ? s.x : (m_Direction == 2 ? s.z : s.y);
			_Radius = Math.Abs(m_Radius) * (m_Direction == 0 ? Math.Max(s.y, s.z) : (m_Direction == 2 ? Math.Max(s.x, s.y) : Math.Max(s.x, s.z)));
			float halfLine = Math.Max(Math.Abs(m_Height) * axisScale * 0.5f - _Radius, 0f);
			Vector3 c = transform.localToWorldMatrix.MultiplyPoint3x4(m_Center);
			Vector3 u = transform.rotation * axis;
			_A = c - u * halfLine;
			_B = c + u * halfLine;
		}

		static Vector3 ClosestOnSegment(Vector3 _P, Vector3 _A, Vector3 _B)
		{
			Vector3 ab = _B - _A;
			float len2 = ab.sqrMagnitude;
			if (len2 < 1e-12f)
				return _A;
			return _A + ab * Mathf.Clamp01(Vector3.Dot(_P - _A, ab) / len2);
		}

		internal override bool Raycast(Ray _Ray, float _MaxDistance, out RaycastHit _Hit)
		{
			_Hit = new RaycastHit();
			Vector3 a, b;
			float r;
			WorldShape(out a, out b, out r);
			Vector3 o = _Ray.origin, d = _Ray.direction;
			if ((o - ClosestOnSegment(o, a, b)).sqrMagnitude < r * r)
				return false;
			float best = float.PositiveInfinity, t;
			// The side of the cylinder between the caps.
			Vector3 ab = b - a;
			float len = ab.magnitude;
			if (len > 1e-6f)
			{
				Vector3 u = ab / len;
				Vector3 dp = d - u * Vector3.Dot(d, u);
				Vector3 m = (o - a) - u * Vector3.Dot(o - a, u);
				float qa = dp.sqrMagnitude, qb = Vector3.Dot(dp, m), qc = m.sqrMagnitude - r * r;
				float disc = qb * qb - qa * qc;
				if (qa > 1e-12f && disc >= 0f)
				{
					t = (-qb - (float)Math.Sqrt(disc)) / qa;
					float along = Vector3.Dot(o + d * t - a, u);
					if (t >= 0f && along >= 0f && along <= len)
						best = t;
				}
			}
			// The two end caps.
			if (RaySphere(_Ray, a, r, out t) && t < best)
				best = t;
			if (RaySphere(_Ray, b, r, out t) && t < best)
				best = t;
			if (float.IsPositiveInfinity(best) || best > _MaxDistance)
				return false;
			Vector3 p = _Ray.GetPoint(best);
			_Hit = MakeHit(_Ray, best, p - ClosestOnSegment(p, a, b));
			return true;
		}

		internal override bool Overlaps(Vector3 _Center, float _Radius)
		{
			Vector3 a, b;
			float r;
			WorldShape(out a, out b, out r);
			return Vector3.Distance(_Center, ClosestOnSegment(_Center, a, b)) <= r + _Radius;
		}
	}
}
