/*
 * Keeps the AI's shared view of the battlefield. Awake gathers the child cover points and sets the
 * static instance, and the enemy list is set through EnemyList and shrinks when a unit-removed
 * event fires. UpdateInvisibleCovers must run before GetNearestCover, which searches only the
 * covers that pass filtered. Routes, cell lookups and path lengths all go through Router.instance.
 * Visibility is tested with raycasts against the scene layer.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Pairs a chosen cover with the cell path to reach it; when no cover is found, Cover is null and
/// the path is empty.
/// </summary>
public class CoverPointInfo
{
	public CoverPoint Cover;
	public List<CellID> PathToCover;

	public CoverPointInfo(CoverPoint _Cover, List<CellID> _Path)
	{
		Cover = _Cover;
		PathToCover = _Path;
	}

}

[AddComponentMenu("Scripts/AI/AIEnvironment")]
public class AIEnvironment : MonoBehaviour
{
	
    /// <summary>
    /// Set in Awake, so other components can use it from their own Start onwards.
    /// </summary>
    public static AIEnvironment instance = null;
	
	public AIEnvironment()
	{
	}
	
	public GameObject[] EnemyList { set { OnEnemyListUpdate(value); } }
    public List<Mobile>  EnemyMobiles { get { return m_EnemyMobiles; } }
	public CoverPoint[] CoverPoints {get { return m_CoverPoints; } set { m_CoverPoints = value; } }
	
    public void Awake()
    {
        instance = this;
		
		// Searches the whole child hierarchy, so every CoverPoint under this object is collected.
		Component[] cPoints = gameObject.GetComponentsInChildren(typeof(CoverPoint));
		m_CoverPoints = new CoverPoint[cPoints.Length];
		for(int i = 0, n = cPoints.Length; i < n; i++)
			m_CoverPoints[i] = cPoints[i] as CoverPoint;
    }
	
	void Start()
	{
		// Paired with the removal in OnDestroy so the destroyed component is no longer called.
		EventSink.UnitRemoved += EventSink_UnitRemoved;
	}
	
	void OnDestroy()
	{
		EventSink.UnitRemoved -= EventSink_UnitRemoved;
	}
	// Update is called once per frame
	void Update()
	{
	}
	
	/// <summary>
	/// Removing the unit here keeps the enemy count, target picks and visibility checks from still
	/// using it.
	/// </summary>
	private void EventSink_UnitRemoved(UnitDetectorEventArgs _args)
	{
		m_EnemyMobiles.Remove(_args.mobile);
	}
	
	/// <summary>
	/// Rebuilds m_InvisibleCovers from scratch and calls Initialize on every cover each time. A
	/// cover is kept only if no enemy position passes IsCoverVisible; with no enemies, every cover
	/// is kept.
	/// </summary>
	public void UpdateInvisibleCovers()
	{
		m_InvisibleCovers.Clear();
		for(int i = 0; i < m_CoverPoints.Length; ++i)
		{
			m_CoverPoints[i].Initialize();
			bool Visible = false;
			foreach (Mobile _Mobile in m_EnemyMobiles)
			{
				if (IsCoverVisible(_Mobile.Position, m_CoverPoints[i]))
				{
					Visible = true;
					break;
				}
			}
			if (!Visible)
			{
				m_InvisibleCovers.Add(m_CoverPoints[i]);
			}
		}
	}
	
	/// <summary>
	/// Casts a horizontal ray from 1.2 units above the given point toward the cover. The ray's
	/// length is only the horizontal distance, so the cover counts as visible when no scene
	/// geometry lies in between.
	/// </summary>
	private bool IsCoverVisible(Vector3 _FromPoint, CoverPoint _Cover)
	{
		Vector3 CurDistance = _Cover.gameObject.transform.position - _FromPoint;
		// Zeroing y before taking the length makes the ray level and its length horizontal; for
		// example, an offset of (3, 5, 4) gives length 5.
		CurDistance.y = 0;
		float DistanceLength = CurDistance.magnitude;
		CurDistance.Normalize();
		RaycastHit _Hit;
		return !Physics.Raycast(new Ray(_FromPoint + Vector3.up * 1.2f, CurDistance), out _Hit, DistanceLength, GameLayer.BuildMask(GameLayer.Scene));
	}
	
	/// <summary>
	/// Routes to each empty cover and keeps the one with the shortest path, measured by PathLength.
	/// Covers with a null or empty path are skipped.
	/// </summary>
	public CoverPointInfo GetNearestCover(GameObject _Unit)
	{
		CoverPoint _Cover = null;
		List<CellID> _Path = new List<CellID>();
		float _CurLength = float.MaxValue;
		for(int i = 0; i < m_InvisibleCovers.Count; ++i)
		{
			// Only covers whose IsEmpty is true are considered; the rest are skipped.
			if (!m_InvisibleCovers[i].IsEmpty)
				continue;
			
			List<CellID> _CurPath = Router.instance.GeneratePath(
																 Router.instance.GetCellAtCoords(_Unit.transform.position), 
																 Router.instance.GetCellAtCoords(m_InvisibleCovers[i].transform.position), 
																 false);
			if (_CurPath != null && _CurPath.Count > 0)
			{
				float _CurPathLength = PathLength(_CurPath);
				if (_CurPathLength < _CurLength)
				{
					_Cover = m_InvisibleCovers[i];
					_Path = _CurPath;
					_CurLength = _CurPathLength;
				}
			}
		}
		return new CoverPointInfo(_Cover, _Path);
	}
	
	/// <summary>
	/// Adds up the straight distances between consecutive cell centres; a path with zero or one
	/// cell has length 0.
	/// </summary>
	public static float PathLength(List<CellID> _Path)
	{
		float _Length = 0.0f;
		for(int i = 1; i < _Path.Count; ++i)
		{
			_Length += Vector3.Distance(Router.instance.GetCoordAtCell(_Path[i - 1]), Router.instance.GetCoordAtCell(_Path[i]));
		}
		return _Length;
	}
	
	public int GetAliveEnemyCount()
	{
		return m_EnemyMobiles.Count;
	}
	
	/// <summary>
	/// True as soon as any enemy lists this unit in its VisibleUnits.
	/// </summary>
	public bool IsSeenByEnemy(Mobile _Unit)
	{
		for(int i = 0; i < m_EnemyMobiles.Count; ++i)
		{
			if (m_EnemyMobiles[i].VisibleUnits.Contains(_Unit))
			{
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// Returns the closest enemy within _Radius that the weapon reports it can fire at, or null.
	/// </summary>
	public Mobile GetNearestTarget(GameObject _Unit, Item.IWeapon _WeaponControl, float _Radius)
	{
		Mobile _Mobile = null;
		// Starting at _Radius with a strict comparison below excludes an enemy exactly at the
		// radius; with radius 10, an enemy at distance 10 is not picked.
		float _NearestDistance = _Radius;
		for(int i = 0; i < m_EnemyMobiles.Count; ++i)
		{
			Mobile _CurMobile = m_EnemyMobiles[i];
			float _CurDistance = Vector3.Distance(_Unit.transform.position, _CurMobile.transform.position);
			if (_CurDistance > _Radius)
					continue;
			if (_CurDistance < _NearestDistance && _WeaponControl.IsCanFire(_CurMobile))
			{
				_Mobile = _CurMobile;
				_NearestDistance = _CurDistance;
			}
		}
		return _Mobile;
	}
	
    /// <summary>
    /// Replaces the whole enemy list with the Mobile component of each given object.
    /// </summary>
    private void OnEnemyListUpdate(GameObject[] _EnemyList)
    {
        m_EnemyMobiles.Clear();
        for(int i = 0; i < _EnemyList.Length; ++i)
        {
            m_EnemyMobiles.Add(_EnemyList[i].GetComponent(typeof(Mobile)) as Mobile);
        }
    }
	
	public Mobile SelectRandomTarget()
	{
		if (m_EnemyMobiles.Count == 0)
			return null;
		// The integer Range excludes its upper bound, so the index runs from 0 to Count-1.
		int Target = UnityEngine.Random.Range(0, m_EnemyMobiles.Count);
		return m_EnemyMobiles[Target];
	}
	
	/// <summary>
	/// Scans a square of cell offsets around the mobile and returns the route to the first free,
	/// safe cell it can reach. Returns null when AP is zero or below, or when nothing qualifies.
	/// </summary>
	public List<CellID> FindHidePath(Mobile _mobile) 
	{ 
		if (_mobile.AP <= 0)
			return null;
		
		// AP sets the scan size; with AP 3, both axes run over offsets -3 to 2.
		int MaxPathLen = _mobile.AP;
		CellID start = Router.instance.GetCellAtCoords(_mobile.Position);
		for(int i = -MaxPathLen; i < MaxPathLen; ++i)
			for(int j = -MaxPathLen; j < MaxPathLen; ++j)
			{
				if (i == 0 && j == 0)
					continue;
				
				CellID cell = start + new CellID(i, j);
				// Cells whose router map value is true are skipped before any raycast or routing
				// is done.
				if (Router.instance.RouterMap.GetCellValue(cell))
					continue;
				
				if (!IsSafeCell(cell))
					continue;
				
				// The first path found is returned, so the scan order decides which hiding cell is
				// used, not the path length.
				List<CellID> path = Router.instance.GeneratePath(Router.instance.GetCellAtCoords(_mobile.Position), cell, false);
				if (path != null)
					return path;
					
			}
		return null;
	}
	
	/// <summary>
	/// A cell is safe only if each enemy's ray toward a point one unit above it hits scene
	/// geometry. With no enemies, every cell is safe.
	/// </summary>
	private bool IsSafeCell(CellID _cell)
	{
		Vector3 cell = Router.instance.GetCoordAtCell(_cell) + Vector3.up;
		foreach(Mobile mobile in m_EnemyMobiles)
		{
			if (!Physics.Raycast(mobile.Position, (cell - mobile.Position).normalized, (cell - mobile.Position).magnitude, GameLayer.BuildMask(GameLayer.Scene)))
				return false;
		}
		return true;
	}
	
	/// <summary>
	/// True if any enemy standing off cell (-_X-1, _Y) reports that cell's coordinate as visible.
	/// </summary>
	public bool HasDynamicObstacles(int _X, int _Y)
	{
		for(int i = 0; i < m_EnemyMobiles.Count; ++i)
		{
			CellID curCell = Router.instance.GetCellAtCoords(m_EnemyMobiles[i].Position);
			// An enemy standing on the tested cell itself is skipped.
			if (curCell.x == -_X -1 && curCell.y == _Y)
				continue;
			
			bool visible = m_EnemyMobiles[i].IsPointVisible(Router.instance.GetCoordAtCell(-_X-1, _Y), false); 
			
			if(visible)
				return true;
		}
		return false;
	}

	private CoverPoint[] m_CoverPoints;

    private List<Mobile> m_EnemyMobiles = new List<Mobile>();
	
	/// <summary>
	/// Written only by UpdateInvisibleCovers and read by GetNearestCover.
	/// </summary>
	private List<CoverPoint> m_InvisibleCovers = new List<CoverPoint>();
}
