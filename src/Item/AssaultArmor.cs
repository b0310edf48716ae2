/*
 * Armor with 0.5 front and 0.1 rear defence that keeps BaseArmor's own icon path and model set,
 * since it overrides neither.
 */
using UnityEngine;

namespace Item
{
	[ItemID(12289u)]
	public class AssaultArmor : BaseArmor
	{
        public AssaultArmor(Shared.Scripts.Common.Serial _Serial)
            : base(_Serial)
        { }

		public override float FrontDefence { get { return 0.5f; } }
		public override float RearDefence { get { return 0.1f; } }
						
	}
}
