// Stand-in for the game server: one online battle of two accounts, with its numbered command log.
using System;
using System.Threading;
using System.Collections.Generic;
using LitJson;
using Shared.Scripts.Common;
using Shared.Scripts.Network;

namespace ServerStandIn
{
	public class Battle
	{
		/// <summary>
		/// The visible levels of the client's LevelConfig (Factory 1, Factory 2, Old City 1, Old City 2);
		/// the tutorial is left out.
		/// </summary>
		private const int LEVEL_COUNT = 4;

		/// <summary>
		/// The client's player colours (ARGB); each player gets another one.
		/// </summary>
		private static readonly uint[] COLORS = { 0xFFD03030, 0xFF3070D0, 0xFF30B040, 0xFFE0C020, 0xFFA040C0, 0xFFE08020 };

		private static readonly string[] NAMES = { "Abbott", "Brooks", "Crane", "Doyle", "Evans", "Fisher", "Garner", "Holt", "Ingram", "Jordan", "Knox", "Lang", "Mercer", "Nash", "Owens", "Pierce" };

		/// <summary>
		/// The client's item ids (the ItemID attributes of src/Item).
		/// </summary>
		private const uint CONTAINER = 1;
		private const uint AK_47 = 4096;
		private const uint HK_USP_COMPACT_45ACP = 4097;
		private const uint MOSSBERG_500_CRUISER = 4098;
		private const uint RPG_32 = 4099;
		private const uint ADRENALINE_50_MK = 8193;
		private const uint ADRENALINE_100_MK = 8195;
		private const uint HEAVY_ARMOR = 12290;
		private const uint LIGHT_ARMOR = 12291;

		private static Random m_Random = new Random();

		static Battle()
		{
			// BattleID has a public static field (INVALID_ID) that LitJson would follow for ever.
			JsonMapper.RegisterExporter<BattleID>(WriteBattleID);
		}

		public Account[] Players { get; private set; }
		public BattleConfig Config { get; private set; }
		public string ConfigJson { get; private set; }
		public BattleID Id { get { return Config.BattleId; } }

		/// <summary>
		/// Every command given so far, by number: MakeAction and DisposePlayer packets.
		/// </summary>
		private List<Func<OutPacket>> m_Log = new List<Func<OutPacket>>();

		/// <summary>
		/// Per player: closed the battle (BattleClose), sent its BattleResult, counted in the
		/// statistics, taken out with DisposePlayer.
		/// </summary>
		public bool[] Closed = new bool[2];
		public bool[] Reported = new bool[2];
		public bool[] Counted = new bool[2];
		public bool[] Disposed = new bool[2];

		/// <summary>
		/// Per player: the timer that takes the player out after a drop, or null.
		/// </summary>
		public Timer[] Waiting = new Timer[2];

		public Battle(Account _First, Account _Second)
		{
			Players = new Account[] { _First, _Second };

			int first = m_Random.Next(COLORS.Length);
			int second = (first + 1 + m_Random.Next(COLORS.Length - 1)) % COLORS.Length;

			// Serials as the client's TeamBuilder gives them: mobiles and items each numbered from
			// the start of their range, unique within the battle.
			Serial.Reset();

			BattleConfig config = new BattleConfig();
			config.Seed = m_Random.Next();
			config.Level = m_Random.Next(LEVEL_COUNT);
			config.BattleId = new BattleID(new int[] { _First.Id, _Second.Id }, DateTime.UtcNow.Ticks);
			config.Players = new PlayerConfig[]
			{
				CreatePlayer(_First, COLORS[first]),
				CreatePlayer(_Second, COLORS[second])
			};
			Config = config;
			ConfigJson = JsonMapper.ToJson(config);
		}

		public string Summary
		{
			get { return "level=" + Config.Level + " seed=" + Config.Seed + " battle=" + JsonMapper.ToJson(Id) + " players=" + Players[0].Name + "," + Players[1].Name; }
		}

		public int IndexOf(Account _Account)
		{
			return Array.IndexOf(Players, _Account);
		}

		/// <summary>
		/// The game is decided once a player has sent a result or was taken out.
		/// </summary>
		public bool Over
		{
			get { return Reported[0] || Reported[1] || Disposed[0] || Disposed[1]; }
		}

		/// <summary>
		/// Not closed and no result sent by this player: the login answer offers it to continue.
		/// </summary>
		public bool IsUnfinishedFor(Account _Account)
		{
			int index = IndexOf(_Account);
			return index >= 0 && !Closed[index] && !Reported[index];
		}

		public OutPacket AddAction(string _Action)
		{
			int number = m_Log.Count;
			m_Log.Add(() => Send.MakeAction(number, _Action));
			return m_Log[number]();
		}

		public OutPacket AddDispose(int _Player)
		{
			int number = m_Log.Count;
			m_Log.Add(() => Send.DisposePlayer(number, _Player));
			return m_Log[number]();
		}

		/// <summary>
		/// The commands from number _First on.
		/// </summary>
		public List<OutPacket> LogFrom(int _First)
		{
			List<OutPacket> packets = new List<OutPacket>();
			for (int i = Math.Max(0, _First); i < m_Log.Count; ++i)
				packets.Add(m_Log[i]());
			return packets;
		}

		private static PlayerConfig CreatePlayer(Account _Account, uint _Color)
		{
			PlayerConfig player = new PlayerConfig(PlayerType.Mirror, _Account.Name, CreateTeam());
			player.PlayerId = _Account.Id;
			player.Color = _Color;
			return player;
		}

		/// <summary>
		/// The team of the client's TeamBuilder.GenerateNewTeam: six soldiers, each with a
		/// container, a weapon and armour equipped and an adrenaline item.
		/// </summary>
		private static MobileConfig[] CreateTeam()
		{
			return new MobileConfig[]
			{
				CreateMobile(0, HK_USP_COMPACT_45ACP, HEAVY_ARMOR, ADRENALINE_50_MK),
				CreateMobile(1, HK_USP_COMPACT_45ACP, HEAVY_ARMOR, ADRENALINE_50_MK),
				CreateMobile(2, AK_47, LIGHT_ARMOR, ADRENALINE_50_MK),
				CreateMobile(3, AK_47, LIGHT_ARMOR, ADRENALINE_50_MK),
				CreateMobile(4, MOSSBERG_500_CRUISER, LIGHT_ARMOR, ADRENALINE_100_MK),
				CreateMobile(5, RPG_32, LIGHT_ARMOR, ADRENALINE_100_MK),
			};
		}

		private static MobileConfig CreateMobile(int _Place, uint _Weapon, uint _Armor, uint _Adrenaline)
		{
			// The same order of serials as TeamBuilder: the mobile first, then its items in order.
			string name = NAMES[m_Random.Next(NAMES.Length)];
			Serial serial = Serial.NewMobile;
			ItemConfig[] equiped = new ItemConfig[]
			{
				new ItemConfig(CONTAINER, Serial.NewItem),
				new ItemConfig(_Weapon, Serial.NewItem),
				new ItemConfig(_Armor, Serial.NewItem)
			};
			ItemConfig[] items = new ItemConfig[] { new ItemConfig(_Adrenaline, Serial.NewItem) };
			return new MobileConfig(name, serial, _Place, equiped, items);
		}

		public static string BattleIdJson(BattleID _Id)
		{
			return JsonMapper.ToJson(_Id);
		}

		private static void WriteBattleID(BattleID _Id, JsonWriter _Writer)
		{
			_Writer.WriteObjectStart();
			_Writer.WritePropertyName("Players");
			_Writer.WriteArrayStart();
			foreach (int player in _Id.Players)
				_Writer.Write(player);
			_Writer.WriteArrayEnd();
			_Writer.WritePropertyName("StartTime");
			_Writer.Write(_Id.StartTime);
			_Writer.WriteObjectEnd();
		}
	}
}
