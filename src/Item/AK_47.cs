/*
 * Defines the AK_47 chain weapon as fixed data on top of ChainWeapon: resource paths, animation
 * set, fire cost, bullet count, rate, accuracy and damage. Its one behavioural override plays the
 * fire sound when OnBegin runs and then defers to the base class's begin logic.
 */
using UnityEngine;
using Item;

namespace Item
{
	[ItemID(4096u)]
	public class AK_47 : ChainWeapon
	{
        public AK_47(Shared.Scripts.Common.Serial _Serial)
            : base(_Serial)
        { }

		public override string IconPath { get { return "Weapons/Icons/AK_47"; } }
		public override string Resource { get { return "Weapons/Prefabs/AK_47"; } }
		public override AnimDescr AnimDescr { get{ return new AnimDescr("Idle_AK_47", 0.5f, "Walk_AK_47", 1.9f, "Fire_AK_47", 2f, "Ready_AK_47", 1.5f, new string[] { "Rest_AK_47_0" }, 0.5f);}}
		public override int FireCost { get { return 2; } }
		public override int NumBullets { get { return  10; } }
		public override float FireRate { get { return 0.1f; } }
		public override float Accuracy { get { return  0.5f; } }
		public override int Damage { get { return  10; } }
		public override string TrailEffect { get { return  "Weapons/Effects/AK_47_Trail"; } }
		public override string SpotEffect { get { return  "Weapons/Effects/AK_47_Spot"; } }
		public override string FireSound { get { return  "Weapons/Sounds/AK_47_Fire"; } }
		public override bool IsCanReact { get { return true; } }
		
		/// <summary>
		/// The sound plays once per OnBegin call rather than per OnFire, unlike
		/// HK_USP_Compact_45ACP, and ChainWeapon.OnBegin runs after it.
		/// </summary>
		public override void OnBegin()
		{
			PlayFireSound();
			base.OnBegin ();
		}		
	}
}
