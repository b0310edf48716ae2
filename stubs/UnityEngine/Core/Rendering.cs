// Stand-in for the Unity engine: Renderer, MeshRenderer, Material, Shader, Mesh, MeshFilter, Texture, Texture2D (state only, nothing is drawn).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Renderer : Component
	{
		Material[] m_Materials = new Material[0];
		/// <summary>The materials are this renderer's own copies (made when first read through material(s)).</summary>
		[NonSerialized] bool m_Instanced;

		public bool enabled { get; set; } = true;

		/// <summary>Reading it gives this renderer its own copy of a shared material, as the engine does.</summary>
		public Material material
		{
			get { Instance(); return m_Materials.Length > 0 ? m_Materials[0] : null; }
			set { m_Materials = new[] { value }; m_Instanced = true; }
		}

		public Material[] materials
		{
			get { Instance(); return (Material[])m_Materials.Clone(); }
			set { m_Materials = (Material[])value.Clone(); m_Instanced = true; }
		}

		void Instance()
		{
			if (m_Instanced)
				return;
			for (int i = 0; i < m_Materials.Length; i++)
			{
				if (m_Materials[i] != null)
					m_Materials[i] = new Material(m_Materials[i]) { name = m_Materials[i].name + " (Instance)" };
			}
			m_Instanced = true;
		}

		/// <summary>World box around the MeshFilter's mesh, or around a unit box at the transform.</summary>
		public Bounds bounds
		{
			get
			{
				MeshFilter filter = GetComponent<MeshFilter>();
				Bounds local = filter != null && filter.sharedMesh != null ? filter.sharedMesh.bounds : new Bounds(Vector3.zero, Vector3.one);
				Bounds world = new Bounds(transform.TransformPoint(local.min), Vector3.zero);
				for (int i = 1; i < 8; i++)
				{
					Vector3 corner = new Vector3((i & 1) != 0 ? local.max.x : local.min.x, (i & 2) != 0 ? local.max.y : local.min.y, (i & 4) != 0 ? local.max.z : local.min.z);
					world.Encapsulate(transform.TransformPoint(corner));
				}
				return world;
			}
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class Shader : Object
	{
		static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();

		/// <summary>Any name gives a shader (the same one each time).</summary>
		public static Shader Find(string _Name)
		{
			Shader shader;
			if (!s_Shaders.TryGetValue(_Name, out shader))
				s_Shaders[_Name] = shader = new Shader { m_Name = _Name };
			return shader;
		}
	}

	public class Material : Object
	{
		readonly Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();

		public Material(Shader _Shader) { shader = _Shader; }

		public Material(Material _Source)
		{
			m_Name = _Source.m_Name;
			shader = _Source.shader;
			m_Colors = new Dictionary<string, Color>(_Source.m_Colors);
		}

		public Shader shader { get; set; }

		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }

		public void SetColor(string _PropertyName, Color _Color) { m_Colors[_PropertyName] = _Color; }

		/// <summary>White when never set.</summary>
		public Color GetColor(string _PropertyName)
		{
			Color c;
			return m_Colors.TryGetValue(_PropertyName, out c) ? c : Color.white;
		}

		/// <summary>The placeholder shaders carry no tags: always _DefaultValue.</summary>
		public string GetTag(string _Tag, bool _SearchFallbacks, string _DefaultValue = "")
		{
			return _DefaultValue;
		}
	}

	public class Mesh : Object
	{
		Vector3[] m_Vertices = new Vector3[0];
		int[] m_Triangles = new int[0];
		Color[] m_Colors = new Color[0];
		Vector3[] m_Normals = new Vector3[0];

		/// <summary>Setting them recalculates the bounds, as in the engine.</summary>
		public Vector3[] vertices { get { return (Vector3[])m_Vertices.Clone(); } set { m_Vertices = (Vector3[])value.Clone(); RecalculateBounds(); } }
		public int[] triangles { get { return (int[])m_Triangles.Clone(); } set { m_Triangles = (int[])value.Clone(); } }
		public Color[] colors { get { return (Color[])m_Colors.Clone(); } set { m_Colors = (Color[])value.Clone(); } }
		public Vector3[] normals { get { return (Vector3[])m_Normals.Clone(); } set { m_Normals = (Vector3[])value.Clone(); } }
		public Bounds bounds { get; set; }

		public void Clear()
		{
			m_Vertices = new Vector3[0];
			m_Triangles = new int[0];
			m_Colors = new Color[0];
			m_Normals = new Vector3[0];
			bounds = new Bounds();
		}

		public void RecalculateBounds()
		{
			if (m_Vertices.Length == 0)
			{
				bounds = new Bounds();
				return;
			}
			Bounds b = new Bounds(m_Vertices[0], Vector3.zero);
			foreach (Vector3 v in m_Vertices)
				b.Encapsulate(v);
			bounds = b;
		}

		internal Mesh Copy()
		{
			// The arrays are never changed in place, so the copy may share them.
			return new Mesh
			{
				m_Name = m_Name + " Instance", m_Vertices = m_Vertices, m_Triangles = m_Triangles,
				m_Colors = m_Colors, m_Normals = m_Normals, bounds = bounds
			};
		}
	}

	public class MeshFilter : Component
	{
		Mesh m_Mesh;
		[NonSerialized] bool m_Instanced;

		public Mesh sharedMesh { get { return m_Mesh; } set { m_Mesh = value; m_Instanced = false; } }

		/// <summary>Reading it gives this filter its own copy of the shared mesh (a new one if none).</summary>
		public Mesh mesh
		{
			get
			{
				if (!m_Instanced)
				{
					m_Mesh = m_Mesh == null ? new Mesh() : m_Mesh.Copy();
					m_Instanced = true;
				}
				return m_Mesh;
			}
			set { m_Mesh = value; m_Instanced = true; }
		}
	}

	public class Texture : Object
	{
		internal int m_Width;
		internal int m_Height;

		public int width { get { return m_Width; } }
		public int height { get { return m_Height; } }
	}

	public class Texture2D : Texture
	{
		public Texture2D(int _Width, int _Height)
		{
			m_Width = _Width;
			m_Height = _Height;
		}
	}
}
