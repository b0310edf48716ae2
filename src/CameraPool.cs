using System.Collections.Generic;
using UnityEngine;
using System.Linq;

/// <summary>
/// 
/// CameraPool Component
/// Manages cameras pool and contain current camera
/// 
/// Expectations: call Pop and Push at appropriate time.
/// Use external sources for control camera behaviour.
/// Using cameras from CameraUtils.
/// 
/// </summary>

[AddComponentMenu("Scripts/Common/CameraPool")]
public class CameraPool : MonoBehaviour
{
    /// <summary>
    /// The last element is the current camera. Static and shared; disabling any CameraPool clears
    /// it.
    /// </summary>
    private static List<ICamera> m_Cameras = new List<ICamera>();
    /// <summary>
    /// While disabled, Push and Pop are ignored. A Pop for a camera pushed before disabling is
    /// dropped too, and that camera stays on the stack.
    /// </summary>
    private static bool m_Enabled = true;

    void OnDisable()
    {
        Reset();
    }

    void Update()
    {
        if (m_Cameras.Count > 0)
        {
            m_Cameras[m_Cameras.Count - 1].UpdateCamera();
        }
    }

    public static bool Enabled
    {
        set { m_Enabled = value; }
    }

    /// <summary>
    /// Pushes the in-out camera (current) into the pool and
    /// transfers the control to it.
    /// </summary>
    public static void Push(ICamera _Camera)
    {
        if (!m_Enabled)
        {
            return;
        }

        if (m_Cameras.Count > 0)
        {
            m_Cameras[m_Cameras.Count - 1].SleepCamera();
        }

        // Unlike ActionsPool, the new camera always goes on top.
        m_Cameras.Add(_Camera);
        
        if (m_Cameras.Count > 0)
        {
            m_Cameras[m_Cameras.Count - 1].BeginCamera();
        }
    }

    /// <summary>
    /// Pops the in-out camera.
    /// </summary>
    public static void Pop(ICamera _Camera)
    {
        if (!m_Enabled)
        {
            return;
        }

        if(m_Cameras.Count == 0)
        {
            Debug.LogError("You cant pop camera because cameras list is empty");
            return;
        }
        // Only the top camera may be popped; on a mismatch nothing changes.
        if (m_Cameras[m_Cameras.Count - 1] != _Camera)
        {
            Debug.LogError("Current camera does not match");
            return;
        }

        if (m_Cameras.Count > 0)
        {
            m_Cameras[m_Cameras.Count - 1].EndCamera();
        }
        m_Cameras.RemoveAt(m_Cameras.Count - 1);

        if (m_Cameras.Count > 0)
        {
            m_Cameras[m_Cameras.Count - 1].WakeupCamera();
        }
    }

    public static void Reset()
    {
        // Drops all cameras without calling EndCamera.
        m_Cameras.Clear();
    }
	
}
