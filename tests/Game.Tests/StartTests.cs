/*
 * Covers the start menu's defaults, a new single-player game with its starter vehicles and
 * implements and the save files it writes, and reloading those on a fresh Start. Reload covers
 * money, vehicles, day speed, clock, forecast and a hitch. The tests also check the autosave
 * timer.
 */
using System.IO;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// The start menu, a new single-player game, loading it on a new start, autosave.
	public class StartTests : HostTest
	{
		/// <summary>
		/// This overload takes a tractor index and first asserts that the tractor choice screen is
		/// shown. Tests here pick the tractor explicitly through it.
		/// </summary>
		void NewGame(int tractor)
		{
			Run("tap InterfaceController.LoadSPGame", "frames 40");
			Assert.Contains("IH 1086: button", Run("screen"));
			Run("tap InterfaceController.SelectStartingTractor " + tractor, "frames 20");
		}

		[Fact]
		public void J01_StartShowsTheStartMenu()
		{
			string screen = Run("screen");
			Assert.Contains("StartMenuPanel", screen);
			Assert.Contains("Single Player: button", screen);
			Assert.Equal("1", Print("LevelController.daySpeed"));
			Assert.Equal("2", Print("UniStormMobileWeatherSystem_C.monthCounter"));
			Assert.StartsWith("Game Version:", Print("InterfaceController.SettingsVersionText.text"));
		}

		[Fact]
		public void J02_NewGameGivesTheStarterKitAndSaves()
		{
			NewGame(0);
			Assert.Equal("25000", Print("LevelController.PlayerMoney"));
			string vehicles = Print("LevelController.Vehicles");
			Assert.Contains("FUSA_IH1086", vehicles);
			Assert.Contains("FUSA_Case_2388", vehicles);
			Assert.Contains("FUSA_ATV", vehicles);
			Assert.Equal("5", Print("LevelController.Implements.Count"));
			Assert.Contains("FUSA_JD1590_Drill", Print("LevelController.Implements"));
			Assert.DoesNotContain("IH 1086: button", Run("screen"));
			// Each save file must exist in the data folder right after the new game.
			foreach (string file in new[] { "vehicles.txt", "implements.txt", "PlayerMoney", "field_0.txt", "weather.txt", "settings.txt" }) {
				Assert.True(File.Exists(Path.Combine(Data, file)), file);
			}
		}

		[Fact]
		public void J03_ANewStartLoadsTheSavedGameAndAutosaves()
		{
			// The day speed is set on the start menu, before the game exists, and must still be 3
			// after the reload.
			Run("tap InterfaceController.SetDaySpeed 3");
			NewGame(1);
			// the tractor with the grain wagon hitched; the ATV with nothing
			Hitch(LC.Vehicles[2], LC.Implements[2]);
			Run("tap LevelController.SaveGame", "frames 10");
			string vehicles = Print("LevelController.Vehicles");
			float hour = Number("UniStormMobileWeatherSystem_C.Hour");
			string forecast = Print("UniStormWeatherForecast.YearWeather");

			// Start begins again from the start menu, so loading has to come from the files
			// written by SaveGame.
			Start();
			Run("tap InterfaceController.LoadSPGame", "frames 40");
			Assert.DoesNotContain("IH 1086: button", Run("screen"));
			Assert.Equal("True", Print("LevelController.game_loaded"));
			Assert.Equal("25000", Print("LevelController.PlayerMoney"));
			// Reloaded objects may carry a different "(Clone)" suffix, so names are compared with
			// it removed.
			Assert.Equal(vehicles.Replace("(Clone)", ""), Print("LevelController.Vehicles").Replace("(Clone)", ""));
			Assert.Equal("5", Print("LevelController.Implements.Count"));
			Assert.Equal("3", Print("LevelController.daySpeed"));
			// The 40 loading frames can move the clock a little, so the saved hour gets a margin
			// of −0.1 to +0.5.
			Assert.InRange(Number("UniStormMobileWeatherSystem_C.Hour"), hour - 0.1f, hour + 0.5f);
			Assert.Equal(forecast, Print("UniStormWeatherForecast.YearWeather"));
			Assert.Same(LC.Implements[2], LC.Vehicles[2].connected_implement);
			Assert.True(LC.Implements[2].is_connected);
			Assert.Null(LC.Vehicles[1].connected_implement);
			Vector3 wagon = LC.Implements[2].transform.position;
			// Driving the tractor for 150 frames must pull the reloaded wagon more than 3 units,
			// which proves the hitch works and is not only recorded.
			Drive(LC.Vehicles[2]);
			Run("tap InterfaceController.UpdateThrottle 1", "frames 150");
			Assert.True(Vector3.Distance(wagon, LC.Implements[2].transform.position) > 3);

			// autosave once 600 s of game time have passed (the wait is shortened to its last 10 s)
			LC.autosave_timer = 590;
			// 590 + 9 × 1 s = 599, so there is no save yet. Two more frames pass 600, and the save
			// resets the timer to 0.
			Assert.DoesNotContain("Saving Game", Run("dt 1", "frames 9"));
			Assert.Contains("Saving Game", Run("frames 2"));
			Assert.Equal("0", Print("LevelController.autosave_timer"));
		}
	}
}
