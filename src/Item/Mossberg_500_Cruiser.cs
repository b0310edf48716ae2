/*
 * Defines the Mossberg 500 Cruiser's fixed stats and resource paths on top of ChainWeapon. It adds
 * visual and sound effects for firing and hitting before passing on to the base class.
 */
using UnityEngine;
using System;
using Shared.Scripts.Common;


namespace Item
{
	[ItemID(4098)]
	public class Mossberg_500_Cruiser : ChainWeapon
	{
		
		public Mossberg_500_Cruiser(Serial _Serial) : base(_Serial)
		{
		}
		
		public override string IconPath		{	get { return "Weapons/Icons/Mossberg_500_Cruiser";	} }
		public override string Resource		{	get {return "Weapons/Prefabs/Mossberg_500_Cruiser"; }	}
		public override AnimDescr AnimDescr 
		{
			get 
			{
				return new AnimDescr("Idle_Mossberg", 0.5f, "Walk_Mossberg", 1.9f, "Fire_Mossberg", 1.0f,  "Ready_Mossberg", 1.5f, new string[]{"Rest_Mossberg_0"}, 0.5f);
			}
		}
		
		public override int FireCost	 { get {return 2;}} 			 
		public override int NumBullets   { get {return 3;}}
		
		public override float FireRate { get {return 1.0f;} }
		public override float Accuracy { get {return 0.15f;} }
		
		public override int Damage	{	get { return 50; } }
		public override string TrailEffect { get { return "Weapons/Effects/Mossberg_500_Cruiser_Trail"; } }		
		public override string SpotEffect { get {return "Weapons/Effects/Mossberg_500_Cruiser_Spot";}}
		public override string FireSound
		{
			get 
			{
				return "Weapons/Sounds/Mossberg_500_Cruiser_Fire";
			}
		}
		
		public override bool IsCanReact { get {return true;} }
		
		
		/// <summary>
		/// Plays the fire sound and draws nine trails from the fire position to 1.2 units above the
		/// target, then lets the base handle the shot.
		/// </summary>
		public override void OnFire()
		{
			PlayFireSound();
			for(int i=0; i < 9; ++i)
				EffectsManager.instance.CreateTrailEffect(TrailEffect, GetFirePos(), Target.Position+Vector3.up*1.2f);
			base.OnFire();
		}
		
		/// <summary>
		/// Three hit flashes are scattered within 0.5 units of a point one unit above the target.
		/// </summary>
		public override void OnHit()
		{
			for(int i=0; i < 3; ++i)
				EffectsManager.instance.CreateHitFlashEffect(Target.Position+Vector3.up*1.0f + UnityEngine.Random.insideUnitSphere*0.5f);
			base.OnHit();
		}
	}
}
