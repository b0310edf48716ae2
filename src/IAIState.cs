/*
 * Contract for one AI state: created for a unit GameObject and Brain, started, ticked with the
 * time, stopped, then destroyed.
 */
using System;
using UnityEngine;

public interface IAIState 
{
	String  GetName();

	bool	CreateState( GameObject _Unit, Brain _brain );
	void	StartState( Single _Time );
	Int32   MakeTick( Single _Time );
	void	StopState( Single _Time );
	void	DestroyState();
}
