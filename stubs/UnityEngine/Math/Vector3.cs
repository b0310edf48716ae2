// Stand-in for the Unity engine: Vector3 (left-handed, y up, z forward).
using System;
using System.Globalization;

namespace UnityEngine
{
	/// <summary>
	/// Unlike Unity's Vector3, this stub has no back, no == or != operator, and no Scale or
	/// Project.
	/// </summary>
	public struct Vector3
	{
		public float x;
		public float y;
		public float z;

		public Vector3(float _X, float _Y, float _Z) { x = _X; y = _Y; z = _Z; }
		public Vector3(float _X, float _Y) { x = _X; y = _Y; z = 0f; }

		public static Vector3 zero { get { return new Vector3(0f, 0f, 0f); } }
		public static Vector3 one { get { return new Vector3(1f, 1f, 1f); } }
		public static Vector3 up { get { return new Vector3(0f, 1f, 0f); } }
		public static Vector3 down { get { return new Vector3(0f, -1f, 0f); } }
		public static Vector3 right { get { return new Vector3(1f, 0f, 0f); } }
		public static Vector3 left { get { return new Vector3(-1f, 0f, 0f); } }
		public static Vector3 forward { get { return new Vector3(0f, 0f, 1f); } }

		public float sqrMagnitude { get { return x * x + y * y + z * z; } }
		public float magnitude { get { return (float)Math.Sqrt(x * x + y * y + z * z); } }

		/// <summary>The unit vector, or zero for a vector shorter than 1e-5 (as the engine does).</summary>
		public Vector3 normalized
		{
			get
			{
				float m = magnitude;
				return m > 1e-5f ? this / m : zero;
			}
		}

		public void Normalize() { this = normalized; }

		public static float Dot(Vector3 _A, Vector3 _B) { return _A.x * _B.x + _A.y * _B.y + _A.z * _B.z; }

		public static Vector3 Cross(Vector3 _A, Vector3 _B)
		{
			return new Vector3(_A.y * _B.z - _A.z * _B.y, _A.z * _B.x - _A.x * _B.z, _A.x * _B.y - _A.y * _B.x);
		}

		public static float Distance(Vector3 _A, Vector3 _B) { return (_A - _B).magnitude; }

		/// <summary>Unsigned angle in degrees between two directions, 0 to 180.</summary>
		public static float Angle(Vector3 _From, Vector3 _To)
		{
			// A zero-length argument normalizes to zero, so the dot product is 0 and the result is
			// 90 degrees. Unity returns 0 when either vector has near-zero length.
			float d = Mathf.Clamp(Dot(_From.normalized, _To.normalized), -1f, 1f);
			return (float)Math.Acos(d) * Mathf.Rad2Deg;
		}

		/// <summary>Linear interpolation with t clamped to [0, 1].</summary>
		public static Vector3 Lerp(Vector3 _A, Vector3 _B, float _T)
		{
			_T = Mathf.Clamp01(_T);
			return _A + (_B - _A) * _T;
		}

		public static Vector3 Min(Vector3 _A, Vector3 _B) { return new Vector3(Math.Min(_A.x, _B.x), Math.Min(_A.y, _B.y), Math.Min(_A.z, _B.z)); }
		public static Vector3 Max(Vector3 _A, Vector3 _B) { return new Vector3(Math.Max(_A.x, _B.x), Math.Max(_A.y, _B.y), Math.Max(_A.z, _B.z)); }

		public static Vector3 operator +(Vector3 _A, Vector3 _B) { return new Vector3(_A.x + _B.x, _A.y + _B.y, _A.z + _B.z); }
		public static Vector3 operator -(Vector3 _A, Vector3 _B) { return new Vector3(_A.x - _B.x, _A.y - _B.y, _A.z - _B.z); }
		public static Vector3 operator -(Vector3 _A) { return new Vector3(-_A.x, -_A.y, -_A.z); }
		public static Vector3 operator *(Vector3 _A, float _D) { return new Vector3(_A.x * _D, _A.y * _D, _A.z * _D); }
		public static Vector3 operator *(float _D, Vector3 _A) { return new Vector3(_A.x * _D, _A.y * _D, _A.z * _D); }
		public static Vector3 operator /(Vector3 _A, float _D) { return new Vector3(_A.x / _D, _A.y / _D, _A.z / _D); }

		public override string ToString()
		{
			return string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1})", x, y, z);
		}
	}
}
