/*
 * Data holder pairing an item id with a serial, stored as plain Int32 values.
 */
using System;
using Shared.Scripts.Network;
using Shared.Scripts.Common;


namespace Shared.Scripts.Network
{
// =============================================================================
// ItemConfig
// =============================================================================
public class ItemConfig
{

    private UInt32 m_ItemId;
    private Int32 m_Serial;

    /// <summary>
    /// The Serial argument is narrowed to Int32 by an explicit cast. From then on the Serial
    /// property reads and writes plain integers.
    /// </summary>
    public ItemConfig( UInt32 _ItemID, Shared.Scripts.Common.Serial _Serial )
    {
        m_ItemId = _ItemID;
        m_Serial = (Int32)_Serial;
    }

    /// <summary>
    /// Leaves the id and serial at zero until the properties are set.
    /// </summary>
    public ItemConfig()
    {
    }

    // ---- Properties ----
    public UInt32 ItemID { get { return m_ItemId; } 	set { m_ItemId = value; }}

    public Int32 Serial { get { return m_Serial; } 	set { m_Serial = value; }}
}
}
