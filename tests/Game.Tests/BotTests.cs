using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// The battle against the bot, played offline on Factory 1 (the wall's open end at +x, where
	/// both launchers stand): the bot's turn after the player's end of turn.
	/// </summary>
	public class BotTests
	{
		/// <summary>
		/// A unit as the Player's `world` lists it.
		/// </summary>
		public class Unit
		{
			public int Team;
			public float X, Z;
			public int HP, AP;
			public string Line;
		}

		/// <summary>
		/// What the Player prints while it is open.
		/// </summary>
		public sealed class Printed : IDisposable
		{
			private readonly TextWriter m_Old = Console.Out;
			private readonly StringWriter m_Text = new StringWriter();

			public Printed() { Console.SetOut(m_Text); }
			public string Text { get { return m_Text.ToString(); } }
			public void Dispose() { Console.SetOut(m_Old); }
		}

		public static List<Unit> Units()
		{
			List<Unit> units = new List<Unit>();
			foreach(string line in Play.World.Split('\n')) {
				Match m = Regex.Match(line, @"^Scene/Player/[^/]* at \((-?[\d.]+), -?[\d.]+, (-?[\d.]+)\).* unit team (\d) "".*"" HP (\d+)/\d+ AP (\d+)/");
				if(m.Success) {
					units.Add(new Unit { X = Number(m.Groups[1].Value), Z = Number(m.Groups[2].Value), Team = int.Parse(m.Groups[3].Value),
						HP = int.Parse(m.Groups[4].Value), AP = int.Parse(m.Groups[5].Value), Line = line });
				}
			}
			return units;
		}

		public static Unit UnitAt(int _Team, float _X, float _Z)
		{
			return Units().FirstOrDefault(u => u.Team == _Team && u.X == _X && u.Z == _Z);
		}

		public static float Number(string _Text)
		{
			return float.Parse(_Text, CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Offline, versus, the bot, Factory 1: the battle up to the player's splash.
		/// </summary>
		public static void StartBotBattle(params string[] _Args)
		{
			Play.Boot(_Args);
			Rect offline = Play.Find("style=begin_menu").Value;
			Play.Tap(offline.x + 134, offline.y + 173);			// the window's lower button: play offline
			Assert.True(Play.UntilShown("image=gametypes_button", 5));
			Play.Wait(2);										// the panel slides in
			Rect types = Play.Find("image=gametypes_button").Value;
			Play.Tap(types.x + 240, types.y + 195);				// the second game type: the bot
			Assert.True(Play.UntilShown("\"Factory 1\"", 5));
			Play.Wait(2);										// the planet turns to the locations
			string[] lines = Play.Screen.Split('\n');
			int label = Array.FindIndex(lines, l => l.Contains("\"Factory 1\""));
			Play.TapOn(lines[label + 1].Trim());					// its ring
			Assert.True(Play.UntilShown("Tap to screen for play", 10), Play.Screen);
			Play.TapOn("Tap to screen for play");
		}

		/// <summary>
		/// The player's move of the unit at _From to the cell _To, facing +z.
		/// </summary>
		public static void Move(int _FromX, int _FromZ, int _ToX, int _ToZ)
		{
			Play.TapWorld(string.Format("Scene/Player/Human_Male_N1(Clone) at ({0}, 0, {1})", _FromX, _FromZ));
			Play.TapWorld(string.Format("GridControl/Cell {0},{1} AP", _ToX, _ToZ));
			Play.TapWorld("GridControl/Dir 0,1");
			Assert.True(Play.Until(() => UnitAt(0, _ToX, _ToZ) != null, 10));
		}

		/// <summary>
		/// Ends the turn and runs frames until the player's splash is back, calling _Watch every
		/// tenth of a second of the bot's turn.
		/// </summary>
		public static void BotTurn(System.Action _Watch)
		{
			Play.TapOn("style=button_change_turn");
			Assert.Contains("Waiting for angry bot team movements", Play.Screen);
			Assert.True(Play.Until(() => { _Watch(); return Play.Screen.Contains("Tap to screen for play"); }, 200), Play.Screen);
			Play.TapOn("Tap to screen for play");
		}

		/// <summary>
		/// The point of the ground (y = 0) that the main camera looks at.
		/// </summary>
		public static Vector3 LookedAt()
		{
			Match m = Regex.Match(Play.World, @"camera Main Camera at \((-?[\d.]+), (-?[\d.]+), (-?[\d.]+)\) looking \((-?[\d.]+), (-?[\d.]+), (-?[\d.]+)\)");
			Vector3 at = new Vector3(Number(m.Groups[1].Value), Number(m.Groups[2].Value), Number(m.Groups[3].Value));
			Vector3 looking = new Vector3(Number(m.Groups[4].Value), Number(m.Groups[5].Value), Number(m.Groups[6].Value));
			return at + looking * (at.y / -looking.y);
		}

		[Fact]
		public void BotUnitsThinkWalkFireHideAndGiveTheTurnBack()
		{
			using(Printed log = new Printed()) {
				StartBotBattle();
				Assert.Equal("Manual,AI", MenuTests.Types);

				// The camera follows the bot's units: it looks at one of them while it walks, over
				// the whole screen while the player's panel is hidden.
				bool followed = false, fullScreen = false;
				BotTurn(() => {
					Vector3 look = LookedAt();
					followed |= Units().Any(u => u.Team == 1 && (u.X % 1 != 0 || u.Z % 1 != 0) && Vector3.Distance(new Vector3(u.X, 0, u.Z), look) < 3);
					fullScreen |= Camera.main.rect.height == 1;
				});
				Assert.True(followed);
				Assert.True(fullScreen);

				// Each unit thinks through its brain: the first one pursues nothing it can see, walks
				// its full AP (3) towards the cover behind the wall one cell at a time while its state
				// goes on, then idles and hands over.
				string[] bot = log.Text.Split('\n').Where(l => l.StartsWith("Bot ")).ToArray();
				string first = Regex.Match(bot[0], @"^Bot (\S+) ").Groups[1].Value;
				Assert.Equal(new[] { "start from state PursuitState", "switch to state AIStateMoveToCover", "switch to state IdleState" },
					bot.Take(3).Select(l => l.Substring(("Bot " + first + " ").Length)).ToArray());
				Assert.EndsWith(" start from state PursuitState", bot[3]);
				Assert.NotNull(UnitAt(1, -5, 5));
				Assert.Equal(0, UnitAt(1, -5, 5).AP);

				// The launcher picks its target, fires at the one unit it sees past the wall's end,
				// and hides with the AP left.
				Assert.Matches(@"Bot \S+ start from state HeavyTargetSelect\nBot \S+ switch to state AttackState\n\[flurry\] event Fire ID=\d+\nMove to hide point 4,7 from 5,8\n", log.Text);
				Assert.NotNull(UnitAt(1, 4, 7));
				Assert.True(UnitAt(0, 5, -8).HP < 100);
				// It faces back the way it came, toward 5,8.
				Vector3 facing = Hotseat.MobileAt(4, 7).transform.forward;
				Assert.True(Vector3.Distance(new Vector3(1, 0, 1).normalized, facing) < 0.001f, facing.ToString());

				// From its second turn on a unit keeps its weapon's fire cost (1) back for reaction:
				// 2 steps on, 1 AP left; one with no more AP than that stays where it is.
				Hotseat.MobileAt(-3, 5).MaxAP = 1;
				BotTurn(() => { });
				Assert.NotNull(UnitAt(1, -5, 3));
				Assert.Equal(1, UnitAt(1, -5, 3).AP);
				Assert.Equal(1, UnitAt(1, -3, 5).AP);
				Assert.DoesNotContain("[error]", log.Text);
			}
		}

		[Fact]
		public void LauncherAimsAtTheUnitWithMostEnemiesAround()
		{
			using(Printed log = new Printed()) {
				StartBotBattle();
				// In the launcher's sight past the wall: the shotgun (listed first) at (6, -10) with
				// one unit near it, and the launcher (5, -8) with two, the rifle at (3, -6) out of
				// sight and out of the shotgun's blast.
				Move(3, -8, 6, -10);
				Move(1, -8, 3, -6);

				BotTurn(() => { });

				// Two blasts at (5, -8), the second after its adrenaline: the rifle is hit too.
				Assert.Matches(@"event Fire ID=\d+\n\[flurry\] event UseItem ID=\d+\n\[flurry\] event Fire ID=\d+\n", log.Text);
				Unit rifle = UnitAt(0, 3, -6);
				Assert.True(rifle == null || rifle.HP < 100, Play.World);
				Assert.Null(UnitAt(0, 5, -8));
			}
		}
	}
}
