using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>Into a battle through the menus, and taps on what `world` lists.</summary>
	public static class Hotseat
	{
		/// <summary>
		/// Boots offline, taps versus type _Mode (0 two players, 1 the bot), then _Location (twice if
		/// not yet chosen); returns with the first splash up. _Seed replaces the clock's seed.
		/// </summary>
		public static void Start(string _Location, int _Mode = 0, int _Seed = 1)
		{
			Play.Boot(new string[] { "--server", "127.0.0.1:9" });
			Rect menu = Play.Find("style=begin_menu").Value;
			Play.Tap(menu.x + 134, menu.y + 173);
			Assert.True(Play.UntilShown("image=gametypes_button", 5), Play.Screen);
			Play.Wait(1);
			Play.TapAfter("image=gametypes_button", _Mode + 1);
			GameConfig.BattleConfig.Seed = _Seed;
			for(int i = 0; i < 2 && Play.UntilShown("\"" + _Location + "\"", 1); ++i) {
				Play.TapAfter("\"" + _Location + "\"", 1);
				Play.Wait(0.5f);
			}
			Assert.True(Play.UntilShown("Tap to screen for play", 10), Play.Screen);
		}

		/// <summary>The `world` line of the unit at (_X, 0, _Z), null when none.</summary>
		public static string Unit(float _X, float _Z)
		{
			string at = string.Format(CultureInfo.InvariantCulture, " at ({0}, 0, {1}) ", _X, _Z);
			return Play.World.Split('\n').FirstOrDefault(l => l.Contains(at) && l.Contains(" unit team "));
		}

		/// <summary>The unit standing at (_X, 0, _Z).</summary>
		public static Mobile MobileAt(float _X, float _Z)
		{
			return UnityEngine.Object.FindObjectsOfType(typeof(Mobile)).Cast<Mobile>().Single(m => Vector3.Distance(m.Position, new Vector3(_X, 0, _Z)) < 0.01f);
		}

		public static string[] Lines(string _Prefix) { return Play.World.Split('\n').Where(l => l.StartsWith(_Prefix)).ToArray(); }

		public static void TapUnit(float _X, float _Z) { Play.TapWorld(Unit(_X, _Z) ?? "no unit at " + _X + "," + _Z); }
	}

	public class BattleTests
	{
		static bool Selected(string _Cell) { return Hotseat.Lines("GridControl/Unit " + _Cell + " ").Length == 1; }

		[Fact]
		public void SplashTapThenUnitsAreSelectedByTapOrTheChangeButton()
		{
			Hotseat.Start("Factory 1");
			Assert.Contains("\"Tap to screen for play player team\"", Play.Screen);
			Assert.Equal(new[] { 6, 6 }, new[] { "0", "1" }.Select(t => Hotseat.Lines("Scene/").Count(l => l.Contains("unit team " + t + " "))));
			Play.Tap(512, 300);
			Assert.DoesNotContain("Tap to screen", Play.Screen);

			Hotseat.TapUnit(1, -8);
			string name = Regex.Match(Hotseat.Unit(1, -8), "\"(.*)\"").Value;
			foreach(string text in new[] { name + "  style=mobile_name_label", "\"100 / 100\"", "\"4 / 4\"", "image=Weapons/Icons/AK_47" }) {
				Assert.Contains(text, Play.Screen);
			}
			Assert.True(Selected("1,-8"));
			Assert.Equal(new[] { 1, 1, 0 }, new[] { "1,-7 AP 3 ", "5,-4 AP 0 ", "3,-8 " }.Select(c => Hotseat.Lines("GridControl/Cell " + c).Length));

			Play.TapOn("style=button_change_mobile");
			Assert.True(Selected("3,-8"));
			Assert.Contains("image=Weapons/Icons/Mossberg_500_Cruiser", Play.Screen);
		}

		[Fact]
		public void MoveTakesACellThenAnArrowAndStopsWhenAnEnemyComesIntoSight()
		{
			Hotseat.Start("Old City 2");
			Play.Tap(512, 300);
			Hotseat.TapUnit(5, -8);
			Assert.Contains(" hidden ", Hotseat.Unit(5, 8));

			// The centre of the arrows cancels the cell.
			Play.TapWorld("GridControl/Cell 5,-6 ");
			Assert.Equal(9, Hotseat.Lines("GridControl/Dir ").Length);
			Assert.Empty(Hotseat.Lines("GridControl/Cell "));
			Play.TapWorld("GridControl/Dir 0,0 cancel");
			Assert.True(Hotseat.Lines("GridControl/Dir ").Length == 0 && Hotseat.Lines("GridControl/Cell ").Length > 40);

			// Four steps toward (9, -4); the third shows the RPG at (5, 8) past the wall's end.
			Play.TapWorld("GridControl/Cell 9,-4 ");
			Play.TapWorld("GridControl/Dir 0,1");
			Assert.True(Play.Until(() => Selected("8,-5"), 5), Play.World);
			Assert.Contains("AP 1/4", Hotseat.Unit(8, -5));
			Assert.Contains("\"1 / 4\"", Play.Screen);
			Assert.DoesNotContain(" hidden ", Hotseat.Unit(5, 8));

			// A last step, facing +x: the launcher in the right hand is then on the -z side.
			Play.TapWorld("GridControl/Cell 8,-4 ");
			Play.TapWorld("GridControl/Dir 1,0");
			Assert.True(Play.Until(() => Selected("8,-4"), 5), Play.World);
			Assert.Contains("R Hand/RPG_32(Clone) at (8.2, 1.1, -4.3) ", Play.World);
		}

		[Fact]
		public void AnEnemyThatSeesAUnitMoveFiresAndStopsItThenItsBurstTakesHp()
		{
			Hotseat.Start("Old City 2");
			Play.Tap(512, 300);
			Hotseat.TapUnit(-5, -8);
			Assert.Contains("AP 4/3", Hotseat.Unit(-5, 8));
			Play.TapWorld("GridControl/Cell -5,-6 ");
			Play.TapWorld("GridControl/Dir 0,1");
			Assert.True(Play.Until(() => Hotseat.Unit(-5, 8).Contains("AP 3/3"), 5), Play.World);
			Assert.True(Play.Until(() => Selected("-5,-7"), 10), Play.World);
			Assert.Contains("AP 2/3", Hotseat.Unit(-5, -7));
			Play.Wait(2);

			// The pistol: 5 rounds of 5, halved by the heavy armour in front; each shows its number.
			Hotseat.TapUnit(-5, 8);
			string seen = "";
			Assert.True(Play.Until(() => { seen += Play.Screen; return !Hotseat.Unit(-5, 8).Contains("HP 100/100"); }, 10));
			int lost = 100 - int.Parse(Regex.Match(Hotseat.Unit(-5, 8), @"HP (\d+)/").Groups[1].Value);
			Assert.True(lost > 0 && lost <= 10 && lost % 2 == 0, Hotseat.Unit(-5, 8));
			Assert.Contains("\"2\"  style=label", seen);
			Assert.Contains("\"Miss\"  style=label", seen);
			Assert.Contains("AP 1/3", Hotseat.Unit(-5, -7));
		}

		[Fact]
		public void RpgBlastAdrenalineDeathsAndTheWinScreen()
		{
			Hotseat.Start("Factory 1");
			Play.Tap(512, 300);
			// Four of the six enemies leave the board, as a player's units do when he leaves.
			foreach(Mobile mobile in UnityEngine.Object.FindObjectsOfType(typeof(Mobile))) {
				if(mobile.TeamId == 1 && mobile.Position.x < 2) {
					UnityEngine.Object.DestroyImmediate(mobile.gameObject);
				}
			}
			Hotseat.TapUnit(5, -8);
			Hotseat.TapUnit(5, 8);
			Assert.True(Play.UntilShown("\"90\"  style=label", 10), Play.Screen);
			Assert.True(Play.Until(() => Selected("5,-8"), 10), Play.World);
			Play.Wait(2);
			// The blast takes 90 from the target and from its neighbour 2 units away.
			Assert.Contains("HP 10/100", Hotseat.Unit(5, 8));
			Assert.Contains("HP 10/100", Hotseat.Unit(3, 8));
			Assert.Contains("AP 1/4", Hotseat.Unit(5, -8));

			Play.TapOn("image=Items/Icons/Adrenaline_100_mk");
			Assert.True(Play.UntilShown("\"+2 AP\"", 8), Play.Screen);
			Assert.True(Play.Until(() => Selected("5,-8"), 5), Play.World);
			Play.Wait(2);
			Assert.Contains("AP 3/4", Hotseat.Unit(5, -8));

			Hotseat.TapUnit(5, 8);
			Assert.True(Play.UntilShown("\"Dead\"", 15), Play.Screen);
			foreach(bool hidden in new[] { true, false }) {
				Assert.True(Play.Until(() => Hotseat.Lines("Human_Male_N1_Corpse").Any(l => l.Contains(" hidden") == hidden), 1));
			}
			Assert.True(Play.UntilShown("\"Tap to continue\"", 20), Play.Screen);
			Assert.Contains("you_won", Play.Screen);
			Assert.DoesNotContain(Hotseat.Lines("Scene/"), l => l.Contains("unit team 1 "));
			Play.Tap(512, 300);
			Assert.True(Play.UntilShown("image=gametypes_button", 5), Play.Screen);
		}

		[Fact]
		public void ViewTargetDragEndTurnAndQuitButtons()
		{
			Hotseat.Start("Factory 1");
			Play.Tap(512, 300);
			string camera = Hotseat.Lines("camera ")[0];
			Play.TapOn("style=button_change_view");
			Play.Wait(2);
			Assert.Contains("looking (0, -1, 0)", Hotseat.Lines("camera ")[0]);
			Play.TapOn("style=button_change_view");
			Play.Wait(2);
			Assert.Equal(camera, Hotseat.Lines("camera ")[0]);

			Play.TapOn("style=button_enemy_1");
			Assert.True(Play.Until(() => Hotseat.Unit(5, 8).Contains("screen (512, 288)"), 3), Play.World);
			ConsolePlayer.Host.Execute("drag 500 300 300 300");
			Play.Wait(1);
			Assert.Contains("screen (3", Hotseat.Unit(5, 8));
			// A pan by a screen delta: x goes along the camera's right, flat on the ground.
			Vector3 before = Viewer.instance.PosState.ViewPoint;
			Viewer.instance.MoveByControl(new Vector2(1, 0), 1);
			Vector3 right = Viewer.instance.transform.right;
			Assert.True(Vector3.Distance(new Vector3(right.x, 0, right.z).normalized, Viewer.instance.PosState.ViewPoint - before) < 0.001f);

			// End turn: the other side sees its own units and, of ours, the launcher at the wall's end.
			Play.TapOn("style=button_change_turn");
			Assert.Contains("\"Tap to screen for play opponent team\"", Play.Screen);
			Play.Tap(512, 300);
			// The turn starts with its first unit selected.
			Assert.True(Selected("-5,8"));
			string[] units = Hotseat.Lines("Scene/").Where(l => l.Contains(" unit team ") && !l.Contains(" hidden ")).ToArray();
			Assert.True(units.Length == 7 && units.Count(l => l.Contains("team 1 ")) == 6 && units.Any(l => l.Contains(" at (5, 0, -8) ")), string.Join("\n", units));

			Play.TapOn("style=button_quit_to_menu");
			Assert.Contains("\"Are you sure you want to go to the main menu?\"", Play.Screen);
			Play.TapOn("\"No\"");
			Assert.DoesNotContain("Are you sure", Play.Screen);
			Play.TapOn("style=button_quit_to_menu");
			Play.TapOn("\"Yes\"");
			Assert.True(Play.UntilShown("image=gametypes_button", 5), Play.Screen);
		}

		[Fact]
		public void RouterFindsPathsAndRangesAroundWallsUnitsAndTheGroundsEdge()
		{
			Hotseat.Start("Factory 1");
			Play.Tap(512, 300);
			Router router = Router.instance;
			Func<int, int, CellID> c = (x, y) => new CellID(x, y);

			// Round the wall (cells -6..4 of row 0): 16 steps by either end.
			List<CellID> path = router.GeneratePath(c(-3, -8), c(-3, 8), false);
			Assert.True(path.Count == 17 && path[16].Equals(c(-3, 8)), string.Join(" ", path));
			for(int i = 1; i < path.Count; ++i) {
				Assert.True(Math.Max(Math.Abs(path[i].x - path[i - 1].x), Math.Abs(path[i].y - path[i - 1].y)) == 1, path[i].ToString());
				Assert.False(router.RouterMap.GetCellValue(path[i].x, path[i].y, true), path[i].ToString());
			}
			// Round a unit standing between.
			path = router.GeneratePath(c(-4, -8), c(-2, -8), false);
			Assert.True(path.Count == 3 && !path.Contains(c(-3, -8)), string.Join(" ", path));
			Assert.Null(router.GeneratePath(c(-3, -8), c(0, 0), false));
			Assert.Null(router.GeneratePath(c(11, 11), c(13, 11), false));

			Dictionary<CellID, int> range = router.GetCellsAtRange(c(-3, -1), 2);
			Assert.Equal(new[] { 0, 1, 2 }, new[] { range[c(-3, -1)], range[c(-2, -2)], range[c(-5, -3)] });
			Assert.True(range.Count == 15 && !range.Keys.Any(k => k.y >= 0), "past the wall");
			Assert.False(router.GetCellsAtRange(c(-4, -8), 1).ContainsKey(c(-3, -8)));
			// The ground ends at 12.5: no cell beyond it.
			Assert.Equal(4, router.GetCellsAtRange(c(12, 12), 1).Count);

			// A unit stopped between two cells holds the cell it stands in.
			Mobile walker = Hotseat.MobileAt(-3, -8);
			walker.Move(router.GetCoordAtCell(-3, -6), Vector3.forward);
			Play.Wait(0.2f);
			walker.Stop();
			CellID at = router.GetCellAtCoords(walker.Position);
			Assert.True(walker.Position.z > -8 && router.RouterMap.GetCellValue(at.x, at.y, true), walker.Position.ToString());
		}

		[Fact]
		public void PoolsKeepWhatWaitsAndASceneWithoutPlayersCloses()
		{
			using(BotTests.Printed log = new BotTests.Printed()) {
				Play.Boot();
				// An action added while none is current waits for the next push.
				new GameObject("Pool").AddComponent<ActionsPool>();
				ActionsPool.Add(new Action.GameOver());
				Assert.Null(ActionsPool.Current);

				// States set for the same time all take effect, in the order they were set.
				StatesPool<int> states = new StatesPool<int>();
				List<int> changed = new List<int>();
				states.changeDelegate = changed.Add;
				states.set(1);
				states.set(2);
				states.add(3, 0);
				for(int i = 0; i < 3; ++i) {
					states.update();
				}
				Assert.Equal(new[] { 1, 2, 3 }, changed);

				// A scene with no players to set up closes without an error.
				GameConfig.GameType = GameType.Hotseat;
				GameConfig.BattleConfig = new Shared.Scripts.Network.BattleConfig();
				GameObject scene = new GameObject("Scene");
				scene.AddComponent<Scene>();
				Play.Wait(0.1f);
				UnityEngine.Object.Destroy(scene);
				Play.Wait(0.1f);
				Assert.DoesNotContain("[error]", log.Text);
			}
		}

		[Fact]
		public void ArmourTakesMoreInFrontAndHitChanceHalvesWithDistance()
		{
			Hotseat.Start("Factory 1");
			Func<float, float, Mobile> at = Hotseat.MobileAt;

			// Both face -z: a shot going +z hits their front; a blast goes through.
			Func<Mobile, float, float, BulletType, int> hit = (m, x, z, type) => m.Armor.OnHit(new Vector3(x, 0, z), 50, type);
			Mobile heavy = at(-5, 8), light = at(-1, 8);
			Assert.Equal(new[] { 25, 35, 35, 50, 35, 45 }, new[] { hit(heavy, 0, 1, BulletType.Penetrating), hit(heavy, 0, -1, BulletType.Penetrating),
				hit(heavy, 1, 0, BulletType.Penetrating), hit(heavy, 0, 1, BulletType.Explosion),
				hit(light, 0.2f, 1, BulletType.Penetrating), hit(light, 0, -1, BulletType.Penetrating) });

			// 2^(-d/b), Accuracy at 20: the pistol's 0.7 is 0.49 at 40; the RPG's 1 stays 1.
			MethodInfo accuracy = typeof(Item.BaseWeapon).GetMethod("GetAccuracy", BindingFlags.NonPublic | BindingFlags.Instance);
			Func<float, float, double> chance = (x, d) => Math.Round((float)accuracy.Invoke(at(x, -8).Weapon, new object[] { d }), 3);
			Assert.Equal(new[] { 0.49, 1 }, new[] { chance(-5, 40), chance(5, 40) });
		}
	}
}
