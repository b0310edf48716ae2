using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// The tutorial (issue 9): started from the versus panel's third hotspot, led by its messages
	/// to the win screen.
	/// </summary>
	public class TutorialTests
	{
		/// <summary>
		/// Offline, versus, the tutorial hotspot: until the soldier's first splash.
		/// </summary>
		static void Start()
		{
			MenuTests.Offline();
			Play.TapAfter("image=gametypes_button", 3);
			Assert.True(Play.UntilShown("Tap to screen for play", 5), Play.Screen);
			Assert.Equal("Tutorial", Application.loadedLevelName);
		}

		/// <summary>
		/// Waits for the message holding _Text and taps its OK.
		/// </summary>
		static void Ok(string _Text)
		{
			Assert.True(Play.UntilShown(_Text, 6), Play.Screen);
			Play.TapOn("\"OK\"");
			Assert.DoesNotContain(_Text, Play.Screen);
		}

		const string SOLDIER = "Scene/Player/Human_Male_N1(Clone) at (3, 0, -5)";
		const string MOVED = "This soldier has used his action points";

		[Fact]
		public void TutorialLeadsToTheWin()
		{
			Start();
			Play.TapOn("Tap to screen for play");
			Ok("Listen up, cadet.");
			Ok("Tap on your soldier");
			Play.TapWorld(SOLDIER);
			Assert.Contains("style=tutorial_arrow_left", Play.Screen);
			Ok("Now its time to move your soldier.");

			Play.TapWorld("GridControl/Enemy 6,-5 ");
			Play.TapWorld("GridControl/Dir 1,0 ");
			Ok(MOVED);

			Play.TapOn("style=button_change_turn");
			Ok("Ending a turn allows your opponent to move.");
			Assert.True(Play.UntilShown("Tap to screen for play", 5), Play.Screen);
			Play.TapOn("Tap to screen for play");
			Ok("You can change your view");
			Play.TapOn("style=button_change_view");

			// The dummy comes in sight; its button looks at it, a tap on it fires.
			Ok("Now its time for combat training.");
			Play.TapAfter("style=button_enemy_1", 1);
			Play.Wait(1);
			Play.TapWorld("Scene/Player/Human_Male_N1(Clone) at (19, 0, -9)");
			Ok("Firing uses your action points");
			Ok("You've completed officer training!");
			Assert.True(Play.UntilShown("image=you_won", 3), Play.Screen);
		}

		/// <summary>
		/// The first message pauses the game until its OK, the next ones do not; the moving stage
		/// ends only when the soldier has spent all his action points, and the end-turn button
		/// then explains before the turn passes.
		/// </summary>
		[Fact]
		public void StagesWaitForTheirSteps()
		{
			Start();
			Play.TapOn("Tap to screen for play");
			Assert.True(Play.UntilShown("Listen up, cadet.", 2), Play.Screen);
			Assert.Equal(0, Time.timeScale);
			Ok("Listen up, cadet.");
			Assert.Equal(1, Time.timeScale);
			Ok("Tap on your soldier");
			Play.TapWorld(SOLDIER);
			Ok("Now its time to move your soldier.");

			Play.TapWorld("GridControl/Cell 4,-5 ");
			Play.TapWorld("GridControl/Dir 1,0 ");
			Play.Wait(3);
			Assert.DoesNotContain(MOVED, Play.Screen);
			Play.TapWorld("GridControl/Cell 6,-5 ");
			Play.TapWorld("GridControl/Dir 1,0 ");
			Assert.True(Play.UntilShown(MOVED, 6), Play.Screen);
			Play.TapOn("\"OK\"");

			Play.TapOn("style=button_change_turn");
			Play.Wait(2);
			Assert.Contains("Ending a turn allows your opponent to move.", Play.Screen);
			Assert.DoesNotContain("Waiting for opponent team movements", Play.Screen);
			Assert.DoesNotContain("Tap to screen for play", Play.Screen);
		}
	}
}
