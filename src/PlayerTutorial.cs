/*
 * Runs a scripted tutorial on top of manual play by stepping m_Stage through a fixed sequence of
 * dialogs. Stages advance from dialog OK callbacks, from the overridden splash tap, screen tap,
 * turn and view buttons, from WakeupAction, and from Update polling unit AP and the viewer state.
 * Tutorial arrows on GUIScreen point at the control each stage describes. The last stage clears
 * the other player's units and reports that player lost.
 */
using UnityEngine;

[AddComponentMenu("Scripts/Common/PlayerTutorial")]
public class PlayerTutorial : PlayerManual
{
    delegate void NextStageDelegate();
    /// <summary>
    /// Armed in OnStage2Next, so that the next tap that selects a unit runs EquipStageBegin once.
    /// </summary>
    NextStageDelegate m_EquipStageBegin = null;
    /// <summary>
    /// Invalid is the starting value, before the first splash tap.
    /// </summary>
    TutorialStage m_Stage = TutorialStage.Invalid;

    //---------------------------------------------------------------------------
    public override void WakeupAction()
    {
        base.WakeupAction();

        switch (m_Stage)
        {
            // Stage13 is reached when the combat dialog is confirmed; the next wakeup explains AP
            // use and leads to the final dialog.
            case TutorialStage.Stage13:
                {
                    m_Stage = TutorialStage.Stage14;
                    GUITutorial.Instantiate("Firing uses your action points and this differs based on weapon used. To regain action points, end your turn or use an item.", new GUIButtonProps[] { new GUIButtonProps("OK", OnStage14Next) }, false);
                    break;
                }
        }
    }
    //---------------------------------------------------------------------------
    public override void BeginAction()
    {
        base.BeginAction();
    }
    //---------------------------------------------------------------------------
    public override void Button_Turn()
    {
        switch (m_Stage)
        {
            // At Stage7 the turn button shows an explanation instead of ending the turn;
            // ChangeTurn waits for its OK in OnStage7Next.
            case TutorialStage.Stage7:
                GUITutorial.Instantiate("Ending a turn allows your opponent to move. Unless you can spot the enemy, you can't see their actions.", new GUIButtonProps[] { new GUIButtonProps("OK", OnStage7Next) }, false);
                m_Stage = TutorialStage.Stage8;
                GUIScreen.instance.TutorialArrows.Clear();
                break;

            default:
                ChangeTurn();
                break;
        }
    }

    //-----------------------------------------------------------------------
    public override void Splash_Tap()
    {
        base.Splash_Tap();
        // Selection is cleared on every splash tap, so Screen_Tap can detect the first unit the
        // player selects.
        ClearSelection();

        switch( m_Stage )
        {
            // The first splash tap starts the tutorial; at Stage8 the splash of the next turn
            // introduces the view button.
            case TutorialStage.Invalid:
                {
                    GUITutorial.Instantiate("Listen up, cadet. The first step of becoming an officer is knowing your squad.", new GUIButtonProps[] { new GUIButtonProps("OK", OnStage1Next) }, true);
                    m_Stage = TutorialStage.Stage1;
                }
                break;
            case TutorialStage.Stage8:
                GUITutorial.Instantiate("You can change your view by tapping the \"Eye\" icon here. It can help get a better view of the battlezone.", new GUIButtonProps[] { new GUIButtonProps("OK", OnStage9Next) }, true);
                m_Stage = TutorialStage.Stage9;
                GUIScreen.instance.TutorialArrows.Add(new AnimatedArrowDesc(new Rect(890, 500, 50, 50), "tutorial_arrow", true));
            break;
        }
    }

    //---------------------------------------------------------------------------
    void OnStage1Next()
    {
        GUITutorial.Instantiate("Tap on your soldier and you'll see his equipment on the bottom. " +
            "The first is their weapon, the middle is their armor type, and the last is their usable item.", new GUIButtonProps[] { new GUIButtonProps("OK", OnStage2Next) }, false);
        m_Stage = TutorialStage.Stage2;
    }
    //---------------------------------------------------------------------------
    void OnStage2Next()
    {
        // The equipment stage starts on the first unit selection rather than right away.
        m_EquipStageBegin = EquipStageBegin;
        m_Stage = TutorialStage.Stage3;
    }
    //---------------------------------------------------------------------------
    void OnStage7Next()
    {
        m_Stage = TutorialStage.Stage8;
        ChangeTurn();
    }
    //---------------------------------------------------------------------------
    void OnStage14Next()
    {
        m_Stage = TutorialStage.Stage16;
        GUITutorial.Instantiate("You've completed officer training! Now prove yourself on the field against friends and foes alike!", new GUIButtonProps[] { new GUIButtonProps("OK", OnStage16Next) }, false);
    }
    //---------------------------------------------------------------------------
    void OnStage16Next()
    {
        // The other player's units are emptied before it is reported lost, then the turn is handed
        // over.
        GetDummyPlayer().Units.Clear();
        Scene.instance.PlayerLose(GetDummyPlayer());
        ChangeTurn();
    }

    //---------------------------------------------------------------------------
    void OnStage9Next()
    {
        m_Stage = TutorialStage.Stage10;
    }
    //---------------------------------------------------------------------------
    void EquipStageBegin()
    {
        GUIScreen.instance.TutorialArrows.Add(new AnimatedArrowDesc(new Rect(520, 630, 50, 50), "tutorial_arrow_left", false));
        GUIScreen.instance.TutorialArrows.Add(new AnimatedArrowDesc(new Rect(520, 700, 50, 50), "tutorial_arrow_left", false));
        GUIScreen.instance.TutorialArrows.Add(new AnimatedArrowDesc(new Rect(660, 448, 100, 100), "tutorial_arrow", true));
        m_EquipStageBegin = null;
        // OnStage4Next is called by name after 4 seconds through MonoBehaviour.Invoke.
        Invoke("OnStage4Next", 4);
        m_Stage = TutorialStage.Stage4;

    }
    //---------------------------------------------------------------------------
    void OnStage4Next()
    {
        // Places an enemy selector on a fixed cell and removes the equipment arrows before the
        // movement dialog.
        Grid.AddEnemySelector(new CellID(6, -5));
        GUIScreen.instance.TutorialArrows.Clear();
        GUITutorial.Instantiate("Now its time to move your soldier. Tap on the highlighted area to move to that spot. " +
            "Tapping an arrow chooses direction to face. The red X in the center cancels movement.", new GUIButtonProps[] { new GUIButtonProps("OK", OnStage5Next) }, false);
        m_Stage = TutorialStage.Stage5;
    }
    //---------------------------------------------------------------------------
    void OnStage5Next()
    {
        m_Stage = TutorialStage.Stage6;
    }
    //---------------------------------------------------------------------------
    void OnStage6Next()
    {
        m_Stage = TutorialStage.Stage7;
    }
    //---------------------------------------------------------------------------
    void OnStage12Next()
    {
        m_Stage = TutorialStage.Stage13;
    }

    //---------------------------------------------------------------------------
    public override void Screen_Tap(Vector2 _MousePos)
    {
        // The selection is sampled before the tap, so the equipment stage starts only when a tap
        // changes the selection from none to a unit.
        Mobile mobile = SelectedMobile;
        base.Screen_Tap(_MousePos);

        if (mobile == null && SelectedMobile != null && m_EquipStageBegin != null)
            m_EquipStageBegin();
    }
    //---------------------------------------------------------------------------
    public override void Button_View(Viewer.ChangeType _Type)
    {
        base.Button_View(_Type);

        switch (m_Stage)
        {
            case TutorialStage.Stage10:
                m_Stage = TutorialStage.Stage11;
                GUIScreen.instance.TutorialArrows.Clear();
                break;
        }
    }
    //---------------------------------------------------------------------------
    void Update()
    {
        // Polled every frame; only Stage6 and Stage11 wait on game state rather than on a dialog
        // or button.
        switch (m_Stage)
        {
            case TutorialStage.Stage6:
                // Once the first unit has no AP left and has stopped moving, the end-turn step
                // begins with an arrow.
                if (m_UnitsList[0].AP == 0 && !m_UnitsList[0].IsMoving)
                {
                    m_Stage = TutorialStage.Stage7;
                    GUITutorial.Instantiate("This soldier has used his action points for this turn as indicated at the top of the screen. Now it is time to end your turn. Tap the V in the bottom right corner.", new GUIButtonProps[] { new GUIButtonProps("OK", OnStage6Next) }, false);
                    GUIScreen.instance.TutorialArrows.Add(new AnimatedArrowDesc(new Rect(953, 645, 50, 50), "tutorial_arrow", true));
                }
                break;
            case TutorialStage.Stage11:
                // Waits for the viewer to reach Free state after the view change, then places the
                // other player's first unit and calls NotifyMoved. It then selects the first own
                // unit and looks at it immediately before showing the combat dialog.
                if (Viewer.instance.State == Viewer.StateMode.Free)
                {
                    m_Stage = TutorialStage.Stage12;

                    Mobile mobile = GetDummyPlayer().Units[0];
                    mobile.transform.position = new Vector3(19, 0, -9);
                    mobile.transform.rotation = Quaternion.Euler(0, 270, 0);
                    mobile.NotifyMoved();

                    TrySelectUnit(Units[0], true, true);

                    GUITutorial.Instantiate("Now its time for combat training. The Dummy ahead is your enemy. A target is in range when a red circle appears beneath them. Tap on the Dummy to open fire.", new GUIButtonProps[] { new GUIButtonProps("OK", OnStage12Next) }, false);
                }
                break;
        }
    }

    private PlayerBase GetDummyPlayer()
    {
        // Returns the first scene player other than this one, or null if there is none.
        foreach (PlayerBase player in Scene.instance.Players)
        {
            if (player != this)
                return player;
        }

        return null;
    }
}
