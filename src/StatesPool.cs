using System.Collections;
using UnityEngine;

/// <summary>
/// Time-scheduled state queue: states are stored by the time they become active and applied in time
/// order.
/// </summary>
public class StatesPool<T>
{
	public delegate void UpdateState(T _state);
	public delegate void ChangeState(T _state);
	
	private T m_state;
	private UpdateState m_update;
	private ChangeState m_change;
	private float m_time;
	
	private SortedList m_states = new SortedList(new LaterOnTie());
		
	public T state
	{ get { return m_state; } }
	
	public UpdateState updateDelegate
	{
		set { m_update = value; }
	}
	public ChangeState changeDelegate
	{
		set { m_change = value; }
	}
	
	public void begin()
	{ m_time = Time.time; }
	
	public void add(T _state, float _delta)
	{
		// Times build on one another: each add is delta seconds after the previous one, counting
		// from begin or the last set.
		m_time += _delta;
		// States scheduled for the same time are all kept, in the order they were added.
		m_states.Add(m_time, _state);
	}

	public void set(T _state)
	{
		m_time = Time.time;
		m_states.Add(m_time, _state);
	}

	public void set(T _state, float _delta)
	{
		m_time = Time.time + _delta;
		m_states.Add(m_time, _state);
	}

    public void update()
	{
		// Only one due state is applied per call, so states that fall due together take effect
		// over successive frames.
		if(m_states.Count > 0 && (float)m_states.GetKey(0) <= Time.time)
		{
			m_state = (T)m_states.GetByIndex(0);
			m_states.RemoveAt(0);
			
			if(m_change != null)
			{ m_change(m_state); }
		} 
		
		if(m_update != null)
		{ m_update(m_state); }
	}

	/// <summary>
	/// Orders times, a time already in the list before an equal new one, so that no time is a
	/// duplicate key.
	/// </summary>
	private class LaterOnTie : IComparer
	{
		public int Compare(object _x, object _y)
		{
			int order = ((float)_x).CompareTo((float)_y);
			return order != 0 ? order : -1;
		}
	}
}
