/*
 * Shows a frame rate in the top-left corner, recomputed about every m_updateInterval real-time
 * seconds as frames counted divided by elapsed time.
 */
using UnityEngine;
using System.Globalization;

[AddComponentMenu("Scripts/Debug/FPSCounter")]
public class FPSCounter : MonoBehaviour
{
    private float m_lastInterval;
    private int m_frames;
    private float m_fps;
    public float m_updateInterval = 0.5f;

    void Start()
    {
        m_lastInterval = Time.realtimeSinceStartup;
        m_frames = 0;
    }

    void OnGUI()
    {
        GUI.depth = -1;
        GUI.Label(new Rect(0, 0, 100, 20), "FPS: " + m_fps.ToString("f2", CultureInfo.CurrentCulture));
    }

    void Update()
    {
        ++m_frames;
        float timeNow = Time.realtimeSinceStartup;
        if (timeNow > m_lastInterval + m_updateInterval)
        {
            // For example, 31 frames over 0.52 s gives about 59.6.
            m_fps = m_frames / (timeNow - m_lastInterval);
            m_frames = 0;
            m_lastInterval = timeNow;
        }
    }
}
