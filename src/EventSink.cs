/*
 * Keeps the game's static events in two groups and raises each through a matching Invoke method,
 * which calls the event only when it has listeners, so raising an event that nobody listens to
 * does nothing. Listeners subscribe with += on the events themselves. Reset sets the seven unit
 * and visibility events to null, dropping all their listeners at once, while the ten connection
 * and account events keep theirs. So a listener of a unit event must subscribe again after each
 * Reset to keep hearing it.
 */
using System;
using Shared.Scripts.Common;

/// <summary>
/// The game's static events: the network layer, the units and the menus raise them through the
/// Invoke methods, and anyone may listen.
/// </summary>
public static class EventSink
{
	// Connection and account: they outlive a level.
	public static event ConnectionSuccessEventHandler ConnectionSuccess;
	public static event ConnectionFailedEventHandler ConnectionFailed;
	public static event ConnectionStateEventHandler ConnectionState;
	public static event DisconnectedFromServerEventHandler DisconnectedFromServer;
	public static event ConnectedFromOtherDeviceEventHandler ConnectedFromOtherDevice;
	/// <summary>
	/// The event names differ from their delegate types here: AccountLoginSuccess uses the
	/// acknowledge handler and AccountLoginFailed the reject handler.
	/// </summary>
	public static event AccountLoginAcknowledgeEventHandler AccountLoginSuccess;
	public static event AccountLoginRejectEventHandler AccountLoginFailed;
	public static event StartBattleSuccessEventHandler StartBattleSuccess;
	public static event StartBattleFailedEventHandler StartBattleFailed;
	public static event WaitingOtherPlayersEventHandler WaitingOtherPlayers;

	// Units and visibility: they belong to one level.
	public static event UnitAddedEventHandler UnitAdded;
	public static event UnitRemovedEventHandler UnitRemoved;
	public static event UnitMovedEventHandler UnitMoved;
	public static event UnitDeadEventHandler UnitDead;
	public static event UnitHPChangedEventHandler UnitHPChanged;
	public static event ChangeVisibilityEventHandler ChangeVisibility;
	public static event ReactionEventHandler Reaction;

	/// <summary>
	/// Forgets the listeners of the last level's units; the connection and account listeners stay.
	/// </summary>
	public static void Reset()
	{
		// Only the declaring class may assign null to an event, which is why the clearing lives
		// here; it removes every subscriber of each event, not just one.
		UnitAdded = null;
		UnitRemoved = null;
		UnitMoved = null;
		UnitDead = null;
		UnitHPChanged = null;
		ChangeVisibility = null;
		Reaction = null;
	}

	/// <summary>
	/// Each Invoke method passes its arguments unchanged to every listener, synchronously on the
	/// caller's thread and in subscription order.
	/// </summary>
	public static void InvokeConnectionSuccess() { if(ConnectionSuccess != null) ConnectionSuccess(); }
	public static void InvokeConnectionFailed() { if(ConnectionFailed != null) ConnectionFailed(); }
	public static void InvokeConnectionState(ConnectionStateEventArgs _Args) { if(ConnectionState != null) ConnectionState(_Args); }
	public static void InvokeDisconnectedFromServer() { if(DisconnectedFromServer != null) DisconnectedFromServer(); }
	public static void InvokeConnectedFromOtherDevice() { if(ConnectedFromOtherDevice != null) ConnectedFromOtherDevice(); }
	public static void InvokeAccountLoginSuccess(Int32 _Id, BattleID _BattleID) { if(AccountLoginSuccess != null) AccountLoginSuccess(_Id, _BattleID); }
	public static void InvokeAccountLoginFailed(ALRReason _Reason) { if(AccountLoginFailed != null) AccountLoginFailed(_Reason); }
	public static void InvokeStartBattleSuccess(String _GameConfig) { if(StartBattleSuccess != null) StartBattleSuccess(_GameConfig); }
	/// <summary>
	/// Listeners get the failure only as a raw byte code, passed through as is.
	/// </summary>
	public static void InvokeStartBattleFailed(Byte _Error) { if(StartBattleFailed != null) StartBattleFailed(_Error); }
	public static void InvokeWaitingOtherPlayers(Int32 _Seconds) { if(WaitingOtherPlayers != null) WaitingOtherPlayers(_Seconds); }

	public static void InvokeUnitAdded(UnitDetectorEventArgs _Args) { if(UnitAdded != null) UnitAdded(_Args); }
	public static void InvokeUnitRemoved(UnitDetectorEventArgs _Args) { if(UnitRemoved != null) UnitRemoved(_Args); }
	public static void InvokeUnitMoved(UnitDetectorEventArgs _Args) { if(UnitMoved != null) UnitMoved(_Args); }
	public static void InvokeUnitDead(UnitDeadEventArgs _Args) { if(UnitDead != null) UnitDead(_Args); }
	public static void InvokeUnitHPChanged(UnitHPChangedEventArgs _Args) { if(UnitHPChanged != null) UnitHPChanged(_Args); }
	public static void InvokeChangeVisibility(ChangeVisibilityEventArgs _Args) { if(ChangeVisibility != null) ChangeVisibility(_Args); }
	/// <summary>
	/// Reaction hands listeners the target unit itself, not an event-args object like the other
	/// unit events.
	/// </summary>
	public static void InvokeReaction(Mobile _Target) { if(Reaction != null) Reaction(_Target); }
}
