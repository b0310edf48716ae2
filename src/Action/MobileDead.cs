/*
 * Plays a unit's death. The camera turns to the body, the corpse blinks with a sound and an info
 * effect, then it is destroyed and the action removes itself. BeginAction queues four timed states
 * in a StatesPool, and the pool's change and update delegates call ChangeState and UpdateState;
 * UpdateAction only ticks the pool. While pushed on CameraPool the class also drives the camera,
 * saving the view in BeginCamera and restoring it in EndCamera.
 */
using UnityEngine;

namespace Action
{
    public class MobileDead : IAction, ICamera
    {
        // ************************************************************
        // Defines

        public enum State
        {
            /// <summary>
            /// Phases in queue order: Begin waits, Blink flashes the corpse, Hide destroys it,
            /// Disable ends the action.
            /// </summary>
            Begin,
            Blink,
            Hide,
            Disable,
        }
        /// <summary>
        /// Timed state queue; its delegates are bound in the constructor.
        /// </summary>
        private StatesPool<State> m_pool = new StatesPool<State>();

        // ************************************************************
        // Fields

        private Mobile m_mobile = null;
        /// <summary>
        /// Body from PlayDeathState; shown and hidden during Blink and destroyed on entering Hide.
        /// </summary>
        private Corpse m_corpse = null;
        private DeadInfoEffect m_effect = null;

        /// <summary>
        /// One unit above the corpse; both the effect and the sound are placed here.
        /// </summary>
        private Vector3 m_effectPos;
        /// <summary>
        /// View and limit flag saved in BeginCamera and restored in EndCamera.
        /// </summary>
        private CameraUtils.PosState m_prevCamState;

        private bool m_prevCamLimit;

        // ************************************************************
        // Initializer

        public MobileDead(Mobile _mobile)
        {
            m_mobile = _mobile;
            m_pool.updateDelegate = UpdateState;
            m_pool.changeDelegate = ChangeState;
        }

        // ************************************************************
        // Properties

        private string OutSound
        {
            get { return "Sound/Mobile/Death/Out"; }
        }

        private float BlinkDuration
        {
            get { return 1f; }
        }

        private float BlinkPeriod
        {
            get { return 0.15f; }
        }
        

        // ************************************************************
        // IAction Members

        public void BeginAction()
        {
            CameraPool.Push(this);

            m_corpse = m_mobile.PlayDeathState();
            m_effectPos = m_corpse.transform.position + Vector3.up;

            // Hide destroys the effect made on entering Blink, so Blink must stay queued before
            // Hide.
            m_pool.set(State.Begin, 0);
            m_pool.add(State.Blink, 3);
            m_pool.add(State.Hide, BlinkDuration);
            m_pool.add(State.Disable, 1);
        }

        public void EndAction()
        {
            CameraPool.Pop(this);
        }

        public void SleepAction()
        { /* empty */ }

        public void WakeupAction()
        { /* empty */ }

        public bool UpdateAction()
        {
            m_pool.update();
            return true;
        }

        // ************************************************************
        // ICamera Members

        public void BeginCamera()
        {
            m_prevCamState = Viewer.instance.PosState;
            m_prevCamLimit = Viewer.instance.Limit;

            // Calc best rotation
            CameraUtils.TR tr_corp = new CameraUtils.TR(new Vector3(4, 4, 0), Quaternion.LookRotation(Vector3.up - new Vector3(4, 4, 0)));
            // Limit is cleared for this view and put back in EndCamera. tr_corp sits 4 up and 4 to
            // the side, looking back at one unit above the origin; each group below turns it by
            // the listed yaw angles around the unit's rotation.
            Viewer.instance.Limit = false;
            Viewer.instance.BestLookAtPoint(m_mobile.transform.position, new[] 
            { 
                CameraUtils.TR.GenerateTRs(m_mobile.transform.rotation, tr_corp, new[] { 315f, 225f }),
                CameraUtils.TR.GenerateTRs(m_mobile.transform.rotation, tr_corp, new[] {   0f, 180f }),
                CameraUtils.TR.GenerateTRs(m_mobile.transform.rotation, tr_corp, new[] {  45f, 135f }), 
                CameraUtils.TR.GenerateTRs(m_mobile.transform.rotation, tr_corp, new[] { 270f }),
                CameraUtils.TR.GenerateTRs(m_mobile.transform.rotation, tr_corp, new[] {  90f }) 
            });
        }

        public void EndCamera()
        {
            Viewer.instance.Limit = m_prevCamLimit;
            Viewer.instance.Move(m_prevCamState, false);
        }

        public void SleepCamera()
        { /* empty */ }

        public void WakeupCamera()
        { /* empty */ }

        public void UpdateCamera()
        { /* empty */ }

        //****************************************
        // States

        public void UpdateState(State _state)
        {
            switch (_state)
            {
                case State.Blink:
                    // Shown in the second half of each 0.15 s period: at a phase of 0.10, 0.10 >
                    // 0.075 shows it; at 0.05 it is hidden.
                    m_corpse.IsVisible = (Mathf.Repeat(Time.time, BlinkPeriod) > BlinkPeriod * 0.5F);
                    break;
            }
        }

        public void ChangeState(State _state)
        {
            switch (_state)
            {
                case State.Blink:
                    {
                        PlayOutSound();
                        m_effect = EffectsManager.instance.CreateDeadInfoEffect(m_effectPos, null);
                    }
                    break;
                case State.Hide:
                    {
                        // Destroyed at once, before the pool's next update runs.
                        Object.DestroyImmediate(m_corpse.gameObject);
                        Object.DestroyImmediate(m_effect.gameObject);
                    }
                    break;
                case State.Disable:
                    {
                        // Last phase: the action removes itself from ActionsPool.
                        ActionsPool.Pop(this);
                    }
                    break;
            }
        }

        private void PlayOutSound()
        {
            // Loaded by resource path; when no clip loads, no sound plays.
            AudioClip clip = Resources.Load(OutSound) as AudioClip;
            if( null != clip)
                AudioSource.PlayClipAtPoint(clip, m_effectPos);
        }
    }
}
