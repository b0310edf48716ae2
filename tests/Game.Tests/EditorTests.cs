using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using ConsolePlayer;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// The developers' tools: the AI debug view and the map editor in a battle against the bot with
	/// --ai-debug (Factory 1, see BotTests), the message list and the frame counter.
	/// </summary>
	public class EditorTests
	{
		private const string Green = "colour (0, 1, 0, 0.1)";
		private const string Red = "colour (1, 0, 0, 0.1)";
		private const string White = "colour (1, 1, 1, 0.1)";

		/// <summary>
		/// The debug view's cells as the Player's `world` lists them.
		/// </summary>
		private static string[] Quads()
		{
			return Play.World.Split('\n').Where(l => l.StartsWith("  quad at ")).ToArray();
		}

		private static string CameraLine(string _Name)
		{
			return Play.World.Split('\n').FirstOrDefault(l => l.StartsWith("camera " + _Name + " "));
		}

		/// <summary>
		/// Holds the mouse down from ground point 1 to ground point 2 as the main camera shows them.
		/// </summary>
		private static void Drag(float _X1, float _Z1, float _X2, float _Z2)
		{
			Vector3 a = Camera.main.WorldToScreenPoint(new Vector3(_X1, 0, _Z1));
			Vector3 b = Camera.main.WorldToScreenPoint(new Vector3(_X2, 0, _Z2));
			Host.Execute(string.Format(CultureInfo.InvariantCulture, "drag {0} {1} {2} {3}", a.x, Screen.height - a.y, b.x, Screen.height - b.y));
		}

		[Fact]
		public void AIDebugViewDrawsTheBotsPathsDuringItsTurnOnly()
		{
			BotTests.StartBotBattle("--ai-debug");
			Assert.DoesNotContain("draws nothing", CameraLine("Main Camera"));
			Assert.Null(CameraLine("DebugCamera"));

			Play.TapOn("style=button_change_turn");
			Assert.DoesNotContain("Waiting for", Play.Screen);
			Assert.EndsWith("draws nothing", CameraLine("Main Camera"));
			Assert.Equal("camera DebugCamera at (0, 20, 0) looking (0, -1, -0) orthographic", CameraLine("DebugCamera"));
			// The first unit's way to its cover, each cell wiped as it is walked.
			string[] path = new[] { 8, 7, 6, 5 }.Select(z => "  quad at (-5, 0, " + z + ") " + Green).ToArray();
			Assert.Equal(path, Quads().Where(q => q.Contains("(-5, 0, ")).ToArray());
			Assert.True(Play.Until(() => !Quads().Contains(path[1]), 5));
			Assert.DoesNotContain(" hidden unit team 1", Play.World);

			Assert.True(Play.Until(() => Play.Screen.Contains("Tap to screen for play"), 60));
			Assert.DoesNotContain("draws nothing", CameraLine("Main Camera"));
			Assert.Null(CameraLine("DebugCamera"));
		}

		[Fact]
		public void MapEditorPaintsCellsThatPathsGoRoundAndItsCameraScrolls()
		{
			BotTests.StartBotBattle("--ai-debug");
			Play.TapOn("style=button_change_turn");

			// While the first unit walks, the mouse held over the cells in front of the second one:
			// its way to its cover goes straight down x = -3 when they are free.
			Drag(-3, 7, -3, 6);
			Assert.Contains("  quad at (-3, 0, 7) " + Red, Quads());
			Assert.True(Play.Until(() => BotTests.UnitAt(1, -1, 8) == null, 10));
			Assert.Null(BotTests.UnitAt(1, -3, 8));
			// A path over the cell would have drawn it green and wiped it.
			Assert.Contains("  quad at (-3, 0, 7) " + Red, Quads());

			Host.Execute("key left 1");
			Assert.StartsWith("camera DebugCamera at (-15, 20, 0) ", CameraLine("DebugCamera"));
		}

		[Fact]
		public void MapEditorTurnedOnShowsTheGridAndMakesANewMap()
		{
			BotTests.StartBotBattle("--ai-debug");
			Play.TapOn("style=button_change_turn");

			// As the developer turns it on: every cell of the board, the wall's red, drawn at the top
			// of the level's bounds, and the main camera under the editor's controller.
			MapEditor editor = GameObject.Find("Editor").transform.Find("MapEditor").GetComponent<MapEditor>();
			editor.TurnOn();
			Play.Wait(0.1f);
			Assert.Equal(25 * 25, Quads().Length);
			Assert.Equal(Enumerable.Range(-6, 11).Select(x => "  quad at (" + x + ", 2, 0) " + Red), Quads().Where(q => q.Contains(Red)));
			Assert.EndsWith("orthographic draws nothing", CameraLine("Main Camera"));
			MapEditorCameraController controller = Camera.main.GetComponent<MapEditorCameraController>();
			controller.ChangeView();
			Assert.StartsWith("camera Main Camera at (0, 20, 0) looking (0, 0, 1) draws", CameraLine("Main Camera"));
			controller.ChangeView();
			Assert.StartsWith("camera Main Camera at (0, 20, 0) looking (0, -1, -0) orthographic", CameraLine("Main Camera"));

			// A painted cell, then a new map from the scenery: the cell is free again.
			Drag(0, -5, 0, -5);
			Assert.Contains("  quad at (0, 2, -5) " + Red, Quads());
			editor.CreateNewRouterMap();
			Play.Wait(0.1f);
			Assert.Contains("  quad at (0, 2, -5) " + White, Quads());
			Assert.Equal(11, Quads().Count(q => q.Contains(Red)));
			// With drawObstacles off the mouse clears cells: a cell of the wall.
			editor.drawObstacles = false;
			Drag(0, 0, 0, 0);
			Assert.Contains("  quad at (0, 2, 0) " + White, Quads());

			// The grid off: none of its cells is left.
			editor.TurnOnGrid(false);
			Play.Wait(0.1f);
			Assert.DoesNotContain(Quads(), q => q.Contains(White) || q.Contains(Red));
		}

		[Fact]
		public void MessageListShowsItsLast17LinesUntilTheyFade()
		{
			Play.Boot();
			GUIMessageList list = new GameObject("GUIMessageList").AddComponent<GUIMessageList>();
			for(int i = 0; i < 20; ++i) {
				list.Add("line " + i, Color.white);
			}
			list.Add("#FFFF0000red#! and white", Color.white);
			Play.Wait(0.1f);

			string[] lines = Regex.Matches(Play.Screen, "\"line (\\d+)\"").Select(m => m.Groups[1].Value).ToArray();
			Assert.Equal(Enumerable.Range(4, 16).Select(i => i.ToString()), lines);
			Assert.Contains("\"red\"", Play.Screen);
			Assert.Contains("\" and white\"", Play.Screen);
			Assert.DoesNotContain("#", Play.Screen);

			// Solid for five seconds, then fading out over five more.
			Play.Wait(7);
			Assert.Contains("\"line 4\"", Play.Screen);
			Play.Wait(3.5f);
			Assert.DoesNotContain("\"line ", Play.Screen);
			Assert.DoesNotContain("\"red\"", Play.Screen);
		}

		[Fact]
		public void FPSCounterShowsTheFrameRate()
		{
			Play.Boot();
			new GameObject("FPSCounter").AddComponent<FPSCounter>();
			Play.Wait(2);
			Match fps = Regex.Match(Play.Screen, "label  \\[0,0,100,20\\]  \"FPS: (\\d+)[.,](\\d\\d)\"");
			Assert.True(fps.Success, Play.Screen);
			Assert.InRange(float.Parse(fps.Groups[1].Value + "." + fps.Groups[2].Value, CultureInfo.InvariantCulture), 59.5f, 60.5f);
		}
	}
}
