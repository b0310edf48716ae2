/*
 * Waits ten ticks after starting, then sends ChangeUnit up the hierarchy on the eleventh tick,
 * only once, and always returns TICK_STATE_CONTINUE.
 */
using UnityEngine;

public class AIStateIdle : IAIState
{
	public AIStateIdle()
	{
	}
	
	public string GetName()
	{
		return "IdleState";
	}
	
    public bool CreateState(GameObject _Unit, Brain _Brain)
    {
		m_Unit = _Unit;
		return true;
	}
	
	public void StartState(float _Time)
	{
		m_TickCount = 10;
	}

	/// <summary>
	/// Once the counter drops below zero, later ticks return at once, so ChangeUnit is not sent
	/// again until StartState resets it.
	/// </summary>
	public int MakeTick(float _Time)
	{
		if (m_TickCount < 0)
			return Brain.TICK_STATE_CONTINUE;
		m_TickCount--;
		if (m_TickCount < 0)
			m_Unit.SendMessageUpwards("ChangeUnit");
		return Brain.TICK_STATE_CONTINUE;
	}
	
	public void StopState(float _Time)
	{
	}
	
	public void DestroyState()
	{
	}
	
	private GameObject m_Unit;
	private int m_TickCount;
}
