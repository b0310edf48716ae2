using System.Collections.Generic;

/// <summary>
/// The cells of a level from MinCellX, MinCellY up to MaxCellX, MaxCellY (exclusive): a true value
/// marks a cell blocked by scenery; cells outside the map count as blocked. The cells where units
/// stand are the Router's, shared with every map it makes.
/// </summary>
public class RouterMap
{
	private int m_MinCellX;
	private int m_MinCellY;
	private bool[,] m_Cells;
	private float m_CellWidth;
	private float m_CellHeight;
	private Dictionary<CellID, int> m_Units;

	public RouterMap(int _MinCellX, int _MinCellY, int _SizeX, int _SizeY, float _CellWidth, float _CellHeight, Dictionary<CellID, int> _Units)
	{
		m_MinCellX   = _MinCellX;
		m_MinCellY   = _MinCellY;
		m_Cells      = new bool[_SizeX, _SizeY];
		m_CellWidth  = _CellWidth;
		m_CellHeight = _CellHeight;
		m_Units      = _Units;
	}

	public int MinCellX { get { return m_MinCellX; } }
	public int MinCellY { get { return m_MinCellY; } }
	public int MaxCellX { get { return m_MinCellX + SizeX; } }
	public int MaxCellY { get { return m_MinCellY + SizeY; } }
	public int SizeX { get { return m_Cells.GetLength(0); } }
	public int SizeY { get { return m_Cells.GetLength(1); } }
	/// <summary>Cell size along the world x axis.</summary>
	public float CellWidth { get { return m_CellWidth; } }
	/// <summary>Cell size along the world z axis.</summary>
	public float CellHeight { get { return m_CellHeight; } }

	public bool GetCellValue(CellID _Cell)
	{
		return GetCellValue(_Cell.x, _Cell.y, false);
	}

	public bool GetCellValue(int _X, int _Y)
	{
		return GetCellValue(_X, _Y, false);
	}

	/// <summary>
	/// True when the cell is blocked or outside the map; with _WithUnits also when a unit stands on it.
	/// </summary>
	public bool GetCellValue(int _X, int _Y, bool _WithUnits)
	{
		if (!IsInside(_X, _Y))
			return true;

		if (m_Cells[_X - m_MinCellX, _Y - m_MinCellY])
			return true;

		return _WithUnits && m_Units.ContainsKey(new CellID(_X, _Y));
	}

	/// <summary>
	/// Blocks or frees a cell of the map; cells outside it are left alone.
	/// </summary>
	public void SetCellValue(int _X, int _Y, bool _Blocked)
	{
		if (IsInside(_X, _Y))
			m_Cells[_X - m_MinCellX, _Y - m_MinCellY] = _Blocked;
	}

	private bool IsInside(int _X, int _Y)
	{
		return _X >= m_MinCellX && _X < MaxCellX && _Y >= m_MinCellY && _Y < MaxCellY;
	}
}
