using System.Collections.Generic;
using Shared.Scripts.Network;

/// <summary>
/// What the developer's AI debug view draws.
/// </summary>
public class AIDebugConfig
{
	public bool DrawUnitPath { get; set; }
}

/// <summary>
/// The setup of the battle to play, filled in by the menus before the level loads.
/// </summary>
public static class GameConfig
{
	/// <summary>
	/// The players' colours as ARGB, opaque, so that "#" colour codes in labels can show them.
	/// </summary>
	private static readonly uint[] COLORS = { 0xFFD03030, 0xFF3070D0, 0xFF30B040, 0xFFE0C020, 0xFFA040C0, 0xFFE08020 };

	private static BattleConfig m_BattleConfig = new BattleConfig();

	public static GameType GameType { get; set; }

	public static BattleConfig BattleConfig {
		get { return m_BattleConfig; }
		set { m_BattleConfig = value; }
	}

	/// <summary>
	/// Null unless a developer sets it.
	/// </summary>
	public static AIDebugConfig AIDebugConfig { get; set; }

	/// <summary>
	/// Gives each player of the battle a distinct colour.
	/// </summary>
	public static void RandomizeColors()
	{
		List<uint> colors = new List<uint>(COLORS);
		foreach(PlayerConfig player in m_BattleConfig.Players) {
			int index = UnityEngine.Random.Range(0, colors.Count);
			player.Color = colors[index];
			colors.RemoveAt(index);
		}
	}
}
