using UnityEngine;

/// <summary>
/// Eased blend between a hidden and a shown value: Update moves it by Time.deltaTime toward the
/// side that Enable selects, taking the given number of seconds from one end to the other.
/// </summary>
public class Smoother
{
    float m_Duration;
    float m_Time;
    bool m_Enable;

    public Smoother(float _Duration = 0.3f)
    {
        m_Duration = _Duration;
    }

    /// <summary>
    /// True moves toward shown, false toward hidden; the position is kept, so a reversed move
    /// starts from where it is.
    /// </summary>
    public bool Enable
    {
        get { return m_Enable; }
        set { m_Enable = value; }
    }

    /// <summary>
    /// Seconds still needed to be fully hidden: 0 when hidden, the whole duration when shown.
    /// </summary>
    public float Phase
    {
        get { return m_Time; }
    }

    public void Update()
    {
        m_Time = Mathf.Clamp(m_Time + (m_Enable ? Time.deltaTime : -Time.deltaTime), 0.0f, m_Duration);
    }

    /// <summary>
    /// _Hidden when fully hidden, _Shown when fully shown, eased in and out between them.
    /// </summary>
    public float Evulate(float _Hidden, float _Shown)
    {
        float t = m_Time / m_Duration;
        t = t * t * (3.0f - 2.0f * t);
        return _Hidden + (_Shown - _Hidden) * t;
    }
}
