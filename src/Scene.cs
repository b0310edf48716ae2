/*
 * Runs a battle as an action on ActionsPool. Start builds one player object per configured player.
 * Then it pushes itself, and BeginAction pushes the current player. When this action is woken,
 * WakeupAction passes the turn to the next player still in the game, or opens the main menu if
 * none is left. Results go into GameConfig.BattleConfig.Players through UpdatePlayerResult and
 * CheckGameResult, which decide the last undecided player and add a GameOver action. Network
 * events show or clear a waiting dialog, and the battle is timed as an analytics event from Start
 * to OnDestroy.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Shared.Scripts.Network;

[AddComponentMenu("Scripts/Common/Scene")]
public class Scene : MonoBehaviour, Action.IAction
{
	public static Scene instance;

	void Awake()
	{
		instance = this;
	}

	private List<IPlayer> m_Players = new List<IPlayer>();
	/// <summary>
	/// Index into m_Players of the player whose turn it is. It is set to -1 when no player can
	/// move.
	/// </summary>
	private int m_PlayerId = 0;
	/// <summary>
	/// Seeded from the battle config, so every client with the same seed gets the same RandomValue
	/// sequence.
	/// </summary>
	private System.Random m_Random;

	/// <summary>
	/// Set by CheckGameResult once every player has a result. After that, network events no longer
	/// show dialogs.
	/// </summary>
	private bool m_Finished;
	
	private GUIWindow m_Waiting;

	public float RandomValue { get { return (float)m_Random.NextDouble(); } }
	public bool IsGameOver
	{
		get
		{
			foreach(PlayerConfig Player in GameConfig.BattleConfig.Players)
			{
				if(Player.Result == GameResult.Win)
				{ return true; }
			}
			return false;
		}
	}
	public bool IsFinished { get { return m_Finished; } }
	/// <summary>
	/// Count of PlayerManual instances created in Start.
	/// </summary>
	public int ManualsQty { get; private set; }
	public List<IPlayer> Players { get { return m_Players; } }
	public IPlayer CurrentPlayer
	{
		get
		{
			if(null == m_Players)
			{ return null; }
			
			if(m_PlayerId >= 0 && m_PlayerId < m_Players.Count)
			{ return m_Players[m_PlayerId]; }
			
			return null;
		}
	}
	
	void Start()
	{
		EventSink.ConnectionState += new ConnectionStateEventHandler(EventSink_ConnectionState);
		EventSink.WaitingOtherPlayers += new WaitingOtherPlayersEventHandler(EventSink_WaitingOtherPlayers);
		
		// Without configured players, Start subscribes to events but creates no players and never
		// pushes this action.
		if(null == GameConfig.BattleConfig.Players)
		{ return; }
		
		BeginTimedEvent();
		if(null != Connector.instance)
		{ Connector.instance.AliveTimeout = 5.0f; }
		
		m_Random = new System.Random(GameConfig.BattleConfig.Seed);
		
		ManualsQty = 0;
		for(int i = 0; i < GameConfig.BattleConfig.Players.Length; i++)
		{ m_Players.Add(CreatePlayer(i, GameConfig.BattleConfig.Players[i])); }

		// All players are constructed before any is initialized.
		for(int i = 0; i < m_Players.Count; i++)
		{ m_Players[i].Initialize(); }
		
		ActionsPool.Push(this);
		
		MenuLoading.Remove();
		
		// Asks the server for commands after the current command ID, so a network battle starts
		// from the server's log.
		if(GameConfig.GameType == GameType.Network)
		{ GameClient.instance.Send(new Network.CommandLogRequest(Command.Buffer.CommandID)); }
	}

	void OnDestroy()
	{
		EndTimedEvent();
		// Removes the handlers before the scene object goes away.
		EventSink.ConnectionState -= new ConnectionStateEventHandler(EventSink_ConnectionState);
		EventSink.WaitingOtherPlayers -= new WaitingOtherPlayersEventHandler(EventSink_WaitingOtherPlayers);
		
		if(GameConfig.GameType == GameType.Network)
		{
			GameClient.instance.Send(new Network.BattleClose());
		}
	}
	void BeginTimedEvent()
	{
		// In network games, only the client whose account is player 0 records the timed event, so
		// each battle is counted once.
		if(GameConfig.BattleConfig.Players.Length <= 0)
		{ return; }
		
		if(GameConfig.GameType == GameType.Network && GameConfig.BattleConfig.Players[0].PlayerId != Account.instance.Id)
		{ return; }
		
		Flurry.beginTimedEvent("Battle", GetEventParams());
	}
	void EndTimedEvent()
	{
		if(null == GameConfig.BattleConfig.Players || GameConfig.BattleConfig.Players.Length <= 0)
		{ return; }
		
		if(GameConfig.GameType == GameType.Network)
		{
			if(GameConfig.BattleConfig.Players[0].PlayerId != Account.instance.Id)
			{ return; }
		}
		else if(GameConfig.GameType == GameType.Hotseat && IsFinished && GameConfig.BattleConfig.Players[1].Type == PlayerType.AI)
		{
			bool Winner = (GameConfig.BattleConfig.Players[1].Result == GameResult.Win);
			// Losses for each side are its configured mobiles minus its surviving units. For
			// example, 6 configured with 2 left gives 4.
			int Deads = GameConfig.BattleConfig.Players[1].Mobiles.Length - m_Players[1].Units.Count;
			int Kills = GameConfig.BattleConfig.Players[0].Mobiles.Length - m_Players[0].Units.Count ;
			
			Dictionary<string, string> pars = new Dictionary<string, string>();
			pars.Add("Winner", Winner.ToString());
			pars.Add("Deads", Deads.ToString());
			pars.Add("Kills", Kills.ToString());
			Flurry.logEvent("Bot", pars);
			
			Debug.Log("Bot Winner: " + Winner.ToString());
			Debug.Log("Bot Deads: " + Deads.ToString());
			Debug.Log("Bot Kills: " + Kills.ToString());
		}
		
		// Ends the timed event with the same parameter set, now including the final Finished flag.
		Flurry.endTimedEvent("Battle", GetEventParams());
	}
	
	void EventSink_WaitingOtherPlayers(Int32 _seconds)
	{
		if(GameConfig.GameType != GameType.Network)
		{ return; }
		
		if(m_Finished)
		{ return; }
		
		if(null != m_Waiting)
		{ DestroyImmediate(m_Waiting); }
		
		// A negative value only removes the existing dialog, and a non-negative one shows a
		// countdown.
		if(_seconds >= 0)
		{ m_Waiting = GUITimer.Instantiate(400, 200, "Waiting players: {0} sec", true, _seconds); }
	}
	void EventSink_ConnectionState(ConnectionStateEventArgs _params)
	{
		if(GameConfig.GameType != GameType.Network)
		{ return; }
		
		if(m_Finished)
		{ return; }
		
		if(null != m_Waiting)
		{ DestroyImmediate(m_Waiting); }
		
		// When the connection returns, the battle resumes by requesting the command log only if
		// the account is still in this battle. Otherwise the menu opens.
		if(!_params.Online)
		{ m_Waiting = GUIMessage.Instantiate(400, 200, "You was disconnected from server. Waiting connection ...", true, LoadMainMenu); }
		else if(GameConfig.BattleConfig.BattleId.Equals(Account.instance.BattleID))
		{ GameClient.instance.Send(new Network.CommandLogRequest(Command.Buffer.CommandID)); }
		else
		{ LoadMainMenu(); }
	}

	public void BeginAction()
	{ ActionsPool.Push(m_Players[m_PlayerId]);	}
	public void EndAction() {}
	public void SleepAction() {}
	public void WakeupAction()
	{
		// Called when this action resumes. It advances the turn to the next player who is not out
		// of the game.
		m_PlayerId = GetNextPlayerId();
		
		if(m_PlayerId != -1)
		{ ActionsPool.Push(m_Players[m_PlayerId]); }
		else
		{ LoadMainMenu(); }
	}
	public bool UpdateAction()
	{
		return true;
	}

	public void PlayerLeft(IPlayer _player)
	{ UpdatePlayerResult(_player, GameResult.Lose); }
	public void PlayerLose(IPlayer _player)
	{ UpdatePlayerResult(_player, GameResult.Lose); }
	
	int GetNextPlayerId()
	{
		for(int i = 0; i < m_Players.Count; i++)
		{
			// Searches cyclically from the player after the current one, ending with the current
			// one. For example, with 3 players and current 2, it checks 0, 1 and then 2.
			int Index = (m_PlayerId + 1 + i) % m_Players.Count;
			
			if(!m_Players[Index].IsGameOver)
			{ return Index; }
		}
		return -1;
	}

	IPlayer CreatePlayer(int _Index, PlayerConfig _Config)
	{
		IPlayer Player = CreatePlayerByType(_Config.Type);
		Player.Construct(_Index, _Config);
		
		// ManualsQty counts only PlayerManual, not host or mirror players.
		if(Player is PlayerManual)
		{ ManualsQty++; }
		
		return Player;
	}
	IPlayer CreatePlayerByType(PlayerType _Type)
	{
		switch(_Type)
		{
		case PlayerType.Manual:
			return Utility.CreateObject<PlayerManual>(transform, "Player");
		
		case PlayerType.Host:
			return Utility.CreateObject<PlayerHost>(transform, "Player");
		
		case PlayerType.Mirror:
			return Utility.CreateObject<PlayerMirror>(transform, "Player");
		
		case PlayerType.AI:
			return Utility.CreateObject<PlayerAI>(transform, "Player");
		
		case PlayerType.Tutorial:
			return Utility.CreateObject<PlayerTutorial>(transform, "Player");
		
		case PlayerType.Dummy:
			return Utility.CreateObject<PlayerDummy>(transform, "Player");
		}
		// An unlisted PlayerType yields null, which CreatePlayer then dereferences.
		return null;
	}
	
	void UpdatePlayerResult(IPlayer _player, GameResult _Result)
	{
		// A result is written only once. A later Win or Lose for the same team leaves the first
		// result in place, but the game state is still rechecked.
		if(GameConfig.BattleConfig.Players[_player.Team].Result == GameResult.None)
		{
			GameConfig.BattleConfig.Players[_player.Team].Result = _Result;
			
			// In network games, only the local manual player's result is reported to the server.
			if(GameConfig.GameType == GameType.Network && _player is PlayerManual)
			{ GameClient.instance.Send(new Network.BattleResult(_Result == GameResult.Win)); }
		}
		
		CheckGameResult();
	}
	void CheckGameResult()
	{
		int PlayerIndex = -1;
		
		for(int i = 0; i < GameConfig.BattleConfig.Players.Length; i++)
		{
			if(GameConfig.BattleConfig.Players[i].Result == GameResult.None)
			{
				// Two or more undecided players mean the battle goes on.
				if(PlayerIndex != -1)
				{ return; }
				
				PlayerIndex = i;
			}
		}

		// No undecided player is left, so the battle is over.
		if(PlayerIndex == -1)
		{
			m_Finished = true;
			ActionsPool.Add(new Action.GameOver());
		}
		else
		{
			PlayerConfig _WinPlayer = null;
			
			foreach(PlayerConfig Player in GameConfig.BattleConfig.Players)
			{
				if(Player.Result == GameResult.Win)
				{
					_WinPlayer = Player;
					break;
				}
			}
			
			// With exactly one undecided player, that player loses if someone has already won and
			// wins otherwise. The recursive call then finds nobody undecided and finishes the
			// game.
			if(null != _WinPlayer)
			{
				UpdatePlayerResult(m_Players[PlayerIndex], GameResult.Lose);
			}
			else
			{ UpdatePlayerResult(m_Players[PlayerIndex], GameResult.Win); }
		}
	}

	string GameResultToMessageTo(IPlayer _player, GameResult _Result)
	{
		PlayerConfig config = GameConfig.BattleConfig.Players[_player.Team];

		switch(_Result)
		{
		case GameResult.Lose:
			// The player's colour is written in hex between # markers before the name.
			return string.Format("#{0}{1}#! was defeated!", config.Color.ToString("X"), config.Name);
		case GameResult.Win:
			return string.Format("#{0}{1}#! was victories!", config.Color.ToString("X"), config.Name);
			
		default:
			return string.Empty;
		}
	}

	void LoadMainMenu()
	{ GameManager.instance.LoadMenu(MenuPage.Main); }
	
	Dictionary<string, string> GetEventParams()
	{
	    Dictionary<string, string> localDictionary = new Dictionary<string, string>();
		
		localDictionary["Level"] = GameConfig.BattleConfig.Level.ToString();
		localDictionary["Type"] = GameConfig.GameType.ToString();
		
		string players = string.Empty;
		
		foreach(PlayerConfig config in GameConfig.BattleConfig.Players)
		{
			// Builds a code of one letter per player, for example "MA" for a manual player against
			// AI. Tutorial and dummy players add nothing.
			if(config.Type == PlayerType.Manual || config.Type == PlayerType.Host || config.Type == PlayerType.Mirror)
			{ players += "M"; }
			else if(config.Type == PlayerType.AI)
			{ players += "A"; }
		}
		
		localDictionary["Players"] = players;
		
		localDictionary["Finished"] = IsFinished.ToString();
		
		return localDictionary;
	}
}
