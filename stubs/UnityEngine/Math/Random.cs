// Stand-in for the Unity engine: Random (deterministic: the same seed gives the same sequence).
namespace UnityEngine
{
	public static class Random
	{
		static int m_Seed = 0;
		static System.Random m_Random = new System.Random(0);

		public static int seed
		{
			get { return m_Seed; }
			set { m_Seed = value; m_Random = new System.Random(value); }
		}

		/// <summary>0 to 1, both inclusive.</summary>
		public static float value { get { return (float)(m_Random.Next(0, 0x1000001) / (double)0x1000000); } }

		/// <summary>_Min inclusive to _Max exclusive; _Min when the range is empty.</summary>
		public static int Range(int _Min, int _Max)
		{
			return _Max > _Min ? m_Random.Next(_Min, _Max) : _Min;
		}

		/// <summary>_Min to _Max, both inclusive.</summary>
		public static float Range(float _Min, float _Max)
		{
			return _Min + (_Max - _Min) * value;
		}

		/// <summary>A uniform point inside the sphere of radius 1.</summary>
		public static Vector3 insideUnitSphere
		{
			get
			{
				while (true)
				{
					Vector3 v = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
					if (v.sqrMagnitude <= 1f)
						return v;
				}
			}
		}
	}
}
