/*
 * Runs an AI unit as a state machine over IAIState objects. CreateStates builds one of three
 * graphs: a heavy graph for RPG_32 units, a common pursuit/cover/attack graph otherwise, and an
 * idle-only graph when building fails. StartTurn restarts from the start state each turn. MakeTick
 * ticks the current state, and when the tick returns 0 or more, stops it and starts the state at
 * that index in its exit list. The brain also holds the target and cover the states share, and the
 * turn stamp used for reaction costs.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("Scripts/AI/Brain")]
public class Brain : MonoBehaviour, IBrain
{
	/// <summary>
	/// What a state's tick returns while it goes on; any exit is 0 or more.
	/// </summary>
	public const int TICK_STATE_CONTINUE = -1;

	/// <summary>
	/// Exit list per state; a tick result indexes it, so each list must follow that state's exit
	/// constants.
	/// </summary>
	Dictionary<IAIState, List<IAIState>> m_Transitions;
	IAIState m_StartState;
	IAIState m_CurrentState;
	/// <summary>
	/// Stored by EndTurn and 0 until then; the cover state keeps no reaction AP while it is 0.
	/// </summary>
	int m_StempNo;

    public Mobile Owner
    {
        get { return m_Self; }
    }

    Mobile m_Target;

    public Mobile Target
    {
        get { return m_Target; }
        set { m_Target = value; }
    }

    CoverPoint m_TargetCover;

    /// <summary>
    /// Setting frees the previous cover's Occupant and claims the new cover for this object; null
    /// only frees.
    /// </summary>
    public CoverPoint TargetCover
    {
        get { return m_TargetCover; }
        set { if (m_TargetCover != null)
                m_TargetCover.Occupant = null;
            m_TargetCover = value;
            if (m_TargetCover != null)
                m_TargetCover.Occupant = gameObject;
        }
    }

    Mobile m_Self;

	void Awake()
	{
		m_StempNo = 0;
		m_Self = gameObject.GetComponent( typeof(Mobile ) ) as Mobile;
	}

	public void CreateStates( PlayerAI _Player )
	{
        // RPG_32 units get the heavy graph and fall back to the idle-only graph, not the common
        // one, when it fails.
        if (m_Self.Weapon != null && m_Self.Weapon.GetType() == typeof(Item.RPG_32))
        {
            if (!CreateHeavySoldierBrain(_Player))
                CreateDumbBrain();
             return;
        }


        if (!CreateCommonBrain(_Player))
			CreateDumbBrain();
	}

	public int GetTurnStemp()
	{
		return m_StempNo;
	}

	public void EndTurn( int TurnStemp )
	{
		m_StempNo = TurnStemp;
	}

	public void StartTurn( float _Time )
	{
		// No graph has been built, so the turn does nothing.
		if (m_StartState == null)
			return;

		m_CurrentState = m_StartState;
		m_CurrentState.StartState( _Time );
        // SendMessage calls SetVisibility on every component of this object that has it; none is
        // required.
        if (Target != null)
            gameObject.SendMessage("SetVisibility", true, SendMessageOptions.DontRequireReceiver);
    
		Debug.Log( "Bot " + m_Self.UnitName + " start from state " + m_CurrentState.GetName());
	}

	public void MakeTick( float _Time )
	{

		int exitPoint = m_CurrentState.MakeTick( _Time );
		if ( exitPoint < 0 )
			return;

		List<IAIState> exits = m_Transitions[m_CurrentState];
		if (exits == null)
		{
			Debug.Log("Exits not found for state " + m_CurrentState.GetName());
			return;
		}

		// An exit past the list end leaves the state current and ticked again; the idle-only graph
		// has an empty list, so all its exits are ignored.
		if ( exitPoint >= exits.Count )
		{
			Debug.Log("Exit " + exitPoint + " not found from state " + m_CurrentState.GetName());
			return;
		}

		IAIState nextState = exits[ exitPoint ];
		// The old state stops before the new one starts; StartState may already decide an exit,
		// which the next tick acts on.
		m_CurrentState.StopState( _Time );
		m_CurrentState = nextState;
		m_CurrentState.StartState( _Time );

		Debug.Log("Bot " + m_Self.UnitName + " switch to state " + m_CurrentState.GetName());
	}

    private bool CreateHeavySoldierBrain( PlayerAI _Player )
    {
        //idle
		IAIState idle = new AIStateIdle();
		bool result = idle.CreateState( gameObject, this );

        //common attack
		AIStateAttack attack = gameObject.AddComponent<AIStateAttack>();
		if (attack == null)
			return false;
		attack.Player = _Player;
		result &= attack.CreateState( gameObject, this );
		if (!result)
			return false;

        //heavy target select
        IAIState heavyTargetSelect = new AIStateHeavyTargetSelect();
        result &= heavyTargetSelect.CreateState( gameObject, this );
        if (!result)
            return false;

        // Heavy units start each turn in target selection.
        m_StartState = heavyTargetSelect;

        Dictionary<IAIState, List<IAIState>> transitions = new Dictionary<IAIState, List<IAIState>>();

        //attack transitions
        List<IAIState> attackExits = new List<IAIState>();
        // All three attack exits lead to idle.
        attackExits.Add(idle);              // finish exit
        attackExits.Add(idle);              // out of ap exit
        attackExits.Add(idle);              // failed exit
        transitions[attack as IAIState] = attackExits;

        //heavy target select transitions
        List<IAIState> heavyTargetSelectExits = new List<IAIState>();
        heavyTargetSelectExits.Add(attack);             // target found
        heavyTargetSelectExits.Add(idle);               // turn finish
        transitions[heavyTargetSelect] = heavyTargetSelectExits;

        m_Transitions = transitions;

        return result;
    }

    //common bot 
	private bool CreateCommonBrain( PlayerAI _Player )
	{
        //idle
		IAIState idle = new AIStateIdle();
		bool result = idle.CreateState( gameObject, this );

        //pursuit
		AIStatePursuit pursuit = new AIStatePursuit();
        // Only units with this pistol pursue offensively.
        pursuit.Offensive = m_Self.Weapon != null && m_Self.Weapon.GetType() == typeof(Item.HK_USP_Compact_45ACP);
		result &= pursuit.CreateState( gameObject, this );

        //common attack
		AIStateAttack attack = gameObject.AddComponent<AIStateAttack>();
		if (attack == null)
            return false;
        attack.Player = _Player;
		result &= attack.CreateState( gameObject, this );
		if (!result)
			return false;

        //move to cover
		IAIState moveToCover = new AIStateMoveToCover();
		result &= moveToCover.CreateState( gameObject, this );        
		if (!result)
			return false;

        m_StartState = pursuit;

		Dictionary<IAIState, List<IAIState>> transitions = new Dictionary<IAIState, List<IAIState>>();

        //pursuit transitions
        List<IAIState> pursuitExits = new List<IAIState>();
		// Order follows AIStatePursuit's constants: 0 target not found, 1 pursuit finished, 2 turn
		// finished.
		pursuitExits.Add( moveToCover );		//go to cover
		pursuitExits.Add( attack );				//target is seen start attack
        pursuitExits.Add( idle );				//finish turn
        transitions[pursuit as IAIState] = pursuitExits;

        //attack transitions
        List<IAIState> attackExits = new List<IAIState>();
		attackExits.Add( idle );				// finish exit
		attackExits.Add( idle );				// out of ap exit
		attackExits.Add( idle );				// failed exit
        transitions[attack as IAIState] = attackExits;

        //move to cover transitions
        List<IAIState> moveToCoverExits = new List<IAIState>();
		// Order follows AIStateMoveToCover's constants: 0 and 1 lead to idle, 2 (enemy found) to
		// attack.
		moveToCoverExits.Add( idle);        //exit from cover
		moveToCoverExits.Add( idle );		//next turn
        moveToCoverExits.Add( attack );     //target found
        transitions[moveToCover] = moveToCoverExits;
     
		m_Transitions = transitions;

		return result;
	}

	/// <summary>
	/// Fallback of one idle state with no exits, so MakeTick ignores any exit and the unit stays
	/// idle; the CreateState result isn't checked.
	/// </summary>
	private void CreateDumbBrain()
	{
		Dictionary<IAIState, List<IAIState>> transitions = new Dictionary<IAIState, List<IAIState>>();
		AIStateIdle idle = new AIStateIdle();
       
		idle.CreateState( gameObject, this );
		transitions[idle] = new List<IAIState>();
		m_Transitions = transitions;
		m_StartState = idle;

		Debug.Log("Creating dumb brain");
	}
}
