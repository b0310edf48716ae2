/*
 * Add-on item that raises a mobile's maximum action points by one when added and lowers it by one
 * when removed; parents that are not a Mobile are refused.
 */
using UnityEngine;
using Shared.Scripts.Common;

namespace Item {
	[ItemID(0x2002)]
	[ItemLayer(Layer.Addon)]
    public class ServoDrive : Item {
		public ServoDrive(Serial _Serial) : base(_Serial) { }
		public override bool OnAdded(object _parent) {
			if(!base.OnAdded(_parent)) return false;
			if (!(_parent is Mobile)) return false;
			Mobile mobile = (_parent as Mobile);
			mobile.MaxAP++;
			return true;
		}
		public override bool OnRemoved(object _parent) {
			if (!base.OnRemoved(_parent)) return false;
			if (!(_parent is Mobile)) return false;
			Mobile mobile = (_parent as Mobile);
			mobile.MaxAP--;
			return true;
		}
	}
}
