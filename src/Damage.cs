using UnityEngine;
using Item;

/// <summary>
/// Damage return type
/// </summary>
public class Damage
{
    /// <summary>
    /// Value is stored as given, with no range or sign check.
    /// </summary>
    public Damage(int _Value, IWeapon _Weapon)
    {
        Value = _Value;
        Weapon = _Weapon;
    }

    /// <summary>
    /// Damage value
    /// </summary>
    public int Value { get; set; }

    /// <summary>
    /// Offender weapon description 
    /// </summary>
    public IWeapon Weapon { get; set; }
}
