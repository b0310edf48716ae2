/*
 * Data holder for one player in a battle: id, name, Color as a UInt32, its MobileConfig array, a
 * GameResult and a PlayerType. Properties are plain get/set with no checks, and the mobiles array
 * is shared by reference with the caller.
 */
using System;
using Shared.Scripts.Network;

namespace Shared.Scripts.Network
{
// =============================================================================
// PlayerConfig
// =============================================================================
public class PlayerConfig
{
    private Int32 m_PlayerId;
    private String m_Name;
    private UInt32 m_Color;
    private MobileConfig[] m_Mobiles;
    private GameResult m_Result;
    private PlayerType m_Type;

    /// <summary>
    /// Sets only type, name and mobiles. PlayerId and Color stay 0 and Result keeps its enum
    /// default until assigned.
    /// </summary>
    public PlayerConfig( PlayerType _type, String _name, MobileConfig[] _mobiles )
    {
        m_Type = _type;
        m_Name = _name;
        m_Mobiles = _mobiles;
    }

    /// <summary>
    /// Leaves every field at its default: null name and mobiles, zero numbers, default enums.
    /// </summary>
    public PlayerConfig()
    {
    }

    // ---- Properties ----
    public Int32 PlayerId { get { return m_PlayerId; } 	set { m_PlayerId = value; }}
    public String Name { get { return m_Name; } 	    set { m_Name = value; }}
    public UInt32 Color { get { return m_Color; } 		set { m_Color = value; }}
    public MobileConfig[] Mobiles { get { return m_Mobiles; }  set { m_Mobiles = value; }}
    public GameResult Result { get { return m_Result; }        set { m_Result = value; }}
    public PlayerType Type { get { return m_Type; }            set { m_Type = value; }}
}
}
