/*
 * Runs a unit's attack phase as a Brain state, one MakeTick at a time. It fires at the brain's
 * target while AP allows and uses adrenaline when AP runs short. After at least one shot it may
 * retreat to a hidden cell through AIEnvironment. While the state exists, it also listens for
 * damage to its own unit so an attacker can become the target.
 */
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("Scripts/AI/AIStateAttack")]
public class AIStateAttack : MonoBehaviour, IAIState
{
	public const int ATTACK_NO_TARGET = 0;
	public const int ATTACK_TURN_FINISHED = 1;
	public const int ATTACK_KILLED = 2;
	
	public AIStateAttack()
	{
	}
	
	public PlayerAI Player { set { m_Player = value; } }
	
	public string GetName()
	{
		return "AttackState";
	}
	
    /// <summary>
    /// Subscribes to HP changes before checking components, so DestroyState must still be called to
    /// unsubscribe even when this returns false.
    /// </summary>
    public bool CreateState(GameObject _Unit, Brain _Brain)
    {
		EventSink.UnitHPChanged += EventSink_UnitHPChanged;
		
        m_Mobile = _Unit.GetComponent(typeof(Mobile)) as Mobile;
		if (m_Mobile == null)
			Debug.Log("Cant find Stats while constructing ai state " + GetName());
        m_Weapon = m_Mobile == null ? null : m_Mobile.Weapon;
		if (m_Weapon == null)
			Debug.Log("Cant find Weapon while constructing ai state " + GetName());
		m_Brain = _Brain;
        return (m_Weapon != null) && (m_Mobile != null);
    }
	
	/// <summary>
	/// Reacts only to HP loss on this state's own mobile. The offender becomes the target only if
	/// the brain has none, so an existing target is kept.
	/// </summary>
	private void EventSink_UnitHPChanged(UnitHPChangedEventArgs _Params)
	{
		if (m_Mobile != _Params.target)
			return;
		if (_Params.HPDelta >= 0)
			return;
		
		if (m_Brain.Target == null)
		{
			m_Brain.Target = _Params.offender;
		}
	}
	
	public void StartState(float _Time)
	{
		m_ShootCount = 0;
		m_Hidden = false;
	}
	
	/// <summary>
	/// Checks run in a fixed order: missing target, still moving, already hidden, possible retreat,
	/// then shooting.
	/// </summary>
	public int MakeTick(float _Time)
	{
		if (m_Brain.Target == null)
		{
			return ATTACK_NO_TARGET;
		}
		
		if (m_Mobile.IsMoving)
			return Brain.TICK_STATE_CONTINUE;
		
		if (m_Hidden)
			return ATTACK_TURN_FINISHED;
		
		// Retreat is considered only after at least one shot and while AP is above zero but below
		// the fire cost. For example, with FireCost 3 and AP 2 after one shot, the unit tries to
		// hide.
		if (m_ShootCount > 0 && m_Weapon.FireCost > m_Mobile.AP && m_Mobile.AP > 0)
		{
			TryHide();
			
			//Уходим без паленга
			if (m_Hidden)
				return Brain.TICK_STATE_CONTINUE;
		}
		
		return TryShoot();
	}
	
	public void StopState(float _Time)
	{
		// Do nothing
	}
	
    public void DestroyState()
    {
		EventSink.UnitHPChanged -= EventSink_UnitHPChanged;
    }
	
	/// <summary>
	/// Uses the first adrenaline item when AP is below the fire cost. Otherwise the turn ends on
	/// low AP, or the unit attacks through its owner.
	/// </summary>
	private int TryShoot()
	{
		int CurrentAP = m_Mobile.AP;
		
		Item.Item _AdrenalineItem = TryGetAdrenaline();
		if (CurrentAP < m_Weapon.FireCost && _AdrenalineItem != null)
		{
			m_Player.MobileUseItem(m_Mobile, _AdrenalineItem);
			return Brain.TICK_STATE_CONTINUE;
		}
		
		if (CurrentAP < m_Weapon.FireCost)
			return ATTACK_TURN_FINISHED;
		
		// A successful attack keeps the state running for another shot; a failed one ends the
		// turn.
		bool Success = m_Mobile != null && ((m_Mobile.Owner as PlayerBase).MobileAttack(m_Mobile, m_Brain.Target));
		if (Success)
		{
			++m_ShootCount;
		}
		return Success ? Brain.TICK_STATE_CONTINUE : ATTACK_TURN_FINISHED;
	}
	
	/// <summary>
	/// Needs at least two path cells so the facing can be taken from the last two. On success,
	/// m_Hidden makes later ticks end the turn once movement stops.
	/// </summary>
	private bool TryHide()
	{
        List<CellID> hidePath = AIEnvironment.instance.FindHidePath(m_Mobile);
        if (hidePath != null && hidePath.Count > 1)
        {
			// Facing is the direction from the last cell back to the cell before it.
			Vector3 shootPos = (Router.instance.GetCoordAtCell(hidePath[hidePath.Count - 2]) - Router.instance.GetCoordAtCell(hidePath[hidePath.Count - 1])).normalized;
            Debug.Log("Move to hide point " + hidePath[hidePath.Count - 1] + " from " +
                                            Router.instance.GetCellAtCoords(m_Mobile.Position));
            (m_Mobile.Owner as PlayerBase).MobileMove(m_Mobile, Router.instance.GetCoordAtCell(hidePath[hidePath.Count - 1]), shootPos);
			m_Hidden = true;
			return true;
		}
		return false;
	}
	
	private Item.Item TryGetAdrenaline()
	{
		Item.Item _AdrenalineItem = null;
		foreach(Item.Item item in m_Mobile.Backpack.Items)
		{
			if (item is Item.BaseAdrenaline)
			{
				_AdrenalineItem = item;
				break;
			}
		}
		return _AdrenalineItem;
	}
	private Item.IWeapon m_Weapon;
    private Mobile m_Mobile;
	private PlayerAI m_Player;
    private Brain m_Brain;
	/// <summary>
	/// Reset in StartState; it enables the retreat check only after the first successful shot.
	/// </summary>
	private int m_ShootCount;
	private bool m_Hidden;
}
