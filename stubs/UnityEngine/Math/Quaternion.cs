// Stand-in for the Unity engine: Quaternion (rotations in degrees, left-handed).
using System;

namespace UnityEngine
{
	public struct Quaternion
	{
		public float x;
		public float y;
		public float z;
		public float w;

		public Quaternion(float _X, float _Y, float _Z, float _W) { x = _X; y = _Y; z = _Z; w = _W; }

		public static Quaternion identity { get { return new Quaternion(0f, 0f, 0f, 1f); } }

		/// <summary>Rotation by _Angle degrees about _Axis (clockwise looking along the axis).</summary>
		public static Quaternion AngleAxis(float _Angle, Vector3 _Axis)
		{
			Vector3 axis = _Axis.normalized;
			if (axis.sqrMagnitude == 0f)
				return identity;
			double half = _Angle * Mathf.Deg2Rad * 0.5;
			float s = (float)Math.Sin(half);
			return new Quaternion(axis.x * s, axis.y * s, axis.z * s, (float)Math.Cos(half));
		}

		/// <summary>Rotates about z, then x, then y (the engine's order).</summary>
		public static Quaternion Euler(float _X, float _Y, float _Z)
		{
			return AngleAxis(_Y, Vector3.up) * AngleAxis(_X, Vector3.right) * AngleAxis(_Z, Vector3.forward);
		}

		/// <summary>The shortest rotation taking direction _From to direction _To.</summary>
		public static Quaternion FromToRotation(Vector3 _From, Vector3 _To)
		{
			Vector3 a = _From.normalized;
			Vector3 b = _To.normalized;
			float d = Vector3.Dot(a, b);
			if (d < -0.999999f)
			{
				// Opposite directions: half a turn about any axis perpendicular to _From.
				Vector3 axis = Vector3.Cross(Vector3.right, a);
				if (axis.sqrMagnitude < 1e-6f)
					axis = Vector3.Cross(Vector3.up, a);
				return AngleAxis(180f, axis);
			}
			Vector3 c = Vector3.Cross(a, b);
			return Normalize(new Quaternion(c.x, c.y, c.z, 1f + d));
		}

		public static Quaternion LookRotation(Vector3 _Forward)
		{
			return LookRotation(_Forward, Vector3.up);
		}

		/// <summary>The rotation whose z axis is _Forward and whose y axis is as close to _Up as possible.</summary>
		public static Quaternion LookRotation(Vector3 _Forward, Vector3 _Up)
		{
			Vector3 f = _Forward.normalized;
			if (f.sqrMagnitude == 0f)
				return identity;
			Vector3 r = Vector3.Cross(_Up, f);
			if (r.sqrMagnitude < 1e-10f)
				return FromToRotation(Vector3.forward, f);
			r.Normalize();
			Vector3 u = Vector3.Cross(f, r);
			return FromBasis(r, u, f);
		}

		/// <summary>Rotation from the orthonormal columns (right, up, forward).</summary>
		static Quaternion FromBasis(Vector3 _R, Vector3 _U, Vector3 _F)
		{
			float m00 = _R.x, m01 = _U.x, m02 = _F.x;
			float m10 = _R.y, m11 = _U.y, m12 = _F.y;
			float m20 = _R.z, m21 = _U.z, m22 = _F.z;
			float trace = m00 + m11 + m22;
			Quaternion q;
			if (trace > 0f)
			{
				float s = (float)Math.Sqrt(trace + 1f) * 2f;
				q = new Quaternion((m21 - m12) / s, (m02 - m20) / s, (m10 - m01) / s, 0.25f * s);
			}
			else if (m00 > m11 && m00 > m22)
			{
				float s = (float)Math.Sqrt(1f + m00 - m11 - m22) * 2f;
				q = new Quaternion(0.25f * s, (m01 + m10) / s, (m02 + m20) / s, (m21 - m12) / s);
			}
			else if (m11 > m22)
			{
				float s = (float)Math.Sqrt(1f + m11 - m00 - m22) * 2f;
				q = new Quaternion((m01 + m10) / s, 0.25f * s, (m12 + m21) / s, (m02 - m20) / s);
			}
			else
			{
				float s = (float)Math.Sqrt(1f + m22 - m00 - m11) * 2f;
				q = new Quaternion((m02 + m20) / s, (m12 + m21) / s, 0.25f * s, (m10 - m01) / s);
			}
			return Normalize(q);
		}

		static Quaternion Normalize(Quaternion _Q)
		{
			float m = (float)Math.Sqrt(_Q.x * _Q.x + _Q.y * _Q.y + _Q.z * _Q.z + _Q.w * _Q.w);
			return m > 0f ? new Quaternion(_Q.x / m, _Q.y / m, _Q.z / m, _Q.w / m) : identity;
		}

		public static Quaternion Inverse(Quaternion _Q)
		{
			return new Quaternion(-_Q.x, -_Q.y, -_Q.z, _Q.w);
		}

		/// <summary>Angle in degrees (0 to 360) and unit axis; identity gives 0 about (1, 0, 0).</summary>
		public void ToAngleAxis(out float _Angle, out Vector3 _Axis)
		{
			Quaternion q = Normalize(this);
			float cw = Mathf.Clamp(q.w, -1f, 1f);
			_Angle = 2f * (float)Math.Acos(cw) * Mathf.Rad2Deg;
			float s = (float)Math.Sqrt(1f - cw * cw);
			_Axis = s > 1e-6f ? new Vector3(q.x / s, q.y / s, q.z / s) : Vector3.right;
		}

		public static Quaternion operator *(Quaternion _A, Quaternion _B)
		{
			return new Quaternion(
				_A.w * _B.x + _A.x * _B.w + _A.y * _B.z - _A.z * _B.y,
				_A.w * _B.y + _A.y * _B.w + _A.z * _B.x - _A.x * _B.z,
				_A.w * _B.z + _A.z * _B.w + _A.x * _B.y - _A.y * _B.x,
				_A.w * _B.w - _A.x * _B.x - _A.y * _B.y - _A.z * _B.z);
		}

		public static Vector3 operator *(Quaternion _Q, Vector3 _V)
		{
			// v' = v + 2w (q x v) + 2 q x (q x v)
			Vector3 q = new Vector3(_Q.x, _Q.y, _Q.z);
			Vector3 t = Vector3.Cross(q, _V) * 2f;
			return _V + t * _Q.w + Vector3.Cross(q, t);
		}
	}
}
