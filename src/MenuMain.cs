/*
 * Drives the main menu with Unity's immediate-mode GUI: each OnGUI pass calls the current page
 * delegate, m_MenuMethod, and then draws the bottom button bar. Pages change through
 * OpenMenuMethod, which hides the panels the next page does not use, waits for the longest of
 * their phases and then lets ContinueMenuMethod swap the delegate and enable the new panels. The
 * menu also fills GameConfig for hotseat, AI and tutorial games, toggles online matchmaking with
 * SearchBattle packets whose acknowledgement sets m_Searching, and reacts to connection and
 * battle-start events subscribed in OnEnable and removed in OnDisable.
 */
using UnityEngine;
using System;
using Network;
using Shared.Scripts.Network;
using LitJson;
using Shared.Scripts.Common;

[AddComponentMenu("Menu/MenuMain")]
public class MenuMain : MonoBehaviour
{
    /// <summary>
    /// Rotated a little every Update as background motion.
    /// </summary>
    public Transform m_Space;
    /// <summary>
    /// Enabled only while the Location page is current; OpenMenuMethod switches it on and off.
    /// </summary>
    public Planet m_Planet;
    public AudioClip m_MenuClick;

    /// <summary>
    /// Page drawn each OnGUI before the button bar; while null, only the bar is drawn.
    /// </summary>
    private System.Action m_MenuMethod;
    /// <summary>
    /// Page waiting for ContinueMenuMethod; m_MenuMethod keeps the old page until then.
    /// </summary>
    private System.Action m_NewMethod;

    public GUISkin m_Skin;

    /// <summary>
    /// Smoother for the bottom bar. It is left out of OpenMenuMethod's list, so page changes never
    /// hide it once OnEnable enables it.
    /// </summary>
    private Smoother m_Buttons    = new Smoother();
    private Smoother m_Hotseat     = new Smoother();
    private Smoother m_Options      = new Smoother();
    private Smoother m_Modes      = new Smoother();
    private Smoother m_Radar      = new Smoother();

    /// <summary>
    /// Mirrors the server's acknowledgement, not the last click; it is also cleared locally when a
    /// battle starts or fails or the connection drops.
    /// </summary>
    private bool   m_Searching;
    /// <summary>
    /// Smoothers to enable when the pending page takes over; null enables none.
    /// </summary>
    private Smoother[] m_AnimsIn;

    //----------------------------------------------------------------------
    static private MenuPage m_StartPage = MenuPage.Main;
    /// <summary>
    /// Read only in Start, so it must be set before this menu starts; being static, it is not tied
    /// to any one instance of the component.
    /// </summary>
    static public MenuPage StartPage
    {
        get { return MenuMain.m_StartPage; }
        set { MenuMain.m_StartPage = value; }
    }
    //----------------------------------------------------------------------
    private void OnEnable()
    {
        // OnDisable removes these with new delegate instances, which works because C# delegate
        // equality compares target and method.
        EventSink.ConnectionState += new ConnectionStateEventHandler(EventSink_ConnectionState);
        EventSink.StartBattleSuccess += new StartBattleSuccessEventHandler(EventSink_StartBattleSuccess);
        EventSink.StartBattleFailed += new StartBattleFailedEventHandler(EventSink_StartBattleFailed);

        // Packets with id 132 go to PacketHandler_SearchBattleAck until OnDisable unregisters the
        // id.
        Network.PacketHandlers.Register(132, 2, new Network.OnPacketReceive(PacketHandler_SearchBattleAck));

        if (SoundManager.instance != null)
        {
            SoundManager.instance.PlayMusic("Music/heroic_quest_1_full", false);
        }

        // Turns on the button bar's smoother, which OnGUI uses for the bar's vertical position.
        m_Buttons.Enable = true;
    }
    //----------------------------------------------------------------------
    private void OnDisable()
    {
        EventSink.ConnectionState -= new ConnectionStateEventHandler(EventSink_ConnectionState);
        EventSink.StartBattleSuccess -= new StartBattleSuccessEventHandler(EventSink_StartBattleSuccess);
        EventSink.StartBattleFailed -= new StartBattleFailedEventHandler(EventSink_StartBattleFailed);

        Network.PacketHandlers.Unregister(132);
        
        if (SoundManager.instance != null)
        {
            SoundManager.instance.StopAllMusic();
        }
    }
    //----------------------------------------------------------------------
    void Start()
    {
        // Main opens Versus through the normal animated switch; Result sets the page at once with
        // no panel animation; any other value leaves no page.
        switch (m_StartPage)
        {
            case MenuPage.Main:
                OpenMenuMethod(MenuMethod_Versus, new Smoother[] { m_Hotseat, m_Modes });
                break;
            case MenuPage.Result:
                m_MenuMethod = MenuMethod_Result;
                break;
        }

        // Also offers to resume an unfinished online battle when the account is online and has one
        // stored.
        CheckContinueBattle();
    }
    //----------------------------------------------------------------------
    void Update()
    {        
        m_Buttons.Update();
        m_Hotseat.Update();
        m_Options.Update();
        m_Modes.Update();
        m_Radar.Update();

        // Scaled by Time.deltaTime so the spin speed does not depend on frame rate.
        m_Space.RotateAround(Vector3.up, 5f / 1000f * Time.deltaTime);
    }
    //----------------------------------------------------------------------
    void OnGUI()
    {		
		// When PrepareGUI reports false, nothing of the menu is drawn this pass.
		if( !GUIManager.instance.PrepareGUI(0) )
			return;

        // All rectangles below, including those of the page drawn by m_MenuMethod, are in the
        // screen space set here until the reset at the end.
        GUIWrapper.setupScreenMatrix();

        if (m_MenuMethod != null)
            m_MenuMethod();
        
        GUIStyle s_Panel = m_Skin.GetStyle("buttons_panel");
        Texture  t_Panel = s_Panel.normal.background;

        // Evulate gets the bar's y fully above the top edge (-201, its own height) and in place
        // (0), so the bar's position follows m_Buttons' state.
        Rect r_Panel = new Rect(0f, m_Buttons.Evulate(-201f, 0f), 554f, 201f);

        GUI.BeginGroup(r_Panel);
        GUI.DrawTexture(new Rect(0f, 0f, 554f, 201f), t_Panel);
        
        // Invisible buttons laid over regions of the panel texture; the artwork provides their
        // look.
        if (GUI.Button(new Rect(0f, 0f, 175f, 108f), GUIContent.none, GUIStyle.none))
        {
            PlayMenuClick();
            OpenMenuMethod(MenuMethod_Versus, new Smoother[] { m_Hotseat, m_Modes });
        }

        if (GUI.Button(new Rect(175f, 0f, 193f, 108f), GUIContent.none, GUIStyle.none))
        {
            PlayMenuClick();

            // Multiplayer needs a logged-in, connected account; sandbox and offline accounts get a
            // message and the page stays as it is.
            if (Account.instance.IsSandbox)
            {
                GUIMessage.Instantiate(400, 200, "You can not play in multiplayer mode, because you must first login.", false);
            }
            else if (Account.instance.IsOffline)
            {
                GUIMessage.Instantiate(400, 200, "You can not play in multiplayer mode, because you are disconnected from the server", false);
            }
            else 
            {
                OpenMenuMethod(MenuMethod_Multiplayer, new Smoother[] { m_Hotseat, m_Radar });
            }
        }

        if (GUI.Button(new Rect(368f, 0f, 153f, 84f), GUIContent.none, GUIStyle.none))
        {
            PlayMenuClick();
            OpenMenuMethod(MenuMethod_Options, new Smoother[] { m_Options });
        }

        GUI.EndGroup();

        GUIWrapper.resetScreenMatrix();
    }
    //----------------------------------------------------------------------
    void MenuMethod_Options()
    {
        GUIStyle s_Panel = m_Skin.GetStyle("options_panel");
        Texture  t_Panel = s_Panel.normal.background;
        
        // Panel textures are drawn at half their pixel size; this one's x runs between one
        // half-width left of the screen and 0.
        Rect r_Panel = new Rect(
            m_Options.Evulate(-t_Panel.width / 2, 0f), 
            GUIWrapper.screenHeight - t_Panel.height / 2, 
            t_Panel.width / 2, t_Panel.height / 2);

        GUI.DrawTexture(r_Panel, t_Panel);

        GUIStyle s_Snd_Panel = m_Skin.GetStyle("sound_panel");
        Texture t_Snd_Panel = s_Snd_Panel.normal.background;

        Rect r_Snd_Panel = new Rect(
            m_Options.Evulate(GUIWrapper.screenWidth, GUIWrapper.screenWidth - t_Snd_Panel.width / 2), 
            GUIWrapper.screenHeight * 0.55f - t_Snd_Panel.height / 2 * 0.5f, 
            t_Snd_Panel.width / 2, t_Snd_Panel.height / 2);

        GUI.BeginGroup(r_Snd_Panel);
        GUI.DrawTexture(new Rect(0f, 0f, r_Snd_Panel.width, r_Snd_Panel.height), t_Snd_Panel);

        // The slider's top value is 0 and its bottom 1, so the value is inverted both ways: thumb
        // at the top reads 0 and sets volume 1.
        SoundManager.instance.SoundVol = 1f - GUI.VerticalSlider(
            new Rect(34f, 97f, 52f, 242f),
            1f - SoundManager.instance.SoundVol, 0f, 1f, GUIStyle.none, m_Skin.verticalSliderThumb);

        SoundManager.instance.MusicVol = 1f - GUI.VerticalSlider(
            new Rect(125f, 97f, 52f, 242f), 
            1f - SoundManager.instance.MusicVol, 0f, 1f, GUIStyle.none, m_Skin.verticalSliderThumb);

        GUI.EndGroup();
    }
    //----------------------------------------------------------------------
    void MenuMethod_Versus()
    {
        GUIStyle s_Panel = m_Skin.GetStyle("hotseat_panel");
        Texture  t_Panel = s_Panel.normal.background;

        Rect r_Panel = new Rect(
            m_Hotseat.Evulate(-t_Panel.width / 2, 0f), 
            GUIWrapper.screenHeight - t_Panel.height / 2, 
            t_Panel.width / 2, t_Panel.height / 2);

        GUI.DrawTexture(r_Panel, t_Panel);

        GUIStyle s_Modes = m_Skin.GetStyle("gametypes_button"); 
        Texture  t_Modes = s_Modes.normal.background;

        Rect r_Modes = new Rect(
            m_Modes.Evulate(GUIWrapper.screenWidth, GUIWrapper.screenWidth - t_Modes.width / 2), 
            GUIWrapper.screenHeight * 0.6f - t_Modes.height / 2 * 0.5f, 
            t_Modes.width / 2, 
            t_Modes.height / 2);

        GUI.BeginGroup(r_Modes);
        GUI.DrawTexture(new Rect(0f, 0f, r_Modes.width, r_Modes.height), t_Modes);

        // Two manual players on one device; the first takes the account login and the second is
        // "friend" when a Connector exists, otherwise "player" and "opponent".
        if (GUI.Button(new Rect(25f, 37f, 355f, 86f), GUIContent.none, GUIStyle.none))
        { 
            PlayMenuClick();
            GameConfig.GameType = GameType.Hotseat;
            // Seed is the millisecond part of the current time, so it ranges from 0 to 999.
            GameConfig.BattleConfig.Seed = DateTime.Now.Millisecond;
            GameConfig.BattleConfig.Players = new PlayerConfig[]
            {
                new PlayerConfig(
                    PlayerType.Manual, 
                    Connector.instance != null ? Account.instance.Login : "player",
                    TeamBuilder.GenerateNewTeam()),

                new PlayerConfig(
                    PlayerType.Manual, 
                    Connector.instance != null ? "friend" : "opponent",
                    TeamBuilder.GenerateNewTeam())
            };

            GameConfig.RandomizeColors();

            // Moves on to the Location page instead of starting the battle here.
            OpenMenuMethod(MenuMethod_Location);
        }

        // Same setup as above, but the second player is the AI opponent.
        if (GUI.Button(new Rect(63f, 152f, 355f, 86f), GUIContent.none, GUIStyle.none))
        { 
            PlayMenuClick();
            GameConfig.GameType = GameType.Hotseat;
            GameConfig.BattleConfig.Seed = DateTime.Now.Millisecond;
            GameConfig.BattleConfig.Players = new PlayerConfig[]
            {
                new PlayerConfig(
                    PlayerType.Manual, 
                    Connector.instance != null ? Account.instance.Login : "player",
                    TeamBuilder.GenerateNewTeam()),

                new PlayerConfig(
                    PlayerType.AI, 
                    "angry bot",
                    TeamBuilder.GenerateNewTeam()),
            };

            GameConfig.RandomizeColors();

            OpenMenuMethod(MenuMethod_Location);
        }

        // Tutorial mode skips the Location page: it picks the level whose Scene is "Tutorial"
        // (index 4 in the current table) and loads at once; FindIndex returns -1 when no level has
        // that scene.
        if (GUI.Button(new Rect(101f, 267f, 355f, 86f), GUIContent.none, GUIStyle.none))
        { 
            PlayMenuClick();
            GameConfig.GameType = GameType.Hotseat;
            GameConfig.BattleConfig.Seed = DateTime.Now.Millisecond;
            GameConfig.BattleConfig.Players = new PlayerConfig[]
            {
                new PlayerConfig(
                    PlayerType.Tutorial, 
                    Connector.instance != null ? Account.instance.Login : "player",
                    TeamBuilder.GenerateTutorialTeam(true)),

                new PlayerConfig(
                    PlayerType.Dummy, 
                    "dummy",
                    TeamBuilder.GenerateTutorialTeam(false))
            };
            GameConfig.RandomizeColors();
            GameConfig.BattleConfig.Level = Array.FindIndex(LevelConfig.Levels, _Level => _Level.Scene == "Tutorial");
            GameManager.instance.LoadLevel();
        }

        // Closes the group opened for the modes panel, so all three buttons are positioned
        // relative to it.
        GUI.EndGroup();
    }
    //----------------------------------------------------------------------
    void MenuMethod_Location()
    {
    }
    //----------------------------------------------------------------------
    void MenuMethod_Result()
    {
        int height = 100;

        foreach (var player in GameConfig.BattleConfig.Players)
        {
            string text = string.Empty;
            switch (player.Result)
            { 
                case GameResult.Win:
                    text = string.Format("{0} was victories!", player.Name);
                    break;

                case GameResult.Lose:
                    text = string.Format("{0} was defeated!", player.Name);
                    break;
            }

			// Arguments are evaluated left to right, so y takes the running height before the
			// increment and the rect height the value after it: the first player gets y 100 and
			// height 140, the second y 140 and height 180. Results other than Win or Lose give an
			// empty label.
			Rect r_Label = new Rect( 
			                        100,
			                        height, 
			                        400,
			                        height += 40);
			
            GUI.Label(r_Label, text);
        }
    }
    //----------------------------------------------------------------------
    void MenuMethod_Multiplayer()
    {
        // Reuses the hotseat panel from the Versus page, so m_Hotseat stays visible when switching
        // between the two.
        GUIStyle s_Panel = m_Skin.GetStyle("hotseat_panel");
        Texture  t_Panel = s_Panel.normal.background;

        Rect r_Panel = new Rect(
            m_Hotseat.Evulate(-t_Panel.width / 2, 0f), 
            GUIWrapper.screenHeight - t_Panel.height / 2, 
            t_Panel.width / 2, t_Panel.height / 2);

        GUI.DrawTexture(r_Panel, t_Panel);

        GUIStyle s_Modes = m_Skin.GetStyle("radar_panel"); 
        Texture  t_Modes = s_Modes.normal.background;

        Rect r_Modes = new Rect(
            m_Radar.Evulate(GUIWrapper.screenWidth, GUIWrapper.screenWidth - t_Modes.width / 2), 
            GUIWrapper.screenHeight * 0.5f - t_Modes.height / 2 * 0.5f, 
            t_Modes.width / 2, t_Modes.height / 2);

        GUI.BeginGroup(r_Modes);
        GUIUtils.StyleToLabel(32f, 39f, m_Skin.GetStyle("radar_back"), 0.5f);

        // The sweep is drawn before the radar panel so the panel texture lies over it; it turns 40
        // degrees for every second of Time.time.
        if (m_Searching)
        {
            GUIStyle s_Area = m_Skin.GetStyle("radar_search_area"); Texture t_Area = s_Area.normal.background;
            Quaternion rotation = Quaternion.AngleAxis(Time.time * 40f, Vector3.forward);
            // The GUI matrix is saved and restored so only the sweep is rotated.
            Matrix4x4 matrix = GUI.matrix;

            // With translation A − R·B, TRS maps point B to A at every angle, so B =
            // (r_Modes.x+19, r_Modes.y+44) stays pinned at A = (r_Modes.x+83, r_Modes.y+95) and
            // the sweep turns around it.
            GUI.matrix *= Matrix4x4.TRS(new Vector3(r_Modes.x + 112f + 19f - 50f + 2f, r_Modes.y + 118f + 44f - 66f - 1f) - rotation * new Vector3(r_Modes.x + 19, r_Modes.y + 44, 0f), rotation, Vector3.one);
            GUI.DrawTexture(new Rect(0f, 0f, t_Area.width / 2, t_Area.height / 2), t_Area);

            GUI.matrix = matrix;
        }

        GUI.DrawTexture(new Rect(0f, 0f, r_Modes.width, r_Modes.height), t_Modes);
                        
        if (m_Searching)
        {
            GUIUtils.StyleToLabel(169f, 99f, m_Skin.GetStyle("radar_search_button"), 0.5f);
            GUIUtils.StyleToLabel(-1f, 167f, m_Skin.GetStyle("radar_red_lamp"), 0.5f);
        }
        else
        {
            GUIUtils.StyleToLabel(89f, 163f, m_Skin.GetStyle("radar_green_lamp"), 0.5f);
        }

        // Reads "Stop" in red while searching and "Start" in blue otherwise, drawn over the button
        // area below.
        GUIUtils.DrawOutline(new Rect(169f, 99f, 141f, 123f), m_Searching ? "Stop" : "Start", 
                            m_Skin.GetStyle("radar_status_label"), Color.black, m_Searching ? Utility.CreateColor(165, 63, 83) : Utility.CreateColor(47, 119, 171), 2f);

        if (GUI.Button(new Rect(169f, 99f, 141f, 123f), GUIContent.none, GUIStyle.none))
        {
            PlayMenuClick();
            // Requests the opposite of the current state; m_Searching changes only when the
            // acknowledgement arrives.
            GameClient.instance.Send(new SearchBattle(!m_Searching));
        }

        GUI.EndGroup();
    }
    //----------------------------------------------------------------------
    private void PacketHandler_SearchBattleAck(PacketReader _pvSrc)
    {
        // The server's reply carries the new searching state.
        m_Searching = _pvSrc.ReadBoolean();
    }
    //----------------------------------------------------------------------
    private void EventSink_StartBattleSuccess(string _gameConfig)
    {
        m_Searching = false;
        GUIWaiting.Remove();

        // Each received player becomes Host when its PlayerId matches this account and Mirror
        // otherwise, before the config replaces GameConfig's and the level loads.
        var battleConfig = JsonMapper.ToObject<BattleConfig>(_gameConfig);
        foreach (var config in battleConfig.Players)
        {
            config.Type = config.PlayerId == Account.instance.Id ? PlayerType.Host : PlayerType.Mirror;
        }

        GameConfig.GameType = GameType.Network;
        GameConfig.BattleConfig = battleConfig;
        GameManager.instance.LoadLevel();
    }
    //----------------------------------------------------------------------
    private void EventSink_StartBattleFailed(byte _error)
    {
        m_Searching = false;
        GUIWaiting.Remove();

        // Only this error shows a message; other codes just clear the search flag and the waiting
        // overlay.
        if (_error == ErrorCodes.NO_BATTLE_TO_CONTINUE)
        {
            GUIMessage.Instantiate(400, 200, "You do not have unfinished games", false);
        }
    }
    //----------------------------------------------------------------------
    private void EventSink_ConnectionState(ConnectionStateEventArgs _args)
    {
        // On disconnect the multiplayer page falls back to Versus and any continue prompt is
        // destroyed; on reconnect the unfinished-battle check runs again.
        if (!_args.Online)
        {
            m_Searching = false;
            if (m_MenuMethod == MenuMethod_Multiplayer)
            {
                OpenMenuMethod(MenuMethod_Versus, new Smoother[] { m_Hotseat, m_Modes });
            }

            if (null != m_Message) DestroyImmediate(m_Message.gameObject);
            GUIWaiting.Remove();
        }
        else
        {
            CheckContinueBattle();
        }
    }
    //----------------------------------------------------------------------
    void StopMatching()
    {
        // The stop request is sent only while searching and online, so leaving the page while
        // offline sends nothing.
        if (m_Searching && Connector.instance != null && Connector.instance.Status == Connector.State.Online)
        {
            GameClient.instance.Send(new SearchBattle(false));
        }
    }
    //----------------------------------------------------------------------
    void OpenMenuMethod(System.Action _Method, Smoother[] _anim_in = null)
    {
        // Leaving the multiplayer page for any other page cancels matchmaking.
        if (m_MenuMethod == MenuMethod_Multiplayer && _Method != MenuMethod_Multiplayer)
        {
            StopMatching();
        }

        if (m_MenuMethod == MenuMethod_Location)
        { 
            m_Planet.Enable = false;
        }

        if (_Method == MenuMethod_Location)
        { 
            m_Planet.Enable = true;
        }

        m_NewMethod = _Method; m_AnimsIn = _anim_in;

        // Every page smoother except m_Buttons; those the next page also uses are removed so they
        // stay enabled, such as m_Hotseat between Versus and Multiplayer.
        var smoothers = new System.Collections.Generic.List<Smoother>();
        smoothers.Add(m_Hotseat);
        smoothers.Add(m_Options);
        smoothers.Add(m_Modes);
        smoothers.Add(m_Radar);

        if (m_AnimsIn != null)
        {
            foreach (var anim in m_AnimsIn)
            {
                if (smoothers.Contains(anim))
                {
                    smoothers.Remove(anim);
                }
            }
        }

        // The switch waits for the largest Phase among the smoothers being disabled; with none
        // having a phase above 0 it happens on the next invoke.
        float maxPhase = 0f;
        foreach (var smoother in smoothers)
        {
            smoother.Enable = false;
            maxPhase = Mathf.Max(maxPhase, smoother.Phase);
        }

        // Cancelling first means rapid clicks keep only the latest page; earlier pending switches
        // never run.
        CancelInvoke("ContinueMenuMethod");
        Invoke("ContinueMenuMethod", maxPhase);
    }
    //----------------------------------------------------------------------
    void ContinueMenuMethod()
    {
        // Only from here does OnGUI draw the new page, and its smoothers are enabled.
        m_MenuMethod = m_NewMethod;
        if (m_AnimsIn != null)
        {
            foreach (var anim in m_AnimsIn)
            {
                anim.Enable = true;
            }
        }
    }
    //----------------------------------------------------------------------
    void PlayMenuClick()
    {
        // Plays at the world origin; skipped when no clip is assigned.
        if (m_MenuClick != null) AudioSource.PlayClipAtPoint(m_MenuClick, Vector3.zero);
    }

    /// <summary>
    /// Continue-battle prompt, kept so a disconnect can destroy it.
    /// </summary>
    private GUIWindow m_Message;

    //----------------------------------------------------------------------
    #region Сontinue game
    private void CheckContinueBattle()
    { 
        // The stored battle id is cleared before asking, so the prompt appears once per stored
        // battle; "Yes" calls ContinueBattle and "No" has no callback.
        if (Account.instance.IsOnline && Account.instance.BattleID.IsValid())
        {
            Account.instance.BattleID = BattleID.INVALID_ID;
            m_Message = GUIMessage.Instantiate(
                400, 200, 
                "You have incomplete online battle. Do you want complete game?", false, 
                new GUIButtonProps("Yes", new GUIDelegate(ContinueBattle)), 
                new GUIButtonProps("No", null));
        }
    }

    private void ContinueBattle()
    {
        // The waiting overlay is removed again by the battle start success or failure handlers.
        GUIWaiting.Instantiate(true);
        GameClient.instance.Send(new Network.ContinueBattle());
    }
    #endregion Сontinue game
    //----------------------------------------------------------------------
    private class SearchBattle : Network.Packet
    {
        /// <summary>
        /// The payload is a single boolean: true starts searching, false stops it.
        /// </summary>
        public SearchBattle(bool _Start)
            : base(1, 2)
        {
            m_Stream.Write(_Start);
        }
    }
    //----------------------------------------------------------------------
}
