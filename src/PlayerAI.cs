/*
 * Runs a computer-controlled team by giving each unit a Brain and letting one brain think at a
 * time. Construct attaches the brains and hands AIEnvironment the units of every other player as
 * enemies. Each BeginAction increments m_TurnStamp. A brain whose stamp is below it has not played
 * yet this turn. StartTurn and ChangeUnit take such brains in list order, and ChangeTurn runs once
 * none is found. When AIDebugConfig is set, the turn also swaps the main camera for the editor and
 * debug views and restores them in EndAction.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using Shared.Scripts.Network;

[AddComponentMenu("Scripts/Common/PlayerAI")]
public class PlayerAI : PlayerBase
{
    /// <summary>
    /// Bumped once per BeginAction; FindNextAliveUnit treats a brain as not yet played while its
    /// stamp is below this value.
    /// </summary>
    int m_TurnStamp = 0;

    /// <summary>
    /// Brain that UpdateAction ticks; null between units, after its unit dies, or when no unit is
    /// left.
    /// </summary>
    IBrain m_CurrentUnit = null;

    /// <summary>
    /// Saved in debug mode by BeginAction, because the mask is then zeroed; EndAction restores it.
    /// </summary>
    int m_CameraCullMask = 0;

    /// <summary>
    /// Each non-null assignment also aims the viewer at that unit's position.
    /// </summary>
    public override Mobile LastMobile {
        get { return base.LastMobile; }
        protected set {
            base.LastMobile = value;
            if(LastMobile != null) {
                Viewer.instance.BestLookAtPoint(LastMobile.Position);
            }
        }
    }

    IBrain CurrentUnit {
        get {
            return m_CurrentUnit;
        }
        // LastMobile is cleared first, so a null brain leaves it null; a non-null brain sets it to
        // its owner, which moves the camera.
        set {
            LastMobile = null;
            m_CurrentUnit = value;
            if( m_CurrentUnit != null )
                LastMobile = m_CurrentUnit.Owner;
        }
    }

    #region IPlayer interface
    public override void Construct(int _Team, PlayerConfig _Config)
    {
        base.Construct(_Team, _Config);

        // prepare brains for units
        foreach( Mobile unit in m_UnitsList ) {
            Brain brain = unit.gameObject.AddComponent<Brain>();
            brain.CreateStates(this);
        }

        // for computers only
        List<GameObject> enemiesList = new List<GameObject>();
        // Collects every Mobile under every IPlayer in the scene except this one; the resulting
        // array replaces AIEnvironment's EnemyList as a whole.
        Component[] players =  Scene.instance.GetComponentsInChildren(typeof(IPlayer));
        for(int n = 0; n < players.Length; n++ ) {
            if(players[n] == this) { // only enemies
                continue;
            }
            Component[] units = players[n].GetComponentsInChildren(typeof(Mobile));
            for(int i = 0; i < units.Length; i++ )
            {
                enemiesList.Add( units[i].gameObject );
            }
        }

        GameObject[] enemiesArray = new GameObject[enemiesList.Count];
        for(int n = 0; n < enemiesList.Count; n++ ) {
            enemiesArray[n] = enemiesList[n];
        }

        AIEnvironment.instance.EnemyList = enemiesArray;
    }

    //-----------------------------------------------------------

    public override void BeginAction()
    {
        if( GameConfig.AIDebugConfig == null ) {
            GUISplash.Instantiate(string.Format("Waiting for {0} team movements", Name), true);
        }

        // The base refills AP and reveals units first; the stamp is then bumped so every brain is
        // behind it before StartTurn picks the first one.
        base.BeginAction();
        ++m_TurnStamp;
        StartTurn();

        if( GameConfig.AIDebugConfig != null ) {
            GameObject editor = GameObject.Find("Editor");
            foreach(Transform t in editor.transform ) {
                t.gameObject.SetActiveRecursively(true);
            }

            m_CameraCullMask = Camera.main.cullingMask;
            Camera.main.cullingMask = 0;
            Camera.main.clearFlags = CameraClearFlags.Nothing;

            if( DebugRenderer.instance != null ) {
                DebugRenderer.instance.m_DebugCamera.gameObject.SetActiveRecursively(true);
            }

            foreach( Mobile unit in m_UnitsList ) {
                unit.IsVisible = true;
            }
        }
    }

    public override void EndAction()
    {
        if( GameConfig.AIDebugConfig == null ) {
            GUISplash.Remove();
        }

        base.EndAction();

        if( GameConfig.AIDebugConfig != null ) {
            GameObject editor = GameObject.Find("Editor");
            foreach(Transform t in editor.transform ) {
                t.gameObject.SetActiveRecursively(false);
            }

            // Restores the mask saved in BeginAction; clear flags are set to Skybox whatever they
            // were before.
            Camera.main.cullingMask = m_CameraCullMask;
            Camera.main.clearFlags = CameraClearFlags.Skybox;

            if( DebugRenderer.instance != null ) {
                DebugRenderer.instance.m_DebugCamera.gameObject.SetActiveRecursively(false);
            }
        }
    }

    public override void SleepAction()
    {
        base.SleepAction();
    }

    public override void WakeupAction()
    {
        // A brain cleared by EventSink_UnitDead is replaced here before the base checks for game
        // over.
        if(CurrentUnit == null) {
            ChangeUnit();
        }

        base.WakeupAction();

        if( GameConfig.AIDebugConfig == null ) {
            // When the game goes on and RevertCamera.Used is clear, the camera aims at the last
            // unit and a RevertCamera action is pushed; otherwise the flag is just cleared.
            if(!IsGameOver
                && !Action.RevertCamera.Used
            ) {
                if(LastMobile != null) {
                    Viewer.instance.BestLookAtPoint(LastMobile.Position);
                }
                ActionsPool.Push(new Action.RevertCamera());
            } else {
                Action.RevertCamera.Used = false;
            }
        }
    }

    public override bool UpdateAction()
    {
        if(CurrentUnit != null) {
            // Only the current brain thinks, driven by the frame time; this override always
            // returns false.
            CurrentUnit.MakeTick(Time.time);
        }

        return false;
    }

    #endregion IPlayer interface

    //############################################################

    //-----------------------------------------------------------

    void EventSink_UnitDead( UnitDeadEventArgs _args )
    {
        // Only the death of the unit now thinking clears the brain; other deaths are left to the
        // base handler.
        if(CurrentUnit != null && _args.mobile == CurrentUnit.Owner) {
            CurrentUnit = null;
        }
    }

    void StartTurn()
    {
        AIEnvironment.instance.UpdateInvisibleCovers();
        CurrentUnit = FindNextAliveUnit();
        if(CurrentUnit != null) {
            CurrentUnit.StartTurn(Time.time);
        } else {
            Debug.Log("AI Lose the game :(");
        }
    }

    //-----------------------------------------------------------

    public void ChangeUnit()
    {
        IBrain prevUnit = CurrentUnit;
        if(prevUnit != null) {
            prevUnit.EndTurn(m_TurnStamp);
        }

        CurrentUnit = FindNextAliveUnit();
        if(CurrentUnit == null) {
            ChangeTurn();
        } else {
            if(CurrentUnit != null) {
                CurrentUnit.StartTurn(Time.time);
            }
        }
    }

    //-----------------------------------------------------------
    /// Find unit without active decision making
    /// If there is no any unit returns null
    IBrain FindNextAliveUnit()
    {
        if(m_UnitsList.Count == 0) {
            return null;
        }

        foreach( Mobile mob in m_UnitsList ) {
            IBrain brain = mob.gameObject.GetComponent( typeof(IBrain) ) as IBrain;//Get component
            if(brain.GetTurnStemp() < m_TurnStamp) {
                return brain;
            }
        }

        return null;
    }

    //-----------------------------------------------------------

    protected override void DoEnable()
    {
        base.DoEnable();
        EventSink.UnitDead += new UnitDeadEventHandler(EventSink_UnitDead);
    }

    protected override void DoDisable()
    {
        base.DoDisable();
        EventSink.UnitDead -= new UnitDeadEventHandler(EventSink_UnitDead);
    }
}
