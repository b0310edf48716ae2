/*
 * Contract for a player in a match. Because it extends Action.IAction, a player also takes the
 * begin, end, sleep, wakeup and update calls. It exposes name, team, units, last mobile and
 * game-over state, and is built through Construct with a team and PlayerConfig, then Initialize.
 */
using System;
using System.Collections.Generic;
using Shared.Scripts.Network;

//-----------------------------------------------------------------------------
public interface IPlayer : Action.IAction
{
	bool IsGameOver { get; }
	String Name { get; }
	Int32  Team { get; }
	bool IsInDirMode { get; }
	List<Mobile> Units { get; }
	Mobile LastMobile { get; }

	void Construct( Int32 _Team, PlayerConfig _Config );
	void Initialize();
	void LeftTheGame();
}
