/*
 * Checks the start menu panels, help, store and links, settings that persist across a restart, the
 * weather forecast, clock and seasons, the fields map, and deer hunting, the chainsaw and the
 * garden hose. Tests tap interface buttons through Run and read state through Print or the LC and
 * Clock properties. Restart tests call Start and then load the single-player game again.
 */
using System.Globalization;
using System.Linq;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// Menus, settings, weather and seasons, fields map, hunting,
	// chainsaw, garden hose, and the rules they rest on.
	public class WorldTests : HostTest
	{
		InterfaceController IC { get { return LC.IC; } }
		UniStormMobileWeatherSystem_C Clock { get { return LC.weather; } }

		bool Shown(string path)
		{
			// Print returns text, so visibility is judged by the string "True".
			return Print(path + ".activeSelf") == "True";
		}

		static string F(float v)
		{
			// The invariant culture keeps a '.' decimal point in axis commands whatever the
			// machine's locale.
			return v.ToString(CultureInfo.InvariantCulture);
		}

		[Fact]
		public void J04_StartMenuHelpTutorialsStorePanelsLinksAndQuit()
		{
			// SMControl 1 shows the host inputs, 2 the join inputs instead, and 0 the menu again.
			Run("tap InterfaceController.SMControl 1");
			Assert.Contains("HostGameNameInput", Run("screen"));
			Run("tap InterfaceController.SMControl 2");
			string screen = Run("screen");
			Assert.Contains("JoinGameIDInput", screen);
			Assert.DoesNotContain("HostGameNameInput", screen);
			Run("tap InterfaceController.SMControl 0");
			Assert.Contains("Single Player: button", Run("screen"));

			NewGame();
			Assert.True(IC.TutorialPanels.All(t => t.activeSelf));
			Run("tap InterfaceController.CloseTutorials");
			Assert.True(IC.TutorialPanels.All(t => !t.activeSelf));

			// Help item 2 shows only the logging page, 5 switches to the other page, and 6 hides
			// it.
			Run("tap InterfaceController.HelpButtonMenuItem 2");
			Assert.True(Shown("InterfaceController.HelpLogging"));
			Assert.False(Shown("InterfaceController.HelpFarming"));
			Run("tap InterfaceController.HelpButtonMenuItem 5");
			Assert.True(Shown("InterfaceController.HelpOther"));
			Assert.False(Shown("InterfaceController.HelpLogging"));
			Run("tap InterfaceController.HelpButtonMenuItem 6");
			Assert.False(Shown("InterfaceController.HelpOther"));

			Run("tap InterfaceController.ShowHideIAPPanel True");
			Assert.True(Shown("InterfaceController.iap_panel"));
			Run("tap InterfaceController.ShowHideIAPPanel False");
			Assert.False(Shown("InterfaceController.iap_panel"));
			// ShowDLCPanel 0 shows the panel with the unlock-all item, −1 shows it without that
			// item, and −2 hides it.
			Run("tap InterfaceController.ShowDLCPanel 0");
			Assert.True(Shown("InterfaceController.DLCPanel"));
			Assert.True(Shown("InterfaceController.EquipmentPanelUnlockAll"));
			Run("tap InterfaceController.ShowDLCPanel -1");
			Assert.True(Shown("InterfaceController.DLCPanel"));
			Assert.False(Shown("InterfaceController.EquipmentPanelUnlockAll"));
			Run("tap InterfaceController.ShowDLCPanel -2");
			Assert.False(Shown("InterfaceController.DLCPanel"));

			IC.pusa2_ad_panel.SetActive(true);
			// With False, a store link is opened, PUSA2_AD is saved as 1 and the panel stays up.
			// With True, no link is opened and the panel closes.
			Assert.Contains("OpenURL: market://details?id=com.fenmedex.pullingusa2", Run("tap InterfaceController.PUSAAd False"));
			Assert.Equal(1, PlayerPrefs.GetInt("PUSA2_AD", 0));
			Assert.True(Shown("InterfaceController.pusa2_ad_panel"));
			Assert.DoesNotContain("OpenURL", Run("tap InterfaceController.PUSAAd True"));
			Assert.False(Shown("InterfaceController.pusa2_ad_panel"));
			Assert.Contains("OpenURL: http://www.facebook.com/fenmedexllc/", Run("tap InterfaceController.FBButton"));

			Assert.False(Shell.Quit);
			Run("tap InterfaceController.CloseGame");
			Assert.True(Shell.Quit);
		}

		[Fact]
		public void HostAndJoinShowTheUnlockPanelWithoutTheMultiplayerPurchase()
		{
			// The purchase flag is cleared and saved, and Start then rebuilds the menu, which
			// reads it.
			PlayerPrefs.SetInt("iap_multiplayer", 0);
			PlayerPrefs.Save();
			Start();
			// Host (1) and join (2) each show the unlock panel instead of their inputs. Going back
			// with 0 removes it.
			foreach (int c in new[] { 1, 2 }) {
				Run("tap InterfaceController.SMControl " + c);
				string screen = Run("screen");
				Assert.Contains("SM_UnlockMP", screen);
				Assert.DoesNotContain("HostGameNameInput", screen);
				Assert.DoesNotContain("JoinGameIDInput", screen);
				Run("tap InterfaceController.SMControl 0");
				Assert.DoesNotContain("SM_UnlockMP", Run("screen"));
			}
		}

		[Fact]
		public void J05_SettingsTakeEffectAreSavedAndComeBackOnTheNextStart()
		{
			NewGame();
			Run("tap InterfaceController.ToggleMenu", "tap InterfaceController.ButtonMenuItem 6",
				"tap InterfaceController.SetDaySpeed 4", "tap InterfaceController.SetCropSpeed 3", "tap InterfaceController.SetAnimalSpeed 1",
				"tap InterfaceController.SetTouchSensitivity 2.5", "tap InterfaceController.SetSteeringMethod 1", "tap InterfaceController.SetEasyMudToggle True",
				"tap InterfaceController.SetGraphicsQuality 0", "tap InterfaceController.SetResolution 1", "tap InterfaceController.SetResolution 0", "frames 1");
			Assert.Equal(4f, Clock.timeMultiplier);
			// SetCropSpeed 3 gives a crop speed of 1.25, and SetAnimalSpeed 1 gives an animal
			// speed of 0.75.
			Assert.Equal("1.25", Print("LevelController.cropSpeed"));
			Assert.Equal("0.75", Print("LevelController.animalSpeed"));
			Assert.Equal("2.5", Print("InterfaceController.playerTouchPad.sensitivityMultiplier"));
			Assert.Equal("1", Print("InterfaceController.steeringMethod"));
			Assert.Equal("True", Print("LevelController.easy_mud"));
			Assert.Equal(0, QualitySettings.GetQualityLevel());
			// the medium toggle switching off does not apply its resolution: 1080 lines at low are 540
			Assert.Equal(540, Screen.height);
			string screen = Run("screen");
			Assert.Contains("toggle_lowRES: toggle on", screen);
			Assert.Contains("toggle_mediumRES: toggle off", screen);
			Assert.Contains("toggle_tiltSteering: toggle on", screen);
			Assert.Contains("toggle_SliderSteering: toggle off", screen);
			Assert.Contains("slider_daySpeed: slider 4", screen);
			Run("tap LevelController.SaveGame", "frames 10");

			Start();
			// A fresh start is at 720 lines. The saved resolution only comes back with the loaded
			// game, as 540.
			Assert.Equal(720, Screen.height);
			Run("tap InterfaceController.LoadSPGame", "frames 40");
			Assert.Equal("4", Print("LevelController.daySpeed"));
			Assert.Equal("2.5", Print("LevelController.touchSensitivity"));
			Assert.Equal("1", Print("InterfaceController.steeringMethod"));
			Assert.Equal("True", Print("LevelController.easy_mud"));
			Assert.Equal(0, QualitySettings.GetQualityLevel());
			Assert.Equal(540, Screen.height);
			// Level 2 at low quality gives 1080 lines.
			Run("tap InterfaceController.SetResolution 2");
			Assert.Equal(1080, Screen.height);
			Assert.Equal(2, IC.resolutionLevel);
		}

		[Fact]
		public void J39_TheForecastDrivesTheClockMonthsChangeTheSeasonAndThePanelShowsThreeDays()
		{
			NewGame();
			UniStormWeatherForecast UWF = Clock.UWF;
			int[] kinds = { 1, 2, 3, 4, 7, 8, 11 };
			// The forecast has 24 entries, two days per month. April 1 is index 2, April 2 is
			// index 3 and May 1 is index 4. Every morning and afternoon entry is one of the listed
			// codes.
			Assert.Equal(24, UWF.YearWeather.Length);
			Assert.True(UWF.YearWeather.Concat(UWF.YearWeatherAfternoon).All(kinds.Contains));
			// April 1 is day 2 of the year: morning then afternoon weather
			Assert.Equal(UWF.YearWeather[2], Clock.weatherForecaster);
			Assert.Equal(UWF.YearWeatherAfternoon[2], Clock.weatherForecaster_next);
			// From 13:00 the afternoon entry is current and the next is the following day's
			// morning.
			Clock.Hour = 13;
			Run("frames 2");
			Assert.Equal(UWF.YearWeatherAfternoon[2], Clock.weatherForecaster);
			Assert.Equal(UWF.YearWeather[3], Clock.weatherForecaster_next);

			// The three edited entries are the ones the sprite checks read: day 1's morning and
			// afternoon, and day 3's morning.
			UWF.YearWeather[2] = 3;
			UWF.YearWeatherAfternoon[2] = 8;
			UWF.YearWeather[4] = 1;
			Run("tap InterfaceController.ToggleMenu", "tap InterfaceController.ButtonMenuItem 4");
			string screen = Run("screen");
			Assert.Contains("weather_day1_text: \"Apr 1\"", screen);
			Assert.Contains("weather_day2_text: \"Apr 2\"", screen);
			Assert.Contains("weather_day3_text: \"May 1\"", screen);
			Assert.Contains("moisture_condition_text: \"Ground Moisture: " + (int)LC.globalMoisture + "%\nCrop Moisture: " + (int)LC.globalCropMoisture + "%\"", screen);
			Assert.Equal("weather_storm", Print("InterfaceController.weather_day1_sprite1.sprite"));
			Assert.Equal("weather_sunny", Print("InterfaceController.weather_day1_sprite2.sprite"));
			Assert.Equal("weather_foggy", Print("InterfaceController.weather_day3_sprite1.sprite"));

			// the last hour of May 2 turns into June (month 4): summer
			Clock.monthCounter = 3;
			Clock.dayCounter = 2;
			// A frame is run so the month and day are applied before the clock is moved to the
			// day's last minute.
			Run("frames 1");
			Clock.Hour = 23.99f;
			// dt 1 × 3 frames passes midnight and moves month 3 to month 4.
			Assert.Contains("Changing Season To Summer!", Run("dt 1", "frames 3"));
			Assert.Equal(4, Clock.monthCounter);
			Assert.Contains("header_day_text: \"Jun 1\"", Run("screen"));
		}

		// rain wets the ground and snows in winter, dry weather dries it; grass dies from month 9; a new year is a new forecast and spring
		[Fact]
		public void TheWeatherMovesMoistureSnowAndDeadLevelsAndANewYearBringsANewForecast()
		{
			NewGame();
			UniStormWeatherForecast UWF = Clock.UWF;
			// at day speed 10 a 0.1 s frame is 1/1800 of the day's part: the weather's time weight
			Run("tap InterfaceController.SetDaySpeed 10", "dt 0.1");
			Clock.monthCounter = 10;
			for (int i = 0; i < 24; i++) {
				UWF.YearWeather[i] = UWF.YearWeatherAfternoon[i] = 3;
			}
			// One frame applies the new month and weather before the baseline is read, so the five
			// frames after it are measured alone.
			Run("frames 1");
			float moisture = LC.globalMoisture, snow = LC.shader_snow_level, dead = LC.shader_dead_level;
			Run("frames 5");
			// Five frames of the wet weather raise moisture by 5 × 60/1800, about 0.167, snow by 5
			// × 4/1800, and the dead level by 5/1800. Month 10 also shows the snow plane.
			Assert.Equal(moisture + 5 * 60 / 1800f, LC.globalMoisture, 3);
			Assert.Equal(snow + 5 * 4 / 1800f, LC.shader_snow_level, 4);
			Assert.Equal(dead + 5 / 1800f, LC.shader_dead_level, 4);
			Assert.True(LC.snow_plane.activeSelf);

			Clock.monthCounter = 5;
			for (int i = 0; i < 24; i++) {
				UWF.YearWeather[i] = UWF.YearWeatherAfternoon[i] = 8;
			}
			Run("frames 1");
			moisture = LC.globalMoisture;
			snow = LC.shader_snow_level;
			dead = LC.shader_dead_level;
			Run("frames 5");
			// Five frames of the dry weather in month 5 take 5 × 30/1800 off moisture and 5/1800
			// off snow and the dead level, and the snow plane is hidden.
			Assert.Equal(moisture - 5 * 30 / 1800f, LC.globalMoisture, 3);
			Assert.Equal(snow - 5 / 1800f, LC.shader_snow_level, 4);
			Assert.Equal(dead - 5 / 1800f, LC.shader_dead_level, 4);
			Assert.False(LC.snow_plane.activeSelf);

			// February 2 at midnight: a new year, a new forecast, spring with the ground at 50 %
			Clock.monthCounter = 12;
			Clock.dayCounter = 2;
			Run("frames 1");
			Clock.Hour = 23.99f;
			// At day speed 10 three frames pass midnight, taking month 12 to a new year, month 1.
			string log = Run("frames 3");
			Assert.Contains("Generating Forecast", log);
			Assert.Contains("Changing Season To Spring!", log);
			Assert.Equal(2, Clock.yearCounter);
			Assert.Equal(1, Clock.monthCounter);
			Assert.Equal(50f, LC.globalMoisture, 0);
			// A new forecast was made, so not every entry is still the 8 written above.
			Assert.False(UWF.YearWeather.Concat(UWF.YearWeatherAfternoon).All(w => w == 8));
		}

		[Fact]
		public void J40_TheMapPaintsTheShownQuadrantByFieldType()
		{
			NewGame();
			// quadrant 0, pixel (300, 300) is cell (44, 44) of field 5; quadrant 1 shows field 13 there
			FieldController f5 = LC.FieldControllers[5], f13 = LC.FieldControllers[13];
			f5.foliage_type[44, 44] = FieldController.CropType.corn;
			f5.growth_data[44, 44, 2] = 1500;
			f5.growth_data[44, 44, 4] = 10;
			f5.growth_data[44, 44, 3] = 40;
			f13.foliage_type[44, 44] = FieldController.CropType.soybeans;
			Run("tap InterfaceController.ToggleMenu", "tap InterfaceController.ButtonMenuItem 0");
			Run("tap InterfaceController.ButtonMapFieldType 1");
			Assert.Contains("MapLabelQ0", Run("screen"));
			// Each map mode paints the same pixel from a different layer of the cell: crop type
			// (1), mode 0, layer 4 (2) and layer 3 (3). A pixel outside the field stays
			// transparent.
			Assert.Equal(new Color32(255, 235, 4, 255), (Color32)IC.map_texture.GetPixel(300, 300));
			Assert.Equal(new Color32(0, 0, 0, 0), (Color32)IC.map_texture.GetPixel(5, 5));
			Assert.True(Shown("InterfaceController.CropTypeLegend"));
			Run("tap InterfaceController.ButtonMapFieldType 0");
			Assert.Equal(new Color32(168, 144, 112, 255), (Color32)IC.map_texture.GetPixel(300, 300));
			Assert.False(Shown("InterfaceController.CropTypeLegend"));
			Run("tap InterfaceController.ButtonMapFieldType 2");
			Assert.Equal(new Color32(255, 0, 0, 255), (Color32)IC.map_texture.GetPixel(300, 300));
			Run("tap InterfaceController.ButtonMapFieldType 3");
			Assert.Equal(new Color32(0, 0, 255, 255), (Color32)IC.map_texture.GetPixel(300, 300));

			// at the map's edges the arrows do nothing: no other quadrant, no repaint
			f5.growth_data[44, 44, 3] = 15;
			Run("tap InterfaceController.ButtonMapLeft", "tap InterfaceController.ButtonMapDown");
			Assert.Equal("quadrant0", Print("InterfaceController.map_quadrant_image.sprite"));
			Assert.Equal(new Color32(0, 0, 255, 255), (Color32)IC.map_texture.GetPixel(300, 300));

			// Right, Up, Left and Down from quadrant 0 go 0→1→3→0, and the second tap each time
			// hits an edge and does nothing. The player marker is shown only on quadrant 0.
			Run("tap InterfaceController.ButtonMapFieldType 1", "tap InterfaceController.ButtonMapRight", "tap InterfaceController.ButtonMapRight");
			Assert.Equal("quadrant1", Print("InterfaceController.map_quadrant_image.sprite"));
			Assert.Equal(new Color32(0, 0, 255, 255), (Color32)IC.map_texture.GetPixel(300, 300));
			Assert.False(Shown("InterfaceController.player.gameObject"));
			Run("tap InterfaceController.ButtonMapUp", "tap InterfaceController.ButtonMapUp");
			Assert.Equal("quadrant3", Print("InterfaceController.map_quadrant_image.sprite"));
			Run("tap InterfaceController.ButtonMapLeft", "tap InterfaceController.ButtonMapDown");
			Assert.Equal("quadrant0", Print("InterfaceController.map_quadrant_image.sprite"));
			Assert.Equal(new Color32(255, 235, 4, 255), (Color32)IC.map_texture.GetPixel(300, 300));
			Assert.True(Shown("InterfaceController.player.gameObject"));

			// a slot with no field is painted black, the field beside it in its colours
			FieldController f4 = LC.FieldControllers[4];
			// With slot 4 emptied, its area is painted opaque black and no error is logged. The
			// slot is put back afterwards.
			LC.FieldControllers[4] = null;
			Assert.DoesNotContain("error", Run("tap InterfaceController.ButtonMapFieldType 1"));
			Assert.Equal(new Color32(0, 0, 0, 255), (Color32)IC.map_texture.GetPixel(300, 5));
			Assert.Equal(new Color32(255, 235, 4, 255), (Color32)IC.map_texture.GetPixel(300, 300));
			LC.FieldControllers[4] = f4;
		}

		// looks down at the stand's deer (pitch from the camera), as a player drags the look pad
		void Aim(DeerStand stand)
		{
			Vector3 deer = stand.spawned_deer.transform.position, cam = LC.PlayerCamera.transform.position;
			// Only the z distance is used, because the player faces +z with the identity rotation
			// set by the caller. The current camera pitch is subtracted so only the missing angle
			// is sent.
			float pitch = Mathf.Atan2(cam.y - deer.y, deer.z - cam.z) * Mathf.Rad2Deg - LC.PlayerCamera.transform.localEulerAngles.x;
			// The axis is held at −pitch/2 for one frame and then reset, so only one frame of look
			// input is applied.
			Run("axis Mouse Y " + F(-pitch / 2), "frames 1", "axis Mouse Y 0");
		}

		[Fact]
		public void J41_FromTheStandAMissScaresTheDeerAHitKillsItAndItsHarvestPays500()
		{
			NewGame();
			DeerStand stand = LC.deer_stands[1];
			LC.Player.transform.position = stand.entrance.position;
			LC.Player.transform.rotation = Quaternion.identity;
			Run("frames 1");
			Assert.Contains("buttonEnterStand: button", Run("screen"));
			// dt 0.5 × 21 frames is 10.5 s inside the stand, enough for a deer to appear. Zooming
			// narrows the view to 15°.
			Run("tap InterfaceController.ButtonEnterStand", "tap InterfaceController.ButtonGunZoom", "dt 0.5", "frames 21");
			Assert.Equal(stand.interior.position, LC.Player.transform.position);
			Assert.Equal(15f, LC.PlayerCamera.GetComponent<Camera>().fieldOfView);
			Assert.True(Shown("InterfaceController.ScopeImage"));
			Assert.True(Shown("InterfaceController.StandPanel"));
			Assert.NotNull(stand.spawned_deer);

			// level aim passes over the deer: it runs off and another comes later
			Run("tap InterfaceController.ButtonShootDeer");
			Assert.Null(stand.spawned_deer);
			Assert.False(stand.dead_deer);
			// 61 frames at 0.5 s give the next deer time to appear before aiming.
			Run("frames 61");
			Aim(stand);
			Run("tap InterfaceController.ButtonShootDeer");
			Assert.True(stand.dead_deer);

			Run("tap InterfaceController.ButtonExitStand", "frames 1");
			Assert.Equal(stand.entrance.position, LC.Player.transform.position);
			Assert.Equal(60f, LC.PlayerCamera.GetComponent<Camera>().fieldOfView);
			Assert.False(Shown("InterfaceController.ScopeImage"));
			Assert.False(Shown("InterfaceController.StandPanel"));
			Assert.False(LC.gun.activeSelf);
			Assert.DoesNotContain("buttonHarvestDeer", Run("screen"));
			// harvesting from afar pays nothing
			Run("tap InterfaceController.ButtonHarvestDeer");
			Assert.Equal("25000", Print("LevelController.PlayerMoney"));

			// The frame count assumes 0.5 m of walking per 0.1 s frame. It stops about 1 m short
			// of the deer, and the int cast rounds down.
			float walk = stand.spawned_deer.transform.position.z - LC.Player.transform.position.z - 1;
			Run("dt 0.1", "axis Vertical 1", "frames " + (int)(walk / 0.5f), "axis Vertical 0", "frames 1");
			Assert.Contains("buttonHarvestDeer: button", Run("screen"));
			Run("tap InterfaceController.ButtonHarvestDeer", "frames 1");
			// Harvesting in reach adds 500: 25000 → 25500.
			Assert.Equal("25500", Print("LevelController.PlayerMoney"));
			Assert.Contains("MessagePanelText: \"Deer Harvested +$500\"", Run("screen"));
			Assert.Null(stand.spawned_deer);
		}

		[Fact]
		public void J42_TheChainsawFellsTheNearestTreeIntoALogAndTheSaveKeepsItFelled()
		{
			NewGame();
			Transform woods = LC.WoodsOneLogTreesRoot;
			// inside the woods' zone but 5 m from the nearest trees: no chainsaw button, the tap does nothing
			LC.Player.transform.position = woods.GetChild(1).position + new Vector3(5, 1, 0);
			Run("frames 3");
			Assert.True(LC.chainsaw.activeSelf);
			Assert.DoesNotContain("buttonChainsaw", Run("screen"));
			Run("tap InterfaceController.ButtonChainsaw", "frames 1");
			Assert.True(Enumerable.Range(0, 10).All(i => woods.GetChild(i).gameObject.activeSelf));

			LC.Player.transform.position = woods.GetChild(1).position + new Vector3(2, 1, 0);
			Run("frames 3");
			Assert.Contains("buttonChainsaw: button", Run("screen"));
			Run("tap InterfaceController.ButtonChainsaw", "frames 1");
			// At 2 m only tree 1, the nearest, is felled.
			Assert.False(woods.GetChild(1).gameObject.activeSelf);
			Assert.True(woods.GetChild(2).gameObject.activeSelf);
			// dt 0.5 × 6 frames gives the log 3 s to appear. Exactly one log must exist, across
			// the three lists and among root objects, within 1.5–3 m of the stump.
			Run("dt 0.5", "frames 6");
			Assert.Equal(1, LC.SmallLogs.Count + LC.MediumLogs.Count + LC.LargeLogs.Count);
			Transform log = LC.SmallLogs.Concat(LC.MediumLogs).Concat(LC.LargeLogs).Single();
			Assert.InRange(Vector3.Distance(log.position, woods.GetChild(1).position), 1.5f, 3f);
			Assert.Equal(1, Object.FindObjectsOfType<Transform>().Count(t => t.name.Contains("_Log(Clone)") && t.parent == null));
			Run("tap LevelController.SaveGame", "frames 1");

			Start();
			Run("tap InterfaceController.LoadSPGame", "frames 40");
			Assert.False(LC.WoodsOneLogTreesRoot.GetChild(1).gameObject.activeSelf);
			// After the reload, 9 of the 10 first-woods trees stand and the second woods is
			// untouched.
			Assert.Equal(9, Enumerable.Range(0, 10).Count(i => LC.WoodsOneLogTreesRoot.GetChild(i).gameObject.activeSelf));
			Assert.True(Enumerable.Range(0, 10).All(i => LC.WoodsTwoLogTreesRoot.GetChild(i).gameObject.activeSelf));
		}

		[Fact]
		public void J43_TheGardenHoseAtAHydrantWashesTheDirtOffAVehicle()
		{
			NewGame();
			VehicleController truck = LC.Vehicles[0];
			Transform hydrant = LC.fuel_hydrants[0];
			// The truck is parked 6 units from the hydrant with half its dirt. Only the player's
			// distance changes below.
			truck.transform.position = hydrant.position + new Vector3(0, 0, 6);
			truck.dirt_level = 0.5f;
			// 10 m from the hydrant: no hose
			LC.Player.transform.position = hydrant.position + new Vector3(0, 1, -10);
			LC.Player.transform.rotation = Quaternion.identity;
			Run("frames 1", "tap InterfaceController.ButtonGardenHose", "frames 1");
			Assert.False(LC.gardenhose.activeSelf);
			Assert.DoesNotContain("buttonGardenHose", Run("screen"));

			// 90 frames of walking forward bring the player close enough for the hose button.
			Run("axis Vertical 1", "frames 90", "axis Vertical 0", "frames 1");
			Assert.Contains("buttonGardenHose: button", Run("screen"));
			Run("tap InterfaceController.ButtonGardenHose", "frames 10");
			Assert.True(LC.gardenhose.activeSelf);
			float washed = truck.dirt_level;
			// Ten frames of washing take the dirt from 0.5 to between 0.4 and 0.495. With the hose
			// off it stays there.
			Assert.InRange(washed, 0.4f, 0.495f);
			Run("tap InterfaceController.ButtonGardenHose", "frames 10");
			Assert.False(LC.gardenhose.activeSelf);
			Assert.Equal(washed, truck.dirt_level);

			// walking off more than 20 m from the hydrant puts the hose away
			Run("tap InterfaceController.ButtonGardenHose", "frames 1", "axis Vertical -1", "dt 0.1", "frames 40", "axis Vertical 0", "frames 1");
			Assert.False(LC.gardenhose.activeSelf);
		}
	}
}
