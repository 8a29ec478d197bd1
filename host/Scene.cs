// Stand-in for the game's Unity scene (not in this repository): the host builds it in code.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityStandardAssets.Characters.FirstPerson;
using UnityStandardAssets.Utility;

namespace Host
{
	// The game's scene, built in code: the objects the scene holds and the references it sets.
	// The ground is a flat plane at y 25 over the 1024 m map; sixteen 256 m field tiles lie on a 4x4 grid.
	public static partial class Scene
	{
		public static List<GameObject> Roots = new List<GameObject>();
		public static GameObject UI;
		static readonly HashSet<GameObject> startInactive = new HashSet<GameObject>();
		const float G = 25f;

		public static void Build()
		{
			Engine.Clear();
			Roots = new List<GameObject>();
			startInactive.Clear();
			madeUI.Clear();
			uiIsObject.Clear();
			Prefabs.RegisterAll();

			GameObject lc_go = Root("LevelController", 0, 0, 0);
			lc_go.tag = "LevelController";
			LevelController LC = lc_go.AddComponent<LevelController>();
			InterfaceController IC = lc_go.AddComponent<InterfaceController>();
			MultiplayerController MC = lc_go.AddComponent<MultiplayerController>();
			PhotonView view = lc_go.AddComponent<PhotonView>();
			GPSLine gps = lc_go.AddComponent<GPSLine>();
			LC.IC = IC;
			LC.MC = MC;
			LC.build_platform = LevelController.BuildPlatform.Google;
			LC.globalMoisture = 50;
			MC.LC = LC;
			MC.photonView = view;
			MC.multiplayer_version = "1.0";
			MC.field_timer_length = 2;
			MC.weather_timer_length = 10;
			gps.line = Inactive(Root("GPSLine", 0, G, 0)).transform;

			GameObject storm = Root("UniStorm", 0, 0, 0);
			storm.tag = "UniStorm";
			LC.weather = storm.AddComponent<UniStormMobileWeatherSystem_C>();
			// a 45-minute day (growth counts seconds, months are two days): corn planted in spring ripens by September, wheat sown in autumn by May
			LC.weather.dayLength = 30;
			LC.weather.nightLength = 15;
			storm.AddComponent<UniStormWeatherForecast>().generateForecastOnStart = true;

			Ground();
			Player(LC);
			Fields(LC);
			Buildings(LC);
			World(LC);
			SceneScripts(LC);

			UI = Root("UI", 0, 0, 0);
			UI.AddComponent<Canvas>();
			BuildUI(IC);
			Fill(Roots.SelectMany(r => r.GetComponentsInChildren<Component>(true)).ToList());
			ButtonsAndStates(IC);

			foreach (GameObject r in Roots) {
				if (!startInactive.Contains(r)) {
					r.SetActive(true);
				}
			}
		}

		// all objects of the scene, active or not, and those spawned since
		public static IEnumerable<GameObject> Objects()
		{
			HashSet<GameObject> seen = new HashSet<GameObject>();
			foreach (GameObject r in Roots.Where(r => r != null)) {
				foreach (Transform t in r.GetComponentsInChildren<Transform>(true)) {
					if (seen.Add(t.gameObject)) {
						yield return t.gameObject;
					}
				}
			}
			foreach (Transform t in UnityEngine.Object.FindObjectsOfType<Transform>()) {
				if (seen.Add(t.gameObject)) {
					yield return t.gameObject;
				}
			}
		}

		public static List<Component> Components(Type type)
		{
			return Objects().SelectMany(g => g.GetComponents(type)).Where(c => c != null).ToList();
		}

		// ---- builders ----
		static GameObject Root(string name, float x, float y, float z)
		{
			GameObject g = new GameObject(name);
			g.SetActive(false);
			g.transform.position = new Vector3(x, y, z);
			Roots.Add(g);
			return g;
		}

		static GameObject Inactive(GameObject g)
		{
			if (Roots.Contains(g)) {
				startInactive.Add(g);
			} else {
				g.SetActive(false);
			}
			return g;
		}

		// a child at a world position (the parents are not rotated)
		static GameObject Child(GameObject parent, string name, float x, float y, float z)
		{
			GameObject g = new GameObject(name);
			g.transform.SetParent(parent.transform, false);
			g.transform.position = new Vector3(x, y, z);
			return g;
		}

		static BoxCollider Box(GameObject g, Vector3 size, bool trigger)
		{
			BoxCollider b = g.AddComponent<BoxCollider>();
			b.size = size;
			b.isTrigger = trigger;
			return b;
		}

		static GrainTriggers Trigger(GameObject parent, string name, float x, float z, Action<GrainTriggers> set)
		{
			GameObject g = Child(parent, name, x, G + 2.1f, z);
			Box(g, new Vector3(6, 4, 6), true);
			GrainTriggers gt = g.AddComponent<GrainTriggers>();
			set(gt);
			return gt;
		}

		// n children from a world point by a step, named prefix + index
		static Transform Row(GameObject parent, string name, Vector3 from, Vector3 step, int n)
		{
			GameObject row = Child(parent, name, from.x, from.y, from.z);
			for (int i = 0; i < n; i++) {
				Vector3 p = from + step * i;
				Child(row, name + i, p.x, p.y, p.z);
			}
			return row.transform;
		}

		static MeshRenderer Renderer(GameObject g)
		{
			MeshRenderer r = g.AddComponent<MeshRenderer>();
			r.sharedMaterial = Mat(g.name);
			return r;
		}

		static Material Mat(string name)
		{
			return new Material(Shader.Find("Standard")) { name = name };
		}

		static void Ground()
		{
			GameObject g = Root("Ground", 512, G - 0.5f, 512);
			g.layer = LayerMask.NameToLayer("terrain");
			Box(g, new Vector3(1200, 1, 1200), false);
		}

		// The player stands at the main menu spot off the map until the game is loaded.
		static void Player(LevelController LC)
		{
			GameObject p = Root("Player", -50, G + 1, -50);
			p.tag = "Player";
			p.layer = LayerMask.NameToLayer("Player");
			GameObject cam = Child(p, "PlayerCamera", -50, G + 1.8f, -50);
			cam.tag = "MainCamera";
			cam.AddComponent<Camera>();
			p.AddComponent<FirstPersonController>();
			GameObject light = Inactive(Child(p, "PlayerLight", -50, G + 3, -50));
			light.AddComponent<Light>();
			GameObject gun = Inactive(Child(cam, "Gun", -50, G + 1.6f, -49.5f));
			LC.GunShootSound = gun.AddComponent<AudioSource>();
			GameObject saw = Inactive(Child(cam, "Chainsaw", -50, G + 1.4f, -49.5f));
			saw.AddComponent<Chainsaw>();
			// the hose sprays 6 m ahead of the player
			GameObject hose = Inactive(Child(cam, "GardenHose", -50, G + 1.4f, -47));
			hose.AddComponent<ParticleSystem>();
			hose.AddComponent<HoseCollision>();
			Box(hose, new Vector3(1, 2, 6), true);
			LC.Player = p;
			LC.PlayerCamera = cam;
			LC.PlayerLight = light;
			LC.gun = gun;
			LC.chainsaw = saw;
			LC.gardenhose = hose;

			GameObject ext = Inactive(Root("ExternalCamera", 0, G + 5, 0));
			ext.tag = "MainCamera";
			ext.AddComponent<Camera>();
			LC.ExternalCamera = ext.AddComponent<SmoothFollow>();
			LC.CameraWeatherEffects = Root("CameraWeatherEffects", 0, G + 10, 0).transform;
		}

		// Field n lies on tile (n / 4, n % 4); the tiles with the pastures start in grass.
		static void Fields(LevelController LC)
		{
			LC.FieldControllers = new FieldController[16];
			// the heap the foliage puts on a hay or straw mound cell: four sloped faces, 1 m across, 0.4 m high
			Mesh mound = new Mesh { name = "HayStrawMound" };
			mound.vertices = new[] { new Vector3(-0.5f, 0, -0.5f), new Vector3(0.5f, 0, -0.5f), new Vector3(0.5f, 0, 0.5f), new Vector3(-0.5f, 0, 0.5f), new Vector3(0, 0.4f, 0) };
			mound.triangles = new[] { 0, 4, 1, 1, 4, 2, 2, 4, 3, 3, 4, 0 };
			mound.uv = new[] { new Vector2(0, 0), new Vector2(1, 0), new Vector2(1, 1), new Vector2(0, 1), new Vector2(0.5f, 0.5f) };
			mound.RecalculateNormals();
			for (int n = 0; n < 16; n++) {
				float ox = 256 * (n / 4), oz = 256 * (n % 4);
				GameObject f = Root("Field_" + n, ox, 0, oz);
				f.AddComponent<MeshFilter>();
				Renderer(f);
				f.AddComponent<PhotonView>();
				FieldController FC = f.AddComponent<FieldController>();
				FC.LC = LC;
				FC.mask_name = "Field_Mask";
				FC.map_offset = new Vector2(ox, oz);
				FC.texture = new Texture2D(256, 256) { name = "texture" };
				FC.texture2 = new Texture2D(256, 256) { name = "texture2" };
				FC.is_purchased = n == 5 || n == 6;
				FC.purchase_price = 40000;
				FC.start_crop = n == 1 || n == 2 || n == 4 || n == 5 ? FieldController.CropType.grass : FieldController.CropType.none;
				FC.growth_speed_time = 30;
				FC.update_timer_limit = 1;
				// waypoints 10 m apart along the four edges of the workable ground (16..240)
				GameObject wp = Child(f, "Waypoints", ox, G, oz);
				FC.WaypointBottom = Row(wp, "Bottom", new Vector3(ox + 20, G, oz + 20), new Vector3(10, 0, 0), 22);
				FC.WaypointTop = Row(wp, "Top", new Vector3(ox + 20, G, oz + 236), new Vector3(10, 0, 0), 22);
				FC.WaypointLeft = Row(wp, "Left", new Vector3(ox + 20, G, oz + 20), new Vector3(0, 0, 10), 22);
				FC.WaypointRight = Row(wp, "Right", new Vector3(ox + 236, G, oz + 20), new Vector3(0, 0, 10), 22);
				FC.crop_dusting_points = Row(f, "CropDustingPoints", new Vector3(ox + 16, G + 5, oz + 16), new Vector3(0, 0, 56), 5);
				FC.purchase_transform = Child(f, "ForSale_" + n, ox + 8, G, oz + 8).transform;
				if (FC.is_purchased) {
					FC.purchase_transform.gameObject.SetActive(false);
				}
				GameObject fol = Child(f, "Foliage", ox, 0, oz);
				FoliageCreator FCr = fol.AddComponent<FoliageCreator>();
				FCr.FC = FC;
				FCr.mr = Renderer(fol);
				FCr.mf = fol.AddComponent<MeshFilter>();
				FCr.tile_offset = FC.map_offset;
				FCr.distance_power = 2;
				FCr.trans_dist = 50;
				FCr.camera_height = 2;
				FCr.HayStrawMound = mound;
				LC.FieldControllers[n] = FC;
			}
		}
	}
}
