/*
 * Light armor with 0.3 front and 0.1 rear defence, its own icon and the "light armor" model set;
 * unlike HeavyArmor it leaves MaxAP alone.
 */
using UnityEngine;

namespace Item
{
	[ItemID(12291u)]
	public class LightArmor : BaseArmor
	{
        public LightArmor(Shared.Scripts.Common.Serial _Serial)
            : base(_Serial)
        { }

		public override string IconPath { get { return "Armors/Icons/LightArmor"; } }
		public override float FrontDefence { get { return 0.3f; } }
		public override float RearDefence { get { return 0.1f; } }
		public override string ModelSetName { get { return "light armor"; } }
	}
}
