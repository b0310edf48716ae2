// Stand-in for the Unity engine: Matrix4x4 (column vectors, m<row><column>).
using System;

namespace UnityEngine
{
	/// <summary>
	/// Unlike Unity's Matrix4x4, this stub has no zero, no transpose, no GetColumn or SetColumn and
	/// no ToString.
	/// </summary>
	public struct Matrix4x4
	{
		public float m00, m01, m02, m03;
		public float m10, m11, m12, m13;
		public float m20, m21, m22, m23;
		public float m30, m31, m32, m33;

		/// <summary>Element at row _R, column _C.</summary>
		public float this[int _R, int _C]
		{
			get
			{
				// The row and column are never checked one by one, only the flat index _R * 4 +
				// _C. For example, (0, 4) gives 4, so it reads m10 here, while Unity throws
				// IndexOutOfRangeException for (0, 4). The setter below maps index pairs the same
				// way.
				switch (_R * 4 + _C)
				{
					case 0: return m00; case 1: return m01; case 2: return m02; case 3: return m03;
					case 4: return m10; case 5: return m11; case 6: return m12; case 7: return m13;
					case 8: return m20; case 9: return m21; case 10: return m22; case 11: return m23;
					case 12: return m30; case 13: return m31; case 14: return m32; case 15: return m33;
					default: throw new IndexOutOfRangeException();
				}
			}
			set
			{
				switch (_R * 4 + _C)
				{
					case 0: m00 = value; break; case 1: m01 = value; break; case 2: m02 = value; break; case 3: m03 = value; break;
					case 4: m10 = value; break; case 5: m11 = value; break; case 6: m12 = value; break; case 7: m13 = value; break;
					case 8: m20 = value; break; case 9: m21 = value; break; case 10: m22 = value; break; case 11: m23 = value; break;
					case 12: m30 = value; break; case 13: m31 = value; break; case 14: m32 = value; break; case 15: m33 = value; break;
					default: throw new IndexOutOfRangeException();
				}
			}
		}

		public static Matrix4x4 identity
		{
			get { Matrix4x4 m = new Matrix4x4(); m.m00 = m.m11 = m.m22 = m.m33 = 1f; return m; }
		}

		/// <summary>Translation * rotation * scale.</summary>
		public static Matrix4x4 TRS(Vector3 _Pos, Quaternion _Q, Vector3 _S)
		{
			Vector3 cx = _Q * new Vector3(_S.x, 0f, 0f);
			Vector3 cy = _Q * new Vector3(0f, _S.y, 0f);
			Vector3 cz = _Q * new Vector3(0f, 0f, _S.z);
			Matrix4x4 m = new Matrix4x4();
			m.m00 = cx.x; m.m01 = cy.x; m.m02 = cz.x; m.m03 = _Pos.x;
			m.m10 = cx.y; m.m11 = cy.y; m.m12 = cz.y; m.m13 = _Pos.y;
			m.m20 = cx.z; m.m21 = cy.z; m.m22 = cz.z; m.m23 = _Pos.z;
			m.m33 = 1f;
			return m;
		}

		public static Matrix4x4 operator *(Matrix4x4 _A, Matrix4x4 _B)
		{
			Matrix4x4 m = new Matrix4x4();
			for (int r = 0; r < 4; r++)
				for (int c = 0; c < 4; c++)
					m[r, c] = _A[r, 0] * _B[0, c] + _A[r, 1] * _B[1, c] + _A[r, 2] * _B[2, c] + _A[r, 3] * _B[3, c];
			return m;
		}

		/// <summary>The inverse (by cofactors); a singular matrix gives zero.</summary>
		public Matrix4x4 inverse
		{
			get
			{
				double a00 = m00, a01 = m01, a02 = m02, a03 = m03, a10 = m10, a11 = m11, a12 = m12, a13 = m13;
				double a20 = m20, a21 = m21, a22 = m22, a23 = m23, a30 = m30, a31 = m31, a32 = m32, a33 = m33;
				double b00 = a00 * a11 - a01 * a10, b01 = a00 * a12 - a02 * a10, b02 = a00 * a13 - a03 * a10;
				double b03 = a01 * a12 - a02 * a11, b04 = a01 * a13 - a03 * a11, b05 = a02 * a13 - a03 * a12;
				double b06 = a20 * a31 - a21 * a30, b07 = a20 * a32 - a22 * a30, b08 = a20 * a33 - a23 * a30;
				double b09 = a21 * a32 - a22 * a31, b10 = a21 * a33 - a23 * a31, b11 = a22 * a33 - a23 * a32;
				double det = b00 * b11 - b01 * b10 + b02 * b09 + b03 * b08 - b04 * b07 + b05 * b06;
				Matrix4x4 m = new Matrix4x4();
				if (Math.Abs(det) < 1e-30)
					return m;
				double d = 1.0 / det;
				m.m00 = (float)((a11 * b11 - a12 * b10 + a13 * b09) * d);
				m.m01 = (float)((a02 * b10 - a01 * b11 - a03 * b09) * d);
				m.m02 = (float)((a31 * b05 - a32 * b04 + a33 * b03) * d);
				m.m03 = (float)((a22 * b04 - a21 * b05 - a23 * b03) * d);
				m.m10 = (float)((a12 * b08 - a10 * b11 - a13 * b07) * d);
				m.m11 = (float)((a00 * b11 - a02 * b08 + a03 * b07) * d);
				m.m12 = (float)((a32 * b02 - a30 * b05 - a33 * b01) * d);
				m.m13 = (float)((a20 * b05 - a22 * b02 + a23 * b01) * d);
				m.m20 = (float)((a10 * b10 - a11 * b08 + a13 * b06) * d);
				m.m21 = (float)((a01 * b08 - a00 * b10 - a03 * b06) * d);
				m.m22 = (float)((a30 * b04 - a31 * b02 + a33 * b00) * d);
				m.m23 = (float)((a21 * b02 - a20 * b04 - a23 * b00) * d);
				m.m30 = (float)((a11 * b07 - a10 * b09 - a12 * b06) * d);
				m.m31 = (float)((a00 * b09 - a01 * b07 + a02 * b06) * d);
				m.m32 = (float)((a31 * b01 - a30 * b03 - a32 * b00) * d);
				m.m33 = (float)((a20 * b03 - a21 * b01 + a22 * b00) * d);
				return m;
			}
		}

		/// <summary>Transforms a point with the projective divide.</summary>
		public Vector3 MultiplyPoint(Vector3 _P)
		{
			Vector3 v = MultiplyPoint3x4(_P);
			float w = m30 * _P.x + m31 * _P.y + m32 * _P.z + m33;
			return v / w;
		}

		/// <summary>Transforms a point by an affine matrix (no projective divide).</summary>
		public Vector3 MultiplyPoint3x4(Vector3 _P)
		{
			return new Vector3(
				m00 * _P.x + m01 * _P.y + m02 * _P.z + m03,
				m10 * _P.x + m11 * _P.y + m12 * _P.z + m13,
				m20 * _P.x + m21 * _P.y + m22 * _P.z + m23);
		}

		/// <summary>Transforms a direction (no translation).</summary>
		public Vector3 MultiplyVector(Vector3 _V)
		{
			return new Vector3(
				m00 * _V.x + m01 * _V.y + m02 * _V.z,
				m10 * _V.x + m11 * _V.y + m12 * _V.z,
				m20 * _V.x + m21 * _V.y + m22 * _V.z);
		}
	}
}
