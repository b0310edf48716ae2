/*
 * Draws AI debug overlays as one mesh that the code builds itself. Callers add or remove coloured
 * grid cells and sector fans, and each change only marks the data dirty. Update then rebuilds the
 * whole mesh once in any frame where something changed. Cell quads come first in the vertex,
 * colour and index arrays, and sector fans are appended after them, so sector indices are shifted
 * by the cell vertex count. Cell positions and sizes are read from Router.instance during each
 * rebuild.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("Scripts/Debug/DebugRender")]
public class DebugRenderer : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake, so it refers to the most recently awakened renderer.
    /// </summary>
    public static DebugRenderer instance;

    public Material material;
    public Camera m_DebugCamera;

    /// <summary>
    /// Keyed by cell, so adding a cell again replaces its colour. The stored colours already carry
    /// the 0.1 alpha set in AddCell.
    /// </summary>
    Dictionary<CellID, Color> m_Cells = new Dictionary<CellID, Color>();
    Bounds m_SceneBounds = new Bounds();

    List<Sector> m_Sectors = new List<Sector>();
    Mesh m_Mesh;
    /// <summary>
    /// Dirty flag. Every mutator sets it, and only the end of a rebuild in Update clears it.
    /// </summary>
    bool m_CellsChanged;

    void Awake()
    {
        instance = this;

        gameObject.AddComponent("MeshFilter");
        gameObject.AddComponent("MeshRenderer");
        MeshFilter meshFilter = (MeshFilter) GetComponent(typeof(MeshFilter));
        m_Mesh = meshFilter.mesh;
        MeshRenderer meshRenderer = (MeshRenderer) GetComponent(typeof(MeshRenderer));
        // The renderer takes whatever the material field holds at Awake.
        meshRenderer.renderer.material = material;

        m_CellsChanged = false;
    }

    public Bounds SceneBounds
    {
        set
        {
            m_SceneBounds = value;
        }
    }

    void Update()
    {
        if (!m_CellsChanged)
        {
            return;
        }

        List<Vector3> sectorsVertices = new List<Vector3>();
        List<int> sectorsIndices = new List<int>();
        GetSectorsData(sectorsVertices, sectorsIndices);

        Vector3[] vertices = new Vector3[m_Cells.Count * 4 + sectorsVertices.Count];
        Vector3[] normals = new Vector3[m_Cells.Count * 4 + sectorsVertices.Count];
        int[] indices = new int[m_Cells.Count * 6 + sectorsIndices.Count];

        int index = 0;
        // Each quad spans 0.8 of a cell per axis (0.4 on each side of the centre), which leaves
        // gaps between neighbours. For example, a cell width of 2 gives a quad 1.6 wide.
        float halfWidth = Router.instance.RouterMap.CellWidth * 0.4f;
        float halfHeight = Router.instance.RouterMap.CellHeight * 0.4f;
        Color[] colors = new Color[m_Cells.Count * 4 + sectorsVertices.Count];

        // All quads sit at the top of the scene bounds. Until SceneBounds is set, the default
        // bounds place them at y 0.
        float height = m_SceneBounds.max.y;
        foreach (CellID cell in m_Cells.Keys)
        {
            Vector3 cellCoord = Router.instance.GetCoordAtCell(cell);
            vertices[index * 4] = cellCoord + new Vector3(-halfWidth, height, -halfHeight);
            vertices[index * 4 + 1] = cellCoord + new Vector3(halfWidth, height, -halfHeight);
            vertices[index * 4 + 2] = cellCoord + new Vector3(halfWidth, height, halfHeight);
            vertices[index * 4 + 3] = cellCoord + new Vector3(-halfWidth, height, halfHeight);

            normals[index * 4] = Vector3.up;
            normals[index * 4 + 1] = Vector3.up;
            normals[index * 4 + 2] = Vector3.up;
            normals[index * 4 + 3] = Vector3.up;

            Color cellColor = m_Cells[cell];
            colors[index * 4] = cellColor;
            colors[index * 4 + 1] = cellColor;
            colors[index * 4 + 2] = cellColor;
            colors[index * 4 + 3] = cellColor;

            // Each quad gets two triangles, (0,1,2) and (0,2,3), relative to its first vertex. For
            // example, the third cell (index 2) uses vertices 8-11 and indices 12-17.
            indices[index * 6] = index * 4;
            indices[index * 6 + 1] = index * 4 + 1;
            indices[index * 6 + 2] = index * 4 + 2;
            indices[index * 6 + 3] = index * 4;
            indices[index * 6 + 4] = index * 4 + 2;
            indices[index * 6 + 5] = index * 4 + 3;
            ++index;
        }

        // Sector vertices follow the cell vertices and are coloured white.
        for (int i = m_Cells.Count * 4, j = 0; i < m_Cells.Count * 4 + sectorsVertices.Count; ++i, ++j)
        {
            vertices[i] = sectorsVertices[j];
            normals[i] = Vector3.up;
            colors[i] = Color.white;
        }

        for (int i = m_Cells.Count * 6, j = 0; i < m_Cells.Count * 6 + sectorsIndices.Count; ++i, ++j)
        {
            // Sector indices were built from 0, so they are offset past the cell vertices. With 3
            // cells, sector vertex 0 becomes mesh vertex 12.
            indices[i] = m_Cells.Count * 4 + sectorsIndices[j];
        }

        // Clearing first lets a smaller vertex array be assigned while the old triangles still
        // reference higher indices.
        m_Mesh.Clear();
        m_Mesh.vertices = vertices;
        m_Mesh.triangles = indices;
        m_Mesh.colors = colors;
        m_Mesh.normals = normals;

        m_CellsChanged = false;
    }

    public void ClearAll()
    {
        m_Cells.Clear();
        m_Sectors.Clear();

        m_CellsChanged = true;
    }

    public void ClearSectors()
    {
        m_Sectors.Clear();
        m_CellsChanged = true;
    }


    /// <summary>
    /// Does nothing when there is no AI debug config. The caller's alpha is replaced with 0.1.
    /// </summary>
    public void AddCell(CellID _Cell, Color _Color)
    {
        if (GameConfig.AIDebugConfig == null)
            return;

        Color color = _Color;
        color.a = 0.1f;
        m_Cells[_Cell] = color;
        m_CellsChanged = true;
    }

    public void AddCells(List<CellID> _Cells, Color _Color)
    {
        if (GameConfig.AIDebugConfig == null)
            return;

        foreach (CellID cell in _Cells)
        {
            AddCell(cell, _Color);
        }
        m_CellsChanged = true;
    }

    public void AddSector(Sector _Sector)
    {
        if (GameConfig.AIDebugConfig == null)
            return;
        m_Sectors.Add(_Sector);
        m_CellsChanged = true;
    }

    /// <summary>
    /// Removing an absent cell still forces a rebuild.
    /// </summary>
    public void RemoveCell(CellID _Cell)
    {
        if (GameConfig.AIDebugConfig == null)
            return;
        m_Cells.Remove(_Cell);
        m_CellsChanged = true;
    }

    /// <summary>
    /// Builds each sector as a triangle fan: a centre vertex plus 21 rim vertices swept from
    /// -HalfAngle to +HalfAngle in steps of HalfAngle/10, all raised 0.5 above the origin. For
    /// example, HalfAngle 30 gives a rim point every 3 degrees and 20 triangles. Indices count from
    /// the list's start, and Update offsets them later.
    /// </summary>
    void GetSectorsData(List<Vector3> Vertices, List<int> Indices)
    {
        float numFactor = 10f;
        for (int i = 0; i < m_Sectors.Count; i++)
        {
            Sector sector = m_Sectors[i];
            float angleStep = sector.HalfAngle / numFactor;
            float angle = -sector.HalfAngle;

            int index = Vertices.Count;
            Vertices.Add(sector.Origin + Vector3.up * 0.5f);

            for (int j = 0; j <= 2 * numFactor; j++, angle += angleStep)
            {
                // Direction is normalized, so only its heading matters and Radius alone sets the
                // rim distance. The rotation is about world up, which keeps the fan horizontal.
                Vector3 p = sector.Origin + Quaternion.AngleAxis(angle, Vector3.up) * sector.Direction.normalized * sector.Radius + Vector3.up * 0.5f;
                Vertices.Add(p);
            }

            // Starts at index + 2 so that each triangle joins the centre to two consecutive rim
            // vertices.
            for (int j = index + 2; j < Vertices.Count; j++)
            {
                Indices.Add(index); Indices.Add(j - 1); Indices.Add(j);
            }
        }
    }
}

/// <summary>
/// A horizontal wedge: its apex, its facing direction, half its opening angle in degrees, and its
/// radius.
/// </summary>
public struct Sector
{
    public Vector3 Origin;
    public Vector3 Direction;
    public float HalfAngle;
    public float Radius;

    public Sector(Vector3 _Origin, Vector3 _Direction, float _HalfAngle, float _Radius)
    {
        Origin = _Origin;
        Direction = _Direction;
        HalfAngle = _HalfAngle;
        Radius = _Radius;
    }
}
