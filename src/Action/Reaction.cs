/*
 * Carries out a reaction shot. The constructor halts the target, and BeginAction raises a
 * visibility change between the two units with Reaction as the reason before firing the shooter's
 * weapon. The action leaves the pool when no shot is fired or when it is woken. IsCanReact checks
 * whether such a shot is allowed.
 */
using UnityEngine;

namespace Action
{
    public class Reaction : IAction
    {
        private Mobile
            m_Fired,
            m_Target;

        public Reaction(Mobile _fired, Mobile _target)
        {
            m_Fired = _fired;
            m_Target = _target;
            // Stopped in the constructor, so the target halts as soon as the action is created.
            m_Target.Stop();
        }

        public void BeginAction()
        {
            bool isFired = false;
            if (m_Target != null && m_Fired != null && m_Target.IsAlive )
            {
                EventSink.InvokeChangeVisibility(
                    new ChangeVisibilityEventArgs(m_Target, m_Fired, true, ChangeVisibilityEventArgs.Reason.Reaction));

                Item.IWeapon weapon = m_Fired.Weapon;
                if (weapon != null)
                    isFired = weapon.Fire(true, m_Target);
            }

            // With no shot fired, nothing keeps the action going, so it removes itself at once.
            if (!isFired)
                ActionsPool.Pop(this);
        }

        public void EndAction()
        { /* empty */ }

        public void SleepAction()
        { /* empty */ }

        /// <summary>
        /// Waking ends the action.
        /// </summary>
        public void WakeupAction()
        {
            ActionsPool.Pop(this);
        }

        public bool UpdateAction()
        {
            return true;
        }

        /// <summary>
        /// True only for different teams, a weapon that can react, and IsCanFire on the target; AP
        /// isn't checked here.
        /// </summary>
        static public bool IsCanReact(Mobile _fired, Mobile _target)
        {
            if (_target.TeamId == _fired.TeamId)//must be different teams
                return false;

            Item.IWeapon weapon = _fired.Weapon;
            if (weapon == null || !weapon.IsCanReact)
                return false;

            if( !weapon.IsCanFire( _target))
                return false;
            
            return true;
        }
    }
}
