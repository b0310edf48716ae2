// Stand-in for the Unity engine: Ray (the direction is kept normalized).
namespace UnityEngine
{
	public struct Ray
	{
		Vector3 m_Origin;
		Vector3 m_Direction;

		public Ray(Vector3 _Origin, Vector3 _Direction)
		{
			m_Origin = _Origin;
			m_Direction = _Direction.normalized;
		}

		public Vector3 origin { get { return m_Origin; } }
		public Vector3 direction { get { return m_Direction; } }

		public Vector3 GetPoint(float _Distance) { return m_Origin + m_Direction * _Distance; }
	}
}
