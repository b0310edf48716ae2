/*
 * Drives a locally controlled team from player input. Screen taps become one of three things:
 * selecting an own unit, firing at a seen enemy, or a two-step move where a reachable cell is
 * picked first and a facing second. GUI buttons and the splash call the public Button_ and Splash_
 * methods, and UpdateCamera turns mouse or touch drags into viewer pan, rotate and zoom. The
 * current unit lives in m_Selected and the input mode in m_GridState, and only EnableGridControl
 * assigns that mode, redrawing the grid overlay to match it. When Scene.instance.ManualsQty is 1,
 * BeginAction, EndAction and the EventSink handlers hide and show units so that m_EnemyList holds
 * the enemies this team's units see.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Item;

[AddComponentMenu("Scripts/Common/PlayerManual")]
public class PlayerManual : PlayerBase, IGUICallback, ICamera
{
    Viewer m_Viewer = null;
    Mobile m_Selected = null;
    GUIPanel m_Panel = null;
    GridControl m_GridControl = null;

    /// <summary>
    /// Coordinates of the cell chosen in the Movement step; the Direction arrows are drawn around
    /// it and it becomes the destination passed to MobileMove.
    /// </summary>
    Vector3 m_MovPoint = new Vector3();
    Router m_Router = null;
    /// <summary>
    /// Disable ignores grid taps, Movement waits for a destination cell, and Direction waits for a
    /// facing around m_MovPoint.
    /// </summary>
    enum GridControlState { Disable, Movement, Direction }
    GridControlState m_GridState = GridControlState.Disable;
    /// <summary>
    /// Pointer position from the previous camera update, used as the base of the editor drag delta.
    /// </summary>
    Vector3 m_MousePos = new Vector3();

    public Mobile SelectedMobile { get { return m_Selected; } }

    public GridControl Grid { get { return m_GridControl; } }

    public override bool IsInDirMode { get { return m_GridState == GridControlState.Direction; } }

    //-----------------------------------------------------------------------
    public override void Construct(int _Team, Shared.Scripts.Network.PlayerConfig _Config)
    {
        m_Viewer = Viewer.instance;
        m_GridControl = GridControl.instance;
        m_Router = Router.instance;
        m_Panel = GUIPanel.instance;

        base.Construct(_Team, _Config);
    }

    //-----------------------------------------------------------------------
    protected override void DoEnable()
    {
        base.DoEnable();

        // These handlers keep m_EnemyList and enemy visibility in step with what this team's units
        // see while another player acts.
        EventSink.ChangeVisibility += new ChangeVisibilityEventHandler(EventSink_ChangeVisibility);
        EventSink.UnitMoved += new UnitMovedEventHandler(EventSink_UnitMoved);
    }

    //-----------------------------------------------------------------------
    protected override void DoDisable()
    {
        base.DoDisable();

        // Removing a freshly built delegate detaches the handler added in DoEnable, because
        // delegates compare equal by target and method.
        EventSink.ChangeVisibility -= new ChangeVisibilityEventHandler(EventSink_ChangeVisibility);
        EventSink.UnitMoved -= new UnitMovedEventHandler(EventSink_UnitMoved);
    }

    
    //--------------------------------------------------------------
    public void Button_Mobile()
    {
        // Cycles to the unit after the current one; the camera eases rather than jumps but always
        // looks, since _Force is passed as true.
        TrySelectNextUnit(false);
    }


    //--------------------------------------------------------------
    public virtual void Button_View(Viewer.ChangeType _Type)
    {
        m_Viewer.ChangeViewMode(_Type);
    }


    //--------------------------------------------------------------
    public virtual void Button_Turn()
    {
        ChangeTurn();
    }

    //--------------------------------------------------------------
    public void Button_Target(Mobile _Target)
    {
        if (_Target != null)
        {
            // Only the camera moves; the selection is unchanged.
            m_Viewer.Look(_Target.Position, false);
        }
    }

    //--------------------------------------------------------------
    public void Button_UseItem(Item.Item _Item)
    {
        TryUseItem(_Item);
    }

    //-----------------------------------------------------------------------
    public virtual void Splash_Tap()
    {
        GUISplash.Remove();
    }
    //--------------------------------------------------------------------------
    public override void BeginAction()
    {
        string sSplash = string.Empty;
        sSplash = "Tap to screen for play {0} team";
        // Name fills the {0} placeholder of the splash text.
        GUISplash.Instantiate(string.Format(sSplash, Name), false);

        m_Panel.Enable = true;

        // With a single manual player, both teams' units are hidden and the enemy list emptied
        // before the base turn start; EndAction rebuilds both from what this team sees.
        if (Scene.instance.ManualsQty == 1)
        {
            foreach (Mobile mobile in m_UnitsList)
                if (mobile != null)
                    mobile.IsVisible = false;
            foreach (Mobile mobile in m_EnemyList)
                if (mobile != null)
                    mobile.IsVisible = false;
            m_EnemyList.Clear();
        }

        base.BeginAction();
        
        // Registers this player as the camera handler for its turn; EndAction pops it again.
        CameraPool.Push(this);

        // The selection carries over between turns: a kept unit is reselected and looked at at
        // once, otherwise the search starts from the first unit in the list.
        if (m_UnitsList.Count != 0)
        {
            if (m_Selected == null)
                TrySelectNextUnit(true);
            else
                TrySelectUnit(m_Selected, true, true);
        }

    }
    //--------------------------------------------------------------------------
    public override void EndAction()
    {
        // The grid overlay and panel are cleared before the base turn end, so no selector or unit
        // info is left on screen.
        CameraPool.Pop(this);

        EnableGridControl(GridControlState.Disable);

        m_Panel.Enable = false;
        m_Panel.Initialize(null, null);

        base.EndAction();

        // Own units are shown, and every enemy seen by any of them is shown and added once;
        // Contains prevents a duplicate entry when two units see the same enemy.
        if (Scene.instance.ManualsQty == 1)
        {
            m_EnemyList.Clear();

            foreach (Mobile mobile in m_UnitsList)
            {
                if (mobile != null)
                {
                    mobile.IsVisible = true;

                    foreach (Mobile enemy in mobile.VisibleUnits)
                        if (!m_EnemyList.Contains(enemy))
                            m_EnemyList.Add(enemy);

                    foreach (Mobile enemy in mobile.VisibleUnits)
                        enemy.IsVisible = true;
                }
            }
        }
    }
    //--------------------------------------------------------------------------
    public override void SleepAction()
    {
        // Only the overlay goes away; m_Selected is kept so WakeupAction can redraw it.
        EnableGridControl(GridControlState.Disable);
    }
    //--------------------------------------------------------------------------
    public override void WakeupAction()
    {
        // The grid is redrawn in Movement for the kept selection (it stays Disable if nothing is
        // selected) and the panel refreshed before the base wakeup.
        EnableGridControl(GridControlState.Movement);
        m_Panel.Initialize(m_Selected, m_EnemyList);
        base.WakeupAction();
    }

    //--------------------------------------------------------------------------
    public virtual void Screen_Tap(Vector2 _MousePos)
    {
        TryUnitAction(_MousePos);
    }

    #region ---Camera---
    //--------------------------------------------------------------------------
    public void BeginCamera()
    {
        // Starting from the current pointer keeps the first editor drag delta from including
        // motion made before the camera became active.
        m_MousePos = Input.mousePosition;
    }
    //--------------------------------------------------------------------------
    public void EndCamera()
    {
        m_Viewer.Finish();
    }
    //--------------------------------------------------------------------------
    public void SleepCamera()
    {

    }
    //--------------------------------------------------------------------------
    public void WakeupCamera()
    {
        m_MousePos = Input.mousePosition;
    }
    //--------------------------------------------------------------------------
    public void UpdateCamera()
    {

        // Camera drag is ignored while the viewer runs its own move and only applies in Control or
        // Free state.
        if (m_Viewer.State == Viewer.StateMode.Control || m_Viewer.State == Viewer.StateMode.Free)
        {
            // The editor drags with mouse button 0, using the change since the last update;
            // devices use touches and their own deltas.
            if (Application.isEditor)
            {
                if (Input.GetMouseButton(0) && GUIScreen.instance.Active)
                {
                    m_Viewer.MoveByControl(Input.mousePosition, Input.mousePosition - m_MousePos, Time.deltaTime);
                }
            }
            else
            {
                if (Input.touchCount != 0 && GUIScreen.instance.Active)
                {
                    // One finger pans while moving and stops on release, two fingers stop any pan
                    // and then rotate and zoom, and three or more just stop.
                    if (Input.touchCount == 1)
                    {
                        Touch touch = Input.GetTouch(0);

                        switch (touch.phase)
                        {
                            case TouchPhase.Moved: { m_Viewer.MoveByControl(touch.position, touch.deltaPosition, touch.deltaTime); break; }
                            case TouchPhase.Ended: { m_Viewer.StopByControl(); break; }
                        }
                    }
                    else if (Input.touchCount == 2)
                    {
                        m_Viewer.StopByControl();
                        m_Viewer.RotateAndZoomByControl(Input.GetTouch(0), Input.GetTouch(1));
                    }
                    else
                    {
                        m_Viewer.StopByControl();
                    }
                }
            }
        }
        // Updated on every call even when no drag applies, so the next editor delta covers only
        // one frame of motion.
        m_MousePos = Input.mousePosition;
    }
    #endregion

    //--------------------------------------------------------------------------
    protected override void EnableMobile(Mobile _Mobile, bool _Enable)
    {
        base.EnableMobile(_Mobile, _Enable);
        // Visibility follows the enabled state of the unit.
        _Mobile.IsVisible = _Enable;
    }


    //--------------------------------------------------------------------------
    private bool TryMoveUnit(Vector3 _Point)
    {
        // Returns false only for no grid mode, no selection or zero AP; any other tap returns
        // true, even one that lands outside the reachable area or on no collider.
        if (m_GridState == GridControlState.Disable)
            return false;

        if (m_Selected == null)
            return false;

        int nAP = m_Selected.AP;
        if (nAP == 0)
            return false;

        switch (m_GridState)
        {
            case GridControlState.Movement:
                {
                    Ray rRay = Camera.main.ScreenPointToRay(_Point);
                    RaycastHit rHit;

                    if (Physics.Raycast(rRay, out rHit))
                    {
                        CellID cMouse = m_Router.GetCellAtCoords(rHit.point);
                        CellID cStart = m_Router.GetCellAtCoords(m_Selected.Position);

                        // Each reachable cell maps to a value, and only values from 1 to nAP
                        // accept the tap: with AP 4 a cell valued 3 is taken, while one valued 0
                        // is not.
                        Dictionary<CellID, int> Paths = m_Router.GetCellsAtRange(cStart, nAP);

                        foreach (KeyValuePair<CellID, int> Path in Paths)
                        {
                            if (cMouse.Equals(Path.Key))
                            {
                                int nValue = Path.Value;

                                if (nValue > 0 && nValue <= nAP)
                                {
                                    // The cell's coordinates, not the raw hit point, become the
                                    // destination, and the mode switches to picking a facing.
                                    m_MovPoint = m_Router.GetCoordAtCell(cMouse);

                                    EnableGridControl(GridControlState.Direction);
                                    if (GameOptions.instance.LookToClick)
                                    {
                                        m_Viewer.Look(m_MovPoint, false);
                                    }
                                }
                            }
                        }
                    }
                    break;
                }
            case GridControlState.Direction:
                {
                    Ray rRay = Camera.main.ScreenPointToRay(_Point);
                    // Direction taps are intersected with a fixed horizontal plane instead of
                    // colliders, so a tap anywhere over the board gives a point to compare with
                    // m_MovPoint.
                    Plane pPlane = new Plane(Vector3.up, -0.2f);

                    float dist = 0f;

                    if (pPlane.Raycast(rRay, out dist))
                    {
                        // A cDir of (0,0) cancels back to Movement. Components both within -1..1
                        // issue the move facing (x,0,y); for example (1,-1) faces (1,0,-1).
                        // Farther taps do nothing and Direction stays.
                        CellID cDir = m_GridControl.GetDir(m_MovPoint, rRay.GetPoint(dist));

                        if (Mathf.Abs(cDir.x) == 0 && Mathf.Abs(cDir.y) == 0)
                        {
                            EnableGridControl(GridControlState.Movement);
                        }
                        else if (Mathf.Abs(cDir.x) <= 1 && Mathf.Abs(cDir.y) <= 1)
                        {
                            EnableGridControl(GridControlState.Disable);
                            MobileMove(m_Selected, m_MovPoint, new Vector3(cDir.x, 0, cDir.y));
                        }
                    }
                    break;
                }
        }
        return true;
    }
    //--------------------------------------------------------------------------
    private bool TryUseItem(Item.Item _Item)
    {
        // Needs a selected unit and an item; the result is whatever MobileUseItem reports.
        if (m_Selected != null)
        {
            if (_Item != null)
            {
                if (MobileUseItem(m_Selected, _Item))
                {
                    return true;
                }
            }
        }
        return false;
    }
    //--------------------------------------------------------------------------
    private bool TryUnitAction(Vector3 _Point)
    {
        // In Direction mode the raycast is skipped, so a tap over a unit still counts as choosing
        // a facing. Otherwise a hit on an own unit selects it, a hit on an enemy fires at it, and
        // anything else falls through to the move logic.
        if (m_GridState != GridControlState.Direction)
        {
            Ray rRay = Camera.main.ScreenPointToRay(_Point);
            RaycastHit rHit;

            if (Physics.Raycast(rRay.origin, rRay.direction, out rHit))
            {
                Mobile mMobile = Utility.TransformTo<Mobile>(rHit.transform);
                if (IsPlayerUnit(mMobile))
                {
                    return TrySelectUnit(mMobile, false, false);
                }
                else if (IsEnemyUnit(mMobile))
                {
                    return TryFireByUnit(mMobile);
                }
            }
        }
        return TryMoveUnit(_Point);
    }
    //--------------------------------------------------------------------------
    private bool TryFireByUnit(Mobile _target)
    {
        // Firing is refused while a facing is pending, without a selected unit, or when the unit's
        // weapon is missing or cannot fire at the target.
        if (m_GridState == GridControlState.Direction)
            return false;

        if (m_Selected == null)
            return false;

        IWeapon wWeapon = m_Selected.Weapon;
        if( wWeapon == null || !wWeapon.IsCanFire(_target))
            return false;

        // The overlay is cleared before the attack is issued.
        EnableGridControl(GridControlState.Disable);
        return MobileAttack(m_Selected, _target);
    }
    //--------------------------------------------------------------
    private bool TrySelectNextUnit(bool _Immidiate)
    {
        // Finds the index of the selected unit; with no match, i ends equal to Count.
        int i = 0;
        
        for (i = 0; i < m_UnitsList.Count; i++)
        {
            if (m_UnitsList[i] == m_Selected)
                break;
        }
        // With no unit selected the search starts from the first one.
        if (i == m_UnitsList.Count)
            i = -1;

        // Tries each unit once, in order after i and wrapping around. With 3 units and index 1
        // selected, the order is 2, 0, 1; from i = -1 it is 0, 1, 2. The first unit that
        // TrySelectUnit accepts wins, so in Direction mode every try fails.
        for (int _i = 0; _i < m_UnitsList.Count; _i++)
        {
            if (TrySelectUnit(m_UnitsList[(i + 1 + _i) % m_UnitsList.Count], _Immidiate, true))
                return true;
        }

        return false;
    }

    //--------------------------------------------------------------
    public void ClearSelection()
    {
        // The grid is disabled while m_Selected is still set, then the selection and the panel are
        // cleared.
        EnableGridControl(GridControlState.Disable);
        m_Selected = null;
        m_Panel.Initialize(null, null);
    }
    
    //--------------------------------------------------------------
    protected bool TrySelectUnit(Mobile _Unit, bool _Immidiate, bool _Force)
    {
        // A pending facing choice blocks reselection and keeps the current unit. Otherwise the old
        // selection is cleared first, so a null unit ends with nothing selected and returns false.
        if (m_GridState == GridControlState.Direction)
            return false;

        ClearSelection();

        if (_Unit == null)
            return false;

        m_Selected = _Unit;
        
        EnableGridControl(GridControlState.Movement);
        // _Force lets BeginAction and unit cycling look at the unit even with LookToClick off;
        // _Immidiate is passed on to Look.
        if (GameOptions.instance.LookToClick || _Force)
        {
            m_Viewer.Look(m_Selected.Position, _Immidiate);
        }
        
        m_Panel.Initialize(_Unit, m_EnemyList);
        return true;
    }
    //--------------------------------------------------------------
    void EnableGridControl(GridControlState _State)
    {
        // The state is reset and the mesh cleared first, so every call starts from an empty grid;
        // with no selection the state stays Disable whatever was asked.
        m_GridState = GridControlState.Disable;

        if (m_GridControl != null)
            m_GridControl.ClearMesh();

        if (m_Selected == null)
            return;

        CellID cCell = m_Router.GetCellAtCoords(m_Selected.Position);

        if (_State != GridControlState.Disable)
        {
            // Any enabled state marks the selected unit's own cell.
            m_GridControl.AddUnitSelector(cCell);
        }

        switch (_State)
        {
            case GridControlState.Movement:
                int nAP = m_Selected.AP;
                Dictionary<CellID, int> GridPoints = m_Router.GetCellsAtRange(cCell, nAP);

                foreach (KeyValuePair<CellID, int> Point in GridPoints)
                {
                    CellID cP = Point.Key;
                    int nValue = Point.Value;

                    if (nValue > 0 && m_GridControl != null)
                    {
                        // Each cell shows the AP left after reaching it: with AP 5, a cell valued
                        // 2 shows 3.
                        m_GridControl.AddAPPoint(cP, (nAP - nValue));
                    }
                }
                //enemy selectors
                if (m_Selected.Weapon != null)
                {
                    // Only listed enemies that the weapon can fire at get a selector.
                    foreach (Mobile enemy in m_EnemyList)
                    {
                        if (enemy != null)
                        {
                            CellID c = m_Router.GetCellAtCoords(enemy.Position);
                            if (m_Selected.Weapon.IsCanFire(enemy) && m_GridControl != null)
                                m_GridControl.AddEnemySelector(c);
                        }
                    }
                }
                break;
            case GridControlState.Direction:
                // The arrows are drawn around the cell of the chosen destination.
                CellID cDir = m_Router.GetCellAtCoords(m_MovPoint);
                if (m_GridControl != null)
                    m_GridControl.AddDirs(cDir);
                break;
        }

        // The requested state is stored only after the overlay for it is built.
        m_GridState = _State;
    }

    //--------------------------------------------------------------
    private void EventSink_ChangeVisibility(ChangeVisibilityEventArgs _Params)
    {
        // Adds an enemy that an own unit starts seeing, only with a single manual player and while
        // m_Enabled is false; losing sight is handled in EventSink_UnitMoved.
        if (IsPlayerUnit(_Params.viewer))
        {
            if (Scene.instance.ManualsQty == 1)
            {
                if (!m_Enabled)
                {
                    if (_Params.state && !m_EnemyList.Contains(_Params.enemy))
                    {
                        m_EnemyList.Add(_Params.enemy);
                        _Params.enemy.IsVisible = true;
                    }
                }
            }
        }
    }

    //--------------------------------------------------------------
    private void EventSink_UnitMoved(UnitDetectorEventArgs _args)
    {
        // When a non-own unit moves while m_Enabled is false (single manual player only), it is
        // removed from m_EnemyList and hidden if no unit of this team still lists it in
        // VisibleUnits.
        if (!IsPlayerUnit(_args.mobile))
        {
            if (Scene.instance.ManualsQty == 1)
            {
                if (!m_Enabled)
                {
                    bool bVisible = false;

                    foreach (Mobile mobile in m_UnitsList)
                    {
                        if (mobile != null)
                        {
                            if (mobile.VisibleUnits.Contains(_args.mobile))
                            {
                                bVisible = true;
                                break;
                            }
                        }
                    }

                    if (!bVisible && m_EnemyList.Contains(_args.mobile))
                    {
                        m_EnemyList.Remove(_args.mobile);
                        _args.mobile.IsVisible = false;
                    }
                }
            }

        }
    }
}
