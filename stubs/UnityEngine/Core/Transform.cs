// Stand-in for the Unity engine: Transform (hierarchy, local and world position/rotation/scale) and Space.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum Space
	{
		World = 0,
		Self = 1
	}

	/// <summary>
	/// Position, rotation and scale relative to the parent (left-handed, degrees, as the engine):
	/// world = parent's world transform applied to (local position + local rotation * (local scale * point)).
	/// Enumerating a transform gives its children.
	/// </summary>
	public class Transform : Component, IEnumerable
	{
		internal Vector3 m_LocalPosition = Vector3.zero;
		internal Quaternion m_LocalRotation = Quaternion.identity;
		internal Vector3 m_LocalScale = Vector3.one;
		internal Transform m_Parent;
		internal readonly List<Transform> m_Children = new List<Transform>();

		internal Transform() { }

		public Vector3 localPosition { get { return m_LocalPosition; } set { m_LocalPosition = value; } }
		public Quaternion localRotation { get { return m_LocalRotation; } set { m_LocalRotation = Normalized(value); } }
		public Vector3 localScale { get { return m_LocalScale; } set { m_LocalScale = value; } }

		public Vector3 position
		{
			get { return m_Parent == null ? m_LocalPosition : m_Parent.TransformPoint(m_LocalPosition); }
			set { m_LocalPosition = m_Parent == null ? value : m_Parent.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return m_Parent == null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation; }
			set { localRotation = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value; }
		}

		/// <summary>The product of the scales up the hierarchy (exact without rotated non-uniform scale).</summary>
		public Vector3 lossyScale
		{
			get { return m_Parent == null ? m_LocalScale : Mul(m_Parent.lossyScale, m_LocalScale); }
		}

		public Vector3 forward
		{
			get { return rotation * Vector3.forward; }
			set { rotation = Quaternion.LookRotation(value); }
		}

		public Vector3 right
		{
			get { return rotation * Vector3.right; }
			set { rotation = Quaternion.FromToRotation(Vector3.right, value); }
		}

		public Vector3 up
		{
			get { return rotation * Vector3.up; }
			set { rotation = Quaternion.FromToRotation(Vector3.up, value); }
		}

		public Matrix4x4 localToWorldMatrix
		{
			get
			{
				Matrix4x4 local = Matrix4x4.TRS(m_LocalPosition, m_LocalRotation, m_LocalScale);
				return m_Parent == null ? local : m_Parent.localToWorldMatrix * local;
			}
		}

		public Matrix4x4 worldToLocalMatrix { get { return localToWorldMatrix.inverse; } }

		public Vector3 TransformPoint(Vector3 _Position)
		{
			Vector3 p = m_LocalPosition + m_LocalRotation * Mul(m_LocalScale, _Position);
			return m_Parent == null ? p : m_Parent.TransformPoint(p);
		}

		public Vector3 InverseTransformPoint(Vector3 _Position)
		{
			Vector3 p = m_Parent == null ? _Position : m_Parent.InverseTransformPoint(_Position);
			p = Quaternion.Inverse(m_LocalRotation) * (p - m_LocalPosition);
			return new Vector3(Div(p.x, m_LocalScale.x), Div(p.y, m_LocalScale.y), Div(p.z, m_LocalScale.z));
		}

		/// <summary>Rotation only: scale does not apply to directions.</summary>
		public Vector3 TransformDirection(Vector3 _Direction) { return rotation * _Direction; }

		/// <summary>Forward toward the point, up toward world up; a point at the position changes nothing.</summary>
		public void LookAt(Vector3 _WorldPosition)
		{
			Vector3 direction = _WorldPosition - position;
			if (direction.sqrMagnitude > 1e-12f)
				rotation = Quaternion.LookRotation(direction, Vector3.up);
		}

		public void Translate(Vector3 _Translation, Space _RelativeTo = Space.Self)
		{
			position += _RelativeTo == Space.World ? _Translation : TransformDirection(_Translation);
		}

		/// <summary>The engine's old form: turns about the world axis through the own position by _Angle radians.</summary>
		public void RotateAround(Vector3 _Axis, float _Angle)
		{
			rotation = Quaternion.AngleAxis(_Angle * Mathf.Rad2Deg, _Axis) * rotation;
		}

		/// <summary>Setting it keeps the world position, rotation and (as far as it can) scale.</summary>
		public Transform parent
		{
			get { return m_Parent; }
			set
			{
				if (ReferenceEquals(value, m_Parent))
					return;
				Vector3 pos = position;
				Quaternion rot = rotation;
				Vector3 scale = lossyScale;
				Lifecycle.ChangeActive(m_GameObject, () =>
				{
					if (m_Parent != null)
						m_Parent.m_Children.Remove(this);
					m_Parent = value;
					if (value != null)
						value.m_Children.Add(this);
				});
				position = pos;
				rotation = rot;
				if (value == null)
					m_LocalScale = scale;
				else
				{
					Vector3 s = value.lossyScale;
					m_LocalScale = new Vector3(Div(scale.x, s.x), Div(scale.y, s.y), Div(scale.z, s.z));
				}
			}
		}

		public Transform root
		{
			get
			{
				Transform t = this;
				while (t.m_Parent != null)
					t = t.m_Parent;
				return t;
			}
		}

		/// <summary>A child by name, or a path of names down the hierarchy ("A/B"); inactive ones too.</summary>
		public Transform Find(string _Name)
		{
			Transform t = this;
			foreach (string part in _Name.Split('/'))
			{
				t = t.m_Children.Find(c => c.m_GameObject.m_Name == part);
				if (t == null)
					return null;
			}
			return t;
		}

		public IEnumerator GetEnumerator() { return m_Children.ToArray().GetEnumerator(); }

		static Vector3 Mul(Vector3 _A, Vector3 _B) { return new Vector3(_A.x * _B.x, _A.y * _B.y, _A.z * _B.z); }
		static float Div(float _A, float _B) { return _B == 0f ? 0f : _A / _B; }

		static Quaternion Normalized(Quaternion _Q)
		{
			float n = (float)Math.Sqrt(_Q.x * _Q.x + _Q.y * _Q.y + _Q.z * _Q.z + _Q.w * _Q.w);
			return n > 1e-9f ? new Quaternion(_Q.x / n, _Q.y / n, _Q.z / n, _Q.w / n) : Quaternion.identity;
		}
	}
}
