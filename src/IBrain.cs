/*
 * Contract for a brain that owns a Mobile and runs turns: start, tick, read a turn stamp, end.
 */
using System;
using UnityEngine;

//-----------------------------------------------------------------------------
public interface IBrain 
{
	Mobile  Owner { get; }

	void	StartTurn( Single _Time );    
	void	MakeTick( Single _Time );
	Int32 	GetTurnStemp();
	void	EndTurn( Int32 TurnStemp );
}
