/*
 * Base class for equipable weapons that attach a model to a mobile's right hand and run each shot
 * as a queued action. Fire checks readiness, records owner, target and the silent flag, and pushes
 * the weapon onto ActionsPool. BeginAction spends action points, turns the owner toward the target
 * and pushes the weapon onto CameraPool; EndAction pops it and restores the owner's rotation, so
 * the ICamera hooks fall between the two. Subclasses supply resource path, animations, damage,
 * accuracy, bullet type and AP cost through virtual properties, while the protected helpers roll
 * hit chance by distance, pass damage through armor and spawn hit effects.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Action;
using Shared.Scripts.Common;

namespace Item
{
	[ItemLayer(Layer.Weapon)]
	public abstract class BaseWeapon : Item, IAction, ICamera, IWeapon
	{
        #region Variables
        protected bool m_Silent;
        protected GameObject m_Model;
        /// <summary>
        /// Owner rotation saved before BeginAction turns it toward the target; EndAction puts it
        /// back.
        /// </summary>
        protected Quaternion m_PrevRot;
        protected Mobile m_Owner;
        protected Mobile m_Target;
        #endregion
        #region Properties
		public virtual string Resource { get { return string.Empty; } }
        public virtual AnimDescr AnimDescr { get { return null; } }
        public virtual int Damage { get { return 0; } }
        public virtual float Accuracy { get { return 0.0f; } }
        public virtual BulletType BulletType { get { return BulletType.Penetrating; } }
        protected Mobile Owner { get { return m_Owner; } }
        protected Mobile Target { get { return m_Target; } }
        public override string Property { get { return Damage.ToString(); } }
        #endregion
        #region Constructor
        public BaseWeapon(Serial _Serial) : base(_Serial) {
            Layer = Layer.Weapon;
        }
        #endregion
        public override bool OnAdded(object _parent) {
			if(!base.OnAdded(_parent)) return false;
			if (!(_parent is Mobile)) return false;
			Mobile mobile = (_parent as Mobile);
			// A missing resource only logs an error; the item still counts as added, with no
			// model.
			UnityEngine.Object original = Resources.Load(Resource);
			if(original != null) {
				m_Model = ((GameObject)GameObject.Instantiate(original));
				// Parents the model to the bone named Bip001 R Hand and resets its offset,
				// rotation and scale so it sits exactly at the hand.
				m_Model.transform.parent = Utility.FindNode(mobile.transform, "Bip001 R Hand");
				if(m_Model.transform.parent == null) {
					Debug.LogError("Cant find hand in mobile for link weapon");
				}
				m_Model.transform.localPosition = Vector3.zero;
				m_Model.transform.localRotation = Quaternion.identity;
				m_Model.transform.localScale = Vector3.one;
				// Rebuilds the mobile's animator with this weapon's AnimDescr, then its model so
				// the new child is included.
				mobile.RebuildAnimator(AnimDescr);
				mobile.RebuildModel();
			} else {
				Debug.LogError("Cant find model resource "+Resource);
			}
			return true;
		}
		public override bool OnRemoved(object _parent) {
			if (!base.OnRemoved(_parent)) return false;
			if (!(_parent is Mobile)) return false;
			Mobile mobile = (_parent as Mobile);
			if(null != m_Model) {
				GameObject.DestroyImmediate(m_Model);
			}
			m_Model = null;
			// Passing null to RebuildAnimator drops the weapon animation set applied in OnAdded.
			mobile.RebuildAnimator(null);
			mobile.RebuildModel();
			return true;
		}
		/// <summary>
        /// If true weapon allow enemy to react.
        /// </summary>
        public virtual bool IsCanReact { get { return false; } }
        /// <summary>
        /// Is can fire to target
        /// </summary>
        public virtual bool IsCanFire(Mobile _target) {
			if (Deleted) return false;
			Mobile m = (Parent as Mobile);
            // Checks from the holder's current position; a weapon whose parent is not a Mobile
            // cannot fire.
            if (m != null) return IsCanFireFromPoint(m.Position, _target);
            return false;
        }
        /// <summary>
        /// Is can fire from defined point
        /// </summary>
        public virtual bool IsCanFireFromPoint(Vector3 _point, Mobile _target) {
			if (Deleted) return false;
			Mobile m = (Parent as Mobile);
			if (m == null || _target == null) return false;
            // The holder needs at least FireCost action points; this base check ignores the point,
            // which subclasses use for line of sight.
            if (m.AP < FireCost) return false;
			return true;
        }
        /// <summary>
        /// Fire to target
        /// </summary>
        public virtual bool Fire(bool _Silent, Mobile _target) {
			if (!IsCanFire(_target)) return false;

            string logName = "Fire";
            // Logs a Fire analytics event carrying this item's type ID before the shot is queued.
            Dictionary<string, string> iNfO = new Dictionary<string, string>();
            iNfO.Add("ID", this.ID.ToString());
            Flurry.logEvent(logName, iNfO);

            m_Silent = _Silent;
			m_Target = _target;
			// Owner is captured from Parent at the moment of firing and used by the rest of the
			// action.
			m_Owner = Parent as Mobile;
            ActionsPool.Push(this);
            return true;
        }

		//For IAction
        public virtual int FireCost { get { return 0; } }
		public virtual void BeginAction() {
            // Action points are charged when the action begins, not when Fire queues it.
            m_Owner.AP -= FireCost;
			m_PrevRot = m_Owner.Rotation;
			m_Owner.transform.LookAt(m_Target.Position);
			EventSink.InvokeChangeVisibility(new ChangeVisibilityEventArgs(m_Target, m_Owner, true, ChangeVisibilityEventArgs.Reason.Damage));
			CameraPool.Push(this);
		}
		public virtual void EndAction() {
			CameraPool.Pop(this);
			m_Owner.Rotation = m_PrevRot;
            // A silent shot skips invoking the reaction event for the owner.
            if (!m_Silent) EventSink.InvokeReaction(Owner);
		}
		public virtual void SleepAction() {
		}
		public virtual void WakeupAction() {
		}
		public virtual bool UpdateAction() {
			return true;
		}

		//For ICamera
		public virtual void BeginCamera() {
		}
		public virtual void EndCamera() {}
		public virtual void SleepCamera() {}
		public virtual void WakeupCamera() {
		}
		public virtual void UpdateCamera() {}

		protected int DoDamageToMobile(Mobile _target, Vector3 _direction) {
			// A hit happens when the scene's random value is at or below the distance-based
			// accuracy; a miss gives -1, which the hit-info effect receives, while the returned
			// damage is clamped to 0.
			int damage = (Scene.instance.RandomValue <= GetAccuracy(_direction.magnitude)) ? 
				AbsorbDamage(_target, _direction, Damage) : -1;
			EventSink.InvokeChangeVisibility(new ChangeVisibilityEventArgs(Owner, _target, true, ChangeVisibilityEventArgs.Reason.Damage));
			EffectsManager.instance.CreateHitInfoEffect(_target.Position + Vector3.up + UnityEngine.Random.insideUnitSphere * 1.0f, damage, null);
			EffectsManager.instance.CreateHitFlashEffect(_target.Position + Vector3.up + UnityEngine.Random.insideUnitSphere * 0.5f, null);
			return Mathf.Max(damage, 0);
        }
		protected Vector3 GetFirePos() {
			if(m_Model != null) {
				// Uses the child named Bullet as the muzzle when present, else the model origin,
				// and the world origin when no model is loaded.
				Transform child = Utility.FindNode(m_Model.transform, "Bullet");
				if(child != null) return child.position;
				return m_Model.transform.position;
			}
			return Vector3.zero;
		}
		protected int AbsorbDamage(Mobile _target, Vector3 _direction, int _damage) {
			IArmor armor = _target.Armor;
			// Armor, when present, may change the damage according to hit direction and this
			// weapon's BulletType.
			if (armor != null) _damage = armor.OnHit(_direction, _damage, BulletType);
			return _damage;
		}
        protected float GetAccuracy(float _Distance) {
			// Accuracy at or below 0 never hits and at or above 1 always hits, whatever the
			// distance.
			if (Accuracy <= 0.0f) return 0.0f;
			if (Accuracy >= 1.0f) return 1.0f;
            float max = 20.0f;
            // Hit chance halves every b units, with b picked so the chance at 20 units equals
            // Accuracy. Example: Accuracy 0.5 gives log2 of -1 and b of 20, so 10 units gives
            // about 0.71 and 20 units gives 0.5.
            float b = (-max / Mathf.Log(Accuracy, 2.0f));
            return Mathf.Pow(2.0f, -_Distance / b);
        }
    }
}
