/*
 * These tests put animals, feed and storage straight onto the pasture, hog barn, dairy and feedlot
 * controllers, then advance the game with "dt" and "frames" and check weights, feed levels, money
 * and the livestock lists. Trailers come from the dealership through Hitched, which connects them
 * to vehicle 0. After that, To and Shift move the truck and trailer together onto named scene
 * points, where the trailer's triggers load, unload, buy or sell. Tap adds a frame after each
 * button press so that Rows, which reads list headers from the UI, sees the rebuilt list. To and
 * Shift work on LC.current_vehicle.connected_implement, so Hitched must come first.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// Pastures, hog barns, dairy, feedlot, livestock dealer and trailer, mixer and feed wagons,
	// animals moving, the livestock tab; then the rules they rest on.
	public class LivestockTests : HostTest
	{

		// a button press: its frame follows (rows of the last list go at the end of the frame)
		string Tap(string line)
		{
			return Run("tap InterfaceController." + line, "frames 1");
		}

		// a building bought at its for-sale marker
		void BuyBuilding(Transform marker)
		{
			LC.Player.transform.position = marker.position + Vector3.up;
			// The first two frames let the marker's purchase button appear before it is tapped.
			Run("frames 2", "tap InterfaceController.PurchaseFieldBuilding", "frames 1");
		}

		// the truck, now driven, with a new trailer of the dealership on its hitch
		TrailerController Hitched(string path)
		{
			// The player gets out of any vehicle first, so the base Buy moves the player on foot
			// to the dealership.
			Run("tap LevelController.ExitVehicle", "frames 2");
			TrailerController trailer = Buy<TrailerController>(path);
			// Vehicle 0 on the equipment map is the truck; its hitch types decide which hitch the
			// trailer goes on.
			Run("tap LevelController.MapDriveVehicle 0", "frames 50");
			VehicleController truck = LC.current_vehicle;
			// Only the position is aligned; the trailer keeps the rotation the dealership gave it.
			trailer.transform.position += truck.hitches[Array.IndexOf(truck.hitch_types, trailer.hitch_type)].position - trailer.hitch.position;
			Run("frames 3", "tap InterfaceController.ButtonConnectImplement", "frames 3");
			// Fails here if the connect tap did not take this trailer.
			Assert.Same(trailer, truck.connected_implement);
			return trailer;
		}

		// drives truck and trailer so that a part of the trailer (or the trailer) stands on the spot, as driving there would
		void To(Transform spot, string part = null, int frames = 3)
		{
			// With no part, the trailer's own origin is put on the spot; a part name that Find
			// does not match returns null and throws.
			Transform t = LC.current_vehicle.connected_implement.transform;
			Shift(spot.position - (part == null ? t : t.Find(part)).position, frames);
		}

		void Shift(Vector3 offset, int frames = 3)
		{
			// Height is dropped, so only horizontal position changes.
			offset.y = 0;
			LC.current_vehicle.transform.position += offset;
			// Truck and trailer move by the same offset, so the hitch stays joined.
			LC.current_vehicle.connected_implement.transform.position += offset;
			Run("frames " + frames);
		}

		static Transform At(string name)
		{
			return GameObject.Find(name).transform;
		}

		Transform LotMound(int lot, int m)
		{
			// Matches a mound trigger by lot (barn_number) and name; First throws if the feedlot
			// has no such mound.
			return LC.FLC.GetComponentsInChildren<GrainTriggers>().First(g => g.is_feedmound && g.barn_number == lot && g.name == "FeedMound" + m).transform;
		}

		static Animal New(Animal.AnimalType type, Animal.AnimalSex sex, int barn, float production = 800)
		{
			// The id is the first 4 hex digits of a new GUID in upper case. production serves as
			// the animal's weight, 800 by default.
			return new Animal { animal_id = Guid.NewGuid().ToString("N").Substring(0, 4).ToUpper(), animal_type = type, animal_sex = sex, production = production, barn_number = barn };
		}

		static Animal Cow(Animal.AnimalSex sex, int barn)
		{
			return New(Animal.AnimalType.beef_cow_angus, sex, barn);
		}

		static Animal Hog(int barn, float weight = 50)
		{
			// Every hog is given steer as its sex; the weight goes into production.
			return New(Animal.AnimalType.pig, Animal.AnimalSex.steer, barn, weight);
		}

		// a list's row header texts, top first
		string[] Rows(string container)
		{
			// Only Text components whose names end in row_header_text are read, in hierarchy
			// order; GameObject.Find needs the container to be active.
			return GameObject.Find(container).GetComponentsInChildren<UnityEngine.UI.Text>().Where(t => t.name.EndsWith("row_header_text")).Select(t => t.text).ToArray();
		}

		[Fact]
		public void J31_PastureCattleEatHayGrazeGrowAndStarve()
		{
			NewGame();
			BarnController BC = LC.BC;
			// Three cows go in each of pastures 1 and 2 (barn numbers 0 and 1).
			for (int i = 0; i < 3; i++) {
				BC.AddAnimal(Cow(Animal.AnimalSex.cow, 0));
				BC.AddAnimal(Cow(Animal.AnimalSex.cow, 1));
			}
			Animal weak = Cow(Animal.AnimalSex.steer, 2);
			weak.hunger = 100;
			// A hunger of 100 and a health of just over 1 make this steer die within the first
			// game second.
			weak.health = 1.01f;
			BC.AddAnimal(weak);
			PhotonNetwork.Instantiate("FUSA_Round_Bale_Hay", At("Feeder0").position, Quaternion.identity, 0);
			Run("frames 5");
			// The bale spawned over Feeder0 is taken into it as 8,000 units of feed and removed
			// from the scene.
			Assert.Equal(8000f, BC.feed_level_feeder0);
			Assert.DoesNotContain(UnityEngine.Object.FindObjectsOfType<BaleLogMP>(), b => b.is_rb_hay);

			// the starving steer dies at once; over 20 game seconds pasture 1 eats from its feeder, pasture 2 grazes its cells (field 5)
			Run("dt 1", "frames 3");
			// 7 - 1 = 6: only the starving steer is gone.
			Assert.Equal(6, BC.cows.Count);
			Assert.DoesNotContain(weak, BC.cows);
			Assert.Contains("Pasture Cow Died!", Print("InterfaceController.message_array_messages"));
			Run("frames 17");
			// 17 more seconds at dt 1 take between 1 and 10 units from the feeder.
			Assert.InRange(BC.feed_level_feeder0, 7990f, 7999f);
			Assert.All(BC.cows, a => Assert.True(a.production > 800 && a.hunger < 25));
			// The cell at [200, 150] of field 5 has less growth than the cell at [20, 200], which
			// the grazing has not reached.
			Assert.True(LC.FieldControllers[5].growth_data[200, 150, 0] < LC.FieldControllers[5].growth_data[20, 200, 0]);
			// Each living pasture animal still has an AnimalAI, and the dead steer's is gone.
			Assert.Equal(6, UnityEngine.Object.FindObjectsOfType<AnimalAI>().Count(a => a.BC == BC));
		}

		[Fact]
		public void J32_HogsEatFeedAFeedWagonBroughtToTheirBin()
		{
			NewGame();
			BuyBuilding(LC.HBC.purchase_transform);
			Assert.True(LC.HBC.is_purchased);
			LC.HBC.hogs.Add(Hog(1));
			LC.HBC.hogs.Add(Hog(1));
			// Two hogs go in barn index 1 (Barn 2) and one in barn index 0, which gets no feed
			// below.
			LC.HBC.hogs.Add(Hog(0));
			TrailerController wagon = Hitched("Implements/FUSA_Feed_Wagon");
			float money = LC.PlayerMoney;
			To(At("ElevatorFeedAuger"), "Hopper");
			Run("frames 20");
			Assert.Equal(FieldController.CropType.feed, wagon.crop_type);
			Assert.Equal(0, wagon.storage % 20);
			// After 20 frames the wagon holds 300 to 500 units, bought in steps of 20.
			Assert.InRange(wagon.storage, 300, 500);
			// Feed costs 0.15 per unit: 400 units take 60 from the balance.
			Assert.Equal(money - wagon.storage * 0.15f, LC.PlayerMoney, 0);

			// the auger (4 m) swings from its rest line to the bin, 30 degrees off it, and feeds once its end is over the bin
			AugerLineup al = wagon.GetComponent<AugerLineup>();
			Transform bin = At("HogFeedBin1");
			// (2, 0, 3.46) has a length of 4.0 and lies 30° off the z axis, so the auger base ends
			// up one auger length from the bin.
			Shift(bin.position - new Vector3(2, 0, 3.46f) - al.auger_base.position);
			int load = wagon.storage;
			Run("frames 5");
			Assert.Same(bin, al.bin_top);
			Assert.True(al.distance > 1);
			// After 5 frames the bin is found, but the auger end is still more than 1 from it, so
			// nothing has been unloaded.
			Assert.Equal(load, wagon.storage);
			Run("dt 0.1", "frames 40");
			Assert.True(al.distance <= 1);
			Assert.Equal(0, wagon.storage);
			// The barn may have eaten at most 1 unit by the time the wagon is empty.
			Assert.InRange(LC.HBC.feed_level_barn1, load - 1, load);
			Assert.Equal(0, LC.HBC.feed_level_barn0);

			// barn 2's hogs eat and gain; barn 1's hog goes hungry
			Run("dt 1", "frames 10");
			Assert.True(LC.HBC.feed_level_barn1 < load);
			// A hog gains weight above its start of 50 exactly when it is in barn index 1, the fed
			// barn.
			Assert.All(LC.HBC.hogs, h => Assert.Equal(h.barn_number == 1, h.production > 50));
			Assert.True(LC.HBC.manure_level > 0);
		}

		[Fact]
		public void J33_DairyCowsMilkOnTMRAndTheMilkTruckSellsIt()
		{
			NewGame();
			DairyFarmController DFC = LC.DFC;
			DFC.AddAnimal(New(Animal.AnimalType.dairy_cow, Animal.AnimalSex.cow, 0, 50));
			DFC.AddAnimal(New(Animal.AnimalType.dairy_cow, Animal.AnimalSex.cow, 0, 50));
			DFC.AddToFeedMound("FeedMound3", "0:0:0.333:0.667", 1000);
			Run("dt 1", "frames 20");
			Assert.True(DFC.feed_mounds_storage[3] < 1000);
			Assert.All(DFC.dairy_cows, c => Assert.True(c.production > 50 && c.hunger < 25));
			// Lower bound: 2 × 0.125 × 0.5 × 19 = 2.375 for the two cows.
			Assert.True(DFC.milk_storage > 2 * 0.125f * 0.5f * 19);
			// The feed mound's VD mesh has at least one vertex raised above y = 0.
			Assert.Contains(DFC.VD.vertices, v => v.y > 0);

			// the tanker takes 250 a step at the milk tank and sells it at the elevator
			Run("dt 0.02");
			// The trailer is bought, hitched and moved at this smaller dt.
			TrailerController tanker = Hitched("Implements/FUSA_Milk_Tanker");
			DFC.milk_storage = 600;
			To(At("DairyMilkTank"), "Hatch", 2);
			// Trace: 600 in the tank, 250 moved after the first 2 frames, 350 left.
			Assert.Equal(250, tanker.storage);
			Assert.Equal(350, DFC.milk_storage, 1);
			Run("frames 2");
			// Two more steps move 250 and then the last 100, so the tanker holds 600 and the tank
			// is empty.
			Assert.Equal(600, tanker.storage);
			Assert.Equal(0, DFC.milk_storage, 1);
			float money = LC.PlayerMoney;
			To(At("ElevatorMilk"), "Valve", 2);
			Assert.Equal(350, tanker.storage);
			Run("frames 2");
			Assert.Equal(0, tanker.storage);
			// Milk sells at 2 / 57.14 per unit: 600 units bring about 21.00.
			Assert.Equal(money + 600 * 2f / 57.14f, LC.PlayerMoney, 1);
		}

		[Fact]
		public void J34_FeedlotCattleGainOnTMRAndMakeManure()
		{
			NewGame();
			FeedLotController FLC = LC.FLC;
			FLC.AddAnimal(Cow(Animal.AnimalSex.steer, 0));
			FLC.AddAnimal(Cow(Animal.AnimalSex.heifer, 0));
			FLC.AddAnimal(Cow(Animal.AnimalSex.steer, 1));
			// The last argument picks lot 0; lot 0's mounds are in feed_mounds_storage1, and lot
			// 1's are in feed_mounds_storage2 (see the mixer quality test).
			FLC.AddToFeedMound("FeedMound1", "0:0:0.667:0.333", 500, 0);
			Run("dt 1", "frames 20");
			Assert.True(FLC.feed_mounds_storage1[1] < 500);
			// Only the two head in lot 0, which has the feed, gain weight above 800.
			Assert.All(FLC.feedlot_cows, c => Assert.Equal(c.barn_number == 0, c.production > 800));
			// 3 head × 0.003 per second × 20 s = 0.18.
			Assert.Equal(3 * 0.003f * 20, FLC.manure_level, 2);
			Assert.True(FLC.VD1.vertices.Any(v => v.y > 0) && FLC.VD2.vertices.Any(v => v.y > 0));
		}

		[Fact]
		public void J35_ALivestockTrailerBuysSellsAndMovesAnimalsBetweenDealerAndPens()
		{
			NewGame();
			BuyBuilding(LC.HBC.purchase_transform);
			TrailerController trailer = Hitched("Implements/FUSA_Livestock_Trailer");
			To(At("DealerLoad"));
			Tap("ButtonLoadLivestock");
			string o = Run("screen");
			// $38 is 0.7 × 50 × 1.1 = 38.5 rounded down; $2,640 is 1.5 × 800 × 1.1 × 2 (see the
			// dealer price test).
			Assert.Contains("Label: \"Buy: $38\"", o);
			Assert.Contains("Label: \"Buy: $2,640\"", o);
			// An empty trailer shows a capacity of 10; once hogs are on board it shows 30.
			Assert.Contains("loading_menu_animal_capacity: \"0/10\"", o);

			// three hogs bought; a cow does not go with hogs
			float money = LC.PlayerMoney;
			for (int i = 0; i < 3; i++) {
				Tap("LoadUnloadAnimalButtonMenu LYC10");
			}
			// LYC03 is refused, because cattle cannot go on a trailer that already carries hogs.
			Tap("LoadUnloadAnimalButtonMenu LYC03");
			Assert.Equal(3, trailer.animals.Count);
			Assert.All(trailer.animals, a => Assert.Equal(Animal.AnimalType.pig, a.animal_type));
			// Three hogs at 38.5 each come to 115.5.
			Assert.Equal(money - 3 * 0.7f * 50 * 1.1f, LC.PlayerMoney, 1);
			Assert.Contains("loading_menu_animal_capacity: \"3/30\"", Run("screen"));
			// False switches the panel to the trailer's own animals, which can be sold from there.
			Tap("LoadingUnloadingAnimalButtonPanel False");
			Assert.Equal(3, Rows("loading_menu_animal_row_container").Count(r => r.StartsWith("ID: ")));
			Tap("LoadUnloadAnimalButtonMenu " + trailer.animals[2].animal_id);
			Assert.Equal(2, trailer.animals.Count);
			// A hog sells back for 0.7 × 50 = 35, without the 1.1 markup paid when buying.
			Assert.Equal(money - 3 * 38.5f + 35, LC.PlayerMoney, 1);
			Tap("CloseLoadingAnimalPanel");

			// into hog barn 2, and one back into the trailer
			To(At("HogLoad1"));
			Tap("ButtonLoadLivestock");
			// The barn's capacity is 1,000 head.
			Assert.Contains("loading_menu_animal_capacity: \"0/1000\"", Run("screen"));
			string a0 = trailer.animals[0].animal_id, a1 = trailer.animals[1].animal_id;
			Tap("LoadUnloadAnimalButtonMenu " + a0);
			Tap("LoadUnloadAnimalButtonMenu " + a1);
			Assert.Empty(trailer.animals);
			Assert.All(LC.HBC.hogs, h => Assert.Equal(1, h.barn_number));
			Assert.Equal(2, LC.HBC.hogs.Count);
			Tap("LoadingUnloadingAnimalButtonPanel True");
			// The row label shows barn_number + 1; the list order is not part of the check.
			Assert.Equal(new[] { "ID: " + a0 + " [Barn2]", "ID: " + a1 + " [Barn2]" }.OrderBy(x => x), Rows("loading_menu_animal_row_container").OrderBy(x => x));
			// With the panel set to True (the pen's animals), tapping a row loads that animal back
			// onto the trailer.
			Tap("LoadUnloadAnimalButtonMenu " + a0);
			Assert.Equal(a0, trailer.animals.Single().animal_id);
			Tap("CloseLoadingAnimalPanel");

			// the dairy is not bought, and a hog is no dairy cow: it stays on the trailer
			To(At("DairyLoad"));
			// Area code 2 is the dairy's trigger.
			Assert.Equal("2", Print("InterfaceController.loading_menu_animals_area_selection"));
			Tap("ButtonLoadLivestock");
			Tap("LoadingUnloadingAnimalButtonPanel False");
			Tap("LoadUnloadAnimalButtonMenu " + a0);
			Assert.Single(trailer.animals);
			Assert.Empty(LC.DFC.dairy_cows);
		}

		[Fact]
		public void J36_AMixerWagonMixesBalesFeedAndSilageIntoAFeedMound()
		{
			NewGame();
			DairyFarmController DFC = LC.DFC;
			// a silage wagon unloads into the silo's pit
			TrailerController silage = Hitched("Implements/FUSA_Silage_Wagon");
			silage.storage = 1000;
			To(At("DairySiloPit"), "Unloader");
			Run("frames 10");
			Assert.Equal(1000, DFC.storage_silage);
			// All 1,000 units move from the silage wagon into the dairy's silage storage.
			Assert.Equal(0, silage.storage);
			Shift(new Vector3(-40, 0, 0));
			Run("tap InterfaceController.ButtonDisconnectImplement", "frames 2");
			silage.transform.position += new Vector3(0, 0, -20);

			TrailerController mixer = Hitched("Implements/FUSA_Mixer_Wagon");
			// One hay bale gives 8,000 units, a third of the mixer's 24,000 load.
			PhotonNetwork.Instantiate("FUSA_Round_Bale_Hay", mixer.transform.Find("Hopper").position + Vector3.up, Quaternion.identity, 0);
			Run("frames 5");
			Assert.Equal(1f / 3, mixer.mixer_hay, 3);
			Assert.Equal(8000, mixer.storage);
			DFC.storage_feedbins = 1000;
			To(At("DairySilo"), "Hopper");
			Run("frames 10");
			To(At("DairyFeedBinAuger"), "Hopper");
			Run("frames 10");
			Assert.Equal(0, DFC.storage_silage);
			Assert.Equal(0, DFC.storage_feedbins);
			// 8,000 + 1,000 + 1,000 = 10,000.
			Assert.Equal(10000, mixer.storage);
			Assert.Equal(1000f / 24000, mixer.mixer_silage, 4);
			// The fractions are taken of the full load of 24,000, not of what is on board: 1,000 /
			// 24,000 ≈ 0.0417.
			Assert.Equal(1000f / 24000, mixer.mixer_feed, 4);

			// idle, the mixer unloads nothing; mixing, it unloads 3 + 3 + 6 a step into the mound, with the quality of its ratio
			To(At("FeedMound2"), "DischargeChute");
			Run("frames 5");
			// Standing at the mound without the activate tap unloads nothing.
			Assert.Equal(0, DFC.feed_mounds_storage[2]);
			Assert.Contains("labelActivateImplement", Run("screen"));
			Tap("ButtonActivate");
			Run("frames 20");
			Assert.Equal(10000 - DFC.feed_mounds_storage[2], mixer.storage);
			// 12 units a step over 20 frames is 240, with up to one step more.
			Assert.InRange(DFC.feed_mounds_storage[2], 12 * 20, 12 * 21);
			// The string's fields match the mixer's mix (hay 0.333, silage and feed 0.042 each),
			// which is compared with the dairy's target ratio.
			Assert.Equal(DairyFarmController.TMRQuality("0.333:0:0.042:0.042", new[] { 0f, 0f, 1f / 3, 2f / 3 }), DFC.feed_mound_quality[2], 1);
		}

		[Fact]
		public void J37_AnimalsWalkToWaypointsOfTheirPenAndIdle()
		{
			NewGame();
			LC.DFC.AddAnimal(New(Animal.AnimalType.dairy_cow, Animal.AnimalSex.cow, 0, 80));
			LC.FLC.AddAnimal(Cow(Animal.AnimalSex.steer, 1));
			Run("frames 1");
			AnimalAI[] ais = UnityEngine.Object.FindObjectsOfType<AnimalAI>();
			// Each animal is told apart by which controller its AI points to: the dairy (DFC) or
			// the feedlot (FLC).
			AnimalAI cow = ais.Single(a => a.DFC != null), steer = ais.Single(a => a.FLC != null);
			Vector3 start = cow.transform.position;
			Vector2 first = cow.current_waypoint;
			Assert.InRange(first.x, 530, 590);
			Assert.InRange(first.y, 485, 515);
			// The first waypoint lies within 15 m of where the cow appeared.
			Assert.InRange(Vector2.Distance(first, new Vector2(start.x, start.z)), 0, 15);
			Assert.InRange(steer.current_waypoint.x, 700, 730);
			Assert.InRange(steer.current_waypoint.y, 545, 575);

			// it walks at 1.5 m/s, idles 30 to 60 s where it arrived, then walks to another spot
			float d0 = Vector2.Distance(first, new Vector2(start.x, start.z));
			Run("dt 1", "frames 2");
			float d = Vector2.Distance(first, new Vector2(cow.transform.position.x, cow.transform.position.z));
			// 2 s at 1.5 m/s is 3 m; the test allows it to be 2.5 m closer, or already within 1 m.
			Assert.True(d < d0 - 2.5f || d <= 1);
			Run("frames 10");
			Assert.InRange(Vector2.Distance(new Vector2(cow.transform.position.x, cow.transform.position.z), first), 0, 1);
			float idle = cow.task_timer;
			Run("frames 5");
			// task_timer counts down one per game second: 5 frames at dt 1 take off 5.
			Assert.Equal(idle - 5, cow.task_timer, 1);
			Assert.Equal(first, cow.current_waypoint);
			Run("frames 60");
			// 60 more seconds pass the longest idle time, so a new waypoint has been chosen.
			Assert.NotEqual(first, cow.current_waypoint);
			// The cow stays at a height of 25 while walking.
			Assert.Equal(25, cow.transform.position.y, 1);
		}

		[Fact]
		public void J38_TheLivestockTabListsEachAreaSortedAsAsked()
		{
			NewGame();
			Animal old = Hog(0, 120), sick = Hog(1, 80), young = Hog(0, 60);
			old.age = 3 * 86400;
			sick.age = 86400;
			sick.health = 40;
			// Ages are in game seconds: 86,400 shows as one year and 7,200 (86,400 / 12) as one
			// month, so 21,600 shows as " 3 M".
			young.age = 3 * 7200;
			young.hunger = 60;
			LC.HBC.hogs.AddRange(new[] { young, sick, old });
			// 25,000 shows as "Barn 1 Feed: 50%", so a full barn bin holds 50,000.
			LC.HBC.feed_level_barn0 = 25000;
			Animal bull = Cow(Animal.AnimalSex.bull, 2);
			bull.production = 1600;
			LC.BC.AddAnimal(Cow(Animal.AnimalSex.heifer, 0));
			LC.BC.AddAnimal(bull);

			Run("tap InterfaceController.ToggleMenu");
			// Menu item 2 is the livestock tab, and area 0 is the hog barns.
			Tap("ButtonMenuItem 2");
			Tap("MenuPanelAnimalsArea 0");
			string o = Run("screen");
			Assert.Contains("menu_animal_area_feed_text: \"Barn 1 Feed: 50% | Barn 2 Feed: 0% | Manure: 0 Gal.\"", o);
			string[] ids = Rows("menu_animal_row_container");
			// The default order is old, sick, young, not the order in which they were added
			// (young, sick, old).
			Assert.Equal(new[] { old, sick, young }.Select(a => "ID: " + a.animal_id + " [Barn" + (a.barn_number + 1) + "]"), ids);
			Assert.Contains("menu_animal_row_age_text: \"3 Y\"", o);
			Assert.Contains("menu_animal_row_age_text: \" 3 M\"", o);
			Tap("MenuPanelAnimalsSort 1");
			// Sort 1 puts the hog with health 40 first, sort 3 the hog with hunger 60, and sort 2
			// the hog named old, which is both the oldest and the heaviest.
			Assert.StartsWith("ID: " + sick.animal_id, Rows("menu_animal_row_container")[0]);
			Tap("MenuPanelAnimalsSort 2");
			Assert.StartsWith("ID: " + old.animal_id, Rows("menu_animal_row_container")[0]);
			Tap("MenuPanelAnimalsSort 3");
			Assert.StartsWith("ID: " + young.animal_id, Rows("menu_animal_row_container")[0]);

			Tap("MenuPanelAnimalsArea 3");
			// Rows are ordered by the test, since only their content is checked.
			Assert.Equal(new[] { "ID: " + bull.animal_id + " [Bull] [Pasture3]", "ID: " + LC.BC.cows[0].animal_id + " [Heifer] [Pasture1]" }, Rows("menu_animal_row_container").OrderByDescending(r => r.Contains("Bull")));
			Assert.Matches("P1 Grass: [0-9]+% \\| P1 Feeder: 0% \\| P2 Grass", Run("screen"));
			Tap("MenuPanelAnimalsArea 1");
			// Area 1, the dairy, has no animals.
			Assert.Empty(Rows("menu_animal_row_container"));
			Assert.Contains("\"Barn Feed: 0% | Silo: 0% | Feed Bins: 0% | Milk: 0 Gal.\"", Run("screen"));
		}

		// ---- the rules they rest on ----

		[Fact]
		public void HungerCostsWeightThenHealthToDeathWhileFedAnimalsHeal()
		{
			NewGame();
			Animal starving = Hog(0, 60), hungry = Hog(0, 100);
			starving.hunger = 100;
			// With hunger 100 and health just over 1, this hog dies in the first second; the hog
			// with hunger 95 loses weight but not health.
			starving.health = 1.05f;
			hungry.hunger = 95;
			LC.HBC.hogs.AddRange(new[] { starving, hungry });
			Animal dry = New(Animal.AnimalType.dairy_cow, Animal.AnimalSex.cow, 0, 0);
			dry.hunger = 100;
			dry.health = 50;
			LC.DFC.AddAnimal(dry);
			Animal fed = Cow(Animal.AnimalSex.steer, 0);
			fed.health = 50;
			fed.hunger = 50;
			LC.FLC.AddAnimal(fed);

			// dt 1 with 3 frames is 3 game seconds; the ranges below allow a fourth.
			Run("dt 1", "frames 3");
			string messages = Print("InterfaceController.message_array_messages");
			Assert.DoesNotContain(starving, LC.HBC.hogs);
			Assert.Contains("Hog Died!", messages);
			Assert.Contains("Dairy Cows Hungry!", messages);
			Assert.DoesNotContain("Feedlot", messages);
			// At hunger 95 the weight drops by 0.01 to 0.04, and the health stays at 100.
			Assert.InRange(hungry.production, 99.96f, 99.99f);
			Assert.Equal(100, hungry.health);
			// A starving dairy cow loses 2 × 0.02 health per second: 50 - 0.12 to 50 - 0.16.
			Assert.InRange(dry.health, 50 - 2 * 0.02f * 4, 50 - 2 * 0.02f * 3);
			// The fed steer heals 0.02 per second.
			Assert.InRange(fed.health, 50 + 0.02f * 3, 50 + 0.02f * 4);
		}

		[Fact]
		public void OnlyCowsWithOneBullInTheirPastureConceiveThenCalveAndWean()
		{
			NewGame();
			BarnController BC = LC.BC;
			BC.AddAnimal(Cow(Animal.AnimalSex.bull, 0));
			for (int i = 0; i < 30; i++) {
				// Pasture index 0 has one bull, pasture index 1 has none, and pasture index 2 has
				// two bulls.
				BC.AddAnimal(Cow(Animal.AnimalSex.heifer, 0));
			}
			for (int i = 0; i < 10; i++) {
				BC.AddAnimal(Cow(Animal.AnimalSex.cow, 1));
			}
			BC.AddAnimal(Cow(Animal.AnimalSex.bull, 2));
			BC.AddAnimal(Cow(Animal.AnimalSex.bull, 2));
			BC.AddAnimal(Cow(Animal.AnimalSex.cow, 2));
			// a 1 in 10 chance per female every 60 game seconds: three chances each here
			Run("tap InterfaceController.SetDaySpeed 10", "dt 1", "frames 22");
			// With 30 heifers and three rounds at 1 in 10, at least one pregnancy is near certain:
			// 0.9^90 is tiny.
			Assert.Contains(BC.cows, c => c.barn_number == 0 && c.pregnancy >= 2);
			Assert.DoesNotContain(BC.cows, c => c.barn_number != 0 && c.pregnancy > 0);
			Assert.DoesNotContain(BC.cows, c => c.animal_sex == Animal.AnimalSex.bull && c.pregnancy > 0);

			// nine months on she calves (a heifer becomes a cow), eight months later the calf is weaned into the herd
			Animal mother = BC.cows.First(c => c.pregnancy >= 2);
			// Nine months are 9 × 7,200 = 64,800; setting the counter 5 below that lets the next
			// frame complete the pregnancy.
			mother.pregnancy = 64795;
			Run("frames 1");
			Assert.Equal(0, mother.pregnancy);
			Assert.Equal(Animal.AnimalSex.cow, mother.animal_sex);
			Assert.Equal(4, mother.child_id.Length);
			Assert.Single(UnityEngine.Object.FindObjectsOfType<AnimalAI>(), a => a.name.StartsWith("Calf"));
			string calf = mother.child_id;
			int herd = BC.cows.Count;
			// Eight months are 8 × 7,200 = 57,600, reached within the next frames.
			mother.child_age = 57595;
			Run("frames 2");
			Animal weaned = BC.cows.Single(c => c.animal_id == calf);
			Assert.Equal(herd + 1, BC.cows.Count);
			Assert.Equal(0, weaned.barn_number);
			// The weaned calf enters the herd at a weight of 550, in its mother's pasture.
			Assert.Equal(550, weaned.production, 0);
			Assert.Contains(weaned.animal_sex, new[] { Animal.AnimalSex.steer, Animal.AnimalSex.heifer });
			Assert.Empty(mother.child_id);
		}

		[Fact]
		public void DealerPricesFollowWeightHealthAndHowMuchWasSold()
		{
			NewGame();
			TrailerController trailer = Hitched("Implements/FUSA_Livestock_Trailer");
			To(At("DealerLoad"));
			Tap("ButtonLoadLivestock");
			float money = LC.PlayerMoney;
			Tap("LoadUnloadAnimalButtonMenu LYC01");
			Tap("LoadUnloadAnimalButtonMenu LYC01");
			Tap("LoadUnloadAnimalButtonMenu LYC09");
			// LYC01 costs 1.5 × 800 × 1.1 = 1,320 each and LYC09 costs 1,500 × 1.1 = 1,650.
			Assert.Equal(money - 2 * 1.5f * 800 * 1.1f - 1500 * 1.1f, LC.PlayerMoney, 1);

			// a sick steer sells for its share of health; every head sold lowers the beef market by 1%
			trailer.animals[0].health = 50;
			Tap("LoadingUnloadingAnimalButtonPanel False");
			// The base price without markup is 1.5 × 800 = 1,200, and health 50 halves it to 600.
			Assert.Contains("Label: \"Sell: 600\"", Run("screen"));
			money = LC.PlayerMoney;
			Tap("LoadUnloadAnimalButtonMenu " + trailer.animals[0].animal_id);
			Tap("LoadUnloadAnimalButtonMenu " + trailer.animals[0].animal_id);
			Tap("LoadUnloadAnimalButtonMenu " + trailer.animals[0].animal_id);
			Assert.Empty(trailer.animals);
			// The first sale is at full market; the second is at 0.99 and the third at 0.98, since
			// each sale lowers the beef market before the next.
			Assert.Equal(money + 600 + 1200 * 0.99f + 1500 * 0.98f, LC.PlayerMoney, 1);
			Assert.Equal(0.97f, LC.LYC.beef_qty_multiplier, 3);
			// Selling cattle leaves the pig market untouched.
			Assert.Equal(1f, LC.LYC.pig_qty_multiplier);
		}

		[Fact]
		public void TrailerAndPensTakeOnlyWhatTheirCapacitiesAndKindsAllow()
		{
			NewGame();
			BuyBuilding(LC.FLC.purchase_transform);
			Assert.True(LC.FLC.is_purchased);
			TrailerController trailer = Hitched("Implements/FUSA_Livestock_Trailer");
			To(At("DealerLoad"));
			Tap("ButtonLoadLivestock");
			Tap("LoadUnloadAnimalButtonMenu LYC04");
			Tap("LoadUnloadAnimalButtonMenu LYC08");
			for (int i = 0; i < 8; i++) {
				Tap("LoadUnloadAnimalButtonMenu LYC05");
			}
			float money = LC.PlayerMoney;
			Tap("LoadUnloadAnimalButtonMenu LYC05");
			Tap("LoadUnloadAnimalButtonMenu LYC10");
			Assert.Equal(10, trailer.animals.Count);
			// A full trailer refuses an eleventh head and a hog, and no money is taken.
			Assert.Equal(money, LC.PlayerMoney);
			Assert.Contains("loading_menu_animal_capacity: \"10/10\"", Run("screen"));
			Tap("CloseLoadingAnimalPanel");

			// a pasture with a bull takes no second one; its cattle do not go into a full trailer
			LC.BC.AddAnimal(Cow(Animal.AnimalSex.bull, 0));
			LC.BC.AddAnimal(Cow(Animal.AnimalSex.cow, 0));
			To(At("PastureLoad0"));
			Tap("ButtonLoadLivestock");
			// cows[1] is the cow added after the bull; it cannot go onto the full trailer.
			Tap("LoadUnloadAnimalButtonMenu " + LC.BC.cows[1].animal_id);
			Assert.Equal(10, trailer.animals.Count);
			Tap("LoadingUnloadingAnimalButtonPanel False");
			Animal[] bulls = trailer.animals.Where(a => a.animal_sex == Animal.AnimalSex.bull).ToArray();
			// The bull is refused by the pasture that already has one; the steer is accepted,
			// which leaves 9 on the trailer and 3 in the pasture.
			Tap("LoadUnloadAnimalButtonMenu " + bulls[0].animal_id);
			Tap("LoadUnloadAnimalButtonMenu " + trailer.animals.First(a => a.animal_sex == Animal.AnimalSex.steer).animal_id);
			Assert.Equal(9, trailer.animals.Count);
			Assert.Equal(3, LC.BC.cows.Count);
			Tap("CloseLoadingAnimalPanel");

			// feedlot lot 2 takes no bull and no more than 20 head
			for (int i = 0; i < 19; i++) {
				// Lot index 1 is filled to one below its limit of 20.
				LC.FLC.AddAnimal(Cow(Animal.AnimalSex.steer, 1));
			}
			To(At("FeedLotLoad1"));
			Tap("ButtonLoadLivestock");
			Tap("LoadingUnloadingAnimalButtonPanel False");
			Tap("LoadUnloadAnimalButtonMenu " + bulls[1].animal_id);
			Assert.Equal(19, LC.FLC.feedlot_cows.Count);
			Tap("LoadUnloadAnimalButtonMenu " + trailer.animals.First(a => a.animal_sex == Animal.AnimalSex.steer).animal_id);
			// The first steer fills the lot, and the second is refused.
			Tap("LoadUnloadAnimalButtonMenu " + trailer.animals.First(a => a.animal_sex == Animal.AnimalSex.steer).animal_id);
			Assert.Equal(20, LC.FLC.feedlot_cows.Count);
			Assert.Equal(8, trailer.animals.Count);
			Assert.Contains("loading_menu_animal_capacity: \"20/20\"", Run("screen"));
		}

		[Fact]
		public void TheMixerLoadsTheDairyRationAndItsQualityDependsOnWhereItIsFed()
		{
			NewGame();
			LC.DFC.storage_silage = 20000;
			LC.DFC.storage_feedbins = 10000;
			TrailerController mixer = Hitched("Implements/FUSA_Mixer_Wagon");
			// 140 frames at the silo and 80 at the feed bins fill the mixer to its 24,000 limit
			// with two parts silage to one part feed.
			To(At("DairySilo"), "Hopper", 140);
			To(At("DairyFeedBinAuger"), "Hopper", 80);
			Assert.Equal(2f / 3, mixer.mixer_silage, 3);
			Assert.Equal(1f / 3, mixer.mixer_feed, 2);
			Assert.Equal(24000, mixer.storage);
			// 6,000 of the 30,000 stored units remain.
			Assert.Equal(30000 - 24000, LC.DFC.storage_silage + LC.DFC.storage_feedbins);

			// a full mound takes nothing; the dairy's ration makes full quality there, two thirds of it at the feedlot
			LC.DFC.feed_mounds_storage[1] = 10000;
			Tap("ButtonActivate");
			To(At("FeedMound1"), "DischargeChute", 10);
			// The mixer is active, but the full mound takes nothing.
			Assert.Equal(24000, mixer.storage);
			To(At("FeedMound0"), "DischargeChute", 10);
			Assert.Equal(1, LC.DFC.feed_mound_quality[0], 2);
			To(LotMound(1, 0), "DischargeChute", 10);
			// Lot index 1's mound quality is in feed_mound_quality2, and lot index 0's storage
			// stays at 0.
			Assert.Equal(2f / 3, LC.FLC.feed_mound_quality2[0], 1);
			Assert.Equal(0, LC.FLC.feed_mounds_storage1[0]);
			// Everything the mixer lost is in the two mounds it was driven to.
			Assert.Equal(24000 - mixer.storage, LC.DFC.feed_mounds_storage[0] + LC.FLC.feed_mounds_storage2[0]);
		}

		[Fact]
		public void AnimalsAndBarnLevelsAreSavedAndLoaded()
		{
			NewGame();
			LC.HBC.hogs.Add(Hog(1, 120));
			LC.HBC.feed_level_barn0 = 1234;
			Animal mother = Cow(Animal.AnimalSex.cow, 2);
			mother.child_id = "C0DE";
			mother.child_age = 100;
			LC.BC.AddAnimal(mother);
			LC.BC.feed_level_feeder1 = 4321;
			LC.DFC.AddAnimal(New(Animal.AnimalType.dairy_cow, Animal.AnimalSex.cow, 0, 77));
			LC.DFC.milk_storage = 555;
			LC.FLC.AddAnimal(Cow(Animal.AnimalSex.heifer, 1));
			LC.FLC.manure_level = 12;
			TrailerController trailer = Hitched("Implements/FUSA_Livestock_Trailer");
			trailer.LoadAnimal(Hog(0));
			// Values are captured before the save frames run and are compared after loading,
			// within the tolerances below.
			float child_age = mother.child_age, milk = LC.DFC.milk_storage, manure = LC.FLC.manure_level;
			Run("tap LevelController.SaveGame", "frames 6");

			// Start restarts the shell on the same data folder and drops the cached
			// LevelController, so the checks below see only what was loaded.
			Start();
			Run("tap InterfaceController.LoadSPGame", "frames 40");
			Assert.Equal(120, LC.HBC.hogs.Single().production);
			Assert.Equal(1, LC.HBC.hogs[0].barn_number);
			Assert.Equal(1234, LC.HBC.feed_level_barn0);
			Animal m = LC.BC.cows.Single();
			Assert.Equal(new object[] { "C0DE", 2, Animal.AnimalSex.cow }, new object[] { m.child_id, m.barn_number, m.animal_sex });
			Assert.Equal(child_age, m.child_age, 0);
			Assert.Equal(4321, LC.BC.feed_level_feeder1);
			// The mother's child_id brings back a calf AI after loading.
			Assert.Single(UnityEngine.Object.FindObjectsOfType<AnimalAI>(), a => a.name.StartsWith("CalfAngus"));
			Assert.Equal(77, LC.DFC.dairy_cows.Single().production);
			Assert.Equal(milk, LC.DFC.milk_storage, 1);
			Assert.Equal(1, LC.FLC.feedlot_cows.Single().barn_number);
			Assert.Equal(manure, LC.FLC.manure_level, 2);
			// The livestock trailer is the only implement with room for animals.
			TrailerController loaded = LC.Implements.OfType<TrailerController>().Single(t => t.max_animals > 0);
			Assert.Equal(Animal.AnimalType.pig, loaded.animals.Single().animal_type);
		}
	}
}
