// Stand-in for the Unity engine: Vector2.
using System;

namespace UnityEngine
{
	/// <summary>
	/// Unlike Unity's Vector2, this stub has no one, no normalized, no Dot and no division
	/// operator.
	/// </summary>
	public struct Vector2
	{
		public float x;
		public float y;

		public Vector2(float _X, float _Y) { x = _X; y = _Y; }

		public static Vector2 zero { get { return new Vector2(0f, 0f); } }

		public float magnitude { get { return (float)Math.Sqrt(x * x + y * y); } }

		public static Vector2 operator +(Vector2 _A, Vector2 _B) { return new Vector2(_A.x + _B.x, _A.y + _B.y); }
		public static Vector2 operator -(Vector2 _A, Vector2 _B) { return new Vector2(_A.x - _B.x, _A.y - _B.y); }
		public static Vector2 operator *(Vector2 _A, float _D) { return new Vector2(_A.x * _D, _A.y * _D); }

		public static implicit operator Vector3(Vector2 _V) { return new Vector3(_V.x, _V.y, 0f); }
	}
}
