/*
 * Data holder for a battle: an Int32 seed and level, its BattleID, and the PlayerConfig array of
 * its players. Each is a plain get/set property with no checks, and with no constructor they start
 * at 0 and null.
 */
using System;
using Shared.Scripts.Network;
using Shared.Scripts.Common;


namespace Shared.Scripts.Network
{
// =============================================================================
// BattleConfig
// =============================================================================
public class BattleConfig
{
    private Int32 m_Seed;
    private Int32 m_Level;
    private BattleID m_BattleID;
    private PlayerConfig[] m_Players;

    // ---- Properties ----
    public Int32 Seed { 	get { return m_Seed;   } 	       set { m_Seed   = value; }}
    public Int32 Level { 	get { return m_Level;  } 		   set { m_Level  = value; }}
    public BattleID BattleId { get { return m_BattleID; }      set { m_BattleID = value; } }
    /// <summary>
    /// The array reference is stored and returned as is, so the caller and this config share one
    /// array.
    /// </summary>
    public PlayerConfig[] Players { get { return m_Players; }  set { m_Players = value; } }
}
}
