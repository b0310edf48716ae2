/*
 * Event payloads for detection, visibility changes, connection state, unit death and HP changes;
 * each value is set in the constructor and only read afterwards.
 */
using UnityEngine;


public class UnitDetectorEventArgs
{
    private Mobile m_Object;
    private bool m_Response;

    public UnitDetectorEventArgs(Mobile _Object, bool _Response)
    {
        m_Object = _Object;
        m_Response = _Response;
    }

    public Mobile mobile
    {
        get { return m_Object; }
    }

    public bool isResponse
    {
        get { return m_Response; }
    }
}

public class ChangeVisibilityEventArgs
{
    public ChangeVisibilityEventArgs(Mobile _Viewer, Mobile _Object, bool _State, Reason _Reason)
    {
        viewer = _Viewer;
        enemy = _Object;
        state = _State;
        reason = _Reason;
    }

    /// <summary>
    /// Says which mechanism changed the viewer's visibility of the enemy.
    /// </summary>
    public enum Reason
    {
        Detector,
        Damage,
        Reaction
    }

    public Mobile viewer { get; private set; }
    public Mobile enemy { get; private set; }
    public bool state { get; private set; }
    public Reason reason { get; private set; }
}

public class ConnectionStateEventArgs
{
    private bool m_Online;

    /// <summary>
    /// Connector raises true after a login succeeds and false when an online connection is lost.
    /// </summary>
    public ConnectionStateEventArgs(bool _Online)
    {
        m_Online = _Online;
    }

    public bool Online
    {
        get { return m_Online; }
    }
}

public class UnitDeadEventArgs
{
    private Mobile m_Mobile;
   
    public UnitDeadEventArgs(Mobile _Mobile)
    {
        m_Mobile = _Mobile;
    }

    public Mobile mobile
    {
        get { return m_Mobile; }
    }
}

public class UnitHPChangedEventArgs
{
    private Mobile m_Target;
    private Mobile m_Offender;
    private int m_HPDelta;

    /// <summary>
    /// The argument order is target, delta, offender, unlike the field order, so call sites must
    /// keep to it.
    /// </summary>
    public UnitHPChangedEventArgs(Mobile _Target, int _HPDelta, Mobile _Offender)
    {
        m_Target = _Target;
        m_HPDelta = _HPDelta;
        m_Offender = _Offender;
    }

    public Mobile target
    {
        get { return m_Target; }
    }

    public Mobile offender
    {
        get { return m_Offender; }
    }

    public int HPDelta
    {
        get { return m_HPDelta; }
    }
}
