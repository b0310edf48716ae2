/*
 * Weapon that fires a burst of NumBullets shots spaced FireRate seconds apart, driven by a small
 * state machine. BeginAction plays the ready animation and queues Attack after that animation's
 * length plus half a second. During Attack each due shot spawns a trail effect whose callback
 * rolls a hit and adds to a running total; once all bullets are spent and no effects remain,
 * Damage applies that total in one call, Finish plays the return animation, and Disable pops the
 * action half a second later. The camera hooks save the viewer state, move to a computed side view
 * of owner and target, and restore it afterwards.
 */
using System.Collections.Generic;
using UnityEngine;
using Action;
using Shared.Scripts.Common;

namespace Item {
	public abstract class ChainWeapon : BaseWeapon
	{
		public enum State {
			Ready,
			Attack,
			Damage,
			Finish,
			Disable
		}

		/// <summary>
		/// Time the next shot is due; advanced by FireRate after each shot so the spacing stays
		/// fixed even when frames lag.
		/// </summary>
		private float m_FireTime;
		private int m_Bullets;
		/// <summary>
		/// Damage summed over the burst by OnHit callbacks and applied once in OnDamage.
		/// </summary>
		private int m_Damage;
		private AudioClip m_Sound;
		private CameraUtils.PosState m_PrevCamState;
		private bool m_PrevCamLimit;
		private StatesPool<State> m_pool = new StatesPool<State>();

        #region Properties
		public virtual int NumBullets { get { return 0; } }
		public virtual float FireRate { get { return 0.0f; } }
        public virtual string FireSound { get { return string.Empty; } }
        public virtual string TrailEffect { get { return string.Empty; } }
        public virtual string SpotEffect { get { return string.Empty; } }
		public override string Property { get { return Damage.ToString()+"x"+NumBullets.ToString(); } }
        #endregion
		public ChainWeapon(Serial _Serial) : base(_Serial) {
			// The sound is loaded in the base constructor through the virtual FireSound, which
			// runs before any subclass constructor body, so a subclass must return its path
			// without relying on its own constructor fields.
			m_Sound = Resources.Load(FireSound) as AudioClip;
			m_pool.updateDelegate = UpdateState;
			m_pool.changeDelegate = ChangeState;
		}
        public override bool IsCanFireFromPoint(Vector3 _point, Mobile _target) {
            if (!base.IsCanFireFromPoint(_point, _target)) return false;
			// The line is flattened to the ground plane and cast from 1.2 units up and half a unit
			// ahead of the point, over the horizontal distance.
			Vector3 direction = _target.Position - _point;
            direction.y = 0.0f;
            float distance = direction.magnitude;
            direction.Normalize();
            RaycastHit hit;
            if (Physics.Raycast(new Ray(_point + Vector3.up * 1.2f + direction * 0.5f, direction), out hit, distance, GameLayer.BuildMask(GameLayer.Scene, GameLayer.Mobile))) {
                // Any scene or mobile hit within range must be the target itself to allow the
                // shot; no hit at all means a clear line.
                return Utility.TransformTo<Mobile>(hit.transform) == _target;
            }
            return true;
		}
		public override void BeginAction() {
            base.BeginAction();			
			float time = Owner.PlayAnimState(AnimState.Ready);
			// Ready starts at once; Attack follows after the ready animation's length plus 0.5
			// seconds.
			m_pool.set(State.Ready, 0.0f);
			m_pool.add(State.Attack, time + 0.5f);
		}
		public override bool UpdateAction() {
			if(base.UpdateAction()) {
				m_pool.update();
				return true;
			}
			return false;
		}
		public override void BeginCamera() {
			base.BeginCamera();
			m_PrevCamState = Viewer.instance.PosState;
			m_PrevCamLimit = Viewer.instance.Limit;
			CameraUtils.TR attackView = GetAttackView(Owner, Target);
			Viewer.instance.Limit = false;
			Viewer.instance.Move(attackView.Position, attackView.Rotation, false);
		}
		public override void EndCamera() {
			Viewer.instance.Move(m_PrevCamState, false);
			Viewer.instance.Limit = m_PrevCamLimit;
			base.EndCamera();
		}
		

		public void UpdateState(State _state) {
			switch(_state) {
				case State.Attack: {
					// At most one shot per frame, fired once the due time has passed; after a long
					// frame, overdue shots catch up over the following frames.
					if(Time.time >= m_FireTime && Target != null && m_Bullets > 0) {
						OnFire();
					}
					// Damage waits until every bullet is fired and the effect count is zero, since
					// hits are only counted in trail callbacks; EffectsQty counts every effect in
					// the manager, not only this weapon's.
					if(m_Bullets == 0 && EffectsManager.instance.EffectsQty == 0) {
						m_pool.set(State.Damage);
					}
					break;
				}
				case State.Damage: {
					if(EffectsManager.instance.EffectsQty == 0) {
						m_pool.set(State.Finish);
					}
					break;
				}
			}
		}
		public void ChangeState(State _state) {
			switch(_state) {
				case State.Attack: {
					OnBegin();
					break;
				}
				case State.Damage: {
					OnDamage();
					break;
				}
				case State.Finish: {
					OnEnd();
					// Disable is queued with a 0.5 delay after Finish; entering it pops this
					// action from ActionsPool.
					m_pool.set(State.Disable, 0.5f);
					break;
				}
				case State.Disable: {
					ActionsPool.Pop(this);
					break;
				}
			}
		}

		public virtual void OnHit() {
			Vector3 direction = Target.Position - Owner.Position;
            direction.y = 0.0f;
			// Runs once per trail callback; a miss adds 0 because DoDamageToMobile clamps -1 to 0.
			m_Damage += DoDamageToMobile(Target, direction);
		}
		public virtual void OnDamage() {
			// Applies the burst total as one Damage and reports the same total to HP listeners,
			// even when it is 0.
			Target.OnDamage(new Damage(m_Damage, this));
			EventSink.InvokeUnitHPChanged(new UnitHPChangedEventArgs(Target, m_Damage, Owner));
		}
		public virtual void OnBegin() {
			m_FireTime = Time.time;
			// Starts the burst: the first shot is due immediately, and the total restarts at zero.
			m_Bullets = NumBullets;
			m_Damage = 0;
		}
		public virtual void OnEnd() {
			Owner.PlayAnimState(AnimState.Return);
		}
		public virtual void OnFire() {
			m_FireTime += FireRate;
			m_Bullets--;
			Owner.PlayAnimState(AnimState.Fire);
			// The trail runs from the muzzle to 1.2 units above the target's position and is given
			// OnHit as its callback.
			EffectsManager.instance.CreateTrailEffect(TrailEffect, GetFirePos(), Target.Position + Vector3.up*1.2f, OnHit);
			EffectsManager.instance.CreateSpotEffect(SpotEffect, GetFirePos(), null);
		}
		protected void PlayFireSound() {
			// Plays at the muzzle position; without a loaded clip nothing plays.
			if(m_Sound != null) AudioSource.PlayClipAtPoint(m_Sound, GetFirePos());
		}

		#region CAMERAUTILS
		/// <summary>
		/// Builds a camera pose at a fixed 45-degree pitch that puts _pn at viewport point (0.75,
		/// 0.25) and _pf on the opposite diagonal at (0.25, 0.75), or the mirrored pair when
		/// _inverse. It rotates the main camera, casts both viewport rays onto the plane y = 1, and
		/// scales that on-screen span to the real distance between the points.
		/// </summary>
		private CameraUtils.TR GetCameraPos(Vector3 _pn, Vector3 _pf, bool _inverse) {
			CameraUtils.TR ret = new CameraUtils.TR();
			Camera camera = Camera.main;
			Transform trans = camera.transform;
			Rect rect = camera.pixelRect;
			
			trans.rotation = Quaternion.AngleAxis(45.0f, Vector3.right);

			Vector3 v21 = _pf - _pn;
			float length = v21.magnitude;	//L

			float rx1 = _inverse ? 0.25f : 0.75f;
			float rx2 = _inverse ? 0.75f : 0.25f;

			Ray ray1 = camera.ScreenPointToRay(new Vector3(rect.x + rect.width * rx1,
															rect.y + rect.height * 0.25f, 0.0f));
			Ray ray2 = camera.ScreenPointToRay(new Vector3(rect.x + rect.width * rx2,
															rect.y + rect.height * 0.75f, 0.0f));
			Plane plane = new Plane(Vector3.up, Vector3.up);
			float t;
			plane.Raycast(ray1, out t);
			float t2;
			plane.Raycast(ray2, out t2);
			Vector3 p1 = ray1.GetPoint(t);
			Vector3 p2 = ray2.GetPoint(t2);
			float alpha = Mathf.Deg2Rad * Vector3.Angle(ray1.direction, ray2.direction);
			float gamma = Mathf.Deg2Rad * Vector3.Angle(ray2.direction, p2 - p1);
			// In the triangle of camera, p1 and p2, alpha is the angle at the camera and gamma the
			// angle at p2, so by the law of sines the camera-to-_pn distance for a real span of
			// length is length times sin(gamma) over sin(alpha).
			float length2 = length * Mathf.Sin(gamma) / Mathf.Sin(alpha);
			ret.Rotation = Quaternion.FromToRotation(p2-p1, v21) * trans.rotation;
			// Rotates the p1-to-p2 direction onto the real direction, then places the camera that
			// distance back along ray1 from one unit above _pn.
			ret.Position = Vector3.up + _pn - Quaternion.FromToRotation(p2 - p1, v21) * (length2 * ray1.direction);
			//Refine camera position for better realistic
			if(length < 5.6f) {
				// For spans under 5.6 units the camera backs off along its view by 0.5 plus half
				// the shortfall; a length of 3.6 moves it back 1.5 units.
				ret.Position -= ret.Rotation * Vector3.forward * (0.5f + (5.6f - length) * 0.5f);
			}
			// A pose is valid only if both points, raised one unit, can be seen from it.
			ret.IsValid = CameraUtils.IsLookFromPoint(ret.Position, _pn + Vector3.up) &&
				CameraUtils.IsLookFromPoint(ret.Position, _pf + Vector3.up);
			return ret;
		}
		private CameraUtils.TR GetAttackView(Mobile _Owner, Mobile _Target) {
			// GetCameraPos rotates the main camera, so its rotation and position are saved here
			// and restored once all four candidates are built.
			Quaternion rot = Camera.main.transform.rotation;
			Vector3 pos = Camera.main.transform.position;

			CameraUtils.TR p1 = GetCameraPos(_Owner.Position, _Target.Position, false);
			CameraUtils.TR p2 = GetCameraPos(_Owner.Position, _Target.Position, true);
			CameraUtils.TR p3 = GetCameraPos(_Target.Position, _Owner.Position, false);
			CameraUtils.TR p4 = GetCameraPos(_Target.Position, _Owner.Position, true);
			Camera.main.transform.rotation = rot;
			Camera.main.transform.position = pos;
			List<CameraUtils.TR> list = new List<CameraUtils.TR>();
			list.Add(p1); list.Add(p2); list.Add(p3); list.Add(p4);
			// Picks from the four poses, both ends and both diagonals, first with false and, if
			// that yields null, again with true.
			CameraUtils.TR ret = CameraUtils.GetBestPos(list, false);
			if (ret == null) ret = CameraUtils.GetBestPos(list, true);
			return ret;
		}
		#endregion
	}
}
