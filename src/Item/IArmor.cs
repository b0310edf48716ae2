/*
 * Armor hook mapping a hit's direction, damage and bullet type to an Int32.
 */
using System;
using UnityEngine;

namespace Item
{
//-----------------------------------------------------------------------------
public interface IArmor
{
	Int32 OnHit( Vector3 _direction, Int32 _damage, BulletType _bulletType );
}
}
