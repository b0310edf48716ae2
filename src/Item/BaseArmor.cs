/*
 * Defines the armor item that reduces incoming damage by how its wearer faces the hit. Subclasses
 * supply front and rear defence fractions and a model set name; the base gives zero defence and
 * "default". Being added to a Mobile switches that Mobile to the armor's model set, and being
 * removed switches it back to "default". OnHit turns the angle between the wearer's level forward
 * vector and the reversed hit direction into a choice of front or rear defence.
 */
using UnityEngine;
using System;
using System.Resources;

namespace Item
{
    public class BaseArmor : Item, IArmor
    {
        public BaseArmor(Shared.Scripts.Common.Serial _Serial) : base(_Serial)
        {
            Layer = Layer.Armor;
        }
        #region IArmor实现

        public virtual float FrontDefence
        {
            get { return 0; }
        }

        public virtual float RearDefence
        {
            get { return 0; }
        }

        public virtual string ModelSetName
        {
            get { return "default"; }
        }

        #endregion 
        
        #region Item实现

        /// <summary>
        /// Shows both defences as rounded percentages, for example 0.25 and 0.1 give "25 / 10".
        /// </summary>
        public override string Property
        {
            get { return string.Format("{0} / {1}", Mathf.RoundToInt(FrontDefence * 100), Mathf.RoundToInt(RearDefence * 100)); }
        }

        public override bool OnAdded(object _parent)
        {
            if (!base.OnAdded(_parent))
                return false;
            // Armor only takes effect on a Mobile, so any other parent is refused after the base
            // handling has run.
            if (!(_parent is Mobile))
                return false;
            var mobile = _parent as Mobile;
            mobile.EnableSet(ModelSetName);

            return true;
        }

        public override bool OnRemoved(object _parent)
        {
            if (!base.OnRemoved(_parent))
                return false;
            if (!(_parent is Mobile))
                return false;
            var mobile = _parent as Mobile;
            // Goes back to "default" whatever set the armor enabled.
            mobile.EnableSet("default");
            return true;
        }

        public int OnHit(Vector3 _direction, int _damage, BulletType _bulletType)
        {
            var mobile = Parent as Mobile;
            // Only the default bullet type is reduced; other types, a deleted armor or one not
            // worn by a Mobile return the damage unchanged.
            if (!Deleted && null != mobile && default(BulletType) == _bulletType)
            {
                var forward = mobile.transform.forward;
                // Both vectors are flattened onto the horizontal plane so height differences do
                // not change which side was hit.
                forward.y = 0;
                forward.Normalize();
                _direction.y = 0;
                _direction.Normalize();
                var angle = Vector3.Angle(forward, -_direction);
                // Under 80 degrees counts as a frontal hit, e.g. 50 damage with FrontDefence 0.3
                // gives floor(50 × 0.7) = 35.
                if (angle < 80)
                {
                    _damage = Mathf.FloorToInt(_damage * (1 - FrontDefence));
                }
                else
                {
                    _damage = Mathf.FloorToInt(_damage * (1 - RearDefence));
                }
            }
            
            return _damage;
        }

        #endregion 
    }
}
