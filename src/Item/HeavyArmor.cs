/*
 * Heavy armor with 0.5 front and 0.3 rear defence that lowers the wearer's MaxAP by one while
 * attached. OnAdded takes the point away and OnRemoved gives it back, each only when the parent is
 * a Mobile, and both then return the base class's result.
 */
using UnityEngine;

namespace Item
{
	[ItemID(12290u)]
	public class HeavyArmor : BaseArmor
	{
        public HeavyArmor(Shared.Scripts.Common.Serial _Serial)
            : base(_Serial)
        { }

		public override string IconPath { get { return "Armors/Icons/HeavyArmor"; } }
		public override float FrontDefence { get { return 0.5f; } }
		public override float RearDefence { get { return 0.3f; } }
		public override string ModelSetName { get { return "heavy armor"; } }
        //----------------------------------------------------------------------
	    public override bool OnAdded(object _parent)
	    {
	        if (_parent is Mobile)
	        { 
                Mobile parent = _parent as Mobile;
                // Applied before base.OnAdded is called, so it happens whatever the base returns;
                // OnRemoved must undo it exactly to keep MaxAP balanced.
                parent.MaxAP -= 1;
	        }
	        return base.OnAdded(_parent);
	    }
        //----------------------------------------------------------------------
	    public override bool OnRemoved(object _parent)
	    {
	        if (_parent is Mobile)
	        { 
                Mobile parent = _parent as Mobile;
                parent.MaxAP += 1;
	        }
	        return base.OnRemoved(_parent);
	    }
        //----------------------------------------------------------------------
	}
}
