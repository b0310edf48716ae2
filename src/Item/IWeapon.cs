/*
 * Weapon contract: checks whether it can fire at a target, from the current place or a given
 * point, fires, and reports reaction ability and cost.
 */
using System;
using UnityEngine;

namespace Item
{
//-----------------------------------------------------------------------------
public interface IWeapon
{
	bool IsCanFire( Mobile _target );
	bool Fire( bool _Silent, Mobile _target );
	bool IsCanFireFromPoint( Vector3 _point, Mobile _target );
	bool IsCanReact { get; }
	Int32 FireCost { get; }
}
}
