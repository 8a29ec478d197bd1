/*
 * Each test starts a new single-player game and drives it only through the shell's typed lines
 * ("tap", "axis", "dt", "frames"), then checks the "screen" dump of visible interface elements and
 * "print" values from the controllers. The local Buy and Move are simpler versions of the base
 * helpers: Buy skips dealership options and always returns an implement, and Move takes a vehicle
 * so that calls with a VehicleController pick it over the base Move. Money checks count from the
 * $25K start.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// InterfaceController's per-frame part (buttons, header, messages, purchase prompt,
	// livestock load button) and the rules it rests on.
	public class HudTests : HostTest
	{

		/// <summary>
		/// Assumes the path names an implement: unlike the base Buy it never looks at LC.Vehicles
		/// and returns the last entry of LC.Implements, where the purchase ends up. It waits 5
		/// frames instead of 2 before returning.
		/// </summary>
		ImplementController Buy(string path)
		{
			// The player is placed just above the dealership first, since the panel taps act from
			// there.
			LC.Player.transform.position = LC.DLC.transform.position + Vector3.up;
			Run("frames 1", "tap InterfaceController.DealershipOpenClosePanel True", "tap InterfaceController.DealershipSelectEquipment " + path,
				"tap InterfaceController.DealershipPurchase", "tap InterfaceController.DealershipOpenClosePanel False", "frames 5");
			return LC.Implements.Last();
		}

		// moves a vehicle (and what is hitched to it) by the horizontal offset, as driving it there would
		void Move(VehicleController vc, Vector3 offset)
		{
			// Zeroing y keeps the vehicle at its own ground height even when the target point is
			// higher or lower.
			offset.y = 0;
			vc.transform.position += offset;
			// Three frames let triggers and buttons catch up before the next "screen" read.
			Run("frames 3");
		}

		[Fact]
		public void WalkingToAVehicleShowsEnterThenDrivingShowsTheVehicleHeader()
		{
			NewGame();
			string screen = Run("screen");
			// At the start the player is on foot: there is no enter button yet and no vehicle
			// header.
			Assert.Contains("header_money_text: \"$25K\"", screen);
			Assert.Contains("header_day_text: \"Apr 1\"", screen);
			Assert.DoesNotContain("buttonEnterVehicle", screen);
			Assert.DoesNotContain("VehicleHeaderPanel", screen);

			// the IH 1086's door is 9.2 m ahead and 1.2 m right of the start
			Run("axis Vertical 1", "frames 92", "axis Vertical 0", "axis Horizontal 1", "frames 12", "axis Horizontal 0", "frames 2");
			screen = Run("screen");
			Assert.Contains("buttonEnterVehicle: button", screen);
			Assert.Contains("labelEnterVehicle: \"Enter Vehicle\"", screen);

			// 100 frames give the enter step time to finish before the vehicle header is read.
			Run("tap InterfaceController.ButtonEnterVehicle", "frames 100");
			screen = Run("screen");
			Assert.DoesNotContain("buttonEnterVehicle", screen);
			Assert.Contains("VehicleHeaderPanel", screen);
			Assert.Contains("header_fuel_text: \"100%\"", screen);
			Assert.Contains("header_speed_text: \"0 MPH\"", screen);
			Assert.Contains("labelRaiseImplement: \"Raise Implement\"", screen);

			Run("tap InterfaceController.UpdateThrottle 1", "frames 100");
			// The pattern needs a nonzero speed with no leading zero, so "0 MPH" fails.
			Assert.Matches("header_speed_text: \"([1-9][0-9]*) MPH\"", Run("screen"));

			// The same throttle-then-exit sequence is used in the heading test below.
			Run("tap InterfaceController.UpdateThrottle 0.35", "frames 50", "tap InterfaceController.ButtonExitVehicle", "frames 100");
			screen = Run("screen");
			Assert.DoesNotContain("VehicleHeaderPanel", screen);
			Assert.Contains("labelEnterVehicle", screen);
		}

		[Fact]
		public void J45_MessagesShowOldestFirstEachForItsTime()
		{
			NewGame();
			// Two messages are queued in the same frame: the cloud save's message first, then the
			// one added by the tap.
			Run("tap LevelController.CloudSave", "tap InterfaceController.AddMessage second Harvested 2", "frames 1");
			Assert.Contains("MessagePanelText: \"Saved To Cloud\"", Run("screen"));
			// With dt 0.1, 45 frames are 4.5 s, and the first message is still shown.
			Run("dt 0.1", "frames 45");
			Assert.Contains("MessagePanelText: \"Saved To Cloud\"", Run("screen"));
			Run("frames 10");
			// At 5.5 s the second message has replaced the first, so messages are shown one at a
			// time in the order they were queued.
			Assert.Contains("MessagePanelText: \"Harvested\"", Run("screen"));
			Run("frames 25");
			// By 8.0 s both messages have expired, the panel is gone and the list is empty.
			Assert.DoesNotContain("MessagePanel", Run("screen"));
			Assert.Equal("0", Print("InterfaceController.message_array_messages.Count"));
		}

		[Fact]
		public void J28_AForSaleMarkerShowsItsPriceAndBuysThatBuildingOrField()
		{
			NewGame();
			// There is no purchase button until the player stands at a for-sale marker.
			Assert.DoesNotContain("PurchaseFieldBuildingButton", Run("screen"));
			// to the hog barns' marker at (560, 400)
			Run("dt 0.1", "axis Horizontal 1", "frames 526", "axis Horizontal 0", "axis Vertical 1", "frames 137", "axis Vertical 0", "frames 1");
			Assert.Contains("PurchaseFieldBuildingButtonText: \"Purchase $75,000\"", Run("screen"));
			Run("tap InterfaceController.PurchaseFieldBuilding", "frames 1");
			Assert.Equal("True", Print("LevelController.HBC.is_purchased"));
			Assert.Equal("False", Print("LevelController.DFC.is_purchased"));
			Assert.Equal("False", Print("LevelController.FieldControllers[0].is_purchased"));
			// 25,000 - 75,000 = -50,000: the purchase goes through even when money is short, and
			// it makes the balance negative.
			Assert.Equal("-50000", Print("LevelController.PlayerMoney"));
			// The button disappears once the property under the marker is bought.
			Assert.DoesNotContain("PurchaseFieldBuildingButton", Run("screen"));

			// to field 9's marker at (520, 264)
			Run("axis Horizontal -1", "frames 80", "axis Horizontal 0", "axis Vertical -1", "frames 272", "axis Vertical 0", "frames 1");
			Assert.Contains("PurchaseFieldBuildingButtonText: \"Purchase $40,000\"", Run("screen"));
			Run("tap InterfaceController.PurchaseFieldBuilding", "frames 1");
			Assert.Equal("True", Print("LevelController.FieldControllers[9].is_purchased"));
			Assert.Equal("False", Print("LevelController.FieldControllers[0].is_purchased"));
			// -50,000 - 40,000 = -90,000; field 0 stays unbought, so only the field under the
			// marker was sold.
			Assert.Equal("-90000", Print("LevelController.PlayerMoney"));
		}

		[Fact]
		public void ALivestockTrailerInALoadTriggerShowsTheLoadButtonForThatArea()
		{
			NewGame();
			ImplementController trailer = Buy("Implements/FUSA_Livestock_Trailer");
			// 25,000 - 13,000: the trailer cost 12,000.
			Assert.Equal("13000", Print("LevelController.PlayerMoney"));
			Run("tap LevelController.MapDriveVehicle 0", "frames 100");
			VehicleController truck = LC.current_vehicle;
			// hitches and hitch_types are parallel arrays, so the gooseneck's index in the types
			// gives its transform.
			Transform gooseneck = truck.hitches[System.Array.IndexOf(truck.hitch_types, ImplementController.HitchType.gooseneck)];
			// The truck is moved so that its gooseneck meets the trailer's hitch; the trailer
			// stays where the dealership put it.
			Move(truck, trailer.hitch.position - gooseneck.position);
			Assert.Contains("labelConnectImplement", Run("screen"));
			Run("tap InterfaceController.ButtonConnectImplement", "frames 15");
			// Connected, but outside any load trigger, the truck shows no load button.
			Assert.DoesNotContain("buttonLoadLivestock", Run("screen"));

			// the dealer's yard: 99
			Move(truck, GameObject.Find("DealerLoad").transform.position - trailer.transform.position);
			string screen = Run("screen");
			Assert.Contains("labelLoadLivestock", screen);
			// The area selection holds the code of the trigger the trailer stands in.
			Assert.Equal("99", Print("InterfaceController.loading_menu_animals_area_selection"));
			Run("tap InterfaceController.ButtonLoadLivestock");
			Assert.Contains("Buy: $", Run("screen"));
			Run("tap InterfaceController.CloseLoadingAnimalPanel");

			// hog barn 2 (flags of HogBarnController): 1; pasture 3 (BarnController): 7; feedlot 1: 3
			Move(truck, GameObject.Find("HogLoad1").transform.position - trailer.transform.position);
			Assert.Contains("labelLoadLivestock", Run("screen"));
			Assert.Equal("1", Print("InterfaceController.loading_menu_animals_area_selection"));
			Move(truck, GameObject.Find("PastureLoad2").transform.position - trailer.transform.position);
			Assert.Contains("labelLoadLivestock", Run("screen"));
			Assert.Equal("7", Print("InterfaceController.loading_menu_animals_area_selection"));
			Move(truck, GameObject.Find("FeedLotLoad0").transform.position - trailer.transform.position);
			Assert.Contains("labelLoadLivestock", Run("screen"));
			Assert.Equal("3", Print("InterfaceController.loading_menu_animals_area_selection"));

			// Moving 40 m back on z leaves every load trigger, and the button goes away.
			Move(truck, new Vector3(0, 0, -40));
			Assert.DoesNotContain("buttonLoadLivestock", Run("screen"));
		}

		[Fact]
		public void AVehicleOnAFlatbedCanAttachToItAndDetach()
		{
			NewGame();
			ImplementController flatbed = Buy("Implements/FUSA_Flatbed");
			Run("tap LevelController.MapDriveVehicle 1", "frames 100");
			VehicleController atv = LC.current_vehicle;
			Assert.DoesNotContain("buttonAttachTrailer", Run("screen"));
			// Moving the ATV onto the flatbed's TrailerTriggerTrailer child is what sets
			// nearby_trailer.
			Move(atv, flatbed.transform.Find("TrailerTriggerTrailer").position - atv.transform.position);
			Assert.Same(flatbed.gameObject, atv.nearby_trailer);
			Assert.Contains("labelAttachTrailer", Run("screen"));
			Run("tap InterfaceController.ButtonAttachTrailer", "frames 1");
			Assert.True(atv.is_attached_trailer);
			Assert.Same(flatbed, atv.attached_to_trailer);
			// The label stays after attaching, because the same button detaches, as the second tap
			// shows.
			Assert.Contains("labelAttachTrailer", Run("screen"));
			Run("tap InterfaceController.ButtonAttachTrailer", "frames 1");
			Assert.False(atv.is_attached_trailer);
		}

		[Fact]
		public void ExitVehicleLeavesThePlayerFacingTheVehiclesHeading()
		{
			NewGame();
			// Full steering with full throttle for 150 frames turns the vehicle off its starting
			// heading.
			Run("tap LevelController.MapDriveVehicle 2", "frames 100", "tap InterfaceController.UpdateSteering 1", "tap InterfaceController.UpdateThrottle 1", "frames 150",
				"tap InterfaceController.UpdateThrottle 0.35", "frames 50");
			float heading = LC.current_vehicle.transform.eulerAngles.y;
			// The heading must be at least 20° from north, so a player left facing the default
			// direction could not pass.
			Assert.InRange(heading, 20f, 340f);
			Run("tap LevelController.ExitVehicle");
			// The difference is wrapped into [-180, 180): for a player at 359° and a heading of
			// 1°, (358 % 360 + 540) % 360 - 180 = -2, which is outside the 0.5° tolerance.
			Assert.InRange(((LC.Player.transform.eulerAngles.y - heading) % 360f + 540f) % 360f - 180f, -0.5f, 0.5f);
		}

		[Fact]
		public void PaymentsSubtractMoney()
		{
			NewGame();
			Run("tap LevelController.SubtractMoney 1500");
			// 25,000 - 1,500.
			Assert.Equal("23500", Print("LevelController.PlayerMoney"));
		}
	}
}
