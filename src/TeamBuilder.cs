/*
 * Builds fixed starting squads as MobileConfig arrays. Each mobile gets a random male name from
 * NameList and a new Serial.NewMobile value. Its item lists take new Serial.NewItem values, with
 * each item type resolved through ItemID.Get. The first list holds a Container, a weapon and
 * armour, and the second holds a single adrenaline item.
 */
using System;
using Shared.Scripts.Common;
using Shared.Scripts.Network;

public class TeamBuilder
{
	/// <summary>
	/// Returns six mobiles whose third argument runs from 0 to 5. Pairs 0–1 get the pistol with
	/// heavy armour, 2–3 the AK-47 with light armour, 4 the shotgun and 5 the RPG-32. Mobiles 4 and
	/// 5 get the 100 adrenaline item, and the others get the 50.
	/// </summary>
	public static MobileConfig[] GenerateNewTeam()
	{
		return new MobileConfig[]
		{
			new MobileConfig(NameList.RandomName("Male"), Serial.NewMobile, 0
				, new ItemConfig[] { new ItemConfig(ItemID.Get(typeof(Item.Container)), Serial.NewItem), new ItemConfig(ItemID.Get(typeof(Item.HK_USP_Compact_45ACP)), Serial.NewItem), new ItemConfig(ItemID.Get(typeof(Item.HeavyArmor)), Serial.NewItem) }
				, new ItemConfig[] { new ItemConfig(ItemID.Get(typeof(Item.Adrenaline_50_mk)), Serial.NewItem) }),
			new MobileConfig(NameList.RandomName("Male"), Serial.NewMobile, 1
				, new ItemConfig[] { new ItemConfig(ItemID.Get(typeof(Item.Container)), Serial.NewItem), new ItemConfig(ItemID.Get(typeof(Item.HK_USP_Compact_45ACP)), Serial.NewItem), new ItemConfig(ItemID.Get(typeof(Item.HeavyArmor)), Serial.NewItem) }
				, new ItemConfig[] { new ItemConfig(ItemID.Get(typeof(Item.Adrenaline_50_mk)), Serial.NewItem) }),
			
			new MobileConfig(NameList.RandomName("Male"), Serial.NewMobile, 2
				, new ItemConfig[] { new ItemConfig(ItemID.Get(typeof(Item.Container)), Serial.NewItem), new ItemConfig(ItemID.Get(typeof(Item.AK_47)), Serial.NewItem), new ItemConfig(ItemID.Get(typeof(Item.LightArmor)), Serial.NewItem) }
				, new ItemConfig[] { new ItemConfig(ItemID.Get(typeof(Item.Adrenaline_50_mk)), Serial.NewItem) }),
			new MobileConfig(NameList.RandomName("Male"), Serial.NewMobile, 3
				, new ItemConfig[] { new ItemConfig(ItemID.Get(typeof(Item.Container)), Serial.NewItem), new ItemConfig(ItemID.Get(typeof(Item.AK_47)), Serial.NewItem), new ItemConfig(ItemID.Get(typeof(Item.LightArmor)), Serial.NewItem) }
				, new ItemConfig[] { new ItemConfig(ItemID.Get(typeof(Item.Adrenaline_50_mk)), Serial.NewItem) }),
			
			new MobileConfig(NameList.RandomName("Male"), Serial.NewMobile, 4
				, new ItemConfig[] { new ItemConfig(ItemID.Get(typeof(Item.Container)), Serial.NewItem), new ItemConfig(ItemID.Get(typeof(Item.Mossberg_500_Cruiser)), Serial.NewItem), new ItemConfig(ItemID.Get(typeof(Item.LightArmor)), Serial.NewItem) }
				, new ItemConfig[] { new ItemConfig(ItemID.Get(typeof(Item.Adrenaline_100_mk)), Serial.NewItem) }),
			new MobileConfig(NameList.RandomName("Male"), Serial.NewMobile, 5
				, new ItemConfig[] { new ItemConfig(ItemID.Get(typeof(Item.Container)), Serial.NewItem), new ItemConfig(ItemID.Get(typeof(Item.RPG_32)), Serial.NewItem), new ItemConfig(ItemID.Get(typeof(Item.LightArmor)), Serial.NewItem) }
				, new ItemConfig[] { new ItemConfig(ItemID.Get(typeof(Item.Adrenaline_100_mk)), Serial.NewItem) }),
		};
	}

	/// <summary>
	/// Returns one mobile with a Container and heavy armour. When _Armed is true, the pistol is
	/// placed between them, and the second list always holds the 50 adrenaline item.
	/// </summary>
	public static MobileConfig[] GenerateTutorialTeam(Boolean _Armed)
	{
		ItemConfig[] items;
		if(_Armed)
		{
			items = new ItemConfig[] { new ItemConfig(ItemID.Get(typeof(Item.Container)), Serial.NewItem), new ItemConfig(ItemID.Get(typeof(Item.HK_USP_Compact_45ACP)), Serial.NewItem), new ItemConfig(ItemID.Get(typeof(Item.HeavyArmor)), Serial.NewItem) };
		}
		else
		{
			items = new ItemConfig[] { new ItemConfig(ItemID.Get(typeof(Item.Container)), Serial.NewItem), new ItemConfig(ItemID.Get(typeof(Item.HeavyArmor)), Serial.NewItem) };
		}
		return new MobileConfig[]
		{
			new MobileConfig(NameList.RandomName("Male"), Serial.NewMobile, 0
				, items
				, new ItemConfig[] { new ItemConfig(ItemID.Get(typeof(Item.Adrenaline_50_mk)), Serial.NewItem) }),
		};
	}
}
