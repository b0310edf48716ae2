// Stand-in for the Unity engine: Mathf (float maths, angles in degrees where the engine uses them).
using System;

namespace UnityEngine
{
	/// <summary>
	/// This stub carries only part of Unity's Mathf: there is no Cos, Tan, Atan2, Lerp or Epsilon
	/// here, so code that calls them builds against Unity but not against this stub.
	/// </summary>
	public static class Mathf
	{
		public const float PI = (float)Math.PI;
		public const float Deg2Rad = PI / 180f;
		public const float Rad2Deg = 180f / PI;

		public static float Abs(float _F) { return Math.Abs(_F); }
		public static int Abs(int _V) { return Math.Abs(_V); }
		public static float Min(float _A, float _B) { return _A < _B ? _A : _B; }
		public static int Min(int _A, int _B) { return _A < _B ? _A : _B; }
		public static float Max(float _A, float _B) { return _A > _B ? _A : _B; }
		public static int Max(int _A, int _B) { return _A > _B ? _A : _B; }
		public static float Sin(float _F) { return (float)Math.Sin(_F); }
		public static float Sqrt(float _F) { return (float)Math.Sqrt(_F); }
		public static float Pow(float _F, float _P) { return (float)Math.Pow(_F, _P); }
		public static float Exp(float _P) { return (float)Math.Exp(_P); }
		public static float Log(float _F, float _P) { return (float)Math.Log(_F, _P); }
		public static float Sign(float _F) { return _F >= 0f ? 1f : -1f; }

		public static int RoundToInt(float _F) { return (int)Math.Round(_F, MidpointRounding.ToEven); }
		public static int FloorToInt(float _F) { return (int)Math.Floor(_F); }
		public static int CeilToInt(float _F) { return (int)Math.Ceiling(_F); }

		public static float Clamp(float _V, float _Min, float _Max) { return _V < _Min ? _Min : (_V > _Max ? _Max : _V); }
		public static float Clamp01(float _V) { return _V < 0f ? 0f : (_V > 1f ? 1f : _V); }

		/// <summary>_T wrapped into [0, _Length).</summary>
		public static float Repeat(float _T, float _Length) { return _T - (float)Math.Floor(_T / _Length) * _Length; }

		public static bool Approximately(float _A, float _B)
		{
			return Math.Abs(_B - _A) < Math.Max(1E-06f * Math.Max(Math.Abs(_A), Math.Abs(_B)), float.Epsilon * 8f);
		}
	}
}
