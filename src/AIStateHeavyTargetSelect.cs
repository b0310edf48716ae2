/*
 * Picks a target for a unit armed with an RPG_32 by scoring each enemy by how many opposing
 * mobiles its blast would reach. The selection happens once in StartState, and each MakeTick then
 * returns the stored outcome.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class AIStateHeavyTargetSelect : IAIState
{
	public const int ATTACK_TARGET_SELECTED = 0;
	public const int ATTACK_NO_TARGET = 1;
	
	public string GetName()
	{
		return "HeavyTargetSelect";
	}
	
    public bool CreateState(GameObject _Unit, Brain _Brain)
    {
        m_Mobile = _Unit.GetComponent(typeof(Mobile)) as Mobile;
		if (m_Mobile == null)
			Debug.Log("Cant find Stats while constructing ai state " + GetName());
        m_Weapon = m_Mobile == null ? null : m_Mobile.Weapon as Item.RPG_32;
		if (m_Weapon == null)
			Debug.Log("Cant find Weapon while constructing ai state " + GetName());
		m_Brain = _Brain;
        return (m_Weapon != null) && (m_Mobile != null);
    }
	
	/// <summary>
	/// Only enemies that are not hidden and that the weapon can fire at are scored. If none
	/// qualify, the outcome is ATTACK_NO_TARGET.
	/// </summary>
	public void StartState(float _Time)
	{
		if (m_Brain.Target != null)
		{
			m_DelayExit = ATTACK_TARGET_SELECTED;
		}
		List<KeyValuePair<Mobile, int>> targets = new List<KeyValuePair<Mobile, int>>();
		foreach(Mobile mobile in AIEnvironment.instance.EnemyMobiles)
		{
			if (!mobile.IsHidden && m_Weapon.IsCanFire(mobile))
			{
				targets.Add(new KeyValuePair<Mobile, int>(mobile, GetEnemiesCountAtLocation(mobile.transform.position)));
			}
		}
		
		if (targets.Count == 0)
		{
			m_DelayExit = ATTACK_NO_TARGET;
			return;
		}
		// Strict greater-than keeps the earliest enemy on ties; scores of 2, 3 and 3 pick the
		// second.
		int best = 0;
		for(int i = 0; i < targets.Count; ++i)
		{
			if (targets[i].Value > targets[best].Value)
				best = i;
		}
        m_Brain.Target = targets[best].Key;
		m_DelayExit = ATTACK_TARGET_SELECTED;
	}
	
	public int MakeTick(float _Time)
	{
		return m_DelayExit;
	}
	
	public void StopState(float _Time)
	{
		// Do nothing
	}
	
	public void DestroyState()
	{
	}
    
    /// <summary>
    /// Counts distinct mobiles not on this unit's team within the weapon's damage radius of the
    /// point. The aimed-at enemy counts itself, so a lone enemy scores 1.
    /// </summary>
    private int GetEnemiesCountAtLocation(Vector3 _point)
    {
        Collider[] hiteds = Physics.OverlapSphere(_point, m_Weapon.DamageRadius, GameLayer.BuildMask(GameLayer.Mobile));
		List<Mobile> damaged = new List<Mobile>();
		foreach(Collider c in hiteds)
		{
			Mobile mobile = Utility.TransformTo<Mobile>(c.transform);
			// The Contains check stops a mobile with several colliders from being counted more
			// than once.
			if (!damaged.Contains(mobile) && mobile.TeamId != m_Mobile.TeamId)
				damaged.Add(mobile);			
		}
		
        return damaged.Count;
    }
	private Item.RPG_32 m_Weapon;
    private Mobile m_Mobile;
    private Brain m_Brain;
	private int m_DelayExit;
}
