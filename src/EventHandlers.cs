/*
 * Shared delegate signatures and enums used across the game. The delegates cover account login
 * acknowledge and reject, battle search, connection state and failures, battle start, waiting on
 * other players, and unit added, moved, removed, dead or HP-changed events. Each delegate carries
 * an event-args object, a single value, or nothing. The enums list login-reject reasons, animation
 * states, bullet kinds, game types and menu pages.
 */
using System;
using Shared.Scripts.Common;

public delegate void AccountLoginAcknowledgeEventHandler( Int32 _id, BattleID _battleID );

public enum ALRReason : Byte
{
	/// <summary>
	/// InUse through InvalidVersion count up from 1 to 6. Idle and BadComm are pinned at the top of
	/// the Byte range, 254 and 255, apart from that sequence.
	/// </summary>
	Invalid = 0,
	InUse,
	Blocked,
	BadPass,
	BadName,
	BadMail,
    InvalidVersion,
	Idle	= 254,
	BadComm	= 255,
};

public delegate void AccountLoginRejectEventHandler( ALRReason _reason );

public delegate void BattleSearchAcknowledgeEventHandler( Boolean _result );

public enum AnimState
{
	Fire,
	Death,
	Ready,
	Return,
}

public enum BulletType
{
	Penetrating,
	Explosion,
}

public enum GameType : Int32
{
    Unknown = 0,
	Hotseat,
	Network,
}

public delegate void ChangeVisibilityEventHandler( ChangeVisibilityEventArgs _args );
public delegate void ConnectedFromOtherDeviceEventHandler();
public delegate void ConnectionFailedEventHandler();
public delegate void ConnectionStateEventHandler( ConnectionStateEventArgs _args );
public delegate void ConnectionSuccessEventHandler();
public delegate void DisconnectedFromServerEventHandler();
public delegate void GUIDelegate();
public delegate void ReactionEventHandler( Mobile _target );
public delegate void StartBattleFailedEventHandler( Byte _error );
public delegate void StartBattleSuccessEventHandler( String _gameConfig );
public delegate void UnitAddedEventHandler( UnitDetectorEventArgs _args );
public delegate void UnitDeadEventHandler( UnitDeadEventArgs _args );
public delegate void UnitHPChangedEventHandler( UnitHPChangedEventArgs _args );
public delegate void UnitMovedEventHandler( UnitDetectorEventArgs _args );
public delegate void UnitRemovedEventHandler( UnitDetectorEventArgs _args );
public delegate void WaitingOtherPlayersEventHandler( Int32 _Seconds );

public enum MenuPage : int
{
    Main,
    Result,
}
