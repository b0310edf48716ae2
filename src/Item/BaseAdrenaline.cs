/*
 * Base for adrenaline items. Using one queues it as an action, and once started it runs a timed
 * state sequence that plays an effect and a sound, adds Bonus to the target's AP, deletes the item
 * and pops the action. While it runs it also takes over the camera, framing the target from
 * candidate views and restoring the saved camera position and limit when released. OnUse must come
 * before BeginAction, because the state handlers and BeginCamera read the target it stores.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Item
{
	public abstract class BaseAdrenaline : Item, Action.IAction, ICamera
	{
		public enum State
		{
			Ready,
			Begin,
			Do,
			Disable
		}

		private Mobile m_Target;
		private CameraUtils.PosState m_PrevCamState;
		private bool m_PrevCamLimit;

		/// <summary>
		/// Timer-driven state machine; the constructor wires its update and change callbacks to
		/// this object, so ChangeState runs as the pool moves between states.
		/// </summary>
		private StatesPool<State> m_Pool = new StatesPool<State>();

		public abstract int Bonus { get; }

        public BaseAdrenaline(Shared.Scripts.Common.Serial _Serial)
            : base(_Serial)
        {
			m_Pool.updateDelegate = new StatesPool<State>.UpdateState(UpdateState);
			m_Pool.changeDelegate = new StatesPool<State>.ChangeState(ChangeState);
		}

		private string SoundFile { get { return "Items/Sounds/adrenaline_02"; } }
        //----------------------------------------------------------------------
		public override bool OnUse(Mobile _mobile)
		{
			// Deleted becomes true once the Do state calls Delete, so a consumed item cannot be
			// used again.
			if (Deleted)
				return false;

			if (_mobile == null)
				return false;

			m_Target = _mobile;
			ActionsPool.Push(this);

			var parameters = new Dictionary<string, string>();
			parameters.Add("ID", ID.ToString());
			Flurry.logEvent("UseItem", parameters);

			return true;
		}
        //----------------------------------------------------------------------
		public virtual void BeginAction()
		{
			CameraPool.Push(this);
			// Starts at Ready, then queues Begin, Do and Disable with the times 1, 3 and 2 handed
			// to the pool.
			m_Pool.set(State.Ready, 0f);
			m_Pool.add(State.Begin, 1f);
			m_Pool.add(State.Do, 3f);
			m_Pool.add(State.Disable, 2f);
		}

		public virtual void EndAction()
		{
			CameraPool.Pop(this);
		}

		public virtual void SleepAction()
		{
		}

		public virtual void WakeupAction()
		{
		}

		public virtual bool UpdateAction()
		{
			m_Pool.update();
			return true;
		}
        //----------------------------------------------------------------------
		public virtual void BeginCamera()
		{
			m_PrevCamState = Viewer.instance.PosState;
			m_PrevCamLimit = Viewer.instance.Limit;

			// The view sits at (4, 4, 0) and looks along (-4, -3, 0), toward the point one unit
			// above the frame origin.
			Vector3 offset = new Vector3(4f, 4f, 0f);
			CameraUtils.TR view = new CameraUtils.TR(offset, Quaternion.LookRotation(Vector3.up - offset));

			Viewer.instance.Limit = false;

			Quaternion rotation = m_Target.transform.rotation;
			Viewer.instance.BestLookAtPoint(m_Target.transform.position, new CameraUtils.TR[][]
			{
				CameraUtils.TR.GenerateTRs(rotation, view, new float[] { 315f, 225f }),
				CameraUtils.TR.GenerateTRs(rotation, view, new float[] { 0f, 180f }),
				CameraUtils.TR.GenerateTRs(rotation, view, new float[] { 45f, 135f }),
				CameraUtils.TR.GenerateTRs(rotation, view, new float[] { 270f }),
				CameraUtils.TR.GenerateTRs(rotation, view, new float[] { 90f })
			});
		}

		public virtual void EndCamera()
		{
			Viewer.instance.Limit = m_PrevCamLimit;
			Viewer.instance.Move(m_PrevCamState, false);
		}

		public virtual void SleepCamera()
		{
		}

		public virtual void WakeupCamera()
		{
		}

		public virtual void UpdateCamera()
		{
		}
        //----------------------------------------------------------------------
		public void UpdateState(State _state)
		{
		}

		public void ChangeState(State _state)
		{
			switch (_state)
			{
				case State.Begin:
					EffectsManager.instance.CreateAdrenalineEffect(m_Target.Position);
					AudioClip clip = Resources.Load(SoundFile) as AudioClip;
					if (clip != null)
					{
						AudioSource.PlayClipAtPoint(clip, m_Target.Position);
					}
					break;

				case State.Do:
					EffectsManager.instance.CreateFlyingText(m_Target.Position + Vector3.up, string.Format("+{0} AP", Bonus), null);
					// With Adrenaline_50_mk this shows "+1 AP" and raises AP by 1; no cap is
					// applied here.
					m_Target.AP += Bonus;
					Delete();
					break;

				case State.Disable:
					// Popping the action ends the sequence; the item itself was already deleted in
					// the Do state.
					ActionsPool.Pop(this);
					break;
			}
		}
        //----------------------------------------------------------------------
	}
}
