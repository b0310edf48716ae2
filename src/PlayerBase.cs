/*
 * Common turn logic for a team: it spawns the team's units at matching Spawn points, refills and
 * reveals them at the start of each turn, and hides everything again at the end. It also takes
 * part in the ActionsPool as an action. Commands go through virtual methods that by default call
 * the Inner* methods. These check ownership, visibility and items before moving, attacking or
 * using an item. EventSink handlers, registered while the component is enabled, keep the unit and
 * enemy lists current and report a loss when the last unit dies.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using Shared.Scripts.Network;
using Item;

public abstract class PlayerBase : MonoBehaviour, Action.IAction, IPlayer
{
    #region Data members
    protected int m_Team = 0;
    protected string m_Name = null;
    /// <summary>
    /// True only between BeginAction and EndAction; EnableMobile and new enemy sightings have
    /// effect only while it is set.
    /// </summary>
    protected bool m_Enabled = false;
    protected Mobile m_LastMobile = null;

    /// <summary>
    /// Camera position stored by Initialize and EndAction and restored by BeginAction, so each team
    /// gets its own view back on its next turn.
    /// </summary>
    protected CameraUtils.PosState m_PrevPosState;

    /// <summary>
    /// This team's living units; entries leave on UnitDead or UnitRemoved, and an empty list means
    /// IsGameOver.
    /// </summary>
    protected List<Mobile> m_UnitsList = new List<Mobile>();
    /// <summary>
    /// Enemy units revealed during the current turn; attacks may only target these, and the list is
    /// cleared at EndAction.
    /// </summary>
    protected List<Mobile> m_EnemyList = new List<Mobile>();
    #endregion end-of Data members

    #region Properties
    public virtual int Team {
        get {
            return m_Team;
        }
    }
    public virtual bool IsGameOver {
        get {
            // Also true for a team that spawned no units at all.
            return m_UnitsList.Count == 0;
        }
    }
    public virtual string Name {
        get {
            return m_Name;
        }
    }
    public virtual bool IsInDirMode {
        get { return false; }
    }

    public virtual List<Mobile> Units {
        get { return m_UnitsList; }
    }
    public virtual Mobile LastMobile {
        get { return m_LastMobile; }
        protected set { m_LastMobile = value; }
    }
    #endregion

    #region Methods
    public virtual void Construct(int _Team, PlayerConfig _Config)
    {
        m_Team = _Team;

        m_Name = _Config.Name;

        // Only spawns of this team are mapped, keyed by Serial; a later spawn with the same Serial
        // overwrites an earlier one.
        var spawnsMap = new Dictionary<int, Spawn>();
        var sceneSpawns = UnityEngine.Object.FindObjectsOfType(typeof(Spawn));
        foreach(Spawn spawn in sceneSpawns) {
            if(m_Team == spawn.TeamId) {
                spawnsMap[spawn.Serial] = spawn;
            }
        }

        // With no Mobiles the team stays empty and IsGameOver is true at once.
        if(_Config.Mobiles != null) {
            // spawn units
            foreach(MobileConfig mobileConfig in _Config.Mobiles) {
                Spawn spawn = null;
                // A unit whose Place matches no spawn of this team is logged and skipped; the rest
                // still spawn.
                if(!spawnsMap.TryGetValue(mobileConfig.Place, out spawn)) {
                    Debug.LogError(string.Format("Cant find {0} spawn for {1} team", mobileConfig.Place, m_Team));
                    continue;
                }

                // Every unit is built from the same prefab path under this player's transform, at
                // the spawn's position and rotation.
                Mobile mobile =  Utility.Instantiate<Mobile>(transform, "Mobiles/Prefabs/Human_Male_N1", spawn.transform.position, spawn.transform.rotation);

                mobile.Construct(this, mobileConfig);
                m_UnitsList.Add( mobile );
            }
        }
    }

    public virtual void Initialize()
    {
        m_PrevPosState = Viewer.instance.PosState;

        foreach(Mobile mobile in m_UnitsList) {
            mobile.Initialize();

            // Units start hidden and invisible; BeginAction unhides the acting team's units.
            mobile.IsHidden = true; // hide all on start
            mobile.IsVisible = false;
        }
    }

    //-----------------------------------------------------------

    /// Remove units on exit
    public void LeftTheGame() {
        // Units are destroyed only while the team's result is still None; a team that already won
        // or lost keeps its units.
        if( GameConfig.BattleConfig.Players[m_Team].Result == GameResult.None ) {
            // The loop runs over a copy so it stays valid even if m_UnitsList changes during
            // destruction.
            var unitsList = new List<Mobile>(m_UnitsList);
            foreach(Mobile mob in unitsList) {
                UnityEngine.Object.DestroyImmediate(mob.gameObject);
            }
        }

        Scene.instance.PlayerLeft(this);

        // Taken out in its own turn: the turn ends, as WakeupAction ends a team with no units.
        if(ActionsPool.Current == (Action.IAction)this) {
            ActionsPool.Pop(this);
        }
    }

    #endregion end-of Methods

    #region Messages
    void OnEnable()
    {
        DoEnable();
    }

    void OnDisable()
    {
        DoDisable();
    }
    #endregion end-of Messages

    #region IPlayer interface

    public virtual void BeginAction()
    {
        // Restores the view this team had when its previous turn ended.
        Viewer.instance.Move(m_PrevPosState, true);

        // Set before the EnableMobile calls, because EnableMobile ignores them while m_Enabled is
        // false.
        m_Enabled = true;
        foreach(Mobile mobile in m_UnitsList) {
            if(mobile != null ) {
                EnableMobile(mobile, true);
                mobile.AP = mobile.MaxAP;
                // Each enemy seen by any own unit is added and revealed once, even if several
                // units see it.
                foreach(Mobile unit in mobile.VisibleUnits) {
                    if(!m_EnemyList.Contains(unit)) {
                        m_EnemyList.Add(unit);
                        EnableMobile(unit, true);
                    }
                }
            }
        }
    }
    public virtual void EndAction()
    {
        // The Unity bool check skips destroyed objects; enemies are hidden before the list is
        // cleared, and m_Enabled is cleared only afterwards so these calls still take effect.
        foreach( Mobile mobile in m_EnemyList ) {
            if(mobile) {
                EnableMobile(mobile, false);
            }
        }
        m_EnemyList.Clear();

        foreach( Mobile mobile in m_UnitsList ) {
            if(mobile) {
                EnableMobile(mobile, false);
            }
        }

        m_Enabled = false;

        // The viewer is finished before its position is read, so the saved state is the final one.
        Viewer.instance.Finish();
        m_PrevPosState = Viewer.instance.PosState;
    }
    public virtual void SleepAction()
    {
    }
    public virtual void WakeupAction()
    {
        // A team with no units left removes itself from the pool.
        if(IsGameOver)
        {
            ActionsPool.Pop(this);
        }
    }
    public virtual bool UpdateAction()
    {
        return true;
    }

    //-----------------------------------------------------------

    public virtual void ChangeTurn()
    {
        InnerChangeTurn();
    }

    public virtual void MobileMove(Mobile _Mobile, Vector3 _DstPoint, Vector3 _DstView)
    {
        InnerMobileMove(_Mobile, _DstPoint, _DstView);
    }

    public virtual bool MobileAttack(Mobile _Mobile, Mobile _Target)
    {
        return InnerMobileAttack(_Mobile, _Target);
    }

    public virtual bool MobileUseItem(Mobile _Mobile, Item.Item _Item)
    {
        return InnerMobileUseItem(_Mobile, _Item);
    }

    #endregion IPlayer interface

    //############################################################

    //-----------------------------------------------------------
    // route command methods

    public void InnerChangeTurn()
    {
        // Clears LastMobile and pops this player from ActionsPool, ending its turn.
        LastMobile = null;
        ActionsPool.Pop(this);
    }

    public void InnerMobileMove(Mobile _Mobile, Vector3 _DstPoint, Vector3 _DstView)
    {
        if(IsPlayerUnit(_Mobile) == false ) {
            Debug.LogError("Cant control with non-owned mobile: " + _Mobile.Serial);
            return;
        }

        LastMobile = _Mobile;
        // The move itself runs later as a pushed MobileMove action.
        ActionsPool.Push( new Action.MobileMove(_Mobile, _DstPoint, _DstView) );
    }

    public bool InnerMobileAttack(Mobile _Mobile, Mobile _Target)
    {
        if(IsPlayerUnit(_Mobile) == false ) {
            Debug.LogError("Cant control with non-owned mobile: " + _Mobile.Serial);
            return false;
        }

        // The target must be in m_EnemyList, so an enemy not seen during this turn cannot be
        // attacked.
        if(IsEnemyUnit(_Target) == false) {
            Debug.LogError("Cant attack with non-enemy and non-visible mobile: " + _Target.Serial);
            return false;
        }

        IWeapon weapon = _Mobile.Weapon;
        if(weapon == null) {
            Debug.LogError("Cant attack without weapon");
            return false;
        }

        LastMobile = _Mobile;
        // The result is whatever Fire returns.
        return weapon.Fire(false, _Target);
    }

    public bool InnerMobileUseItem(Mobile _Mobile, Item.Item _Item)
    {
        if(IsPlayerUnit(_Mobile) == false ) {
            Debug.LogError("Cant control with non-owned mobile: " + _Mobile.Serial);
            return false;
        }

        Container backpack = _Mobile.Backpack;
        // Fails when the unit has no backpack or the backpack lacks the item.
        if(backpack == null || backpack.HasItem(_Item) == false) {
            Debug.LogError("Cant use item without backpack or non-owned item: " + _Item.Serial);
            return false;
        }

        LastMobile = _Mobile;
        return _Item.OnUse(_Mobile);
    }

    //############################################################
    // Event handlers

    //-----------------------------------------------------------

    void EventSink_ChangeVisibility( ChangeVisibilityEventArgs _Params )
    {
        if( IsPlayerUnit(_Params.viewer) == false ) {
            return; // Opponent`s mob changes visibility
        }

        // Only a new sighting by an own unit during this team's turn with state true counts: the
        // enemy is listed and revealed, and the seeing unit is stopped.
        if( m_Enabled && _Params.state && !m_EnemyList.Contains(_Params.enemy) ) {
            m_EnemyList.Add(_Params.enemy);
            EnableMobile(_Params.enemy, true);
            _Params.viewer.Stop();
        }
    }

    //-----------------------------------------------------------

    void EventSink_UnitRemoved( UnitDetectorEventArgs _args )
    {
        if( IsPlayerUnit(_args.mobile) ) {
            // Removal drops the unit without a loss check; only UnitDead below reports PlayerLose.
            m_UnitsList.Remove(_args.mobile);
        }
    }

    void EventSink_UnitDead( UnitDeadEventArgs _args )
    {
        if( IsPlayerUnit(_args.mobile) ) {
            m_UnitsList.Remove(_args.mobile);

            if( IsGameOver ) {
                Scene.instance.PlayerLose(this);
            }
        }
    }

    //############################################################

    //-----------------------------------------------------------

    protected virtual void EnableMobile( Mobile _Mobile, bool _Enable )
    {
        // Outside this team's turn the call changes nothing.
        if(m_Enabled) {
            _Mobile.IsHidden = !_Enable;
        }
    }

    /// Returns true if mobile related to player
    protected bool IsPlayerUnit( Mobile _Unit )
    {
        if( _Unit == null ) {
            return false;
        }

        return m_UnitsList.Contains(_Unit);
    }

    /// Returns true if detected mobile is enemy
    protected bool IsEnemyUnit( Mobile _Unit )
    {
        if( _Unit == null ) {
            return false;
        }
        return m_EnemyList.Contains(_Unit);
    }

    //SUBCLASSES CAN USE IT TO REGISTER OR UNREGISTER EVENTS
    protected virtual void DoEnable()
    {
        // Called from OnEnable; DoDisable removes the same handlers, since C# matches delegates by
        // target and method.
        EventSink.ChangeVisibility += new ChangeVisibilityEventHandler(EventSink_ChangeVisibility);
        EventSink.UnitRemoved += new UnitRemovedEventHandler(EventSink_UnitRemoved);
        EventSink.UnitDead += new UnitDeadEventHandler(EventSink_UnitDead);
    }
    protected virtual void DoDisable()
    {
        EventSink.ChangeVisibility -= new ChangeVisibilityEventHandler(EventSink_ChangeVisibility);
        EventSink.UnitRemoved -= new UnitRemovedEventHandler(EventSink_UnitRemoved);
        EventSink.UnitDead -= new UnitDeadEventHandler(EventSink_UnitDead);
    }
}
