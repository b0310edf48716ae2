/// <summary>
/// A cell of the router map: x counts cells along the world x axis, y along the world z axis.
/// A value type, so an unset cell is (0, 0); equal cells are equal dictionary keys.
/// </summary>
public struct CellID
{
	public int x;
	public int y;

	public CellID(int _X, int _Y)
	{
		x = _X;
		y = _Y;
	}

	public static CellID operator +(CellID _A, CellID _B)
	{
		return new CellID(_A.x + _B.x, _A.y + _B.y);
	}

	public override bool Equals(object _Other)
	{
		if (!(_Other is CellID))
			return false;

		CellID other = (CellID)_Other;
		return x == other.x && y == other.y;
	}

	public override int GetHashCode()
	{
		return (x << 16) ^ (y & 0xFFFF);
	}

	public override string ToString()
	{
		return string.Format("{0},{1}", x, y);
	}
}
