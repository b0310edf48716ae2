/*
 * Starts a unit's move and keeps the action alive until the unit stops. For units not owned by a
 * manual player it also takes the camera. It follows the unit from the best of eight spots around
 * it and restores the earlier view at the end.
 */
using UnityEngine;

namespace Action
{
    public class MobileMove : IAction, ICamera
    {
        // ************************************************************
        // Fields

        private Mobile m_Mobile;
        private Vector3 m_DstPoint;
        private Vector3 m_DstView;

        /// <summary>
        /// True when the owner is not manual; decides both the push and the pop.
        /// </summary>
        private bool m_Camera;
        private CameraUtils.PosState m_PrevPosState;

        // ************************************************************
        // Initializer

        public MobileMove(Mobile _Mobile, Vector3 _DstPoint, Vector3 _DstView)
        {
            m_Mobile = _Mobile;
            m_DstPoint = _DstPoint;
            m_DstView = _DstView;
        }

        // ************************************************************
        // IAction Members

        public void BeginAction()
        {
            m_Mobile.Move(m_DstPoint, m_DstView);
            m_Camera = !(m_Mobile.Owner is PlayerManual);
            if (m_Camera)
                CameraPool.Push(this);
        }

        public void EndAction()
        {
            if (m_Camera)
                CameraPool.Pop(this);
        }

        public void SleepAction()
        { /* empty */ }

        public void WakeupAction()
        { /* empty */ }

        public bool UpdateAction()
        {
            // Ends once the mobile reports it is no longer moving.
            if (!m_Mobile.IsMoving)
                ActionsPool.Pop(this);

            return true;
        }

        // ************************************************************
        // ICamera Members

        public void BeginCamera()
        {
            m_PrevPosState = Viewer.instance.PosState;
        }

        public void EndCamera()
        {
            Viewer.instance.Move(m_PrevPosState, false);
        }

        public void SleepCamera()
        { /* empty */ }

        public void WakeupCamera()
        { /* empty */ }

        public void UpdateCamera()
        {
            if (m_Mobile != null)
            {
                Vector3 dstPos = Viewer.DefaultTR.Position;
                Quaternion dstRot = Viewer.DefaultTR.Rotation;

                System.Collections.Generic.List<CameraUtils.TR> trs = new System.Collections.Generic.List<CameraUtils.TR>();

                // Eight spots 45 degrees apart: the first is turned 45 degrees from the default
                // and the eighth is back at the default.
                for (int i = 0; i < 8; i++)
                {
                    dstRot = Quaternion.AngleAxis(45f, Vector3.up) * dstRot;
                    dstPos = Quaternion.AngleAxis(45f, Vector3.up)*dstPos;
                    CameraUtils.TR positionRotation = new CameraUtils.TR(m_Mobile.Position + dstPos, dstRot);
                    // Validity comes from IsLookFromPoint between one unit above the mobile and
                    // the camera spot.
                    positionRotation.IsValid = CameraUtils.IsLookFromPoint(m_Mobile.Position + Vector3.up, m_Mobile.Position + dstPos);
                    trs.Add(positionRotation);
                }

                // If the call with false returns null, the call with true is used instead.
                CameraUtils.TR pos = CameraUtils.GetBestPos( trs, false );
                if (pos == null)
                    pos = CameraUtils.GetBestPos( trs, true ); 

                Viewer.instance.Move(pos.Position, pos.Rotation, false);
            }
        }
    }
}
