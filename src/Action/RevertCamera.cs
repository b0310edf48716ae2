/*
 * Holds the camera for a short pause. Once begun, it pushes itself on CameraPool. It pops itself
 * from ActionsPool when the viewer's MovFlags are 0 and more than two seconds have passed.
 * EndAction returns the camera and sets the static Used flag.
 */
using UnityEngine;

namespace Action
{
    public class RevertCamera : IAction, ICamera
    {
        // ************************************************************
        // Fields

        float m_Time;

        // ************************************************************
        // Initializer

        public RevertCamera()
        {
        }

        /// <summary>
        /// Получить или задать об используемости действия.
        /// </summary>
        public static bool Used { get; set; }

        // ************************************************************
        // IAction Members

        public void BeginAction()
        {
            // Start time for the two-second minimum.
            m_Time = Time.time;
            CameraPool.Push(this);
        }

        public void EndAction()
        {
            CameraPool.Pop(this);
            Used = true;
        }

        public void SleepAction()
        { /* empty */ }

        public void WakeupAction()
        { /* empty */ }

        public bool UpdateAction()
        {
            //do nothing
            return true;
        }

        // ************************************************************
        // ICamera Members

        public void BeginCamera()
        {/* empty */}

        public void EndCamera()
        { /* empty */ }

        public void SleepCamera()
        { /* empty */ }

        public void WakeupCamera()
        { /* empty */ }

        public void UpdateCamera()
        {
            // Both checks must hold: begun at 10.0, it can end no sooner than just after 12.0, and
            // only once MovFlags is 0.
            if (Viewer.instance.MovFlags == 0 && Time.time - m_Time > 2f)
                ActionsPool.Pop(this);
        }
    }
}
