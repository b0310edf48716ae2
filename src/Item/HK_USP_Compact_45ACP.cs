/*
 * Defines the HK_USP_Compact_45ACP chain weapon as fixed data over ChainWeapon: resource paths,
 * animation set, cost, bullets, rate, accuracy and damage. Its one behavioural override plays the
 * fire sound in OnFire before deferring to ChainWeapon.OnFire.
 */
using UnityEngine;
using Item;

namespace Item
{
	[ItemID(4097u)]
	public class HK_USP_Compact_45ACP : ChainWeapon
	{
        public HK_USP_Compact_45ACP(Shared.Scripts.Common.Serial _Serial)
            : base(_Serial)
        { }

		public override string IconPath { get { return "Weapons/Icons/HK_USP_Compact_45ACP"; } }
		public override string Resource { get { return "Weapons/Prefabs/HK_USP_Compact_45ACP"; } }
		public override AnimDescr AnimDescr { get{ return new AnimDescr("Idle_HK_USP", 0.5f, "Walk_HK_USP", 1.9f, "Fire_HK_USP", 2f, "Ready_HK_USP", 1.5f, new string[] { "Rest_HK_USP_0" }, 0.5f);}}
		public override int FireCost { get { return 1; } }
		public override int NumBullets { get { return  5; } }
		public override float FireRate { get { return 0.3f; } }
		public override float Accuracy { get { return  0.7f; } }
		public override int Damage { get { return  5; } }
		public override bool IsCanReact { get { return true; } }
		public override string TrailEffect { get { return  "Weapons/Effects/HK_USP_Compact_45ACP_Trail"; } }
		public override string SpotEffect { get { return  "Weapons/Effects/HK_USP_Compact_45ACP_Spot"; } }
		public override string FireSound { get { return  "Weapons/Sounds/HK_USP_Compact_45ACP_Fire"; } }
				
		
		/// <summary>
		/// The sound is tied to each OnFire call, whereas AK_47 plays it from OnBegin.
		/// </summary>
		public override void OnFire()
		{
			PlayFireSound();
			base.OnFire();
		}		
	}
}
