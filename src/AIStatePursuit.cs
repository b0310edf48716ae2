/*
 * Brings an AI unit to a cell from which its weapon can fire at a target, or reports that it has
 * none. StartState tries a chain of sources in turn: the brain's current target if already in
 * fire, then visible units in fire or with a path to a firing cell. Only for offensive units does
 * it go on to the last target via a dynamic-obstacle path, the nearest target from AIEnvironment,
 * and up to two random targets. A chosen path is cut at its first firing cell and trimmed to AP,
 * and one MobileMove goes to its last cell. MakeTick returns a decided exit once and then waits
 * for the move, finishing when the unit stands on the firing cell.
 */
using System.Collections.Generic;
using UnityEngine;
using Item;

public class AIStatePursuit : IAIState
{
    /// <summary>
    /// Exit indexes into Brain's list for this state: 0 leads to move to cover, 1 to attack, 2 to
    /// idle.
    /// </summary>
    public const int PURSUIT_TARGET_NOT_FOUND = 0;
    public const int PURSUIT_PURSUIT_FINISHED = 1;
    public const int PURSUIT_TURN_FINISHED = 2;

    private GameObject m_Self;
    /// <summary>
    /// Exit decided in StartState, or -1 while a move is pending; MakeTick returns it once and
    /// clears it.
    /// </summary>
    private int m_DelayExit;
    private Brain m_Brain;
    /// <summary>
    /// First firing cell of the pursued path, recorded before the AP trim; standing on it ends the
    /// pursuit.
    /// </summary>
    private CellID m_TargetCell;
    private Mobile m_Mobile;
    

    /// <summary>
    /// Read once in CreateState; every fire check in this class uses this reference.
    /// </summary>
    private IWeapon m_Weapon;

    private bool m_Offensive = false;

    public string GetName()
    {
        return "PursuitState";
    }

    /// <summary>
    /// Set by Brain for units carrying HK_USP_Compact_45ACP; only offensive units look past the
    /// visible units.
    /// </summary>
    public bool Offensive {
        get { return m_Offensive; }
        set { m_Offensive = value; }
    }

    /// <summary>
    /// Fails without a Mobile or without a weapon.
    /// </summary>
    public bool CreateState(GameObject _Unit, Brain _Brain)
    {
        m_Self = _Unit;
        m_Brain = _Brain;
        m_Mobile = (Mobile)(_Unit.GetComponent(typeof(Mobile)));
        m_Weapon = m_Mobile.Weapon;

        return m_Self != null && m_Mobile != null && m_Weapon != null;
    }

    public void StartState(float _Time)
    {
        m_DelayExit = -1;

        if ( m_Weapon == null)
        {
            m_DelayExit = PURSUIT_TARGET_NOT_FOUND;
            return;
        }

        //already see opponent
        if( m_Brain.Target != null && m_Weapon.IsCanFireFromPoint( m_Self.transform.position, m_Brain.Target))
        {
            m_DelayExit = PURSUIT_PURSUIT_FINISHED;
            return;
        }

        //check visible units
        foreach (Mobile mobile in m_Mobile.VisibleUnits)
        {
            // A visible unit already in fire from here becomes the target with no move.
            if ( m_Weapon.IsCanFireFromPoint( m_Self.transform.position, mobile ) )
            {
                m_Brain.Target = mobile;
                m_DelayExit = PURSUIT_PURSUIT_FINISHED;
                return;
            }

            //try to find path to hit this unit
            List<CellID> path = new List<CellID>();
            // Otherwise a visible unit with a path to a firing cell is pursued; units with neither
            // are skipped, and the first that succeeds ends the search.
            if( GetPathToTarget( mobile, path, false))
            {
                m_Brain.Target = mobile;
                MoveToTarget(mobile, path);
                return;
            }
        }

        // Non-offensive units stop here with exit 0, which Brain maps to moving to cover.
        if ( !Offensive ) // non offensive stop now
        {
            m_DelayExit = PURSUIT_TARGET_NOT_FOUND;
            return;
        }

        //try to go to last seen target (dynamic)
        List<CellID> dynamicTargetPath = new List<CellID>();
        // The last target is chased only while no enemy sees this unit.
        if( m_Brain.Target != null && !AIEnvironment.instance.IsSeenByEnemy(m_Mobile) && GetPathToTarget( m_Brain.Target, dynamicTargetPath, true ))
        {
            MoveToTarget(m_Brain.Target, dynamicTargetPath);
            return;
        }

        //try to find closest target for my weapon
        Mobile closestTarget = AIEnvironment.instance.GetNearestTarget(m_Self, m_Weapon, m_Mobile.Radius);
        if (closestTarget != null)
        {            
            m_Brain.Target = closestTarget;
            m_DelayExit = PURSUIT_PURSUIT_FINISHED;
            return;
        }

        // SelectTarget returns -1 after starting a move, so MakeTick waits; otherwise exit 0.
        m_DelayExit = SelectTarget();
    }

    /// <summary>
    /// Makes two draws from SelectRandomTarget and pursues the first drawn target with a path to a
    /// firing cell.
    /// </summary>
    private int SelectTarget()
    {
        for (int i = 0; i < 2; i++)
        {
            Mobile target = AIEnvironment.instance.SelectRandomTarget();
            if (target == null)
                continue;

            List<CellID> dynamicTargetPath = new List<CellID>();
            if (GetPathToTarget(target, dynamicTargetPath, true))
            {
                m_Brain.Target = target;
                MoveToTarget(target, dynamicTargetPath);
                return -1;
            }
        }

        return PURSUIT_TARGET_NOT_FOUND;
    }

    /// <summary>
    /// The end cell is recorded before trimming, so a long path leaves the unit short of
    /// m_TargetCell and the turn ends. With AP 3 and a 6-cell path the unit goes to index 3, three
    /// steps, in one move. It faces the target's current position, and no reaction AP is kept back.
    /// </summary>
    void MoveToTarget(Mobile _Target, List<CellID> _Path )
    {
        m_TargetCell = _Path[_Path.Count - 1];

        if (_Path.Count > m_Mobile.AP + 1)
        _Path = _Path.GetRange(0, m_Mobile.AP + 1);//trim path by AP

        if ( GameConfig.AIDebugConfig != null && GameConfig.AIDebugConfig.DrawUnitPath)
            if (DebugRenderer.instance != null)
                DebugRenderer.instance.AddCells(_Path, Color.red);

        if (m_Mobile != null)
            (m_Mobile.Owner as PlayerBase).MobileMove(m_Mobile, Router.instance.GetCoordAtCell(_Path[_Path.Count - 1]), (_Target.transform.position - m_Self.transform.position).normalized);
    }

    /// <summary>
    /// Fills _Path from the unit's cell up to and including the first cell the weapon can fire
    /// from. For [S,A,B,C] with fire possible from B and C, _Path is [S,A,B]. It fails on no path
    /// or when even the last cell can't fire. It also fails when fire is already possible from S,
    /// which leaves one cell and needs no move.
    /// </summary>
    bool GetPathToTarget(Mobile _Target, List<CellID> _Path, bool _DynamicObstacles )
    {
        List<CellID> path = Router.instance.GeneratePath(
            Router.instance.GetCellAtCoords(m_Self.transform.position),
            Router.instance.GetCellAtCoords(_Target.transform.position), _DynamicObstacles);
        if (path == null || path.Count == 0)
            return false;

        if (!m_Weapon.IsCanFireFromPoint(Router.instance.GetCoordAtCell( path[path.Count - 1] ), _Target))
            return false;

        _Path.Clear();
        foreach (CellID cell in path)
        {
            if (!m_Weapon.IsCanFireFromPoint(Router.instance.GetCoordAtCell(cell), _Target))
                _Path.Add(cell);
            else
            {
                _Path.Add(cell);
                break;
            }
        }

        return _Path.Count > 1;
    }

    public int MakeTick(float _Time)
    {
        // Returned once and cleared, so the value isn't reused.
        if (m_DelayExit >= 0)
        {
            int exit = m_DelayExit;
            m_DelayExit = -1;
            return exit;
        }

        if ( m_Mobile.IsMoving )
            return -1;

        //if going to target
        if (Router.instance.GetCellAtCoords(m_Self.transform.position).Equals(m_TargetCell))
        {
            // On the firing cell, so attack follows; each branch that starts a move has set
            // m_Brain.Target first.
            Debug.Log("Bot " + m_Mobile.UnitName + " finish pursuit target " + m_Brain.Target.UnitName);
            return PURSUIT_PURSUIT_FINISHED;
        }

        // The move ended short of the firing cell; the next turn starts again from StartState.
        return AIStatePursuit.PURSUIT_TURN_FINISHED;
    }

    public void StopState(float _Time)
    {
    }

    public void DestroyState()
    {
    }
}
