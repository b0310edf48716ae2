/*
 * Data holder for one mobile: name, serial, place, and two ItemConfig arrays for equipped and
 * carried items. The serial is kept as an Int32 after an explicit cast from the Serial type. The
 * arrays are stored by reference, so edits through them are seen by whoever else holds them.
 */
using System;
using Shared.Scripts.Network;
using Shared.Scripts.Common;

namespace Shared.Scripts.Network
{
// =============================================================================
// MobileConfig
// =============================================================================
public class MobileConfig
{
    private string m_Name;
    private ItemConfig[] m_Items;
    private ItemConfig[] m_Equiped;
    private Int32 m_Serial;
    private Int32 m_Place;

    /// <summary>
    /// Takes the equipped array before the items array, the reverse of the field order, so swapping
    /// the arguments misfiles items.
    /// </summary>
    public MobileConfig( String _Name, Shared.Scripts.Common.Serial _Serial, Int32 _Place, ItemConfig[] _Equiped, ItemConfig[] _Items )
    {
        m_Name   = _Name;
        m_Serial = (Int32)_Serial;
        m_Place  = _Place;

        m_Items  = _Items;
        m_Equiped = _Equiped;
    }

    /// <summary>
    /// Leaves the name and both arrays null and the serial and place zero.
    /// </summary>
    public MobileConfig()
    {
    }

    // ---- Properties ----
    public String Name { get { return m_Name; } 	set { m_Name = value; }}
    public ItemConfig[] Items { get { return m_Items; } 	set { m_Items = value; }}
    public ItemConfig[] Equiped { get { return m_Equiped; } 	set { m_Equiped = value; }}
    public Int32 Serial { get { return m_Serial; } 	set { m_Serial = value; }}
    public Int32 Place { get { return m_Place; } 	set { m_Place = value; }}
}
}
