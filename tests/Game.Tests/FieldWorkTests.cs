using System;
using System.Collections.Generic;
using System.Linq;
using Host;
using UnityEngine;
using Xunit;
using CT = FieldController.CropType;
using AT = FieldController.ActionType;

namespace Game.Tests
{
	// Field work and the field rules. Field n lies at x 256*(n/4), z 256*(n%4); its cell [i,j] is the
	// square metre at (x0+i, z0+j), workable ground 16..240. Fields 5 (grass, the home yard) and 6 (bare) start purchased.
	public class FieldWorkTests : HostTest
	{
		/// <summary>
		/// Prefix for tapping InterfaceController methods.
		/// </summary>
		const string B = "tap InterfaceController.";

		VehicleController NewGame(string vehicle)
		{
			Run(B + "LoadSPGame", "frames 40", B + "SelectStartingTractor 0", "frames 20", "dt 0.2");
			// Picks the first vehicle whose name starts with the given prefix.
			Run("tap LevelController.MapDriveVehicle " + LC.Vehicles.FindIndex(v => v.name.StartsWith(vehicle)), "frames 6");
			return LC.current_vehicle;
		}

		// stands the vehicle (and what hangs on it) elsewhere, as driving there would
		void Move(VehicleController vc, Vector3 offset)
		{
			// Only x and z move, so the vehicle keeps its height on the ground.
			vc.transform.position += new Vector3(offset.x, 0, offset.z);
			Run("frames 2");
		}

		// unhitches what the vehicle had on, brings its hitch of the implement's type to the implement's hitch and hitches it
		T Hitch<T>(VehicleController vc, T ic) where T : ImplementController
		{
			Run(B + "ButtonDisconnectImplement", "frames 1");
			// If several hitches match the implement's type, the last one is used. The offset
			// brings that hitch onto the implement's.
			Move(vc, ic.hitch.position - vc.hitches[Array.LastIndexOf(vc.hitch_types, ic.hitch_type)].position);
			// Connecting needs the implement to be the vehicle's nearby_implement.
			Assert.Same(ic, vc.nearby_implement);
			Run(B + "ButtonConnectImplement", "frames 2");
			return ic;
		}

		// a bought implement standing at x, z
		ImplementController Spawn(string path, float x, float z)
		{
			ImplementController ic = ((GameObject)UnityEngine.Object.Instantiate(Resources.Load("Implements/FUSA_" + path, typeof(GameObject)), new Vector3(x, 25, z), Quaternion.identity)).GetComponent<ImplementController>();
			// Added to LC.Implements so it counts as owned.
			LC.Implements.Add(ic);
			Run("frames 1");
			return ic;
		}

		// full throttle for some frames, then brake to a stop
		void Work(int frames)
		{
			// Throttle 0 brakes and 0.35 then holds the vehicle still.
			Run(B + "UpdateThrottle 1", "frames " + frames, B + "UpdateThrottle 0", "frames 2", B + "UpdateThrottle 0.35", "frames 4");
		}

		// runs frames until the field's threads have done their work
		void Until(Func<bool> done)
		{
			// At most 12 frames; the field's threads must finish within them.
			for (int i = 0; i < 12 && !done(); i++) {
				Run("frames 1");
			}
			Assert.True(done());
		}

		void Clock(int month, int day, float hour, int weather)
		{
			LC.weather.monthCounter = month;
			LC.weather.dayCounter = day;
			LC.weather.Hour = hour;
			UniStormWeatherForecast f = (UniStormWeatherForecast)Shell.One("UniStormWeatherForecast");
			// Morning and afternoon weather are set for all 24 entries so no hour differs.
			for (int i = 0; i < 24; i++) {
				f.YearWeather[i] = f.YearWeatherAfternoon[i] = weather;
			}
		}

		static FieldController Field(int n)
		{
			// A static helper has no LC, so the level controller is looked up through Shell.
			return ((LevelController)Shell.One("LevelController")).FieldControllers[n];
		}

		// cells of field n in the world rectangle [x0,x1) x [z0,z1) holding one of the crops
		static int Count(int n, int x0, int x1, int z0, int z1, params CT[] crops)
		{
			FieldController fc = Field(n);
			int c = 0;
			for (int x = x0; x < x1; x++) {
				for (int z = z0; z < z1; z++) {
					// World to cell: subtract the field's map_offset.
					c += crops.Contains(fc.foliage_type[x - (int)fc.map_offset.x, z - (int)fc.map_offset.y]) ? 1 : 0;
				}
			}
			return c;
		}

		// a crop on the rectangle with growth [0], stage [1], percent [2], fertilizer [4], yield [8]
		static void Set(int n, int x0, int x1, int z0, int z1, CT crop, int growth, int stage, int percent, int fert, int yield = 100)
		{
			FieldController fc = Field(n);
			for (int x = x0 - (int)fc.map_offset.x; x < x1 - (int)fc.map_offset.x; x++) {
				for (int z = z0 - (int)fc.map_offset.y; z < z1 - (int)fc.map_offset.y; z++) {
					fc.foliage_type[x, z] = crop;
					// Layers 3, 5, 6 and 7 are kept as they were, so snow and the other layers
					// survive a Set.
					int[] v = { growth, stage, percent, fc.growth_data[x, z, 3], fert, fc.growth_data[x, z, 5], fc.growth_data[x, z, 6], fc.growth_data[x, z, 7], yield };
					for (int k = 0; k < 9; k++) {
						fc.growth_data[x, z, k] = (ushort)v[k];
					}
				}
			}
		}

		// an implement's half-metre work zone on the cell at world x, z
		static Collider Zone(float x, float z)
		{
			BoxCollider b = new GameObject("Zone").AddComponent<BoxCollider>();
			b.size = new Vector3(0.5f, 1, 0.5f);
			b.transform.position = new Vector3(x, 25, z);
			return b;
		}

		[Fact]
		public void J12_ALoweredCultivatorTurnsHarvestedGroundAndGrassToNone()
		{
			VehicleController tractor = NewGame("FUSA_IH1086");
			Hitch(tractor, LC.Implements.OfType<CultivatorController>().First());
			// the plow stands at z 340 in field 5's grass; harvested ground lies ahead up to z 356
			Set(5, 320, 340, 346, 356, CT.harvested, 0, 0, 0, 0);
			Run(B + "ButtonActivate");
			Work(10);
			// Raised, it turns nothing to none.
			Assert.Equal(0, Count(5, 320, 340, 330, 362, CT.none));
			Run(B + "ButtonRaiseLower", "frames 5");
			Work(20);
			// a 3 m strip: harvested ground and the grass beyond
			Assert.Equal(0, Count(5, 329, 332, 346, 356, CT.harvested));
			// Every none cell lies in the strip x 329..331 from z 340 on.
			Assert.Equal(Count(5, 320, 340, 330, 362, CT.none), Count(5, 329, 332, 340, 362, CT.none));
			// Past the harvested ground, between 3 and 6 rows of grass were also turned.
			Assert.InRange(Count(5, 329, 332, 356, 362, CT.none), 3 * 3, 3 * 6);
		}

		[Fact]
		public void J13_ADrillPlantsItsCropInSeasonWithMarkersAndUsesSeed()
		{
			VehicleController tractor = NewGame("FUSA_IH1086");
			PlanterController drill = Hitch(tractor, LC.Implements.OfType<PlanterController>().First());
			Move(tractor, new Vector3(0, 0, 200));
			Run(B + "ButtonRaiseLower", B + "ButtonActivate");
			Assert.Contains("labelMarkers", Run("screen"));
			// Apr 1 is no time for wheat
			Work(3);
			Assert.Contains("MessagePanelText: \"-Incorrect Planting Season\"", Run("screen"));
			// Out of season no seed is used.
			Assert.Equal(8000, drill.storage);
			// Month 8 is wheat season, per the season cases below.
			LC.weather.monthCounter = 8;
			Run(B + "ButtonMarkers");
			Work(20);
			int planted = Count(6, 256, 512, 512, 768, CT.wheat);
			// Every wheat cell lies in the 5 columns 358..362.
			Assert.Equal(planted, Count(6, 358, 363, 536, 560, CT.wheat));
			Assert.InRange(planted, 5 * 10, 5 * 20);
			// One seed per planted cell.
			Assert.Equal(8000 - planted, drill.storage);
			// the markers score the ground 4.6 m out on both sides
			FieldController fc = Field(6);
			// Columns 99 and 109 lie 5 cells either side of the drill's centre cell 104 (x 360 -
			// 256); markers set layer 4 to 90 or more.
			Assert.InRange(Enumerable.Range(24, 24).Count(j => fc.growth_data[99, j, 4] >= 90 && fc.growth_data[109, j, 4] >= 90), 8, 20);
		}

		[Fact]
		public void J14_CropsGrowWithGameTimeYieldFollowsMoistureWinterKillsSnowComesAndGoes()
		{
			NewGame("FUSA_ATV");
			FieldController fc = Field(5);
			// young corn by the home yard just short of its next stage; ripe wheat beside it
			Set(5, 300, 304, 300, 301, CT.corn, 5380, 0, 149, 0);
			Set(5, 300, 304, 302, 303, CT.wheat, 30000, 2, 833, 0);
			LC.globalMoisture = 85;
			Clock(2, 1, 19.9f, 1);
			Run(B + "SetDaySpeed 10", "dt 1");
			Until(() => fc.growth_data[44, 44, 1] == 1);
			// Percent is growth / 36000 × 1000; for example, 5400 gives 150.
			Assert.Equal((int)(fc.growth_data[44, 44, 0] / 36000f * 1000), fc.growth_data[44, 44, 2]);
			// moist (75-90) at nightfall: yield +2; the ground texture is drawn again in the corn's colour
			Assert.Equal(102, fc.growth_data[47, 44, 8]);
			Func<Color32> px = () => fc.texture2.GetPixels32()[44 * 256 + 44];
			// At percent 150, r = (byte)(255 - 19.2) = 235 and g = (byte)(128 + 9.6) = 137.
			Until(() => px().r == (byte)(255 - fc.growth_data[44, 44, 2] * 0.128) && px().g == (byte)(128 + fc.growth_data[44, 44, 2] * 0.064));
			// drought (25 or less) at daybreak: -2
			LC.globalMoisture = 20;
			Clock(2, 1, 5.9f, 1);
			Until(() => fc.growth_data[44, 44, 8] == 100);

			// nightfall on Jan 1: ripe crops die, young ones stay
			Clock(1, 1, 19.9f, 1);
			// Cell 44,46 is the ripe wheat.
			Until(() => fc.foliage_type[44, 46] == CT.harvested);
			Assert.Equal(CT.corn, fc.foliage_type[44, 44]);
			Run("frames 1");
			Assert.True(LC.is_dead && LC.shader_dead_level > 0);
			// a December blizzard piles snow on every cell at daybreak; it melts in spring
			LC.globalMoisture = 50;
			Clock(10, 1, 5.9f, 3);
			// Cell 0,0 lies outside the workable ground, yet gets snow too.
			Until(() => fc.growth_data[0, 0, 3] == 44 && fc.growth_data[44, 44, 3] == 44);
			Run("frames 1");
			Assert.True(LC.is_winter && LC.shader_snow_level > 0);
			float snow = LC.shader_snow_level;
			Clock(2, 1, 19.9f, 1);
			// 40 is bare ground, with no snow left.
			Until(() => fc.growth_data[0, 0, 3] == 40);
			Run("frames 1");
			Assert.True(LC.shader_snow_level < snow);
		}

		[Fact]
		public void J15_ASprayerFertilizesFromItsTankAndAnAnhydrousApplicatorFromItsTrailer()
		{
			VehicleController tractor = NewGame("FUSA_IH1086");
			ImplementController sprayer = Hitch(tractor, Spawn("Sprayer", 300, 560));
			sprayer.storage = 5000;
			// corn at 30% on two rows, bare ground beyond: 7 and 10
			Set(6, 290, 310, 556, 559, CT.corn, 10800, 1, 300, 0);
			Run(B + "ButtonActivate");
			Work(10);
			FieldController fc = Field(6);
			// Counts all 65536 cells of field 6 by flat index.
			int sprayed = Enumerable.Range(0, 65536).Count(c => fc.growth_data[c / 256, c % 256, 4] > 0);
			Assert.InRange(sprayed, 19 * 4, 19 * 10);
			// One unit of spray per fertilized cell.
			Assert.Equal(5000 - sprayed, sprayer.storage);
			Assert.Equal(new[] { 7, 10, 0 }, new int[] { fc.growth_data[44, 45, 4], fc.growth_data[44, 49, 4], fc.growth_data[34, 49, 4] });

			ImplementController nh3 = Hitch(tractor, Spawn("Anhydrous_Applicator", 420, 600));
			// without its tank it stays off
			Run(B + "ButtonActivate", "frames 2");
			Assert.False(nh3.is_active);
			ImplementController tank = Spawn("Anhydrous_Tank", 420, 590);
			tank.storage = 3000;
			// Moves the tank so its hitch meets the applicator's wagon hitch.
			tank.transform.position += nh3.wagon_hitch.position - tank.hitch.position;
			Run("frames 2", B + "ButtonConnectSecondImplement", "frames 1", B + "ButtonActivate");
			Work(10);
			int applied = 3000 - tank.storage;
			Assert.InRange(applied, 9 * 4, 9 * 12);
			// The tank is drawn from in steps of 9 per cell, and the applicator's own storage
			// stays 0.
			Assert.Equal(0, applied % 9);
			Assert.Equal(0, nh3.storage);
			// Cell x 420, z 603 in world coordinates; the applicator leaves it at 10.
			Assert.Equal(10, fc.growth_data[420 - 256, 603 - 512, 4]);
		}

		[Fact]
		public void J16_ACombineWithALoweredHeaderHarvestsRipeWheatIntoItsTankAndLeavesStraw()
		{
			VehicleController combine = NewGame("FUSA_Case_2388");
			Hitch(combine, LC.Implements.OfType<HeaderController>().First());
			Move(combine, new Vector3(0, 0, 200));
			// Ripe wheat (stage 3, percent 1001) with fertilizer 4.
			Set(6, 360, 395, 541, 575, CT.wheat, 36100, 3, 1001, 4);
			// with the feeder up nothing is cut
			Run(B + "ButtonActivate");
			Work(3);
			Assert.Equal(0, combine.storage);
			Run(B + "ButtonRaiseLower");
			Work(24);
			int cut = Count(6, 372, 382, 540, 575, CT.harvested, CT.straw_mound);
			Assert.InRange(cut, 10 * 8, 10 * 25);
			Assert.Equal(cut, Count(6, 360, 395, 540, 575, CT.harvested, CT.straw_mound));
			// 5 + fertilizer 4 / 2 a cell; a wheel may crush a cell before the header reaches it
			Assert.Equal(0, combine.storage % 7);
			// Up to two cells may be crushed without giving grain.
			Assert.InRange(combine.storage, 7 * (cut - 2), 7 * cut);
			Assert.Equal(CT.wheat, combine.crop_type);
			Assert.InRange(combine.moisture_level, LC.globalCropMoisture - 1, LC.globalCropMoisture + 1);
			// Straw is dropped only in the middle strip x 376..378.
			Assert.InRange(Count(6, 376, 379, 540, 575, CT.straw_mound), 1, 20);
		}

		[Fact]
		public void J17_HayIsMowedTeddedRakedAndBaledStrawIsBaledAndTheSpearCarriesABale()
		{
			VehicleController tractor = NewGame("FUSA_IH1086");
			// 3 × 22 = 66 cells of ripe hay.
			Set(6, 294, 297, 548, 570, CT.hay, 7300, 2, 1001, 0);
			foreach (string tool in new[] { "Mower", "Tedder", "Rake", "Round_Baler" }) {
				Hitch(tractor, Spawn(tool, 295, 540));
				Run(tool == "Mower" ? B + "ButtonFoldUnfold" : "", B + "ButtonActivate");
				Work(40);
				if (tool == "Mower" || tool == "Tedder") {
					Assert.Equal(66, Count(6, 294, 297, 548, 570, tool == "Mower" ? CT.hay_mound : CT.hay_mound_dry));
				}
				if (tool == "Rake") {
					// one windrow down the middle holds all the hay, 10 a cell
					Assert.Equal(0, Count(6, 294, 295, 540, 575, CT.hay_mound_dry) + Count(6, 296, 297, 540, 575, CT.hay_mound_dry));
					// Cell column 39 is world x 295; 66 cells × 10 = 660.
					Assert.Equal(660, Enumerable.Range(28, 35).Sum(j => Field(6).growth_data[39, j, 4]));
				}
			}
			// a round bale holds 600
			Assert.Single(LC.RoundBalesHay);
			// 660 raked, less 600 in the bale, leaves 60 in the baler.
			Assert.Equal(60, LC.Implements.Last().storage);

			// the square baler leaves wet (untedded) hay and bales the straw a combine left
			Set(6, 310, 311, 548, 552, CT.hay_mound, 7300, 2, 1001, 10);
			Set(6, 310, 311, 553, 558, CT.straw_mound, 0, 1, 0, 0);
			Hitch(tractor, Spawn("Square_Baler", 310, 545));
			Run(B + "ButtonActivate");
			Work(20);
			Assert.Equal(4, Count(6, 310, 311, 548, 552, CT.hay_mound));
			Assert.Equal(5, Count(6, 310, 311, 553, 558, CT.harvested));
			Assert.Single(LC.SquareBalesStraw);
			Assert.Empty(LC.SquareBalesHay);

			// the spear lifts the round bale and sets it down elsewhere
			HayEquipmentController spear = (HayEquipmentController)Hitch(tractor, Spawn("Bale_Spear", 320, 540));
			Transform bale = LC.RoundBalesHay[0];
			// Brings the spear's bale bounds onto the bale.
			Move(tractor, bale.position - spear.spear_bale_bounds.transform.position);
			Assert.Contains("labelAttachDetachObjectRear", Run("screen"));
			Vector3 from = bale.position;
			Run(B + "ButtonAttachDetachObjectRear");
			Work(10);
			Assert.Single(spear.attached_objects);
			// The attached bale moved 4 to 30 m forward with the tractor.
			Assert.InRange(bale.position.z - from.z, 4, 30);
			from = bale.position;
			Run(B + "ButtonAttachDetachObjectRear");
			Work(5);
			Assert.Empty(spear.attached_objects);
			// Released, the bale stays where it was let go.
			Assert.InRange(Vector3.Distance(bale.position, from), 0, 0.5f);
		}

		[Fact]
		public void FieldActionWorksBoughtWorkableGroundAndEachActionItsCrops()
		{
			FieldController f6 = Field(6), f9 = Field(9);
			Set(6, 300, 301, 600, 601, CT.harvested, 0, 0, 0, 0);
			// Field 9 lies at x 512, z 256 and is not bought; its cell 88,44 is world 600, 300.
			Set(9, 600, 601, 300, 301, CT.harvested, 0, 0, 0, 0);
			Set(6, 260, 261, 520, 521, CT.grass, 2000, 1, 138, 0);
			f6.FieldAction(AT.cultivate, CT.none, Zone(300, 600));
			f9.FieldAction(AT.cultivate, CT.none, Zone(600, 300));
			// World 260, 520 is cell 4,8, in the border outside 16..240.
			f6.FieldAction(AT.cultivate, CT.none, Zone(260, 520));
			// not on a field not bought, nor on the grass around the workable ground
			Assert.Equal(new[] { CT.none, CT.harvested, CT.grass }, new[] { f6.foliage_type[44, 88], f9.foliage_type[88, 44], f6.foliage_type[4, 8] });
			// An action on a field not bought returns zero.
			Assert.Equal(Vector2.zero, f9.FieldAction(AT.spray, CT.none, Zone(600, 300)));
			// but mowing works any field
			Set(9, 601, 602, 300, 301, CT.hay, 7300, 2, 1001, 0);
			Assert.Equal(1, f9.FieldAction(AT.mow, CT.none, Zone(601, 300)).x);
			Assert.Equal(CT.hay_mound, f9.foliage_type[89, 44]);

			// fertilizer by what a crop has left to grow, once; none on grass or hay
			Set(6, 301, 302, 600, 601, CT.corn, 10800, 1, 300, 0);
			Set(6, 302, 303, 600, 601, CT.hay, 2000, 1, 138, 0);
			// Results are corn at 30% (sprayed once), the same cell again, hay, border grass, and
			// the bare cell left by cultivating.
			Assert.Equal(new[] { 1f, 0, 0, 0, 1 }, new[] { 301, 301, 302, 260, 300 }.Select(x => f6.FieldAction(AT.spray, CT.none, Zone(x, x == 260 ? 520 : 600)).x));
			// Bare ground gets 10 and corn at 30% gets 7.
			Assert.Equal(new[] { 10, 7 }, new int[] { f6.growth_data[44, 88, 4], f6.growth_data[45, 88, 4] });
			// planting takes bare ground only
			Assert.Equal(new[] { 0f, 1 }, new[] { 301, 300 }.Select(x => f6.FieldAction(AT.plant, CT.grass, Zone(x, 600)).x));

			// baling: dry hay gives its fertilizer and grows again, straw 30 leaving stubble; not wet hay, not in winter
			Set(6, 303, 304, 600, 601, CT.hay_mound_dry, 7300, 2, 1001, 27);
			Set(6, 304, 305, 600, 601, CT.straw_mound, 0, 1, 0, 0);
			LC.weather.monthCounter = 10;
			// Month 10 counts as winter for baling.
			Assert.Equal(Vector2.zero, f6.FieldAction(AT.bale, CT.none, Zone(303, 600)));
			Assert.Equal("-Cannot Bale During Winter", LC.IC.message_array_messages["Baling"]);
			LC.weather.monthCounter = 6;
			// Results are dry hay (its fertilizer 27), straw (30) and unmowed hay at 302
			// (nothing).
			Assert.Equal(new[] { new Vector2(27, 1), new Vector2(30, -1), Vector2.zero }, new[] { 303, 304, 302 }.Select(x => f6.FieldAction(AT.bale, CT.none, Zone(x, 600))));
			// Baled hay restarts at stage 1: growth 2410, percent 166, fertilizer cleared.
			Assert.Equal(new[] { 2410, 1, 166, 0 }, new[] { 0, 1, 2, 4 }.Select(k => (int)f6.growth_data[47, 88, k]));
			Assert.Equal(new[] { CT.hay, CT.harvested }, new[] { f6.foliage_type[47, 88], f6.foliage_type[48, 88] });
		}

		[Fact]
		public void CropsArePlantedOnlyInTheirSeason()
		{
			FieldController fc = Field(6);
			var cases = new[] {
				(CT.corn, 2, 1, false), (CT.corn, 2, 2, true), (CT.corn, 4, 1, true), (CT.corn, 4, 2, false), (CT.soybeans, 4, 2, true), (CT.soybeans, 5, 1, false),
				(CT.barley, 3, 2, true), (CT.barley, 4, 1, false), (CT.wheat, 7, 1, false), (CT.wheat, 7, 2, true), (CT.wheat, 8, 2, true), (CT.wheat, 9, 1, false),
				(CT.hay, 2, 2, true), (CT.hay, 7, 2, true), (CT.hay, 8, 1, false), (CT.grass, 11, 1, true) };
			for (int i = 0; i < cases.Length; i++) {
				(CT crop, int month, int day, bool ok) = cases[i];
				Clock(month, day, 12, 1);
				Run("frames 1");
				LC.IC.message_array_messages.Clear();
				LC.IC.message_array_times.Clear();
				// Each case plants its own cell 40 + i, so the cases do not block one another.
				Assert.True(ok == fc.Plant(crop, 40 + i, 40), crop + " " + month + "/" + day);
				Assert.Equal(ok ? crop : CT.none, fc.foliage_type[40 + i, 40]);
				Assert.Equal(ok ? null : "-Incorrect Planting Season", LC.IC.message_array_messages.GetValueOrDefault("Planting"));
			}
			// not twice, not off the workable ground
			Assert.False(fc.Plant(CT.grass, 41, 40) || fc.Plant(CT.grass, 5, 5));
		}

		[Fact]
		public void EachCropGrowsThroughItsStagesByItsOwnGrowthTime()
		{
			FieldController fc = Field(6);
			var cases = new[] {
				(CT.corn, 5399, 0, 149), (CT.corn, 5401, 1, 150), (CT.corn, 16201, 2, 450), (CT.corn, 27001, 3, 750), (CT.corn, 36001, 4, 1001),
				(CT.wheat, 11989, 1, 333), (CT.wheat, 23977, 2, 666), (CT.wheat, 36001, 3, 1001), (CT.barley, 16000, 2, 666), (CT.barley, 24001, 3, 1001),
				(CT.soybeans, 22400, 2, 666), (CT.hay, 2400, 1, 166), (CT.hay, 7201, 2, 1001), (CT.grass, 9000, 2, 1001) };
			for (int i = 0; i < cases.Length; i++) {
				Set(6, 300 + i, 301 + i, 600, 601, cases[i].Item1, cases[i].Item2, 0, 0, 0);
			}
			// With no time added, GrowFoliage only recomputes stage and percent from growth.
			fc.grow_update_amount = 0;
			fc.GrowFoliage();
			for (int i = 0; i < cases.Length; i++) {
				// For example, corn 5401 / 36000 × 1000 = 150 and barley 16000 / 24000 × 1000 =
				// 666.
				Assert.Equal((cases[i].Item3, cases[i].Item4), ((int)fc.growth_data[44 + i, 88, 1], (int)fc.growth_data[44 + i, 88, 2]));
			}
			// grass stops at half its time; crops grow by the time passed, but not from month 9 (winter)
			Assert.Equal(7200, fc.growth_data[57, 88, 0]);
			fc.grow_update_amount = 100;
			fc.GrowFoliage();
			LC.weather.monthCounter = 9;
			fc.GrowFoliage();
			// Corn at cell 44 went 5399 + 100 = 5499, and month 9 added nothing.
			Assert.Equal(5499, fc.growth_data[44, 88, 0]);
		}

		[Fact]
		public void HarvestGivesTheCropsAmountByFertilizerAndYield()
		{
			FieldController fc = Field(6);
			LC.weather.monthCounter = 7;
			Set(6, 300, 301, 600, 601, CT.corn, 36100, 4, 1001, 4);
			Set(6, 301, 302, 600, 601, CT.corn, 30000, 3, 833, 4);
			Set(6, 302, 303, 600, 601, CT.wheat, 36100, 3, 1001, 5, 120);
			Set(6, 302, 303, 596, 597, CT.harvested, 0, 0, 0, 0);
			Set(6, 303, 304, 600, 601, CT.soybeans, 33700, 3, 1001, 0, 50);
			Set(6, 304, 305, 600, 601, CT.barley, 24100, 3, 1001, 30);
			Set(6, 305, 306, 600, 601, CT.wheat, 30000, 2, 833, 10);
			// corn 10 + fertilizer; wheat, soybeans, barley 5 + half the fertilizer (at most 10); times yield / 100
			Assert.Equal(new Vector2(14, 0), fc.Harvest(CT.corn, 44, 88, 0, 0));
			Assert.Equal(CT.harvested_corn, fc.foliage_type[44, 88]);
			// Results are corn at stage 3 before September, wheat asked as corn, and unripe wheat:
			// all nothing.
			Assert.Equal(Vector2.zero, fc.Harvest(CT.corn, 45, 88, 0, 0) + fc.Harvest(CT.corn, 46, 88, 0, 0) + fc.Harvest(CT.none, 49, 88, 0, 0));
			// wheat leaves straw where the combine drops it
			Assert.Equal(new Vector2(9.6f, 100), fc.Harvest(CT.wheat, 46, 88, 46, 84));
			Assert.Equal(CT.straw_mound, fc.foliage_type[46, 84]);
			// Soybeans with no fertilizer at yield 50: 5 × 50 / 100 = 2.5.
			Assert.Equal(new Vector2(2.5f, 200), fc.Harvest(CT.none, 47, 88, 0, 0));
			// Barley with fertilizer 30 is capped at 10.
			Assert.Equal(new Vector2(10, 300), fc.FieldAction(AT.harvest_wsb, CT.none, Zone(304, 600)));
			// standing corn is taken ripe (not dry) from September
			LC.weather.monthCounter = 9;
			// From month 9 the stage 3 corn at cell 45 gives 10 + 4.
			Assert.Equal(new Vector2(14, 0), fc.Harvest(CT.corn, 45, 88, 0, 0));
		}
	}
}
