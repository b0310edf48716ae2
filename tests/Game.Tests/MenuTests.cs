using System;
using System.IO;
using System.Linq;
using ConsolePlayer;
using Shared.Scripts.Network;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// The main menu offline (issue 4): play offline, the button strip, the versus panel, options,
	/// the planet, the loading screen, and the calls that nothing in the game makes.
	/// </summary>
	public class MenuTests
	{
		/// <summary>
		/// Boots with the saved settings of _Prefs, taps play offline and waits until the versus
		/// panel has slid in.
		/// </summary>
		internal static void Offline(string _Prefs = null)
		{
			Play.BootWithPrefs(_Prefs ?? Path.GetTempFileName());
			Rect menu = Play.Find("style=begin_menu").Value;
			Play.Tap(menu.x + 42 + 92, menu.y + 150 + 23);
			Assert.True(Play.UntilShown("image=gametypes_button", 5), Play.Screen);
			Play.Wait(1);
		}

		static void Strip(int _Button) { Play.TapAfter("image=buttons_panel", _Button); }

		static Vector2 Mid(Rect _Rect) { return new Vector2(_Rect.x + _Rect.width / 2, _Rect.y + _Rect.height / 2); }

		/// <summary>
		/// The players' types.
		/// </summary>
		internal static string Types { get { return string.Join(",", GameConfig.BattleConfig.Players.Select(p => p.Type.ToString())); } }

		static Rect Ring { get { return Play.Find("image=target_ring_1").Value; } }

		static bool Around(Rect _Ring, string _Location)
		{
			Rect button = Play.Find("\"" + _Location + "\"").Value;
			return Math.Abs(Mid(_Ring).y - Mid(button).y) < 10 && Math.Abs(Mid(_Ring).x - (button.x - 32)) < 10;
		}

		[Fact]
		public void PlayOfflineShowsTheMenuAndRefusesMultiplayer()
		{
			Offline();
			Assert.Contains("image=hotseat_panel", Play.Screen);
			Assert.Contains("image=buttons_panel", Play.Screen);

			Strip(2);
			Assert.Contains("You can not play in multiplayer mode, because you must first login.", Play.Screen);
			Play.TapOn("\"OK\"");
			Assert.DoesNotContain("multiplayer mode", Play.Screen);
			Assert.DoesNotContain("radar_panel", Play.Screen);
		}

		/// <summary>
		/// A switch slides the shown panels out first (as long as their Phase says) and only then
		/// slides the next page in, eased from off the screen to its place.
		/// </summary>
		[Fact]
		public void PanelsLeaveBeforeTheNextPageComesIn()
		{
			Offline();
			Assert.Equal(0, Play.Find("image=hotseat_panel").Value.x);

			Strip(3);
			Play.Wait(0.1f);
			float x = Play.Find("image=hotseat_panel").Value.x;
			Assert.True(x < -10 && x > -290, "leaving: " + x);
			Assert.DoesNotContain("image=options_panel", Play.Screen);

			Assert.True(Play.UntilShown("image=options_panel", 0.5f), Play.Screen);
			Assert.DoesNotContain("image=hotseat_panel", Play.Screen);
			Play.Wait(0.5f);
			Assert.Equal(0, Play.Find("image=options_panel").Value.x);
			Assert.Equal(1024 - 200, Play.Find("image=sound_panel").Value.x);
		}

		[Fact]
		public void VolumeSlidersAreKeptForTheNextStart()
		{
			string prefs = Path.GetTempFileName();
			Offline(prefs);
			Strip(3);
			Play.Wait(1);
			Rect sound = Play.Find(Play.LineAfter("image=sound_panel", 1)).Value;
			Host.Execute(string.Format("drag {0} {1} {0} {2}", Mid(sound).x, sound.y + 10, Mid(sound).y));
			float volume = AudioListener.volume;
			Assert.True(volume > 0.3f && volume < 0.7f, "sound volume " + volume);

			// Another start with other settings, then one with these: they come from the file.
			Play.Boot();
			Assert.Equal(1, AudioListener.volume);
			Offline(prefs);
			Assert.Equal(volume, AudioListener.volume);
			Strip(3);
			Play.Wait(1);
			Assert.Contains("value=" + (1 - volume).ToString("0.##", System.Globalization.CultureInfo.InvariantCulture), Play.Screen);
		}

		/// <summary>
		/// Hotseat: the first location is chosen when the planet comes; a tap on another moves the
		/// ring, a second one shows the loading screen and loads that level. The hidden tutorial is
		/// never shown, also when a drag spins the planet.
		/// </summary>
		[Fact]
		public void HotseatPlanetSelectsThenLoads()
		{
			Offline();
			Play.TapAfter("image=gametypes_button", 1);
			Assert.True(Play.UntilShown("Select location on planet", 5), Play.Screen);
			Play.Wait(2);
			Assert.True(Around(Ring, "Factory 1"), Play.Screen);
			Assert.Contains("\"Factory 2\"", Play.Screen);
			Assert.Contains("\"Old City 2\"", Play.Screen);
			// Old City 1 is on the far side; the tutorial, on this side, is hidden.
			Assert.DoesNotContain("\"Old City 1\"", Play.Screen);
			Assert.DoesNotContain("Turorial", Play.Screen);

			Rect before = Play.Find("\"Factory 1\"").Value;
			Host.Execute("drag 600 400 420 500");
			Play.Wait(2);
			Assert.NotEqual(before, Play.Find("\"Factory 1\"").Value);
			Assert.Contains("\"Old City 1\"", Play.Screen);
			Assert.DoesNotContain("Turorial", Play.Screen);

			Play.TapAfter("\"Old City 1\"", 1);
			Assert.True(Around(Ring, "Old City 1"), Play.Screen);
			Assert.Contains("Select location on planet", Play.Screen);

			Play.TapAfter("\"Old City 1\"", 1);
			Assert.Contains("image=Levels/Level0/Image", Play.Screen);
			Assert.True(Play.UntilShown("Tap to screen for play", 5), Play.Screen);
			Assert.DoesNotContain("image=Levels/Level0/Image", Play.Screen);
			Assert.Equal("OldCity_1", Application.loadedLevelName);
			Assert.Equal("Manual,Manual", Types);
		}

		/// <summary>
		/// GUIOptions.Instantiate(), as a caller would open it over the menu: the LookToClick toggle,
		/// the sound page's two sliders, the close button; the menu under it takes no taps.
		/// </summary>
		[Fact]
		public void OptionsWindowSetsLookToClickAndVolumes()
		{
			Offline();
			GUIOptions.Instantiate();
			Play.Wait(0.1f);
			bool look = GameOptions.instance.LookToClick;
			Play.TapOn("style=check_box");
			Assert.Equal(!look, GameOptions.instance.LookToClick);
			Strip(3);
			Play.Wait(1);
			Assert.DoesNotContain("image=options_panel", Play.Screen);

			// Back as it was: the option is static and other tests' cameras go by it.
			Play.TapOn("style=check_box");
			Assert.Equal(look, GameOptions.instance.LookToClick);

			Play.TapAfter("style=control_page_button", 1);
			Assert.Contains("\"Sound Volume\"", Play.Screen);
			foreach(string name in new[] { "Sound Volume", "Music Volume" }) {
				Rect slider = Play.Find("\"" + name + "\"").Value;
				Host.Execute(string.Format("drag {0} {1} {2} {1}", slider.x + slider.width - 20, slider.y + 103, slider.x + 60));
			}
			float music = SoundManager.instance.GetComponent<AudioSource>().volume;
			Assert.True(AudioListener.volume < 0.5f && music < 0.5f, AudioListener.volume + " " + music);

			Play.TapAfter("\"Music Volume\"", 2);
			Assert.DoesNotContain("image=options_window", Play.Screen);
			Strip(3);
			Assert.True(Play.UntilShown("image=options_panel", 2), Play.Screen);
		}

		[Fact]
		public void PaymentOverlayHoldsTheMenu()
		{
			Offline();
			GUIPayment.Instantiate("example.item");
			Play.Wait(0.1f);
			Assert.Contains("image=waiting", Play.Screen);
			Strip(3);
			Play.Wait(1);
			Assert.DoesNotContain("image=options_panel", Play.Screen);
			Assert.Contains("image=waiting", Play.Screen);
		}

		[Fact]
		public void ResultPageNamesWinnerAndLoser()
		{
			Offline();
			// The bot's players, with the results a battle leaves.
			Play.TapAfter("image=gametypes_button", 2);
			foreach(PlayerConfig player in GameConfig.BattleConfig.Players) {
				player.Result = player.Type == PlayerType.AI ? GameResult.Lose : GameResult.Win;
			}
			GameManager.instance.LoadMenu(MenuPage.Result);
			Play.Wait(1);
			Assert.Contains("\"player was victories!\"", Play.Screen);
			Assert.Contains("\"angry bot was defeated!\"", Play.Screen);
			Strip(1);
			Assert.True(Play.UntilShown("image=gametypes_button", 2), Play.Screen);
		}
	}
}
