/*
 * Marks a scene spot a unit can occupy. Initialize must run first to cache the router cell that
 * IsOnBlockedCell later checks on the router map.
 */
using UnityEngine;

[AddComponentMenu("Scripts/Scene/CoverPoint")]
public class CoverPoint : MonoBehaviour
{
    private GameObject m_Occupant = null;
    private CellID m_Cell;

    public CoverPoint()
    {
    }

    public bool IsEmpty
    {
        get { return m_Occupant == null; }
    }

    /// <summary>
    /// Setting null frees the point; IsEmpty reports whether it is held.
    /// </summary>
    public GameObject Occupant
    {
        set { m_Occupant = value; }
    }
    
    public CellID Cell
    {
        get { return m_Cell; }
    }
    
    public void Initialize()
    {
        m_Cell = Router.instance.GetCellAtCoords(transform.position);
    }

    void Start()
    {
    }

    public bool IsOnBlockedCell()
    {
        return Router.instance.RouterMap.GetCellValue(m_Cell.x, m_Cell.y, true);
    }
    
    void Update()
    {
    }
}
