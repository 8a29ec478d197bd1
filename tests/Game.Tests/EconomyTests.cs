/*
 * Drives the game through the Host test shell to check its money paths: grain moved from the
 * combine to the wagon and sold at the elevator, the grain platform's storage and feed mixing,
 * market price drift and its save, bale and log sales, land and building purchases, the
 * dealership, and selling or towing from the equipment map. Most tests start from NewGame and act
 * through "tap" commands and frame steps, then read state either directly or through Print and the
 * "screen" dump. The properties at the top index fixed slots of the level's Vehicles and
 * Implements lists, so they only point at the expected machines while those lists keep their
 * starting order.
 */
using System;
using System.Linq;
using Host;
using UnityEngine;
using Xunit;
using CT = FieldController.CropType;

namespace Game.Tests
{
	// Grain hauling and sales, the grain platform, the market, bales and logs, land and buildings,
	// the dealership, the equipment map; then the rules they rest on.
	public class EconomyTests : HostTest
	{
		/// <summary>
		/// The elevator that pays for grain and holds the per-crop price histories and sale
		/// multipliers asserted below.
		/// </summary>
		GrainElevator GE { get { return LC.GrainElevator; } }
		GrainPlatform GP { get { return LC.grain_platform; } }
		VehicleController Tractor { get { return LC.Vehicles[2]; } }
		VehicleController Combine { get { return LC.Vehicles[3]; } }
		/// <summary>
		/// The grain wagon; the cast throws if slot 2 of Implements ever holds something other than
		/// a trailer.
		/// </summary>
		TrailerController Wagon { get { return (TrailerController)LC.Implements[2]; } }
		/// <summary>
		/// The dealership preview object, read through the shell by field name; it is null when no
		/// preview is shown.
		/// </summary>
		GameObject Preview { get { return (GameObject)Shell.Walk("InterfaceController.dealershipEquipmentSpawned"); } }

		float Money()
		{
			// The player's money as the shell reports it; a fresh game starts at 25000, which is
			// why sales are checked as Money() - 25000.
			return Number("LevelController.PlayerMoney");
		}

		/// <summary>
		/// Puts a crop, amount and moisture straight into a machine, skipping the harvest so sale
		/// and transfer maths start from known values.
		/// </summary>
		static void Load(VehicleController vc, CT crop, int storage, float moisture)
		{
			vc.crop_type = crop;
			vc.storage = storage;
			vc.moisture_level = moisture;
		}

		static void Load(ImplementController ic, CT crop, int storage, float moisture)
		{
			ic.crop_type = crop;
			ic.storage = storage;
			ic.moisture_level = moisture;
		}

		// drives the tractor and hitches the implement to it
		void Hitch(ImplementController ic)
		{
			Run("tap LevelController.MapDriveVehicle 2", "frames 5");
			// Moves the tractor by the gap between the implement's hitch and the tractor hitch of
			// the same type; if the tractor has no hitch of that type, IndexOf gives -1 and the
			// array read throws.
			Move(Tractor, ic.hitch.position - Tractor.hitches[Array.IndexOf(Tractor.hitch_types, ic.hitch_type)].position);
			// both stay kinematic for 0.25 s after hitching
			Run("tap InterfaceController.ButtonConnectImplement", "frames 15");
			Assert.Same(ic, Tractor.connected_implement);
		}

		// where the wagon's spout comes to once its auger is out
		static Vector3 SpoutOut(ImplementController w)
		{
			// Works out where the spout will be with the arm rotated to its first out angle,
			// without moving the arm: the spout's local offset is turned by that angle, added to
			// the arm's local position and mapped to world space through the arm's parent.
			HydraulicController h = w.GetComponent<HydraulicController>();
			Transform arm = h.transforms[0];
			return arm.parent.TransformPoint(arm.localPosition + Quaternion.Euler(h.out_angles[0]) * arm.Find("AugerSpout").localPosition);
		}

		// the hitched wagon's spout to a trigger of the scene, then the auger out
		void UnloadAt(string trigger)
		{
			// Places the predicted spout on the trigger before the fold, so the spout is already
			// over the pit once the auger has swung out.
			Move(Tractor, GameObject.Find(trigger).transform.position - SpoutOut(Wagon));
			// A 0.1 step for 20 frames gives the auger time to swing out; the step is then set
			// back to 0.02 for the later frame counts.
			Run("tap InterfaceController.ButtonFoldUnfold", "dt 0.1", "frames 20", "dt 0.02");
		}

		T Spawn<T>(string path, float x, float z) where T : Component
		{
			// Spawns at a fixed height of 26 so the object starts above the ground at the given x
			// and z.
			return PhotonNetwork.Instantiate(path, new Vector3(x, 26, z), Quaternion.identity, 0).GetComponent<T>();
		}

		void AtDealership()
		{
			// Places the player one unit above the dealership so a frame later the panel can be
			// opened.
			LC.Player.transform.position = LC.DLC.transform.position + Vector3.up;
			Run("frames 1", "tap InterfaceController.DealershipOpenClosePanel True");
		}

		[Fact]
		public void J24_TheCombineUnloadsIntoTheWagonWhichSellsAtTheElevatorByPriceAndMoisture()
		{
			NewGame();
			Load(Combine, CT.corn, 3000, 21);
			// Drives the combine, opens its auger, and lets it swing out at the wider step.
			Run("tap LevelController.MapDriveVehicle 3", "frames 5", "tap InterfaceController.ButtonAuger", "dt 0.1", "frames 20", "dt 0.02");
			Transform pit = Wagon.transform.Find("GrainPit");
			Move(Wagon, Combine.transform.Find("AugerArm/AugerSpout").position - pit.position);
			// Moving the wagon may already pass some grain over, but the 3000 must stay split
			// between the two, with none lost or made.
			Assert.Equal(3000, Combine.storage + Wagon.storage);
			Assert.True(Combine.auger_out);
			int moved = Wagon.storage;
			Run("frames 1");
			// One frame moves 125; 3000 needs 24 frames, so the 25 run next are enough to empty
			// the combine.
			Assert.Equal(moved + 125, Wagon.storage);
			Run("frames 25");
			Assert.Equal("0", Print("LevelController.Vehicles[3].storage"));
			Load(Combine, CT.corn, 2000, 16);
			Run("frames 20");
			Assert.Equal("5000", Print("LevelController.Implements[2].storage"));
			// The wagon's moisture is weighted by amount: (3000 × 21 + 2000 × 16) / 5000 = 19.
			Assert.Equal(19f, Wagon.moisture_level, 3);

			// the wagon at the elevator: 5000 corn at $0.06, 8% off for 4 points of moisture over 15
			Hitch(Wagon);
			UnloadAt("ElevatorPit");
			Assert.Equal("0", Print("LevelController.Implements[2].storage"));
			// 5000 × 0.06 = 300, less 8% = 276; the lower bound leaves room for the quantity
			// multiplier dropping during the sale.
			Assert.InRange(Money() - 25000, 275.5f, 276f);
			Assert.True(GE.corn_qty_multiplier < 1);
		}

		[Fact]
		public void AWagonHoldsOneCropAndTheCombineKeepsWhatItRefuses()
		{
			NewGame();
			Load(Combine, CT.corn, 1000, 20);
			Load(Wagon, CT.soybeans, 500, 12);
			Run("tap LevelController.MapDriveVehicle 3", "frames 5", "tap InterfaceController.ButtonAuger", "dt 0.1", "frames 20", "dt 0.02");
			Move(Wagon, Combine.transform.Find("AugerArm/AugerSpout").position - Wagon.transform.Find("GrainPit").position);
			// The wagon already holds soybeans, so the corn is refused and both amounts stay as
			// they were.
			Run("frames 10");
			Assert.Equal("1000", Print("LevelController.Vehicles[3].storage"));
			Assert.Equal("500", Print("LevelController.Implements[2].storage"));
			Assert.Equal("soybeans", Print("LevelController.Implements[2].crop_type"));
		}

		[Fact]
		public void TheElevatorPaysByCropMarketAndMoisture()
		{
			// Notes the money before one SellGrain tap and returns the change, giving the payout
			// of that sale alone.
			Func<string, float> sale = args => { float m = Money(); Run("tap GrainElevator.SellGrain " + args); return Money() - m; };
			// 1000 soybeans at 13 moisture, under 15, pay 140 with no cut.
			Assert.Equal(140f, sale("soybeans 13 1000"), 2);
			// Moisture 25 is 10 points over 15 and the payout is cut by 20%, the same 2% a point
			// as the corn sale above.
			Assert.Equal(110f * 0.8f, sale("wheat 25 1000"), 2);
			// At 60 moisture the 2% a point would pass 50%, yet the expected payout is half, so
			// the cut stops at 50%.
			Assert.Equal(100f * 0.5f, sale("barley 60 1000"), 2);
			GE.corn_multiplier[0] = 1.2f;
			// Corn is 1000 × 0.06 = 60, raised by the 1.2 market multiplier set on the line above
			// to 72.
			Assert.Equal(72f, sale("corn 15 1000"), 2);
			Assert.Equal(0f, sale("hay 15 1000"));
			// each sale lowers the next price of that crop (not below half)
			Run("tap GrainElevator.SellGrain feed 15 400000");
			Assert.Equal(0.8f, GE.feed_qty_multiplier, 4);
			// 1000 feed at 0.15 each is 150, times the 0.8 multiplier gives 120.
			Assert.Equal(120f, sale("feed 15 1000"), 1);
			Run("tap GrainElevator.SellGrain feed 15 4000000");
			// 4000000 more would take the multiplier well below zero, but it holds at 0.5, and the
			// milk multiplier is untouched because only feed was sold.
			Assert.Equal(0.5f, GE.feed_qty_multiplier);
			Assert.Equal(1f, GE.milk_qty_multiplier);
		}

		[Fact]
		public void AMilkTankerSellsMilkAndAFeedWagonBuysFeedAtTheElevator()
		{
			NewGame();
			TrailerController milk = Spawn<TrailerController>("Implements/FUSA_Milk_Tanker", 0, 0);
			milk.storage = 1000;
			TrailerController feed = Spawn<TrailerController>("Implements/FUSA_Feed_Wagon", 0, 0);
			Run("frames 1");
			// Putting the tanker's valve on the elevator's milk trigger sells its load over the
			// next frames.
			Move(milk, GameObject.Find("ElevatorMilk").transform.position - milk.transform.Find("Valve").position);
			Run("frames 3");
			Assert.Equal(0, milk.storage);
			// 1000 milk pays about 35, i.e. 0.035 a unit.
			Assert.InRange(Money() - 25000, 34.99f, 35.0f);

			// 20 units for $3 a step; a full wagon is refunded
			float m = Money();
			Move(feed, GameObject.Find("ElevatorFeedAuger").transform.position - feed.transform.Find("Hopper").position);
			Run("frames 7");
			// Seven frames give room for 8 to 10 steps of 20, so the range allows for when the
			// transfer starts.
			Assert.InRange(feed.storage, 160, 200);
			Assert.Equal(CT.feed, feed.crop_type);
			// Each unit of feed costs 0.15, the feed sale price, matching $3 for 20.
			Assert.Equal(-0.15f * feed.storage, Money() - m, 2);
			feed.storage = feed.max_storage;
			m = Money();
			Run("frames 5");
			// A full wagon still at the auger takes nothing, and the money shows no charge.
			Assert.Equal(feed.max_storage, feed.storage);
			Assert.Equal(m, Money());
		}

		[Fact]
		public void J25_TheGrainPlatformStoresEachCropAndRefillsAnEmptyWagon()
		{
			NewGame();
			Load(Wagon, CT.corn, 5000, 20);
			Hitch(Wagon);
			UnloadAt("PlatformPit");
			Load(Wagon, CT.corn, 3000, 12);
			// Reloading the wagon while its auger is still out over the platform pit keeps it
			// unloading, so no new UnloadAt is needed.
			Run("dt 0.1", "frames 6");
			Load(Wagon, CT.soybeans, 2000, 11);
			Run("frames 4", "dt 0.02");
			Assert.Equal(8000, GP.storage_corn);
			// Corn moisture is weighted by amount: (5000 × 20 + 3000 × 12) / 8000 = 17.
			Assert.Equal(17f, GP.moisture_corn, 3);
			Assert.Equal(2000, GP.storage_soybeans);
			Assert.Equal(11f, GP.moisture_soybeans, 3);
			Assert.Equal(0, Wagon.storage);

			Run("tap InterfaceController.ButtonFoldUnfold", "dt 0.1", "frames 20", "dt 0.02");
			// With the auger folded and the wagon away from the platform auger, no fill buttons
			// are shown.
			Assert.DoesNotContain("buttonFillCorn", Run("screen"));
			Move(Tractor, GameObject.Find("PlatformAuger").transform.position - Wagon.transform.Find("GrainPit").position);
			string screen = Run("screen");
			Assert.Contains("buttonFillCorn", screen);
			Assert.Contains("buttonFillSoybeans", screen);
			Assert.Contains("buttonFillFeed", screen);
			// Fill buttons appear only for crops in stock; feed is offered because it is made from
			// stored corn and soybeans.
			Assert.DoesNotContain("buttonFillWheat", screen);
			// With no wheat stored, the tap adds nothing to the wagon.
			Run("tap InterfaceController.ButtonFillWheat", "frames 2");
			Assert.Equal(0, Wagon.storage);
			Run("tap InterfaceController.ButtonFillSoybeans", "dt 0.1", "frames 8", "dt 0.02");
			Assert.Equal(0, GP.storage_soybeans);
			Assert.Equal(2000, Wagon.storage);
			Assert.Equal(CT.soybeans, Wagon.crop_type);
			Assert.Equal(11f, Wagon.moisture_level, 3);
			Assert.Equal(8000, GP.storage_corn);
			// Once the soybeans are used up their button goes away, while corn stays stored.
			Assert.DoesNotContain("buttonFillSoybeans", Run("screen"));
		}

		[Fact]
		public void FeedIsMadeFromCornAndSoybeansOrEitherAlone()
		{
			NewGame();
			Hitch(Wagon);
			Move(Tractor, GameObject.Find("PlatformAuger").transform.position - Wagon.transform.Find("GrainPit").position);
			GP.storage_corn = 1000;
			GP.storage_soybeans = 300;
			// One frame lets the platform see the wagon under its auger before the feed button is
			// tapped.
			Run("frames 1", "tap InterfaceController.ButtonFillFeed", "frames 1");
			Assert.Equal(CT.feed, Wagon.crop_type);
			Assert.Equal(125, Wagon.storage);
			// both: 125 feed from 125 of each; then corn alone: 250 feed from 500 corn
			Run("frames 2");
			Assert.Equal(375, Wagon.storage);
			Assert.Equal(0, GP.storage_soybeans);
			Assert.Equal(625, GP.storage_corn);
			Run("frames 1");
			Assert.Equal(625, Wagon.storage);
			Assert.Equal(125, GP.storage_corn);
			Run("frames 1");
			Assert.Equal(750, Wagon.storage);
			Assert.Equal(0, GP.storage_corn);
			// Soybeans alone also take two for one feed: 500 soybeans give 250 feed, leaving 100.
			GP.storage_soybeans = 600;
			Run("frames 1");
			Assert.Equal(1000, Wagon.storage);
			Assert.Equal(100, GP.storage_soybeans);
		}

		[Fact]
		public void J26_MarketPricesMoveWithTimeAreGraphedAndSaved()
		{
			NewGame();
			float[] before = (float[])GE.corn_multiplier.Clone();
			// One second before the update, 12 frames at 0.1 cross it once, and the timer starts
			// again below one second.
			GE.update_timer = GE.update_time - 1;
			Run("dt 0.1", "frames 12");
			// Each update shifts the history one slot: the new price goes in at index 0 and the
			// oldest of the 73 is dropped.
			Assert.Equal(before.Take(72), GE.corn_multiplier.Skip(1));
			Assert.NotEqual(before[0], GE.corn_multiplier[0]);
			Assert.InRange(GE.update_timer, 0f, 1f);
			Run("tap GrainElevator.SellGrain soybeans 15 100000");
			// 100000 soybeans lower their multiplier by 0.05.
			Assert.Equal(0.95f, GE.soybeans_qty_multiplier, 4);

			Run("tap InterfaceController.ToggleMenu", "tap InterfaceController.ButtonMenuItem 3");
			string screen = Run("screen");
			Assert.Contains("MenuMarketPanel", screen);
			Assert.Contains("MarketGrainPlatformStorage: \"Corn: 0", screen);
			// The graph has one point per history entry, oldest first, so the newest price (index
			// 0) is the last point, 72.
			Assert.Equal(73, LC.IC.corn_series.pointValues.Count);
			Assert.Equal(GE.corn_multiplier[0], LC.IC.corn_series.pointValues[72].y);
			Assert.Equal(GE.corn_multiplier[1], LC.IC.corn_series.pointValues[71].y);
			// The soybeans graph shows the market price times the sale multiplier, so the 0.95
			// from the sale shows in the newest point.
			Assert.Equal(GE.soybeans_multiplier[0] * 0.95f, LC.IC.soybeans_series.pointValues[72].y, 4);
			Assert.Equal(73, LC.IC.pigs_series.pointValues.Count);

			float[] saved = (float[])GE.corn_multiplier.Clone();
			Vector2 dir = GE.corn_dir;
			Run("tap LevelController.SaveGame", "frames 6");
			// Start brings the host back up, and the load must then restore the history, the drift
			// direction and the sale multiplier from the save.
			Start();
			Run("tap InterfaceController.LoadSPGame", "frames 40");
			Assert.Equal(saved, GE.corn_multiplier);
			Assert.Equal(dir, GE.corn_dir);
			Assert.Equal(0.95f, GE.soybeans_qty_multiplier, 4);
		}

		[Fact]
		public void PricesStayWithinHalfAndOneAndAHalfAndSalesRecover()
		{
			GE.wheat_multiplier[0] = 1.49f;
			// A +0.05 step from 1.49 would pass 1.5, so the cap must act on this update.
			GE.w_dir = new Vector2(0.05f, 10);
			GE.barley_multiplier[0] = 0.51f;
			GE.b_dir = new Vector2(-0.05f, 10);
			GE.milk_qty_multiplier = 0.99f;
			GE.corn_qty_multiplier = 0.6f;
			// Half a second before the update, six frames at 0.1 cross it once.
			GE.update_timer = GE.update_time - 0.5f;
			Run("dt 0.1", "frames 6");
			// The price is held at 1.5, the step turns to -0.05, and the second part goes from 10
			// to 9.
			Assert.Equal(1.5f, GE.wheat_multiplier[0]);
			Assert.Equal(-0.05f, GE.w_dir.x);
			Assert.Equal(9f, GE.w_dir.y);
			// Barley is held at 0.5 and its step turns positive.
			Assert.Equal(0.5f, GE.barley_multiplier[0]);
			Assert.Equal(0.05f, GE.b_dir.x);
			Assert.Equal(1f, GE.milk_qty_multiplier);
			// Sale multipliers recover 0.02 an update but not past 1: 0.6 becomes 0.62, 0.99
			// becomes 1.
			Assert.Equal(0.62f, GE.corn_qty_multiplier, 4);
		}

		[Fact]
		public void J27_BalesAndLogsAreSoldAndLeaveTheLists()
		{
			NewGame();
			LC.RoundBalesHay.Add(Spawn<Transform>("FUSA_Round_Bale_Hay", 600, 260));
			LC.SquareBalesStraw.Add(Spawn<Transform>("FUSA_Square_Bale_Straw", 601, 261));
			LC.SmallLogs.Add(Spawn<Transform>("FUSA_Small_Log", 640, 260));
			LC.MediumLogs.Add(Spawn<Transform>("FUSA_Medium_Log", 641, 261));
			LC.LargeLogs.Add(Spawn<Transform>("FUSA_Large_Log", 639, 259));
			// A listed bale away from the others, which must not be sold.
			Transform kept = Spawn<Transform>("FUSA_Round_Bale_Hay", 620, 260);
			LC.RoundBalesHay.Add(kept);
			// a log the game does not list is taken without pay
			Transform stray = Spawn<Transform>("FUSA_Large_Log", 640, 262);
			Run("frames 3");
			// Round hay 500, square straw 250, small log 500, medium 750, large 1000; the stray
			// log adds nothing.
			Assert.Equal(25000f + 500 + 250 + 500 + 750 + 1000, Money());
			Assert.Equal(new[] { kept }, LC.RoundBalesHay);
			Assert.Empty(LC.SquareBalesStraw);
			Assert.Empty(LC.SmallLogs.Concat(LC.MediumLogs).Concat(LC.LargeLogs));
			// Unity's == reports a destroyed object as null, so this checks the stray log was
			// removed.
			Assert.True(stray == null);
			Assert.True(kept != null);
		}

		[Fact]
		public void J28_ABuildingBoughtWithoutTheMoneyIsOwedAndStaysBought()
		{
			NewGame();
			LC.Player.transform.position = LC.FLC.purchase_transform.position + new Vector3(1, 1, 0);
			Run("frames 2");
			Assert.Contains("PurchaseFieldBuildingButtonText: \"Purchase $50,000\"", Run("screen"));
			// The second tap finds the building already bought and costs nothing more: 25000 -
			// 50000 = -25000.
			Run("tap InterfaceController.PurchaseFieldBuilding", "frames 1", "tap InterfaceController.PurchaseFieldBuilding");
			Assert.Equal(-25000f, Money());
			Assert.True(LC.FLC.is_purchased);
			Assert.DoesNotContain("PurchaseFieldBuildingButton", Run("screen"));

			LC.Player.transform.position = LC.FieldControllers[3].purchase_transform.position + new Vector3(0, 1, 2);
			Run("frames 2", "tap InterfaceController.PurchaseFieldBuilding", "frames 1");
			// The field's purchase costs 40000, taking money to -65000, which the save must keep
			// as it is.
			Assert.Equal(-65000f, Money());
			Run("tap LevelController.SaveGame", "frames 6");
			Start();
			Run("tap InterfaceController.LoadSPGame", "frames 40");
			Assert.True(LC.FLC.is_purchased);
			Assert.True(LC.FieldControllers[3].is_purchased);
			// The purchase marker of a bought field stays hidden after loading.
			Assert.False(LC.FieldControllers[3].purchase_transform.gameObject.activeSelf);
			Assert.False(LC.FieldControllers[2].is_purchased);
			Assert.Equal(-65000f, Money());
		}

		[Fact]
		public void J29_TheDealershipSellsACustomisedTractorAndClosesBackToThePlayer()
		{
			NewGame();
			AtDealership();
			Assert.True(LC.DLC.camera.gameObject.activeSelf);
			Assert.False(LC.PlayerCamera.activeSelf);
			Run("tap InterfaceController.DealershipSelectCategory 1", "tap InterfaceController.DealershipSelectEquipment Vehicles/FUSA_IH1086", "frames 1");
			// Category 1 is the one whose selection panel is checked as active here.
			Assert.True(LC.IC.dealershipSelections[1].activeSelf);
			Assert.Equal(LC.DLC.lot_spaces[0].position, Preview.transform.position);
			string screen = Run("screen");
			Assert.Contains("EquipmentName: \"International 1086\"", screen);
			// The list price is 35000; the loader, dual wheels and colour 2 add 4550, for 39550 in
			// all.
			Assert.Contains("totalcostMoney: \"+$35,000\"", screen);
			Run("tap InterfaceController.DealershipSetLoader True", "tap InterfaceController.DealershipSetWheels 2", "tap InterfaceController.DealershipSetColor 2");
			screen = Run("screen");
			Assert.Contains("customizationWheelDualToggle: toggle on", screen);
			Assert.Contains("customizationWheelSingleToggle: toggle off", screen);
			Assert.Contains("customizationOptionsMoney: \"+$4,550\"", screen);
			Assert.Contains("totalcostMoney: \"+$39,550\"", screen);
			Run("tap InterfaceController.DealershipPurchase", "frames 2");
			Assert.Equal(25000f - 39550, Money());
			VehicleController bought = LC.Vehicles.Last();
			// Four vehicles at the start, plus the one bought.
			Assert.Equal(5, LC.Vehicles.Count);
			Assert.Equal("Vehicles/FUSA_IH1086", bought.EO.EquipmentTag);
			Assert.Equal(LC.DLC.lot_spaces[0].position, bought.transform.position);
			Assert.True(bought.loader_attached);
			Assert.True(bought.using_duals);
			Assert.Equal(2, bought.EO.saved_color);
			Assert.True(LC.IC.customizationPurchased.activeSelf);
			// a prefab without options is still shown on a free lot
			Assert.DoesNotContain("error", Run("tap InterfaceController.DealershipSelectEquipment FUSA_Round_Bale_Hay", "frames 1"));
			Assert.True(Vector3.Distance(LC.DLC.lot_spaces[1].position, Preview.transform.position) < 0.1f);

			Run("tap InterfaceController.DealershipOpenClosePanel False", "frames 1");
			Assert.False(LC.DLC.camera.gameObject.activeSelf);
			Assert.True(LC.PlayerCamera.activeSelf);
			Assert.DoesNotContain("EquipmentName", Run("screen"));
		}

		[Fact]
		public void OptionsArePricedOnlyWhereOfferedAndPreviewsNeedAFreeLot()
		{
			NewGame();
			AtDealership();
			// Selects a machine, taps every option, and returns the total shown; options the
			// machine does not offer must add nothing.
			Func<string, string> total = path => {
				Run("tap InterfaceController.DealershipSelectEquipment " + path, "tap InterfaceController.DealershipSetLoader True", "tap InterfaceController.DealershipSetTruck True",
					"tap InterfaceController.DealershipSetTrailer True", "tap InterfaceController.DealershipSetTracks True");
				return LC.IC.totalcostMoney.text;
			};
			Assert.Equal("+$41,000", total("Vehicles/FUSA_SSD"));
			Assert.Equal("+$15,000", total("Implements/FUSA_Flatbed"));
			Assert.Equal("+$165,000", total("Vehicles/FUSA_Case_2388"));
			Assert.Equal("+$15,000", total("Implements/FUSA_Grain_Wagon"));
			Run("tap InterfaceController.DealershipSelectEquipment Vehicles/FUSA_Case_2388", "tap InterfaceController.DealershipSetTracks True", "tap InterfaceController.DealershipSetTracks False");
			// Turning tracks off again takes back their 15000, leaving the 2388's base of 150000.
			Assert.Equal("+$150,000", LC.IC.totalcostMoney.text);

			// the three lots fill one by one; then nothing more is shown
			for (int i = 0; i < 3; i++) {
				Run("tap InterfaceController.DealershipSelectEquipment Implements/FUSA_Mower", "frames 1");
				Assert.Equal(LC.DLC.lot_spaces[i].position, Preview.transform.position);
				Run("tap InterfaceController.DealershipPurchase", "frames 1");
			}
			float m = Money();
			Run("tap InterfaceController.DealershipSelectEquipment Implements/FUSA_Rake", "frames 1");
			Assert.Null(Preview);
			Assert.DoesNotContain("customizationContainer", Run("screen"));
			Assert.Equal(m, Money());
			// The three mowers were added and the rake was not, since no lot was free for it.
			Assert.Equal(8, LC.Implements.Count);
		}

		[Fact]
		public void J30_TheEquipmentMapSellsAndTowsHomeAndTheMapEdgeSendsHome()
		{
			NewGame();
			// Captured now because the sale below shortens Vehicles, after which Combine's index 3
			// no longer points at the combine.
			VehicleController combine = Combine;
			Run("tap InterfaceController.ToggleMenu", "tap InterfaceController.ButtonMenuItem 1", "tap InterfaceController.ButtonMapEquipmentViewType 0",
				"tap InterfaceController.ButtonMapEquipmentNext 1");
			string screen = Run("screen");
			Assert.Contains("MapEquipmentName: \"ATV\"", screen);
			Assert.Contains("MapEquipmentSellPrice: \"$6,400\"", screen);
			Assert.Contains("MapEquipmentHealth: \"100%\"", screen);
			Run("tap InterfaceController.SellVehicleMap", "frames 1");
			// The ATV sells for 6400: 25000 + 6400.
			Assert.Equal(31400f, Money());
			Assert.Equal("[FUSA_SSD(Clone), FUSA_IH1086(Clone), FUSA_Case_2388(Clone)]", Print("LevelController.Vehicles"));
			Assert.Contains("MapEquipmentName: \"Case IH 2388\"", Run("screen"));

			// the grain wagon, left far out, to the first free home lot (the truck holds lot 0)
			Run("tap InterfaceController.ButtonMapEquipmentViewType 1", "tap InterfaceController.ButtonMapEquipmentNext 2");
			Assert.Contains("MapEquipmentName: \"Grain Cart\"", Run("screen"));
			Wagon.transform.position = new Vector3(500, 25, 700);
			Run("tap InterfaceController.ButtonEquipmentTowHome", "frames 1");
			// Towing costs 250.
			Assert.Equal(31150f, Money());
			// The first free home lot, with the truck on lot 0.
			Assert.Equal(new Vector3(322, 25, 300), Wagon.transform.position);
			// without a dealership tag it is not sold, and nothing is paid
			Wagon.EO.EquipmentTag = string.Empty;
			Run("tap InterfaceController.SellVehicleMap", "frames 1");
			Assert.Equal(31150f, Money());
			Assert.Contains(Wagon, LC.Implements);

			// off the map: home for free
			combine.transform.position = new Vector3(1030, 25, 500);
			Run("frames 2");
			// An off-map machine is moved home, here to (334, 25, 300), with no charge.
			Assert.Equal(new Vector3(334, 25, 300), combine.transform.position);
			Assert.Equal(31150f, Money());
		}

		[Fact]
		public void TowingHomeTakesTheFirstFreeLotAndNothingWhenAllAreTaken()
		{
			NewGame();
			Transform[] lots = LC.homeLotSpaces.Cast<Transform>().ToArray();
			// A bale on every home lot but the first, which the truck holds, so no lot is free.
			Transform[] bales = lots.Skip(1).Select(l => Spawn<Transform>("FUSA_Round_Bale_Hay", l.position.x, l.position.z)).ToArray();
			ImplementController plow = LC.Implements[1];
			plow.transform.position = new Vector3(500, 25, 700);
			Run("frames 1", "tap InterfaceController.ButtonMapEquipmentViewType 1", "tap InterfaceController.ButtonMapEquipmentNext 1", "tap InterfaceController.ButtonEquipmentTowHome", "frames 1");
			// With every lot taken, the plow stays where it was and no charge is made.
			Assert.Equal(new Vector3(500, 25, 700), plow.transform.position);
			Assert.Equal(25000f, Money());
			// bales[4] sits on lots[5], since the bales began at lots[1]; destroying it frees that
			// lot alone.
			UnityEngine.Object.Destroy(bales[4].gameObject);
			Run("frames 1", "tap InterfaceController.ButtonEquipmentTowHome", "frames 1");
			Assert.Equal(lots[5].position, plow.transform.position);
			Assert.Equal(24750f, Money());
		}

		[Fact]
		public void SellPricesAddOptionsAndFallWithAgeToHalf()
		{
			NewGame();
			VehicleController ih = Tractor;
			// Asks the interface for the tractor's sell price by object name and trims the
			// returned text.
			Func<string> price = () => Run("tap InterfaceController.VehicleSellPrice " + ih.name).Trim();
			Assert.Equal("28000", price());
			ih.EO.saved_wheels = 2;
			ih.EO.saved_loader = true;
			// Dual wheels and the loader raise 28000 by 20% to 33600.
			Assert.Equal("33600", price());
			ih.age = 100 * 3600;
			// At 100 × 3600 of age the price is 33600 × 0.8 = 26880.
			Assert.Equal("26880", price());
			ih.age = 400 * 3600;
			// At 400 × 3600 the expected price is 17500, half of the tractor's 35000 dealership
			// price.
			Assert.Equal("17500", price());
			ImplementController flat = Spawn<ImplementController>("Implements/FUSA_Flatbed", 0, 0);
			Run("frames 1");
			flat.EO.saved_seedfert = true;
			Assert.Equal("10000", Run("tap InterfaceController.ImplementSellPrice " + flat.name).Trim());
		}
	}
}
