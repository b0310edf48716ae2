using System;
using System.Collections.Generic;
using UnityEngine;
using Action;

/// <summary>
/// 
/// ActionsPool Component
/// Manages action pool and contain current action
/// 
/// Expectations: call Pop and Push at appropriate time.
/// Use external sources for behaviour modification.
/// 
/// Note: Do not store or otherwise depend on information outside the component.
/// 
/// </summary>

[AddComponentMenu("Scripts/Common/ActionsPool")]
public class ActionsPool : MonoBehaviour
{
	#region Properties & Data

    /// <summary>
    /// Static state shared by every ActionsPool component; disabling any one of them clears it.
    /// </summary>
    private static List<IAction> m_Actions = new List<IAction>();
    /// <summary>
    /// Index of the current action, or -1 for none. Entries after it are waiting to become current.
    /// </summary>
    private static int m_Current = -1;
    public static IAction Current
    {
        get
        {
            return (m_Current != -1) ? m_Actions[m_Current] : null;
        }
    }
    #endregion


    #region Unity specific routines
    void OnDisable()
    {
        Reset();
    }
    #endregion


    #region Class routines

    /// <summary>
    /// Pushes the in-out action (current) into the pool and
    /// transfers the control to it.
    /// </summary>
    public static void Push(IAction _Action)
    {
        if (m_Current != -1)
        {
            m_Actions[m_Current].SleepAction();
        }
        // Push inserts directly after the current action, so entries queued with Add stay behind
        // it. Example: [A current, B queued], Push(C) gives [A, C, B] with C current at index 1.
        m_Current++;
        m_Actions.Insert(m_Current, _Action);
        if (m_Current != -1)
        {
            m_Actions[m_Current].BeginAction();
        }
    }

    /// <summary>
    /// Add specified action at the end of the pool.
    /// </summary>
    public static void Add(IAction _Action)
    {
        m_Actions.Add(_Action);
    }

    /// <summary>
    /// Pops the in-out action.
    /// </summary>
    public static void Pop(IAction _Action)
    {
        if (m_Current == -1)
        {
            Debug.LogError("You cant pop action because actions list is empty");
            return;
        }
        // Only the current action may be popped; on a mismatch the pool is left unchanged.
        if (m_Actions[m_Current] != _Action)
        {
            Debug.LogError("Current action does not match");
            return;
        }
        if (m_Current != -1)
        {
            m_Actions[m_Current].EndAction();
        }
        m_Actions.RemoveAt(m_Current);

        // After removal, whatever now sits at the same index starts with BeginAction. If nothing
        // follows, the previous action resumes with WakeupAction.
        if (m_Current >= m_Actions.Count)
        {
            m_Current--;
            if (m_Current != -1)
            {
                m_Actions[m_Current].WakeupAction();
            }
        }
        else
        {
            if (m_Current != -1)
            {
                m_Actions[m_Current].BeginAction();
            }
        }

    }

    /// <summary>
    /// Reset this instance.
    /// </summary>
    public static void Reset()
    {
        // Drops all actions without calling EndAction on any of them.
        m_Actions.Clear();
        m_Current = -1;
    }
	
    void Update()
    {
        // Actions added while none is current wait for the next Push.
        if (m_Current != -1)
        {
            m_Actions[m_Current].UpdateAction();
        }
    }

    #endregion
}
