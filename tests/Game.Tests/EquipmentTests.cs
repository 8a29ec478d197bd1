using System;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// On foot to a vehicle and in and out, driving, refills that are paid for, the implements' buttons,
	// the loader and the pulling sled; then the rules they rest on. The starter kit: Vehicles [0] truck, [1] ATV, [2] IH 1086,
	// [3] combine; Implements [0] header trailer, [1] plow, [2] grain wagon, [3] draper header, [4] drill.
	public class EquipmentTests : HostTest
	{
		const string B = "tap InterfaceController.";
		VehicleController Truck { get { return LC.Vehicles[0]; } }
		VehicleController Tractor { get { return LC.Vehicles[2]; } }
		VehicleController Combine { get { return LC.Vehicles[3]; } }

		float Money()
		{
			return Number("LevelController.PlayerMoney");
		}

		// within 3 % (the tank's float steps)
		static void Near(float expected, float actual)
		{
			// Allows 3 % either way.
			Assert.InRange(actual, expected * 0.97f, expected * 1.03f);
		}

		static float Speed(VehicleController vc)
		{
			// Forward speed in the vehicle's own frame; it is negative while backing.
			return vc.VP.localVelocity.z;
		}

		[Fact]
		public void J06_OnFootToTheDoorInAlongTheCameraPathSwitchDriveFromTheMapOutAndHome()
		{
			NewGame();
			// nobody at a door: the button does nothing
			Run(B + "ButtonEnterVehicle", "frames 1");
			Assert.False(LC.is_driving);

			// the IH 1086's door is 9.2 m ahead and 1.2 m right of the start
			Run("axis Vertical 1", "frames 92", "axis Vertical 0", "axis Horizontal 1", "frames 12", "axis Horizontal 0", "frames 2");
			Assert.Same(Tractor, LC.nearby_vehicle);
			Run(B + "ButtonEnterVehicle", "frames 1");
			Assert.Same(Tractor, LC.current_vehicle);
			Assert.False(LC.Player.activeSelf);
			Assert.False(Tractor.seated);
			// the cab camera runs from the player's eyes to its seat in a second, then the driver is seated
			Run("frames 55");
			Assert.True(Tractor.seated);
			Assert.InRange(Vector3.Distance(Tractor.cam_path.waypoints.Last().position, Tractor.Cameras[0].transform.localPosition), 0, 0.01f);
			Assert.True(Tractor.Cameras[0].activeSelf);

			// cab, outside, cab
			Run(B + "ButtonChangeCamera", "frames 1");
			Assert.False(Tractor.Cameras[0].activeSelf);
			Assert.True(LC.ExternalCamera.gameObject.activeSelf);
			Run(B + "ButtonChangeCamera", "frames 1");
			Assert.True(Tractor.Cameras[0].activeSelf);
			Assert.False(LC.ExternalCamera.gameObject.activeSelf);

			// the next vehicle in the list, seated at once
			Run(B + "ButtonChangeVehicle", "frames 1");
			Assert.Same(Combine, LC.current_vehicle);
			Assert.False(Tractor.is_driving);
			Assert.True(Combine.is_driving && Combine.seated);
			Assert.False(Tractor.Cameras[0].activeSelf);

			// the equipment map's second vehicle, the ATV
			Run(B + "ToggleMenu", B + "ButtonMenuItem 1", B + "ButtonMapEquipmentViewType 0", B + "ButtonMapEquipmentNext 1", B + "MapDriveVehicle", "frames 1");
			Assert.Same(LC.Vehicles[1], LC.current_vehicle);
			Assert.False(Combine.is_driving);

			// out: the camera runs back to the door, then the player stands there
			Run(B + "ButtonExitVehicle", "frames 1");
			Assert.False(LC.is_driving);
			Assert.False(LC.Player.activeSelf);
			Run("frames 50");
			Assert.True(LC.Player.activeSelf);
			// Only x and z are checked; the player stands at its own height.
			Assert.Equal(LC.Vehicles[1].door.position.x, LC.Player.transform.position.x, 3);
			Assert.Equal(LC.Vehicles[1].door.position.z, LC.Player.transform.position.z, 3);

			Run(B + "TeleportHome", "frames 1");
			Assert.Equal(new Vector3(296.761f, 26f, 331.376f), LC.Player.transform.position);
		}

		[Fact]
		public void WhileTheCabCameraIsOnItsPathTheDriverCannotGetOutOrChangeCamera()
		{
			NewGame();
			LC.Player.transform.position = Tractor.door.position;
			Run("frames 1", B + "ButtonEnterVehicle", "frames 10");
			// Both taps land 0.2 s into the camera path and are ignored.
			Run(B + "ButtonExitVehicle", B + "ButtonChangeCamera", "frames 1");
			Assert.True(LC.is_driving);
			Assert.True(Tractor.Cameras[0].activeSelf);
			Assert.False(LC.ExternalCamera.gameObject.activeSelf);
			// a vehicle is switched only from the seat
			Run(B + "ButtonChangeVehicle", "frames 1");
			Assert.Same(Tractor, LC.current_vehicle);
			// The path ends within the 50 frames; getting out and the walk back take another
			// second.
			Run("frames 50", B + "ButtonExitVehicle", "frames 60");
			Assert.False(LC.is_driving);
			Assert.True(LC.Player.activeSelf);
		}

		[Fact]
		public void J07_ThrottleAndSteeringDriveTheTractorWhichBurnsFuelAgesAndGetsDirty()
		{
			NewGame();
			Drive(Tractor);
			Vector3 start = Tractor.transform.position;
			Run(B + "UpdateThrottle 1", "frames 100");
			// low range: 40 % of 11 m/s, reached at 3 m/s² (less the ground's drag)
			Assert.InRange(Speed(Tractor), 4.3f, 4.4f);
			// About 1.47 s to reach 4.4 m/s covers roughly 3.2 m, and the last 0.5 s adds 2.2 m.
			Assert.InRange(Tractor.transform.position.z - start.z, 5f, 6f);
			Assert.Equal(start.x, Tractor.transform.position.x, 2);
			Assert.InRange(Tractor.fuel_level, 99.9f, 99.97f);
			// 32 s of engine time a second under throttle (from the frame after the slider moved)
			Assert.Equal(99 * 0.02f * 32, Tractor.age, 1);
			// Dirt builds at 0.0006 a second over 2 s.
			Assert.Equal(0.0006f * 2, Tractor.dirt_level, 4);
			// 4.4 m/s is about 9.8 mph, shown as 10.
			Assert.Matches("header_speed_text: \"10 MPH\"", Run("screen"));

			// high range: on past the low range's top speed toward 11 m/s
			Run(B + "ToggleRange", "frames 100");
			Assert.True(LC.highrange && Tractor.VP.highrange);
			Assert.InRange(Speed(Tractor), 7f, 11f);
			Assert.Equal("True", Print("InterfaceController.HeaderRabbit.activeSelf"));
			Assert.Equal("False", Print("InterfaceController.HeaderTurtle.activeSelf"));

			// full left: the heading turns anticlockwise
			Run(B + "UpdateSteering 0", "frames 25");
			// The start heading is near 0, and eulerAngles wrap at 360, so a turn to the left
			// reads below 360.
			Assert.InRange(Tractor.transform.eulerAngles.y, 180f, 350f);
			// the slider's low end brakes to a stop, then backs up
			Run(B + "UpdateSteering 0.5", B + "UpdateThrottle 0", "frames 75");
			Assert.True(Speed(Tractor) < 0);
			// 0.35 on the slider holds the tractor still.
			Run(B + "UpdateThrottle 0.35", "frames 80");
			Assert.Equal(0f, Speed(Tractor), 2);

			// what is not driven stays as it was
			Assert.Equal(Truck.max_fuel_level, Truck.fuel_level);
			Assert.Equal(0f, Truck.age);
		}

		[Fact]
		public void FuelBurnsByEngineLoadAndAnEmptyTankStopsTheEngine()
		{
			NewGame();
			Drive(Tractor);
			// idle: 30 % rpm at the least load (0.5) of 0.025 a second
			float f = Tractor.fuel_level;
			Run("frames 100");
			// 2 s × 0.3 × 0.5 × 0.025 = 0.0075.
			Near(2 * 0.3f * 0.5f * 0.025f, f - Tractor.fuel_level);
			// full throttle: full rpm at load 1.25, once the engine has come up (0.5 s)
			Run(B + "UpdateThrottle 1", "frames 50");
			f = Tractor.fuel_level;
			Run("frames 100");
			// 2 s × 1.25 × 0.025 = 0.0625.
			Near(2 * 1.25f * 0.025f, f - Tractor.fuel_level);

			// the last drop: the engine stops and the tractor rolls to a stop; low range only under half a unit
			Run(B + "ToggleRange");
			// 0.01 runs out well within the 30 frames.
			Tractor.fuel_level = 0.01f;
			Run("frames 30");
			Assert.Equal(0f, Tractor.fuel_level);
			Assert.False(Tractor.VP.engine.ignition);
			Assert.False(Tractor.VP.highrange);
			Run("frames 250");
			Assert.Equal(0f, Speed(Tractor), 2);
			Assert.Contains("header_fuel_text: \"0%\"", Run("screen"));
		}

		Transform Hydrant { get { return LC.fuel_hydrants[0]; } }

		void Money(float expected)
		{
			Assert.Equal(expected, Money(), 1);
		}

		[Fact]
		public void J09_FuelAtTheHydrantFertilizerFromTheSeedFertTrailerAndSeedFromTheTenderArePaidFor()
		{
			NewGame();
			// the dealer's three lots, the sprayer's boom last
			TrailerController tender = Buy<TrailerController>("Implements/FUSA_Seed_Tender");
			TrailerController flatbed = Buy<TrailerController>("Implements/FUSA_Flatbed", "DealershipSetTrailer True");
			SprayerController sprayer = Buy<SprayerController>("Implements/FUSA_Sprayer");
			Assert.True(flatbed.is_seedfert);
			// The three purchases take money to −25000.
			float money = 25000 - 20000 - 15000 - 15000;
			Money(money);

			// the truck pulls the tender a little, then stands beside the hydrant
			Hitch(Truck, tender);
			Run(B + "UpdateThrottle 1", "frames 50", B + "UpdateThrottle 0.35", "frames 5");
			// Away from the hydrant the button neither fills nor charges.
			Run(B + "ButtonRefillFuel", "frames 1");
			Money(money);
			Move(Truck, Hydrant.position + new Vector3(4, 0, 0) - Truck.transform.position);
			Assert.Contains("labelRefillFuel", Run("screen"));
			float used = Truck.max_fuel_level - Truck.fuel_level;
			Assert.True(used > 0.01f);
			Run(B + "ButtonRefillFuel");
			Assert.Equal(Truck.max_fuel_level, Truck.fuel_level);
			// Fuel costs 10 a unit.
			Money(money -= 10 * used);

			// the tender's auger out beside the drill (which has sown 3000): seed at 0.333 a unit
			PlanterController drill = LC.Implements.OfType<PlanterController>().First();
			drill.storage = 5000;
			Move(Truck, drill.transform.position + new Vector3(-8, 0, 0) - tender.transform.position);
			Assert.DoesNotContain("labelFillPlanter", Run("screen"));
			Run(B + "ButtonFoldUnfold", "dt 0.1", "frames 10", "dt 0.02");
			string screen = Run("screen");
			Assert.Contains("labelFillPlanter", screen);
			Assert.Contains("labelChangeSeed", screen);
			Run(B + "ButtonFillPlanter", "frames 1");
			// The drill fills to 8000, so the 3000 missing are charged: 999.
			Assert.Equal(8000, drill.storage);
			Money(money -= 0.333f * 3000);
			// the seed it gives the drill: wheat, hay, barley
			Run(B + "ButtonChangeSeed", "frames 1");
			Assert.Equal(FieldController.CropType.hay, drill.crop_type);
			Run(B + "ButtonChangeSeed", "frames 1");
			Assert.Equal(FieldController.CropType.barley, drill.crop_type);

			// fertilizer: the tractor's sprayer (empty) beside the seed/fertilizer flatbed
			Hitch(Tractor, sprayer);
			Assert.DoesNotContain("labelFillFertilizer", Run("screen"));
			Run(B + "ButtonRefillFert", "frames 1");
			Money(money);
			Move(Tractor, flatbed.transform.position + new Vector3(5, 0, 0) - sprayer.transform.position);
			Assert.Contains("labelFillFertilizer", Run("screen"));
			Run(B + "ButtonRefillFert", "frames 1");
			Assert.Equal(20000, sprayer.storage);
			// 20000 × 0.333 = 6660.
			Money(money -= 0.333f * 20000);
		}

		[Fact]
		public void RefillsChargeWhatIsMissingAndAFuelTruckFuelsOthersAndItselfOnlyWhenEmpty()
		{
			NewGame();
			// a full tank at the hydrant costs nothing
			Drive(Tractor);
			Move(Tractor, Hydrant.position + new Vector3(0, 0, 5) - Tractor.transform.position);
			Run(B + "ButtonRefillFuel", "frames 1");
			Money(25000);
			Tractor.fuel_level = 40;
			Run(B + "ButtonRefillFuel", "frames 1");
			// 60 units missing at 10 = 600.
			Money(25000 - 600);

			// a seed/fertilizer flatbed tops up a hitched planter with what it lacks, and the seed is paid
			TrailerController flatbed = Buy<TrailerController>("Implements/FUSA_Flatbed", "DealershipSetTrailer True");
			PlanterController drill = LC.Implements.OfType<PlanterController>().First();
			Hitch(Tractor, drill);
			drill.storage = 7000;
			Move(Tractor, flatbed.transform.position + new Vector3(6, 0, 0) - drill.transform.position);
			Assert.True(LC.show_fill_planter);
			Run(B + "ButtonFillPlanter", "frames 1");
			Assert.Equal(8000, drill.storage);
			// The flatbed costs 15000, and 1000 seed at 0.333 cost 333.
			Money(25000 - 600 - 15000 - 333);

			// the fuel truck fuels a vehicle within 7 m of it, and itself only with under one unit left
			VehicleController fuel_truck = Buy<VehicleController>("Vehicles/FUSA_SSD", "DealershipSetTruck True");
			Assert.True(fuel_truck.is_repair_fuel_truck);
			Move(Tractor, fuel_truck.transform.position + new Vector3(0, 0, 20) - Tractor.transform.position);
			Assert.False(LC.show_fuel);
			// From 20 m to 6 m, inside the 7 m reach.
			Move(Tractor, new Vector3(0, 0, -14));
			Assert.True(LC.show_fuel);
			Drive(fuel_truck);
			// A fuel truck with fuel in it does not fuel itself.
			Assert.False(LC.show_fuel);
			fuel_truck.fuel_level = 1;
			Run("frames 1");
			Assert.True(LC.show_fuel);
		}

		[Fact]
		public void J10_ImplementButtonsTheLoaderGrappleAndThePullingSled()
		{
			NewGame();
			// the plow on the three-point hitch: raise/lower works the tractor's lift, activate the plow
			CultivatorController plow = LC.Implements.OfType<CultivatorController>().First();
			Hitch(Tractor, plow);
			// Hitching leaves the lift in.
			Assert.True(Tractor.HydraulicA.go_in);
			Run(B + "ButtonRaiseLower", B + "ButtonActivate", "frames 1");
			Assert.True(Tractor.HydraulicA.go_out && plow.is_active);
			Run(B + "ButtonAction3", "frames 1");
			Assert.False(plow.is_active);

			// the drill: its own raise and the markers
			PlanterController drill = LC.Implements.OfType<PlanterController>().First();
			Run(B + "ButtonDisconnectImplement", "frames 1");
			Hitch(Tractor, drill);
			Assert.Contains("labelMarkers", Run("screen"));
			Run(B + "ButtonRaiseLower", B + "ButtonMarkers", "frames 1");
			Assert.True(drill.raise);
			// use_markers is private, so it is read by reflection.
			Assert.Equal(true, typeof(PlanterController).GetField("use_markers", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(drill));

			// the grain wagon: fold/unfold swings its auger out
			TrailerController wagon = (TrailerController)LC.Implements[2];
			Run(B + "ButtonDisconnectImplement", "frames 1");
			Hitch(Tractor, wagon);
			Run(B + "ButtonFoldUnfold", "frames 1");
			Assert.True(wagon.HydraulicA.go_out);

			// the combine: header down and the unloading auger out
			Drive(Combine);
			Run(B + "ButtonRaiseLower", B + "ButtonAuger", "frames 1");
			Assert.Equal(Combine.header_angle_down, Combine.feeder_spring.targetPosition);
			Assert.True(Combine.HydraulicA.go_out);

			// the loader tractor's grapple opens and closes; the joystick's axes lift the arm and tip the bucket mount
			VehicleController loader = Buy<VehicleController>("Vehicles/FUSA_Loader_Tractor");
			HayEquipmentController grapple = Buy<HayEquipmentController>("Implements/FUSA_Log_Grapple");
			Hitch(loader, grapple);
			// The grapple goes on the loader's controls, not on the rear hitch.
			Assert.Same(grapple, loader.LoaderControls.connected_implement);
			Assert.Null(loader.connected_implement);
			Assert.Contains("labelLoaderGrapple", Run("screen"));
			Run(B + "ButtonAction4", "frames 1");
			Assert.Equal(70f, grapple.grapple_HJa.spring.targetPosition);
			Run(B + "ButtonAction4", "frames 1");
			Assert.Equal(0f, grapple.grapple_HJa.spring.targetPosition);
			Run("axis Loader 1", "axis Bucket -1", "frames 50", "axis Loader 0", "axis Bucket 0");
			Assert.Equal(30f, loader.LoaderControls.loader_angle, 0);
			// the bucket mount stops at its -30° end
			Assert.InRange(loader.LoaderControls.bucket_angle, -31f, -30f);
			// The loader and its grapple move off the dealer's lots so two more purchases can be
			// placed.
			Move(loader, new Vector3(0, 0, -40));

			// the pulling sled: weights on, then the pull
			VehicleController puller = Buy<VehicleController>("Vehicles/FUSA_Pulling_Tractor");
			TrailerController sled = Buy<TrailerController>("Implements/FUSA_Pulling_Sled");
			Hitch(puller, sled);
			Run(B + "ButtonIncreaseSledWeight", B + "ButtonIncreaseSledWeight", B + "ButtonDecreaseSledWeight");
			Assert.Equal(2, sled.pull_weight_level);
			// Only the first pull_weight_level weights are shown.
			Assert.Equal(new[] { 1f, 1f, 0f, 0f, 0f }, sled.sled_weights.Select(w => w.localScale.x));
			Assert.Contains("labelActivateImplement", Run("screen"));
			Run(B + "ButtonActivate", B + "UpdateThrottle 1", "frames 100");
			Assert.True(sled.is_active);
			Assert.InRange(sled.sled_pull_distance, 3f, 10f);
			// Start drag 5, plus 10 a weight spread over 60 m: here 2 weights.
			Assert.Equal(5 + sled.sled_pull_distance / 60 * 10 * 2, sled.sled_max_drag, 3);
			// the sled's panel shows the weights and the feet pulled
			string screen = Run("frames 1", "screen");
			Assert.Contains("PullingSledWeight: \"2\"", screen);
			// Metres to feet.
			Assert.Contains("PullingSledDistance: \"" + (sled.sled_pull_distance * 3.2808f).ToString("0") + " ft\"", screen);
		}

		[Fact]
		public void TheSledsDragGrowsWithThePullAndItsWeightsAndSteepensPast290Feet()
		{
			NewGame();
			VehicleController puller = Buy<VehicleController>("Vehicles/FUSA_Pulling_Tractor");
			TrailerController sled = Buy<TrailerController>("Implements/FUSA_Pulling_Sled");
			Hitch(puller, sled);
			// one to five weights
			Run(Enumerable.Repeat(B + "ButtonIncreaseSledWeight", 6).ToArray());
			Assert.Equal(5, sled.pull_weight_level);
			Run(Enumerable.Repeat(B + "ButtonDecreaseSledWeight", 6).ToArray());
			Assert.Equal(1, sled.pull_weight_level);
			Run(B + "ButtonIncreaseSledWeight", B + "ButtonIncreaseSledWeight");

			// start mass 5, plus 10 a weight over the first 60 m; past 290 ft (88.4 m) a quarter of 10 more every 25 ft
			Run(B + "ToggleRange", B + "ButtonActivate", B + "UpdateThrottle 1", "dt 0.1", "frames 40");
			float d = sled.sled_pull_distance;
			Assert.InRange(d, 10f, 60f);
			// 3 weights × 10 = 30 over the first 60 m.
			Assert.Equal(5 + d / 60 * 30, sled.sled_max_drag, 2);
			Run("frames 100");
			d = sled.sled_pull_distance;
			Assert.InRange(d, 88.4f, 200f);
			// At 100 m (328.08 ft): 35 + 38.08 / 25 × 2.5 ≈ 38.8.
			Assert.Equal(5 + 30 + (d * 3.2808f - 290) / 25 * 10 / 4, sled.sled_max_drag, 2);

			// activate again ends the pull; a new one starts from where the sled stands
			Run(B + "UpdateThrottle 0", "frames 20", B + "UpdateThrottle 0.35", B + "ButtonActivate", "frames 1");
			Assert.False(sled.is_active);
			Assert.Equal(0f, sled.sled_pull_distance);
			Run(B + "ButtonActivate", B + "UpdateThrottle 1", "frames 10");
			// The new pull is measured from where the sled stands, so it is far shorter than the
			// last.
			Assert.InRange(sled.sled_pull_distance, 0.1f, d / 2);
		}
	}
}
