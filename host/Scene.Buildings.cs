// Stand-in for the game's Unity scene (not in this repository): the host builds it in code.
using System.Linq;
using UnityEngine;

namespace Host
{
	// The buildings with their triggers, each on its own spot of the map, and the rest of the world.
	public static partial class Scene
	{
		static void Buildings(LevelController LC)
		{
			// grain platform: wagons unload into it, empty trailers are filled from it
			GameObject gp = Root("GrainPlatform", 350, G, 380);
			LC.grain_platform = gp.AddComponent<GrainPlatform>();
			Trigger(gp, "PlatformPit", 350, 380, t => t.GP = LC.grain_platform);
			Trigger(gp, "PlatformAuger", 362, 380, t => { t.GP = LC.grain_platform; t.unloads_grain = true; });

			// grain elevator: buys grain and milk, sells feed to feed wagons
			GameObject ge = Root("GrainElevator", 560, G, 300);
			LC.GrainElevator = ge.AddComponent<GrainElevator>();
			Trigger(ge, "ElevatorPit", 560, 300, t => t.GE = LC.GrainElevator);
			Trigger(ge, "ElevatorMilk", 575, 300, t => { t.GE = LC.GrainElevator; t.is_milk = true; });
			Trigger(ge, "ElevatorFeedAuger", 590, 300, t => { t.GE = LC.GrainElevator; t.unloads_grain = true; });

			// bales and logs are sold here
			GameObject sale = Root("HaySale", 600, G, 260);
			Trigger(sale, "HaySaleTrigger", 600, 260, t => t.is_hay_sale = true);
			GameObject mill = Root("Sawmill", 640, G, 260);
			Trigger(mill, "SawmillTrigger", 640, 260, t => t.is_sawmill = true);

			GameObject yard = Root("LivestockYard", 620, G, 340);
			LC.LYC = yard.AddComponent<LivestockYardController>();
			LoadTrigger(yard, "DealerLoad", 620, 355, null, null, 99);

			GameObject dealer = Root("Dealership", 700, G, 420);
			LC.DLC = dealer.AddComponent<DealershipController>();
			GameObject dcam = Inactive(Child(dealer, "DealershipCamera", 685, G + 4, 405));
			dcam.tag = "MainCamera";
			LC.DLC.camera = dcam.AddComponent<Camera>();
			LC.DLC.lot_spaces = Enumerable.Range(0, 3).Select(i => Child(dealer, "LotSpace" + i, 690 + 12 * i, G, 440).transform).ToArray();

			// hog barns: a feed bin and a load trigger per barn
			GameObject hb = Root("HogBarns", 560, G, 420);
			HogBarnController HBC = hb.AddComponent<HogBarnController>();
			LC.HBC = HBC;
			HBC.max_feed_level = 50000;
			HBC.feed_rate = 0.02f;
			HBC.weight_gain_rate = 0.01f;
			HBC.health_rate = 0.02f;
			HBC.manure_rate = 0.001f;
			HBC.minimum_weight = 50;
			HBC.maximum_weight = 300;
			HBC.manure_y_min = -2;
			HBC.manure_y_max = 0;
			HBC.purchase_price = 75000;
			HBC.purchase_transform = Child(hb, "HogBarnsForSale", 560, G, 400).transform;
			HBC.manure_pit_texture = Child(hb, "ManurePit", 560, G - 2, 420).transform;
			HBC.fans = new[] { Child(hb, "Fan0", 550, G + 3, 425).transform, Child(hb, "Fan1", 570, G + 3, 425).transform };
			for (int b = 0; b < 2; b++) {
				int barn = b;
				Trigger(hb, "HogFeedBin" + b, 550 + 20 * b, 410, t => { t.HBC = HBC; t.is_feedbin = true; t.barn_number = barn; });
				LoadTrigger(hb, "HogLoad" + b, 550 + 20 * b, 435, HBC, null, b);
			}

			// dairy: silo and feed bins load the mixer wagon, four feed mounds, the milk tank
			GameObject df = Root("DairyFarm", 560, G, 500);
			DairyFarmController DFC = df.AddComponent<DairyFarmController>();
			LC.DFC = DFC;
			DFC.purchase_transform = Child(df, "DairyForSale", 560, G, 470).transform;
			DFC.DairyCowPrefab = Animal("DairyCow");
			DFC.VD = Manure(df, "DairyManure", 560, 500);
			Trigger(df, "DairySilo", 600, 480, t => { t.DFC = DFC; t.is_silo = true; t.unloads_grain = true; });
			// the silage wagons unload into the silo's blower (an implement of the scene, not the player's; ReceiveGrain fills the silo through its IC)
			GameObject blower = Child(df, "DairySiloBlower", 604, G, 470);
			Rigidbody blowerRB = blower.AddComponent<Rigidbody>();
			blowerRB.isKinematic = true;
			blower.AddComponent<PhotonView>();
			ImplementController blowerIC = blower.AddComponent<ImplementController>();
			blowerIC.attachment_rb = blowerRB;
			blowerIC.body_smr = Renderer(blower);
			Trigger(df, "DairySiloPit", 600, 470, t => { t.DFC = DFC; t.IC = blowerIC; t.is_silo = true; });
			Trigger(df, "DairyFeedBin", 610, 500, t => { t.DFC = DFC; t.is_feedbin = true; });
			Trigger(df, "DairyFeedBinAuger", 610, 515, t => { t.DFC = DFC; t.is_feedbin = true; t.unloads_grain = true; });
			Trigger(df, "DairyMilkTank", 600, 525, t => { t.DFC = DFC; t.is_milk = true; t.unloads_grain = true; });
			LoadTrigger(df, "DairyLoad", 525, 500, null, null, 2);
			for (int m = 0; m < 4; m++) {
				Trigger(df, "FeedMound" + m, 536 + 16 * m, 480, t => { t.DFC = DFC; t.is_feedmound = true; });
			}

			// feedlot: two lots side by side, two feed mounds each, one feed bin
			GameObject fl = Root("FeedLot", 700, G, 560);
			FeedLotController FLC = fl.AddComponent<FeedLotController>();
			LC.FLC = FLC;
			FLC.purchase_transform = Child(fl, "FeedLotForSale", 700, G, 530).transform;
			FLC.BeefCowAngusPrefab = Animal("FeedLotCowAngus");
			FLC.BeefSteerAngusPrefab = Animal("FeedLotSteerAngus");
			FLC.BeefCowHerefordPrefab = Animal("FeedLotCowHereford");
			FLC.BeefSteerHerefordPrefab = Animal("FeedLotSteerHereford");
			FLC.VD1 = Manure(fl, "FeedLotManure1", 685, 560);
			FLC.VD2 = Manure(fl, "FeedLotManure2", 715, 560);
			Trigger(fl, "FeedLotFeedBin", 740, 560, t => { t.FLC = FLC; t.is_feedbin = true; });
			Trigger(fl, "FeedLotFeedBinAuger", 740, 575, t => { t.FLC = FLC; t.is_feedbin = true; t.unloads_grain = true; });
			for (int lot = 0; lot < 2; lot++) {
				LoadTrigger(fl, "FeedLotLoad" + lot, 685 + 30 * lot, 590, null, null, 3 + lot);
				for (int m = 0; m < 2; m++) {
					int barn = lot;
					Trigger(fl, "FeedMound" + m, 675 + 30 * lot + 10 * m, 540, t => { t.FLC = FLC; t.is_feedmound = true; t.barn_number = barn; });
				}
			}

			// the three pastures (BarnController's waypoint areas) with a hay feeder and a load trigger each
			GameObject pa = Root("Pastures", 300, G, 400);
			BarnController BC = pa.AddComponent<BarnController>();
			LC.BC = BC;
			BC.LC = LC;
			BC.FC_01 = LC.FieldControllers[1];
			BC.FC_02 = LC.FieldControllers[2];
			BC.FC_10 = LC.FieldControllers[4];
			BC.FC_11 = LC.FieldControllers[5];
			BC.max_feed_level = 32000;
			BC.feed_rate = 0.05f;
			BC.weight_gain_rate = 0.03f;
			BC.health_rate = 0.02f;
			BC.minimum_weight = 400;
			BC.maximum_weight = 1600;
			BC.BeefCowAngusPrefab = Animal("CowAngus");
			BC.BeefSteerAngusPrefab = Animal("SteerAngus");
			BC.BeefCowHerefordPrefab = Animal("CowHereford");
			BC.BeefSteerHerefordPrefab = Animal("SteerHereford");
			BC.BeefBullAngusPrefab = Animal("BullAngus");
			BC.BeefBullHerefordPrefab = Animal("BullHereford");
			BC.BeefCalfAngusPrefab = Animal("CalfAngus");
			BC.BeefCalfHerefordPrefab = Animal("CalfHereford");
			Vector2[] feeders = { new Vector2(90, 540), new Vector2(466, 440), new Vector2(450, 300) };
			Transform[] meshes = new Transform[3];
			for (int b = 0; b < 3; b++) {
				int barn = b;
				GrainTriggers feeder = Trigger(pa, "Feeder" + b, feeders[b].x, feeders[b].y, t => { t.BC = BC; t.barn_number = barn; });
				meshes[b] = Child(feeder.gameObject, "FeederHay" + b, feeders[b].x, G + 1, feeders[b].y).transform;
				LoadTrigger(pa, "PastureLoad" + b, feeders[b].x + 12, feeders[b].y, null, BC, 5 + b);
			}
			BC.feeder_mesh_0 = meshes[0];
			BC.feeder_mesh_1 = meshes[1];
			BC.feeder_mesh_2 = meshes[2];
		}

		// area: 0-1 hog barns, 2 dairy, 3-4 feedlots, 5-7 pastures, 99 dealer
		static void LoadTrigger(GameObject parent, string name, float x, float z, HogBarnController HBC, BarnController BC, int area)
		{
			GameObject g = Child(parent, name, x, G + 2.1f, z);
			Box(g, new Vector3(8, 4, 12), true);
			LivestockLoadTrigger t = g.AddComponent<LivestockLoadTrigger>();
			t.HBC = HBC;
			t.BC = BC;
			t.area = area;
		}

		// an animal prefab: AnimalAI walking it, an Animator for its blend
		static GameObject Animal(string name)
		{
			GameObject a = new GameObject(name);
			AnimalAI ai = a.AddComponent<AnimalAI>();
			ai.animator = a.AddComponent<Animator>();
			ai.walk_speed = 1.5f;
			Engine.RegisterPrefab("Animals/" + name, a);
			return a;
		}

		// a floor of 5 x 5 vertices over 60 x 30 m for the manure layer
		static ManureMesh Manure(GameObject parent, string name, float x, float z)
		{
			GameObject g = Child(parent, name, x, G, z);
			Mesh mesh = new Mesh { name = name };
			mesh.vertices = Enumerable.Range(0, 25).Select(i => new Vector3(-30 + 15 * (i % 5), 0, -15 + 7.5f * (i / 5))).ToArray();
			g.AddComponent<MeshFilter>().sharedMesh = mesh;
			Renderer(g);
			return g.AddComponent<ManureMesh>();
		}

		static void World(LevelController LC)
		{
			GameObject home = Root("HomeLot", 300, G, 300);
			LC.homeLotSpaces = Row(home, "HomeLotSpace", new Vector3(310, G, 300), new Vector3(12, 0, 0), 10);
			LC.fuel_hydrants = new[] { Child(home, "FuelHydrant0", 285, G, 315).transform, Child(Root("FuelStation", 700, G, 330), "FuelHydrant1", 700, G, 330).transform };

			LC.RoundBaleHayPrefab = (GameObject)Resources.Load("FUSA_Round_Bale_Hay");
			LC.RoundBaleStrawPrefab = (GameObject)Resources.Load("FUSA_Round_Bale_Straw");
			LC.SquareBaleHayPrefab = (GameObject)Resources.Load("FUSA_Square_Bale_Hay");
			LC.SquareBaleStrawPrefab = (GameObject)Resources.Load("FUSA_Square_Bale_Straw");
			LC.SmallLogPrefab = (GameObject)Resources.Load("FUSA_Small_Log");
			LC.MediumLogPrefab = (GameObject)Resources.Load("FUSA_Medium_Log");
			LC.LargeLogPrefab = (GameObject)Resources.Load("FUSA_Large_Log");

			// two woods of ten trees, each inside its chainsaw zone, each with a deer stand nearby
			LC.WoodsOneLogTreesRoot = Woods("WoodsOne", 150, 850);
			LC.WoodsTwoLogTreesRoot = Woods("WoodsTwo", 850, 150);
			LC.chainsaw_triggers = new Collider[] { LC.WoodsOneLogTreesRoot.GetComponent<Collider>(), LC.WoodsTwoLogTreesRoot.GetComponent<Collider>() };
			LC.deer_stands = new[] { Stand("DeerStand0", 200, 780), Stand("DeerStand1", 800, 220) };

			GameObject rope = Inactive(Root("Rope", 0, G, 0));
			LC.rope = rope.AddComponent<UltimateRope>();
			LC.snow_plane = Inactive(Root("SnowPlane", 512, G + 0.05f, 512));

			// the hired duster flies the field's points; the random flyover flies one of two lines across the map
			LC.CropDusterPlane = Inactive(Root("CropDusterPlane", 0, G + 60, 0)).AddComponent<CropDuster>();
			LC.CropDusterPlaneFlyover = Inactive(Root("CropDusterPlaneFlyover", 0, G + 60, 0)).AddComponent<CropDuster>();
			GameObject fly = Root("PlaneFlyoverPoints", 0, G + 60, 0);
			Row(fly, "FlyoverWestEast", new Vector3(-100, G + 60, 500), new Vector3(1224, 0, 0), 2);
			Row(fly, "FlyoverSouthNorth", new Vector3(500, G + 60, -100), new Vector3(0, 0, 1224), 2);
			LC.PlaneFlyoverPoints = fly.transform;

			// the tornado drifts north along the east edge; its box stands on the ground (no Rigidbody: it meets only bodies)
			GameObject tornado = Root("Tornado", 960, G, 64);
			BoxCollider tb = Box(tornado, new Vector3(20, 60, 20), true);
			tb.center = new Vector3(0, 30, 0);
			TornadoController tc = tornado.AddComponent<TornadoController>();
			tc.speed = 2;
			tc.force = 20;
		}

		static Transform Woods(string name, float x, float z)
		{
			GameObject w = Root(name, x, G, z);
			BoxCollider zone = Box(w, new Vector3(60, 20, 60), true);
			zone.center = new Vector3(0, 10.5f, 0);
			for (int i = 0; i < 10; i++) {
				Child(w, "Tree" + i, x - 20 + 10 * (i % 5), G, z - 8 + 16 * (i / 5));
			}
			return w.transform;
		}

		static DeerStand Stand(string name, float x, float z)
		{
			GameObject s = Root(name, x, G, z);
			DeerStand d = s.AddComponent<DeerStand>();
			d.entrance = Child(s, "Entrance", x, G + 1, z).transform;
			d.interior = Child(s, "Interior", x, G + 5, z + 1).transform;
			return d;
		}
	}
}
