/*
 * Item layer values: zero is Invalid, and weapon through backpack are 1 to 4.
 */
namespace Item
{
public enum Layer
{
	Invalid = 0,
	Weapon = 1,
	Armor = 2,
	Addon = 3,
	Backpack = 4,
}
}
