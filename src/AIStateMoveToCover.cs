/*
 * Moves an AI unit toward a cover point one grid step at a time. It uses only the action points
 * left after keeping back the cost of a reaction shot. StartState picks the cover: the nearest one
 * from AIEnvironment when the brain has none, otherwise the brain's current cover. It then trims
 * the path to what AP allows, issues the first step through the owner's MobileMove and keeps the
 * path. MakeTick waits while the unit moves and exits with ENEMY_FOUND once any unit is visible.
 * Otherwise it drops the cell just left and moves on, until the path runs out.
 */
using UnityEngine;
using Item;
using System.Collections.Generic;

public class AIStateMoveToCover : IAIState
{
    /// <summary>
    /// Exit codes returned by MakeTick; each is an index into the exit list Brain registers for
    /// this state, so the values must keep that list's order.
    /// </summary>
    public const int MOVETOCOVER_FINISHED = 0;
    public const int MOVETOCOVER_TURN_FINISHED = 1;
    public const int ENEMY_FOUND = 2;

    /// <summary>
    /// Exit already decided in StartState, or -1 when the move goes on; once set, MakeTick returns
    /// it on every tick without clearing it.
    /// </summary>
    private int m_DelayExit;
    private Mobile m_Mobile;
    private GameObject m_Self;
    private Brain m_Brain;
    /// <summary>
    /// Cells of the current move: index 0 is the cell being left and index 1 the cell being moved
    /// to; MakeTick removes the head after each finished step.
    /// </summary>
    private List<CellID> m_Path;

    public string GetName()
    {
        return "AIStateMoveToCover";
    }

    /// <summary>
    /// Fails when the unit has no Mobile component, which every other method reads.
    /// </summary>
    public bool CreateState( GameObject _Unit, Brain _Brain)
    {
        m_Mobile = (Mobile)(_Unit.GetComponent(typeof(Mobile)));
        m_Brain = _Brain;
        m_Self = _Unit;
        return m_Mobile != null;
    }

    public void StartState(float _Time)
    {
        // Cleared each turn so an exit left over from the last turn doesn't end this one at once.
        m_DelayExit = -1;
        Debug.Log("Visible units count" + m_Mobile.VisibleUnits.Count);

        // With no cover chosen, pick the nearest; otherwise keep the chosen cover and path to it
        // again unless the unit already stands on its cell.
        if (m_Brain.TargetCover == null)
        {
            CoverPointInfo cover = AIEnvironment.instance.GetNearestCover(m_Self);
            Debug.Log( "Unit " + m_Mobile.UnitName + " select cover " + (cover.Cover==null ? "null" : cover.Cover.gameObject.name));
            if (cover.Cover != null)
            {
                List<CellID> path = cover.PathToCover;
                // Action points for movement: AP minus the reaction cost from GetReactionPoints,
                // never below zero.
                int useAP = Mathf.Max(m_Mobile.AP - GetReactionPoints(), 0);
                // A path includes the start cell, so AP steps need AP+1 cells. With AP 6 and
                // reaction cost 2, the path is trimmed to 5 cells; with AP at or below the cost, to
                // the start cell alone, and the turn ends there.
                if ( path.Count > useAP + 1)
                path = path.GetRange( 0, useAP+1 );//trim path by AP

                if ( DebugRenderer.instance != null)
                    DebugRenderer.instance.AddCells( path, Color.green);

                // Set through the Brain property, which frees the previous cover's Occupant and
                // marks this one as taken by the unit.
                m_Brain.TargetCover = cover.Cover;
                // A cover is chosen but no step fits in AP: end the turn and keep the cover for
                // the next one.
                if ( path.Count < 2)
                {
                    m_DelayExit = MOVETOCOVER_TURN_FINISHED;
                    return;
                }
                // Only the first step is issued here; MakeTick issues each later step after the
                // unit stops.
                Vector3 dstPoint = Router.instance.GetCoordAtCell( path[1] );
                if ( m_Mobile != null)
                {
                    (m_Mobile.Owner as PlayerBase).MobileMove(m_Mobile, dstPoint, CalcDirection(dstPoint, cover.Cover.transform.forward));
                    m_Path = path;
                }
            }
        }
        else if ( !m_Brain.TargetCover.Cell.Equals(Router.instance.GetCellAtCoords(m_Self.transform.position)))
        {
            List<CellID> path = Router.instance.GeneratePath(m_Self.transform.position, m_Brain.TargetCover.transform.position, false);
            if (path != null && path.Count > 0)
            {
                int useAP = Mathf.Max(m_Mobile.AP - GetReactionPoints(), 0);
                if (path.Count > useAP + 1)
                path = path.GetRange(0, useAP + 1);//trim path by AP
                if (path.Count < 2)
                {
                    m_DelayExit = MOVETOCOVER_TURN_FINISHED;
                    return;
                }

                if (DebugRenderer.instance != null)
                    DebugRenderer.instance.AddCells(path, Color.green);

                if (m_Mobile != null)
                {
                    Vector3 dstPoint = Router.instance.GetCoordAtCell(path[1]);
                    (m_Mobile.Owner as PlayerBase).MobileMove(m_Mobile, dstPoint, CalcDirection(dstPoint, m_Brain.TargetCover.transform.forward));
                    m_Path = path;
                }


            }
            else
            {
                // No route to the kept cover: end the turn and release it so the next turn picks a
                // new one.
                m_DelayExit = MOVETOCOVER_TURN_FINISHED;
                m_Brain.TargetCover = null;
            }
        }
        else
           m_DelayExit = MOVETOCOVER_TURN_FINISHED;      
        }

    /// <summary>
    /// AP to keep for a reaction shot: 0 while the turn stamp is still 0 (EndTurn has not stored
    /// one) or the weapon can't react, otherwise the weapon's FireCost.
    /// </summary>
    private int GetReactionPoints()
    {
        if (m_Brain.GetTurnStemp() == 0 )
            return 0;

        if (m_Mobile.Weapon == null || !m_Mobile.Weapon.IsCanReact)
            return 0;

        return m_Mobile.Weapon.FireCost;
    }

    /// <summary>
    /// Facing for the unit at _TargetPoint: the direction of the first step along the shortest
    /// path, counted in cells, to any enemy mobile. Ties keep the enemy found first. Falls back to
    /// _DefaultDirection when no enemy has a path or the shortest path has fewer than two cells.
    /// </summary>
    Vector3 CalcDirection(Vector3 _TargetPoint, Vector3 _DefaultDirection)
    {
        List<CellID> closestPath = null;
        foreach (Mobile enemy in AIEnvironment.instance.EnemyMobiles)
        {
            //calc path to enemy 
            List<CellID> path = Router.instance.GeneratePath(_TargetPoint, enemy.transform.position, false);
            if (path == null)//not found
                continue;

            // The first path found seeds the minimum.
            if (closestPath == null)
                closestPath = path;

            if (path.Count < closestPath.Count)
                closestPath = path;
        }

        if (closestPath == null || closestPath.Count < 2)
            return _DefaultDirection;

        Vector3 dstPoint = Router.instance.GetCoordAtCell(closestPath[1]);
        Vector3 srcPoint = Router.instance.GetCoordAtCell(closestPath[0]);
        // Flattened to a unit vector; for cells centred at (0,0,0) and (1,0,1) this gives about
        // (0.707, 0, 0.707).
        Vector3 dstDirection = (dstPoint - srcPoint).normalized;
 
        return dstDirection;
    }
        
    public int MakeTick(float _Time)
    {
        // A decided exit is repeated on every tick until the brain leaves this state.
        if (m_DelayExit >= 0)
            return m_DelayExit;

        if ( m_Mobile.IsMoving )
            return -1;

        // Any visible unit interrupts the move: the first one in the list becomes the brain's
        // target.
        if( m_Mobile.VisibleUnits.Count > 0 )
        {
            m_Brain.Target = m_Mobile.VisibleUnits[0];
            return ENEMY_FOUND;
        }

        // More than two cells means a step remains. For a path [A,B,C,D], StartState moves to B;
        // the next tick drops A and moves to C, the next drops B and moves to D. The tick after
        // that sees [C,D] and ends the turn.
        if (m_Path != null && m_Path.Count > 2)
        {
            m_Path.RemoveAt( 0 );
            Vector3 dstPoint = Router.instance.GetCoordAtCell(m_Path[1]);
            (m_Mobile.Owner as PlayerBase).MobileMove(m_Mobile, dstPoint, CalcDirection(dstPoint, m_Brain.TargetCover.transform.forward));
            return -1;
        }
        // Path finished, or none was started: the turn ends here.
        return MOVETOCOVER_TURN_FINISHED;
    }

    public void StopState(float _Time)
    {
    }

    public void DestroyState()
    {
    }
}
