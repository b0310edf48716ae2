/*
 * Runs the RPG_32's fire sequence as a state machine driven by a StatesPool. BeginAction enters
 * ReadyCam, and each UpdateAction calls UpdateState for the current state, which moves on when its
 * condition is met; ChangeState does the one-off work on entry. The grenade arcs through a raised
 * midpoint, and damage is gathered at the explosion but applied one mobile per update in Finish.
 * Disable removes the action from ActionsPool.
 */
using UnityEngine;
using System;
using Shared.Scripts.Common;
using System.Collections.Generic;

namespace Item
{
	[ItemID(4099)]
	public class RPG_32 : BaseWeapon
	{
		public enum State
		{
			ReadyCam,
			ReadyMob,
			Launch,
			Camera,
			Hit,
			Damage,
			Finish,
			FinishMob,
			
			Disable,
		}
	
		/// <summary>
		/// Both delegates are set in the constructor, so the pool can call back on updates and
		/// state changes.
		/// </summary>
		private StatesPool<State> m_pool = new StatesPool<State>();
	
		public RPG_32(Serial _Serial)
			: base(_Serial)
		{
            m_pool.updateDelegate = UpdateState;
            m_pool.changeDelegate = ChangeState;

			// Clips are loaded once per weapon; the play helpers skip a clip that did not load.
			m_FireSound = Resources.Load(FireSound) as AudioClip;
			m_ExplSound = Resources.Load(ExplSound) as AudioClip;
		}

		public override string IconPath { get { return "Weapons/Icons/RPG_32"; } }
		public override string Resource { get { return "Weapons/Prefabs/RPG_32"; } }
		public override AnimDescr AnimDescr
		{
			get
			{
				return new AnimDescr("Idle_RPG_32", 0.5f, "Walk_RPG_32", 1.9f, "Fire_RPG_32", 2.0f, "Ready_RPG_32", 1.5f, new string[] { "Rest_RPG_32_0" }, 0.5f);
			}
		}

		public override int FireCost { get { return 3; } }
		public override int Damage { get { return 90; } }
		public override float Accuracy { get { return 1.00f; } }
		
		public override BulletType BulletType { get {return BulletType.Explosion;} }

		private float MinFireDist { get { return 8.0f; } }
		private string Grenade { get { return "Weapons/RPG_32/Prefab/RPG_32_Grenade"; } }
		private string FireSound { get { return "Weapons/Sounds/RPG_32_Fire"; } }
		private string ExplSound { get { return "Weapons/Sounds/RPG_32_Explosion"; } }
		private string SmokeEffect { get { return "Weapons/Effects/RPG_32_Smoke"; } }
		private string ExplosionEffect { get { return "Weapons/Effects/RPG_32_Explosion"; } }

		public float DamageRadius { get { return 3.0f; } }
		
		private float FlyingTime { get { return 0.2f; } }
		
		/// <summary>
		/// Adds a minimum horizontal range to the base checks; a target 6 units away horizontally
		/// is refused, one 8 units away passes.
		/// </summary>
		public override bool IsCanFireFromPoint(Vector3 _point, Mobile _target)
		{
			if (!base.IsCanFireFromPoint(_point, _target))
				return false;
				
			Vector3 delta = _target.Position - _point;
			delta.y = 0.0f;
			
			if (delta.magnitude < MinFireDist)
				return false;
				
			return true;
		}

		public override void BeginAction()
		{
			base.BeginAction();

            m_pool.set(State.ReadyCam);
		}

		public override bool UpdateAction()
		{
			if (!base.UpdateAction())
				return false;

            m_pool.update();

            return true;
		}
        
        /// <summary>
        /// Launch and Hit move the grenade along two straight legs through cp, a point 5 units
        /// above the midpoint of owner and target. Each leg takes FlyingTime (0.2 s) measured from
        /// m_BornTime.
        /// </summary>
        public void UpdateState(State _state)
        {
            switch(_state)
            {
            case State.ReadyCam:
                if (Viewer.instance.MovFlags == CameraFlags.NONE)
                    m_pool.set(State.ReadyMob);
                break;
            case State.Launch:
                // Clamp01 holds t at 1 once the flight time has passed, which makes the exact
                // comparison in Hit reachable.
                float t = Mathf.Clamp01((Time.time-m_BornTime)/FlyingTime);
				Vector3 cp = (Target.Position+Owner.Position)*0.5f + Vector3.up*5.0f;
				
				if (null != m_Grenade)
				{
					m_Grenade.transform.position = Vector3.Lerp(GetFirePos(), cp, t);
					m_Grenade.transform.LookAt(cp);
				}
                break;
            case State.Camera:
                if (Viewer.instance.MovFlags == CameraFlags.NONE)
                    m_pool.set(State.Hit);
                break;
            case State.Hit:
                t = Mathf.Clamp01((Time.time-m_BornTime)/FlyingTime);
                cp = (Target.Position+Owner.Position)*0.5f + Vector3.up*5.0f;
				Vector3 point = Target.Position + Vector3.up*1.0f;
				if (null != m_Grenade)
				{
					m_Grenade.transform.position = Vector3.Lerp(cp, point, t);
					m_Grenade.transform.LookAt(point);
				}
                // Moves on to Damage only when the grenade has reached the point above the target.
                if (t == 1.0f)
                    m_pool.set(State.Damage);
                break;
            // Waits until the effects manager reports no live effects before applying damage.
            case State.Damage:
                if (EffectsManager.instance.EffectsQty == 0)
                    m_pool.set(State.Finish);
                break;
            case State.Finish:
                {
					// Applies one queued damage per update and fires an HP-changed event for it.
					// When the queue is empty, the sequence moves on to FinishMob.
					if (m_Damages.Count != 0)
					{
						foreach(KeyValuePair<Mobile, int> kv in m_Damages)
						{
							Mobile _mobile = kv.Key;
							int _damage = kv.Value;
							m_Damages.Remove(_mobile);

							_mobile.OnDamage(new Damage(_damage, this));
							EventSink.InvokeUnitHPChanged(new UnitHPChangedEventArgs(_mobile, _damage, Owner));
							// The break is required because the entry was removed from the
							// dictionary, and continuing the foreach after that change would
							// throw.
							break;
						}
					}
					else
						m_pool.set(State.FinishMob);
                }
                break;
            }
        }

        /// <summary>
        /// Does the one-off work on entering a state: animation, sounds, spawning and destroying
        /// the grenade, the explosion, and the final pop from ActionsPool.
        /// </summary>
        public void ChangeState(State _state)
        {
            switch(_state)
            {
            case State.ReadyMob:
                float animTime = Owner.PlayAnimState(AnimState.Ready);
				// Hands the pool Launch with the ready animation's length plus 0.8, and Camera
				// with 1.0.
				m_pool.add(State.Launch, animTime + 0.8f);
				m_pool.add(State.Camera, 1.0f);
                break;
            case State.Camera:
                 Viewer.instance.BestLookAtPoint(Target.Position);
				 
				 // The camera offset (4, 4, 0) is rotated around the owner's facing at 45-degree
				 // steps to give eight candidate views of the target.
				 CameraUtils.TR tr = new CameraUtils.TR(
					new Vector3(4.0f, 4.0f, 0.0f),
					Quaternion.LookRotation(Vector3.up - new Vector3(4.0f, 4.0f, 0.0f)));
				 Viewer.instance.BestLookAtPoint(
					 Target.transform.position,
					 CameraUtils.TR.GenerateTRs(Owner.transform.rotation, tr, new float[] { 0.0f, 45.0f, 90.0f, 135.0f, 180.0f, 225.0f, 270.0f, 315.0f }));
                break;
            case State.Launch:
                Owner.PlayAnimState(AnimState.Fire);
				PlayFireSound(GetFirePos());
				UnityEngine.Object.Instantiate(Resources.Load(SmokeEffect), GetSmokePos(), Quaternion.identity);
				// Launch, Hit and Damage each reset m_BornTime, so every flight leg measures its
				// time from its own start.
				m_BornTime = Time.time;
				
				UnityEngine.Object original = Resources.Load(Grenade);
				if(null != original)
					m_Grenade = UnityEngine.Object.Instantiate(original) as GameObject;
                break;
            case State.Hit:
                m_BornTime = Time.time;
                break;
            // The explosion queues damage into m_Damages; it is applied later, in Finish.
            case State.Damage:
                m_BornTime = Time.time;
				if(null != m_Grenade)
					UnityEngine.Object.DestroyImmediate(m_Grenade);
				OnExplode(Target.Position+Vector3.up);
                break;
            case State.FinishMob:
                Owner.PlayAnimState(AnimState.Return);
                // Disable follows with 0.5, after the return animation has started.
                m_pool.set(State.Disable, 0.5f);
                break;
            case State.Disable:
                ActionsPool.Pop(this);
                break;
            }
        }
		
		/// <summary>
		/// Saves the viewer's position state and limit flag before turning the limit off, so
		/// EndCamera can restore both. The candidate views are grouped by angle around the owner,
		/// starting with 0 and 180 degrees.
		/// </summary>
		public override void BeginCamera()
		{
			base.BeginCamera();
			
			Vector3 point = Owner.transform.position;
			
			
			m_prevCamState =  Viewer.instance.PosState;
			m_prevCamLimit = Viewer.instance.Limit;
			
			
			CameraUtils.TR tr = new CameraUtils.TR(
					new Vector3(4.0f, 4.0f, 0.0f),
					Quaternion.LookRotation(Vector3.up - new Vector3(4.0f, 4.0f, 0.0f)));
				 
			
			Viewer.instance.Limit = false;
			Viewer.instance.BestLookAtPoint(
					point,
					CameraUtils.TR.GenerateTRs(Owner.transform.rotation, tr, new float[] { 0.0f, 180.0f }),
					CameraUtils.TR.GenerateTRs(Owner.transform.rotation, tr, new float[] { 315.0f, 225.0f }),
					CameraUtils.TR.GenerateTRs(Owner.transform.rotation, tr, new float[] { 45.0f, 135.0f }),
					CameraUtils.TR.GenerateTRs(Owner.transform.rotation, tr, new float[] { 270.0f }),
					CameraUtils.TR.GenerateTRs(Owner.transform.rotation, tr, new float[] { 90.0f }));
		}
		
		/// <summary>
		/// Restores the saved limit and position before letting the base end the camera.
		/// </summary>
		public override void EndCamera()
		{
			Viewer.instance.Limit = m_prevCamLimit;
			Viewer.instance.Move(m_prevCamState, false);
			
			base.EndCamera();
		}
		
		/// <summary>
		/// Plays the explosion sound and effects, then finds mobiles within DamageRadius on the
		/// Mobile layer. There is no team check here, so any mobile in range is queued for damage.
		/// </summary>
		private void OnExplode(Vector3 _point)
		{
			PlayExplSound(_point);
			UnityEngine.Object.Instantiate(Resources.Load(ExplosionEffect), _point, Quaternion.identity);
			EffectsManager.instance.CreateQuakeEffect();
			EffectsManager.instance.CreateFlashEffect();
			
			Collider[] hiteds = Physics.OverlapSphere(_point, DamageRadius, GameLayer.BuildMask(GameLayer.Mobile));
			List<Mobile> damaged = new List<Mobile>();
			foreach(Collider c in hiteds)
			{
				Mobile mobile = Utility.TransformTo<Mobile>(c.transform);
				// De-duplication also keeps m_Damages.Add from meeting the same mobile twice,
				// which would throw.
				if (!damaged.Contains(mobile))
					damaged.Add(mobile);			
			}
			
			
			foreach(Mobile mobile in damaged)
			{
				Vector3 delta = mobile.Position - _point;
				delta.y = 0.0f;
				// Only the horizontal offset from the blast point is passed to DoDamageToMobile.
				m_Damages.Add(mobile, DoDamageToMobile(mobile, delta));
			}
		}

		private void PlayFireSound(Vector3 _point)
		{
			if (null != m_FireSound)
				AudioSource.PlayClipAtPoint(m_FireSound, _point);
		}

		private void PlayExplSound(Vector3 _point)
		{
			if (null != m_ExplSound)
				AudioSource.PlayClipAtPoint(m_ExplSound, _point);
		}

		/// <summary>
		/// Uses the model's Smoke node if present, then the model's own position, and Vector3.zero
		/// with no model.
		/// </summary>
		private Vector3 GetSmokePos()
		{
			if (null != m_Model)
			{
				Transform res = Utility.FindNode(m_Model.transform, "Smoke");
				if (null != res)
					return res.position;
				return m_Model.transform.position;
			}
			return Vector3.zero;
		}

		private AudioClip m_FireSound;
		private AudioClip m_ExplSound;
		private GameObject m_Grenade;
		private float m_BornTime;
		
		private CameraUtils.PosState m_prevCamState;
		private bool m_prevCamLimit;
		
		/// <summary>
		/// Filled by OnExplode and drained one entry per update in the Finish state.
		/// </summary>
		private Dictionary<Mobile, int> m_Damages = new Dictionary<Mobile, int>();
	}
}
