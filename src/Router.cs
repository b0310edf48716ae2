using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Cells and paths of the level. A cell is CellSize x CellSize world units on the ground (y = 0):
/// cell (x, y) is centred on the point (x, 0, y) * CellSize. Units mark the cell they stand on
/// through BlockCellAtCoords. The map is made on first use from the level's bounds.
/// </summary>
[AddComponentMenu("Scripts/Common/Router")]
public class Router : MonoBehaviour
{
	public static Router instance = null;

	/// <summary>
	/// Side of a cell in world units.
	/// </summary>
	private const float CellSize = 1.0f;
	/// <summary>
	/// Scenery whose top stands higher than this blocks the cells under it.
	/// </summary>
	private const float ObstacleHeight = 1.0f;
	/// <summary>
	/// Path costs: every step costs 1 AP, a straight step wins a tie with a diagonal one.
	/// </summary>
	private const int StraightCost = 1000;
	private const int DiagonalCost = 1001;

	private static readonly CellID[] m_Neighbours = new CellID[] {
		new CellID( 1, 0), new CellID(-1, 0), new CellID(0,  1), new CellID( 0, -1),
		new CellID( 1, 1), new CellID(-1, 1), new CellID(1, -1), new CellID(-1, -1) };

	private RouterMap m_Map = null;
	/// <summary>
	/// How many units stand on each cell.
	/// </summary>
	private Dictionary<CellID, int> m_Units = new Dictionary<CellID, int>();

	public RouterMap RouterMap
	{
		get
		{
			if (m_Map == null)
				CreateLevelMap();
			return m_Map;
		}
	}

	void Awake()
	{
		instance = this;
	}

	public CellID GetCellAtCoords(Vector3 _Coords)
	{
		return new CellID(Mathf.FloorToInt(_Coords.x / CellSize + 0.5f), Mathf.FloorToInt(_Coords.z / CellSize + 0.5f));
	}

	public Vector3 GetCoordAtCell(CellID _Cell)
	{
		return GetCoordAtCell(_Cell.x, _Cell.y);
	}

	public Vector3 GetCoordAtCell(int _X, int _Y)
	{
		return new Vector3(_X * CellSize, 0.0f, _Y * CellSize);
	}

	/// <summary>
	/// A unit starts (true) or stops (false) standing on the cell at _Coords.
	/// </summary>
	public void BlockCellAtCoords(Vector3 _Coords, bool _IsBlocked)
	{
		CellID cell = GetCellAtCoords(_Coords);
		int count = 0;
		m_Units.TryGetValue(cell, out count);
		count += _IsBlocked ? 1 : -1;

		if (count > 0)
			m_Units[cell] = count;
		else
			m_Units.Remove(cell);
	}

	/// <summary>
	/// A new map over the cells of the box _Min.._Max; a cell is blocked where a Scene collider's top
	/// stands higher than ObstacleHeight.
	/// </summary>
	public void CreateNewMap(Vector3 _Min, Vector3 _Max)
	{
		CellID min = GetCellAtCoords(_Min);
		// The last cell whose upper edge is still within _Max.
		CellID max = GetCellAtCoords(_Max - new Vector3(CellSize, 0.0f, CellSize));
		m_Map = new RouterMap(min.x, min.y, max.x - min.x + 1, max.y - min.y + 1, CellSize, CellSize, m_Units);

		float top = Mathf.Max(_Max.y, ObstacleHeight) + 1.0f;
		for (int x = m_Map.MinCellX; x < m_Map.MaxCellX; x++)
		{
			for (int y = m_Map.MinCellY; y < m_Map.MaxCellY; y++)
			{
				Vector3 origin = GetCoordAtCell(x, y) + Vector3.up * top;
				if (Physics.Raycast(origin, Vector3.down, top - ObstacleHeight, GameLayer.BuildMask(GameLayer.Scene)))
					m_Map.SetCellValue(x, y, true);
			}
		}
	}

	public List<CellID> GeneratePath(Vector3 _Start, Vector3 _End, bool _DynamicObstacles)
	{
		return GeneratePath(GetCellAtCoords(_Start), GetCellAtCoords(_End), _DynamicObstacles);
	}

	/// <summary>
	/// The fewest steps over the 8 neighbours from _Start to _End, both included, past no blocked cell
	/// and no cell a unit stands on (the end may hold one: the unit sought); with _DynamicObstacles also
	/// past no cell an enemy sees. Empty when _Start is _End, null when there is no path.
	/// </summary>
	public List<CellID> GeneratePath(CellID _Start, CellID _End, bool _DynamicObstacles)
	{
		List<CellID> path = new List<CellID>();
		if (_Start.Equals(_End))
			return path;

		if (RouterMap.GetCellValue(_End))
			return null;

		Dictionary<CellID, int> costs = new Dictionary<CellID, int>();
		Dictionary<CellID, CellID> from = new Dictionary<CellID, CellID>();
		PriorityQueue<CellID, int> open = new PriorityQueue<CellID, int>();

		costs[_Start] = 0;
		open.Enqueue(_Start, 0);

		while (open.Count > 0)
		{
			CellID cell = open.Dequeue();
			if (cell.Equals(_End))
				break;

			foreach (CellID step in m_Neighbours)
			{
				CellID next = cell + step;
				int cost = costs[cell] + (step.x != 0 && step.y != 0 ? DiagonalCost : StraightCost);

				int known;
				if (costs.TryGetValue(next, out known) && known <= cost)
					continue;

				if (!next.Equals(_End) && !IsFreeCell(next, _DynamicObstacles))
					continue;

				costs[next] = cost;
				from[next] = cell;
				// Each step comes at least StraightCost nearer to the end.
				open.Enqueue(next, cost + StraightCost * Mathf.Max(Mathf.Abs(_End.x - next.x), Mathf.Abs(_End.y - next.y)));
			}
		}

		if (!from.ContainsKey(_End))
			return null;

		for (CellID cell = _End; !cell.Equals(_Start); cell = from[cell])
			path.Add(cell);
		path.Add(_Start);
		path.Reverse();

		return path;
	}

	/// <summary>
	/// Each cell reachable in at most _AP steps over the 8 neighbours (1 AP a step) with its number of
	/// steps; _Start is in it with 0.
	/// </summary>
	public Dictionary<CellID, int> GetCellsAtRange(CellID _Start, int _AP)
	{
		Dictionary<CellID, int> cells = new Dictionary<CellID, int>();
		Queue<CellID> open = new Queue<CellID>();

		cells[_Start] = 0;
		open.Enqueue(_Start);

		while (open.Count > 0)
		{
			CellID cell = open.Dequeue();
			int steps = cells[cell];
			if (steps >= _AP)
				continue;

			foreach (CellID step in m_Neighbours)
			{
				CellID next = cell + step;
				if (cells.ContainsKey(next) || !IsFreeCell(next, false))
					continue;

				cells[next] = steps + 1;
				open.Enqueue(next);
			}
		}

		return cells;
	}

	/// <summary>
	/// Not blocked, no unit on it and, with _DynamicObstacles, seen by no enemy of the AI (that method
	/// takes the x index mirrored).
	/// </summary>
	private bool IsFreeCell(CellID _Cell, bool _DynamicObstacles)
	{
		if (RouterMap.GetCellValue(_Cell.x, _Cell.y, true))
			return false;

		return !_DynamicObstacles || !AIEnvironment.instance.HasDynamicObstacles(-_Cell.x - 1, _Cell.y);
	}

	/// <summary>
	/// The map over the level's bounds as the Viewer takes them: the renderers on the main camera's
	/// layer, and the origin.
	/// </summary>
	private void CreateLevelMap()
	{
		Bounds bounds = new Bounds();
		int layer = Camera.main != null ? Camera.main.gameObject.layer : 0;

		foreach (Renderer renderer in FindObjectsOfType(typeof(Renderer)))
		{
			if (renderer.gameObject.layer == layer)
				bounds.Encapsulate(renderer.bounds);
		}

		CreateNewMap(bounds.min, bounds.max);
	}
}
