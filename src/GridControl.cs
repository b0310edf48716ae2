using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The highlighted cells of the selected unit: each highlight is a child object with a renderer at
/// its cell, named after what it shows ("Unit 3,4", "Cell 3,5 AP 2", "Enemy 6,-5", "Dir 1,0").
/// </summary>
[AddComponentMenu("Scripts/Common/GridControl")]
public class GridControl : MonoBehaviour
{
	public static GridControl instance = null;

	/// <summary>
	/// Height of the arrows: the plane on which PlayerManual reads the tap on them.
	/// </summary>
	private const float DirsHeight = 0.2f;

	private List<GameObject> m_Cells = new List<GameObject>();

	void Awake()
	{
		instance = this;
	}

	public void ClearMesh()
	{
		foreach (GameObject cell in m_Cells)
			Destroy(cell);
		m_Cells.Clear();
	}

	public void AddUnitSelector(CellID _Cell)
	{
		AddCell(string.Format("Unit {0},{1}", _Cell.x, _Cell.y), _Cell, 0.0f);
	}

	/// <summary>
	/// A reachable cell with the AP that would be left there.
	/// </summary>
	public void AddAPPoint(CellID _Cell, int _AP)
	{
		AddCell(string.Format("Cell {0},{1} AP {2}", _Cell.x, _Cell.y, _AP), _Cell, 0.0f);
	}

	public void AddEnemySelector(CellID _Cell)
	{
		AddCell(string.Format("Enemy {0},{1}", _Cell.x, _Cell.y), _Cell, 0.0f);
	}

	/// <summary>
	/// The 8 facing arrows around _Cell, named by their offset, and the cancel mark on _Cell.
	/// </summary>
	public void AddDirs(CellID _Cell)
	{
		for (int x = -1; x <= 1; x++)
		{
			for (int y = -1; y <= 1; y++)
			{
				string name = string.Format("Dir {0},{1}", x, y) + (x == 0 && y == 0 ? " cancel" : string.Empty);
				AddCell(name, _Cell + new CellID(x, y), DirsHeight);
			}
		}
	}

	/// <summary>
	/// The cell offset of _Point from the cell of _Centre.
	/// </summary>
	public CellID GetDir(Vector3 _Centre, Vector3 _Point)
	{
		CellID centre = Router.instance.GetCellAtCoords(_Centre);
		CellID point = Router.instance.GetCellAtCoords(_Point);
		return new CellID(point.x - centre.x, point.y - centre.y);
	}

	private void AddCell(string _Name, CellID _Cell, float _Height)
	{
		GameObject cell = new GameObject(_Name);
		cell.transform.parent = transform;
		cell.transform.position = Router.instance.GetCoordAtCell(_Cell) + Vector3.up * _Height;
		cell.AddComponent<MeshRenderer>();
		m_Cells.Add(cell);
	}
}
