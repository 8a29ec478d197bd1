// Stand-in for the game's Unity prefabs (not in this repository): blank placeholders built in code, no art.
using System.Collections.Generic;
using UnityEngine;
using UnityStandardAssets.Cameras;
using Jacovone;
using HT = ImplementController.HitchType;
using ET = ImplementController.EquipmentType;
using CT = FieldController.CropType;
using VT = VehicleController.VehicleType;

// The game's prefabs (Unity assets, not in this repository), built in code as blank placeholders and registered
// under the names the code loads them by: each carries the components, child points, triggers and values the code reads.
// Vehicles and implements stand on their pivot at the ground and face +z; hitched implements face the vehicle's way.
// The starter kits stand in the home yard (ground y 25) where SelectStartingTractor spawns them.
public static class Prefabs
{
	/// <summary>
	/// Ground height that New gives every root, so each prefab, dealership equipment at x and z 0
	/// included, starts with its pivot at y 25.
	/// </summary>
	const float G = 25f;
	/// <summary>
	/// Every prefab's EquipmentOptions is handed this same array through Options.
	/// </summary>
	static readonly Color[] colors = { new Color(0.7f, 0.1f, 0.1f), new Color(0.2f, 0.5f, 0.1f), new Color(0.1f, 0.25f, 0.6f) };
	/// <summary>
	/// Path and object pairs in build order. New adds to it, and RegisterAll hands them to the
	/// engine and then empties it.
	/// </summary>
	static readonly List<KeyValuePair<string, GameObject>> built = new List<KeyValuePair<string, GameObject>>();

	/// <summary>
	/// Builds every prefab first, then registers and activates them in build order. Each one stays
	/// inactive while it is built, so components added in code do not wake until their fields are
	/// set. Clearing the list at the end means a second call registers only the objects it builds
	/// itself.
	/// </summary>
	public static void RegisterAll()
	{
		// starter kits
		Vehicle("Vehicles/FUSA_ATV", "ATV", 8000, VT.truck, 288, 340, 1.2f, 1.2f, 2.2f, 0.4f, 15, 14).Hitch(HT.tongue, -1.4f);
		// Tractor fixes x 300 and z 340, so the three starter tractors are built at the same spot.
		// The other starter items are spread along z 340: combine at 315, plow at 330, cart at
		// 345, drill at 360, header trailer at 378 and truck at 270.
		Tractor("Vehicles/FUSA_IH1086", "International 1086", 35000, false);
		Tractor("Vehicles/FUSA_JD4455", "John Deere 4455", 45000, false);
		Tractor("Vehicles/FUSA_Ford8630", "Ford 8630", 40000, false);
		Combine();
		Cultivator("Implements/FUSA_3pt_Plow", "3pt Plow", 6000, 330, 340, 2.4f);
		GrainWagon();
		Planter("Implements/FUSA_JD1590_Drill", "John Deere 1590 Drill", 25000, 360, 340, 4.6f, true, CT.wheat, 8000);
		// Tongue-hitched trailer with a 2.4 by 0.9 m body 9 m long, the same length as the 9 m
		// draper it carries.
		TrailerController ht = Implement<TrailerController>("Implements/FUSA_Header_Trailer", "Header Trailer", 5000, ET.trailer, HT.tongue, 378, 340, 2.4f, 0.9f, 9, 1);
		ht.is_header_trailer = true;
		// The rest sits 1 m above the trailer's pivot. Turning it 90° about y makes a header set
		// on it face +x, so the header's width lies along the trailer's length.
		ht.header_trailer_alignment = Pt(ht, "HeaderRest", 0, 1, 0);
		ht.header_trailer_alignment.localRotation = Quaternion.Euler(0, 90, 0);
		// The draper is its own prefab, not a child of the trailer. It is built at the origin and
		// then moved onto the rest, which puts its pivot at (378, 26, 340).
		Transform draper = Header("Implements/FUSA_Case_Draper", "Case IH Draper Header", 30000, 9, false).transform;
		draper.position = ht.header_trailer_alignment.position;
		draper.rotation = ht.header_trailer_alignment.rotation;
		Truck();

		// the dealership's other equipment
		Tractor("Vehicles/FUSA_Loader_Tractor", "Loader Tractor", 30000, true);
		// Dealership equipment from here on passes x and z 0, so it is built at (0, 25, 0).
		ForageHarvester();
		// Sled hitch 3 m behind the pivot at HitchY's 0.5 m, the same height as the sled's own
		// hitch point.
		Vehicle("Vehicles/FUSA_Pulling_Tractor", "Pulling Tractor", 60000, VT.tractor, 0, 0, 2.6f, 3.2f, 5.5f, 8, 150, 11).Hitch(HT.sled_hitch, -3);
		Header("Implements/FUSA_Corn_Header", "Corn Header", 35000, 6, true);
		Planter("Implements/FUSA_Planter", "Row Crop Planter", 30000, 0, 0, 6, false, CT.corn, 10000);
		Sprayers();
		HayTools();
		Wagons();
		Snow();
		Loader();
		Sled();
		Bales();
		PlayerCapsule();

		// Registration uses the full path, while the object itself is named only after the last
		// path segment.
		foreach (KeyValuePair<string, GameObject> p in built) {
			Engine.RegisterPrefab(p.Key, p.Value);
			p.Value.SetActive(true);
		}
		built.Clear();
	}

	// ---- vehicles ----
	static VehicleController Tractor(string path, string name, int cost, bool loader)
	{
		// Shared tractor body: 2.4 wide, 2.9 tall and 4.6 m long, mass 6, 100 fuel and top speed
		// 11.
		VehicleController vc = Vehicle(path, name, cost, VT.tractor, 300, 340, 2.4f, 2.9f, 4.6f, 6, 100, 11);
		EquipmentOptions eo = vc.GetComponent<EquipmentOptions>();
		eo.tractor_wheels = eo.tractor_loader_attachment = true;
		// The saved option and the live flag both follow the loader argument, and the Loader
		// object is shown or hidden to match it further down.
		eo.saved_loader = vc.loader_attached = loader;
		// three point lift: the lift arms are raised in, lowered out; the hitch points stay on the tractor
		vc.HydraulicA = Hydraulic(vc, Pt(vc, "LiftArms", 0, 1, -1.9f), new Vector3(-15, 0, 0), Vector3.zero, true);
		// This one point serves both the three-point and two-point hitch types added on the return
		// line.
		Transform hitch3 = Pt(vc, "ThreePointHitch", 0, 0.6f, -2.5f);
		vc.threept_top_base = Pt(vc, "TopLinkBase", 0, 1.6f, -1.9f);
		// Kinematic so the top link moves with the tractor. Its end sits 0.6 m further back, at z
		// -2.5, level with the hitch point.
		Kinematic(vc.threept_top_base);
		vc.threept_top_end = Pt(vc.threept_top_base, "TopLinkEnd", 0, 0, -0.6f);
		// front loader: the arm and the bucket mount (Feeder) ride on the tractor
		vc.Loader = Pt(vc, "Loader", 0, 2, 0.8f).gameObject;
		vc.Loader.SetActive(loader);
		// In tractor space the mount is at (0, 0.6, 3.4). It is kinematic, so it follows the
		// Loader hierarchy rather than physics.
		vc.Feeder = Kinematic(Pt(vc.Loader.transform, "BucketMount", 0, -1.4f, 2.6f));
		LoaderController lc = vc.gameObject.AddComponent<LoaderController>();
		// Angles the loader and bucket use when moving, filling and dumping snow.
		lc.loader_angle_move_snow = 15;
		lc.bucket_angle_fill_snow = 10;
		lc.bucket_angle_dump_snow = 60;
		// Appends hitches in the order tongue, threept_3, threept_2, tractor_loader. The loader
		// hitch is 0.3 m ahead of the bucket mount under the Loader object, so it is hidden with
		// the loader whenever loader is false.
		return vc.Hitch(HT.tongue, -2.7f).Hitch(HT.threept_3, hitch3).Hitch(HT.threept_2, hitch3).Hitch(HT.tractor_loader, Pt(vc.Feeder.transform, "LoaderHitch", 0, 0, 0.3f));
	}

	static void Combine()
	{
		// Mass 15, 200 fuel, top speed 8.
		VehicleController vc = Vehicle("Vehicles/FUSA_Case_2388", "Case IH 2388", 150000, VT.combine, 315, 340, 3.5f, 3.9f, 8.5f, 15, 200, 8);
		vc.GetComponent<EquipmentOptions>().has_tracks = true;
		vc.max_storage = 15000;
		vc.header_angle_down = -8;
		// Moves the raycast point from the default l/2 + 0.3 = 4.55 m forward to 7 m.
		vc.raycast_point.localPosition = new Vector3(0, 1, 7);
		Hinge(vc, 0);
		// The header hitch is 0.6 m ahead of the feeder, at z 4.6 in combine space, and follows
		// the feeder as a kinematic child.
		vc.Feeder = Kinematic(Pt(vc, "Feeder", 0, 1.2f, 4));
		vc.Hitch(HT.header, Pt(vc.Feeder.transform, "HeaderHitch", 0, 0, 0.6f));
		vc.straw_output = Pt(vc, "StrawOutput", 0, 1, -4.8f).gameObject;
		// The grain surface starts as a 1 cm slab at y 2.6. grain_max_pos and grain_max_scale give
		// its full pose: 1 m higher and 1 m thick.
		vc.grain_texture = Pt(vc, "Grain", 0, 2.6f, -0.5f);
		vc.grain_texture.localScale = new Vector3(2.4f, 0.01f, 3);
		vc.grain_max_pos = new Vector3(0, 3.6f, -0.5f);
		vc.grain_max_scale = new Vector3(2.4f, 1, 3);
		// unloading auger: folded along the top, out to the left
		Transform auger = Pt(vc, "AugerArm", -1.6f, 3.6f, -1.2f);
		// The arm starts at its in angles (zero, lying along +z). Out is -90° about y, which
		// swings +z to -x, the combine's left.
		vc.HydraulicA = Hydraulic(vc, auger, Vector3.zero, new Vector3(0, -90, 0), false);
		// The spout is 6 m along the arm and 1.5 m below it. Deployed, it sits near x -7.6 in
		// combine space.
		GrainTriggers spout = Grain(auger, "AugerSpout", 0, -1.5f, 6, 1.5f, 3, 1.5f);
		spout.VC = vc;
		spout.unloads_grain = true;
		// A 5 by 4 by 10 m box centred 6.5 m to the left, spanning x -9 to -4, which takes in the
		// deployed spout.
		GrainTriggers detect = Grain(vc.transform, "TrailerDetect", -6.5f, 2, -1, 5, 4, 10);
		detect.VC = vc;
		detect.is_combine_detect_trailer_trigger = true;
	}

	static void ForageHarvester()
	{
		VehicleController vc = Vehicle("Vehicles/FUSA_Forage_Harvester", "Forage Harvester", 200000, VT.forage_harvester, 0, 0, 3.2f, 4, 7, 14, 200, 8);
		// Raycast point moved forward to 6.5 m.
		vc.raycast_point.localPosition = new Vector3(0, 1, 6.5f);
		Hinge(vc, 0);
		vc.Feeder = Kinematic(Pt(vc, "Feeder", 0, 0.6f, 3.6f));
		// A front hitch at z 4.0 for the header, and a tongue hitch 3.9 m behind the pivot for a
		// towed wagon.
		vc.Hitch(HT.forage_harvester, Pt(vc.Feeder.transform, "HeaderHitch", 0, 0, 0.4f)).Hitch(HT.tongue, -3.9f);
		// the spout turns (0), tilts (1) and aims its tip (2) at the wagon
		Transform spout = Pt(vc, "Spout", 0, 3.6f, 0);
		// Each part is a child of the one before, so turning the spout carries the tilt, and
		// tilting carries the tip.
		Transform tilt = Pt(spout, "SpoutTilt", 0, 0, 0.5f);
		Transform tip = Pt(tilt, "SpoutTip", 0, 0, 3);
		vc.combine_spreaders = new[] { spout, tilt, tip };
		vc.fh_PS = tip.gameObject.AddComponent<ParticleSystem>();
		// Stays off when the prefab activates, so nothing is emitted until it is played.
		vc.fh_PS.playOnAwake = false;
	}

	static void Truck()
	{
		// Top speed 25, the fastest vehicle here. Mud capability is 0.5, as it is for every
		// truck-type vehicle.
		VehicleController vc = Vehicle("Vehicles/FUSA_SSD", "Pickup Truck", 40000, VT.truck, 270, 340, 2.1f, 1.9f, 6, 3, 100, 25);
		vc.GetComponent<EquipmentOptions>().truck_toolbox = true;
		vc.truck_toolbox = Pt(vc, "FuelTankToolbox", 0, 1.3f, -2).gameObject;
		// The toolbox option is offered, but its object starts hidden.
		vc.truck_toolbox.SetActive(false);
		// Tongue at the rear (y 0.5), gooseneck 1.3 m behind the pivot over the bed (y 1), and the
		// plow hitch 3.2 m ahead (y 0.6).
		vc.Hitch(HT.tongue, -3.3f).Hitch(HT.gooseneck, -1.3f).Hitch(HT.snow_plow_truck_hitch, 3.2f);
	}

	// A vehicle: body, driving (VehicleParent, engine, gearbox, four wheels), hired worker (FollowAI, AIWorker), cab camera and the
	// path to it from the door, tow points, a trailer check trigger and the dealership options.
	static VehicleController Vehicle(string path, string name, int cost, VT type, float x, float z, float w, float h, float l, float mass, float fuel, float speed)
	{
		GameObject go = Root(path, "Vehicle", x, z, w, h, l, mass);
		VehicleParent vp = go.AddComponent<VehicleParent>();
		vp.topSpeed = speed;
		// Wheels sit at ±0.3 of the length, so the wheelbase is 0.6 of it: 2.76 m for a 4.6 m
		// tractor.
		vp.wheelBase = l * 0.6f;
		go.AddComponent<GasMotor>();
		go.AddComponent<GearboxTransmission>();
		for (int i = 0; i < 4; i++) {
			// i = 0 and 1 are the front left and front right wheels at +0.3 l, and i = 2 and 3 are
			// the rear pair. x alternates between -w/2 and +w/2.
			Pt(go.transform, "Wheel" + i, (i % 2 - 0.5f) * w, 0.6f, (i < 2 ? 0.3f : -0.3f) * l).gameObject.AddComponent<Wheel>();
		}
		go.AddComponent<FollowAI>();
		go.AddComponent<AIWorker>();
		go.AddComponent<DynamicOC>();
		VehicleController vc = go.AddComponent<VehicleController>();
		vc.VT = type;
		vc.fuel_level = vc.max_fuel_level = fuel;
		vc.health = 1;
		// Scaled to the tank size: 100 fuel gives a rate of 0.025.
		vc.fuel_consumption_rate = fuel / 4000f;
		vc.mud_capability = type == VT.truck ? 0.5f : 0.2f;
		// Root gives its first renderer to the Body child, and the true argument searches inactive
		// objects, which every prefab is at this point.
		vc.body_mr = go.GetComponentInChildren<MeshRenderer>(true);
		// 0.6 m beyond the left side, 10% of the length forward. For a tractor that is (-1.8, 1,
		// 0.46).
		vc.door = Pt(go.transform, "Door", -w / 2 - 0.6f, 1, 0.1f * l);
		GameObject cam = Pt(go.transform, "CabCamera", 0, 0.85f * h, 0.15f * l).gameObject;
		cam.tag = "MainCamera";
		cam.AddComponent<Camera>();
		cam.AddComponent<FreeLookCam>();
		// Starts inactive so the cab camera does not render until it is switched on.
		cam.SetActive(false);
		vc.Cameras = new[] { cam };
		vc.minmax_cam_height = new Vector2(2, 8);
		// The orbit distance grows with length: 6.6 to 16.6 m for a tractor.
		vc.minmax_cam_distance = new Vector2(l + 2, l + 12);
		PathMagic cam_path = go.AddComponent<PathMagic>();
		// The path starts at the vehicle's pivot (a default waypoint), goes to 0.6 m above the
		// door turned 90° toward the body, and ends at the cab camera pitched down 10°.
		cam_path.waypoints = new[] { new Waypoint(), new Waypoint { position = vc.door.localPosition + new Vector3(0, 0.6f, 0), rotation = new Vector3(0, 90, 0) }, new Waypoint { position = cam.transform.localPosition, rotation = new Vector3(10, 0, 0) } };
		vc.cam_path = cam_path;
		vc.raycast_point = Pt(go.transform, "RaycastPoint", 0, 1, l / 2 + 0.3f);
		// the back tow point first: a vehicle towed by tow_points[0] is pulled backwards (FollowAI.reverse)
		vc.tow_points = new[] { Pt(go.transform, "TowBack", 0, 0.6f, -l / 2 - 0.1f).gameObject, Pt(go.transform, "TowFront", 0, 0.6f, l / 2 + 0.1f).gameObject };
		// A trigger half the body's width and half its length, centred half a metre up.
		Zone(go.transform, "TrailerCheck", 0, 0.5f, 0, w / 2, 1, l / 2).gameObject.AddComponent<MudTrailerTrigger>();
		// Empty arrays give Hitch something to copy and extend. The per-vehicle Hitch calls come
		// after this returns.
		vc.hitches = new Transform[0];
		vc.hitch_types = new HT[0];
		Options(go, path, name, cost);
		return vc;
	}

	// adds a hitch of a type at the back (z < 0) or front of the vehicle, or at a point given
	static VehicleController Hitch(this VehicleController vc, HT type, float z)
	{
		// The point is named after the enum value, for example "tongue_hitch". The tractor's
		// tongue comes out at (0, 0.5, -2.7).
		return vc.Hitch(type, Pt(vc, type + "_hitch", 0, HitchY(type), z));
	}

	static VehicleController Hitch(this VehicleController vc, HT type, Transform point)
	{
		// Both arrays are rebuilt with one more entry each, so hitches[i] and hitch_types[i] stay
		// paired. Returning vc lets calls be chained.
		List<Transform> h = new List<Transform>(vc.hitches) { point };
		List<HT> t = new List<HT>(vc.hitch_types) { type };
		vc.hitches = h.ToArray();
		vc.hitch_types = t.ToArray();
		return vc;
	}

	static float HitchY(HT type)
	{
		// Implements place their own hitch point with this same function, so both halves of a
		// hitch type sit at one height: gooseneck 1, tongue and sled 0.5, all others 0.6.
		return type == HT.gooseneck ? 1 : type == HT.tongue || type == HT.sled_hitch ? 0.5f : 0.6f;
	}

	// ---- implements ----
	// An implement: body, controller, hitch at its front (behind a vehicle) or back (on a vehicle's front), dealership options.
	static T Implement<T>(string path, string name, int cost, ET type, HT hitch, float x, float z, float w, float h, float l, float mass) where T : ImplementController
	{
		// Tagged "Implement" rather than "Vehicle".
		GameObject go = Root(path, "Implement", x, z, w, h, l, mass);
		T ic = go.AddComponent<T>();
		ic.equipment_type = type;
		ic.hitch_type = hitch;
		ic.attachment_rb = go.GetComponent<Rigidbody>();
		ic.attachment_rb.drag = 1;	// its wheels' rolling resistance: let go while moving, it comes to rest
		ic.health = 1;
		ic.body_smr = go.GetComponentInChildren<MeshRenderer>(true);
		// Front types hang ahead of a vehicle, so their hitch goes behind their own body.
		bool front = hitch == HT.header || hitch == HT.forage_harvester || hitch == HT.tractor_loader || hitch == HT.snow_plow_truck_hitch;
		bool tongue = hitch == HT.tongue || hitch == HT.gooseneck || hitch == HT.sled_hitch;
		// Example: a 2 m header gets its hitch at z -1.2. A 3.2 m tongue planter gets it at 1.6 +
		// 1.5 = 3.1, a drawbar reach ahead of the body. A three-point tool gets it just 0.1 m past
		// its front.
		ic.hitch = Pt(go.transform, "Hitch", 0, HitchY(hitch), front ? -l / 2 - 0.2f : l / 2 + (tongue ? 1.5f : 0.1f));
		// Only three-point tools with a top link get this point. Two-point tools such as the snow
		// blower have none.
		if (hitch == HT.threept_3) {
			ic.threept_top = Pt(go.transform, "TopLink", 0, 1.4f, l / 2);
		}
		// The camera is pushed out by the implement's own length.
		ic.camera_extension_distance = l;
		Options(go, path, name, cost);
		return ic;
	}

	static HeaderController Header(string path, string name, int cost, float width, bool corn)
	{
		// The header's width is used for both its body and its working width.
		HeaderController hc = Implement<HeaderController>(path, name, cost, ET.harvester, HT.header, 0, 0, width, 1.2f, 2, 2.5f);
		hc.is_corn_header = corn;
		hc.working_width = width;
		// A trigger across the full width, 0.5 m ahead of centre.
		hc.triggers = new Collider[] { Zone(hc.transform, "Cutter", 0, 0.5f, 0.5f, width, 1, 1) };
		hc.auger = Pt(hc, "Auger", 0, 0.6f, 0);
		hc.base_position = Skids(hc, width);
		return hc;
	}

	// the points a header keeps just above the ground
	static Transform[] Skids(Component header, float width)
	{
		// Three points 0.8 m ahead at y 0.3: both edges and the middle. A 6 m header puts them at
		// x -3, 0 and 3.
		return new[] { Pt(header, "SkidLeft", -width / 2, 0.3f, 0.8f), Pt(header, "SkidMiddle", 0, 0.3f, 0.8f), Pt(header, "SkidRight", width / 2, 0.3f, 0.8f) };
	}

	static void Cultivator(string path, string name, int cost, float x, float z, float width)
	{
		CultivatorController cc = Implement<CultivatorController>(path, name, cost, ET.cultivator, HT.threept_3, x, z, width, 1.2f, 2.4f, 1.2f);
		cc.working_width = width;
		// The trigger is 0.4 m behind centre, across the working width.
		cc.triggers = new Collider[] { Zone(cc.transform, "Shanks", 0, 0.3f, -0.4f, width, 1, 1) };
	}

	static void Planter(string path, string name, int cost, float x, float z, float width, bool drill, CT seed, int seeds)
	{
		PlanterController pc = Implement<PlanterController>(path, name, cost, ET.planter, HT.tongue, x, z, width, 1.6f, 3.2f, 3);
		pc.is_drill = drill;
		pc.crop_type = seed;
		// Each planter starts full.
		pc.storage = pc.max_storage = seeds;
		pc.working_width = width;
		pc.triggers = new Collider[] { Zone(pc.transform, "Openers", 0, 0.3f, -0.8f, width, 1, 1) };
		// Markers sit one working width out on each side at ground level, ±4.6 m for the drill.
		pc.markers = new[] { Pt(pc, "MarkerLeft", -width, 0, 0), Pt(pc, "MarkerRight", width, 0, 0) };
	}

	static void Sprayers()
	{
		// A 3 m wide body with an 18 m working width. The boom trigger at z -2.8 is just behind
		// the 5 m body's rear face at -2.5.
		SprayerController sp = Implement<SprayerController>("Implements/FUSA_Sprayer", "Sprayer", 20000, ET.fert_spreader, HT.tongue, 0, 0, 3, 2.5f, 5, 3);
		sp.max_storage = 20000;
		sp.working_width = 18;
		sp.mass_storage_increase = 15;
		sp.HJA = Hinge(sp, 0);
		sp.triggers = new Collider[] { Zone(sp.transform, "Boom", 0, 1, -2.8f, 18, 1, 1) };

		SprayerController nh3 = Implement<SprayerController>("Implements/FUSA_Anhydrous_Applicator", "Anhydrous Applicator", 15000, ET.fert_spreader, HT.tongue, 0, 0, 9, 1.5f, 2.5f, 2);
		nh3.use_anhydrous_trailer = true;
		nh3.working_width = 9;
		// Tow point 1.6 m behind, past the 2.5 m body's end at -1.25, for the tank built next.
		nh3.wagon_hitch = Pt(nh3, "WagonHitch", 0, 0.5f, -1.6f);
		nh3.triggers = new Collider[] { Zone(nh3.transform, "Knives", 0, 0.3f, -0.3f, 9, 1, 1) };

		TrailerController tank = Implement<TrailerController>("Implements/FUSA_Anhydrous_Tank", "Anhydrous Tank", 8000, ET.anhydrous_trailer, HT.tongue, 0, 0, 2.4f, 2.2f, 5, 2);
		tank.max_storage = 30000;
	}

	static void HayTools()
	{
		// Hay passes 3.2 as the width of the front trigger. The hinge spring aims at 87°.
		HayEquipmentController mower = Hay("Implements/FUSA_Mower", "Disc Mower", 8000, HayEquipmentController.HayEquipmentType.mower, HT.threept_3, 3.2f, 1.5f, 3.2f);
		mower.mowerHJa = Hinge(mower, 87);

		HayEquipmentController tedder = Hay("Implements/FUSA_Tedder", "Tedder", 6000, HayEquipmentController.HayEquipmentType.tedder, HT.threept_3, 6, 2, 6);
		// With out_now true, the wings start unfolded at zero. In is 80° about z.
		tedder.hcWings = Hydraulic(tedder, Pt(tedder, "Wings", 0, 1, 0), new Vector3(0, 0, 80), Vector3.zero, true);

		// A width of 0 leaves Hay adding no trigger, and working_width stays 0 until it is set to
		// 7 further down.
		HayEquipmentController rake = Hay("Implements/FUSA_Rake", "Wheel Rake", 7000, HayEquipmentController.HayEquipmentType.rake, HT.tongue, 7, 3, 0);
		rake.hcWings = Hydraulic(rake, Pt(rake, "Wings", 0, 1, 0), new Vector3(0, 0, 80), Vector3.zero, true);
		rake.rake_arms = new[] { Pt(rake, "ArmLeft", -1.5f, 0, -1.15259f), Pt(rake, "ArmRight", 1.5f, 0, -1.15259f) };
		// Two 3.5 m triggers centred at ±1.75 together cover the 7 m working width.
		rake.triggers = new Collider[] { Zone(rake.transform, "RakeLeft", -1.75f, 0.3f, -0.5f, 3.5f, 1, 1.5f), Zone(rake.transform, "RakeRight", 1.75f, 0.3f, -0.5f, 3.5f, 1, 1.5f) };
		rake.rake_output_locations = new[] { Pt(rake, "WindrowLeft", 0, 0, -1.5f), Pt(rake, "WindrowRight", 0, 0, -1.5f) };
		rake.working_width = 7;

		// balers: the bale leaves at the back (round) or is pushed from the chamber to the back (square)
		HayEquipmentController round = Hay("Implements/FUSA_Round_Baler", "Round Baler", 25000, HayEquipmentController.HayEquipmentType.baler, HT.tongue, 2.8f, 3.2f, 2.2f);
		round.max_storage = 600;
		// Closed at zero and opened by -80° about x, swinging up. It starts closed.
		round.baler_hatch = Hydraulic(round, Pt(round, "Hatch", 0, 2.4f, -1.4f), Vector3.zero, new Vector3(-80, 0, 0), false);
		// 3.2 m behind the pivot, 1.6 m past the 3.2 m body's rear.
		round.round_bale_ref_hay = BaleShape(round, "BaleHay", -3.2f, Vector3.one * 1.5f);
		round.round_bale_ref_straw = BaleShape(round, "BaleStraw", -3.2f, Vector3.one * 1.5f);

		HayEquipmentController square = Hay("Implements/FUSA_Square_Baler", "Square Baler", 20000, HayEquipmentController.HayEquipmentType.square_baler, HT.tongue, 2.4f, 5, 2);
		square.max_storage = 150;
		// The square baler keeps its 0.8 by 0.8 by 2 m bale in the same round_bale_ref fields.
		square.round_bale_ref_hay = BaleShape(square, "BaleHay", -1, new Vector3(0.8f, 0.8f, 2));
		square.round_bale_ref_straw = BaleShape(square, "BaleStraw", -1, new Vector3(0.8f, 0.8f, 2));

		HayEquipmentController spear = Hay("Implements/FUSA_Bale_Spear", "Bale Spear", 1500, HayEquipmentController.HayEquipmentType.spear, HT.threept_3, 1.6f, 1.2f, 0);
		// A box from 0.6 to 2.6 m behind centre, where the spear reaches.
		spear.spear_bale_bounds = Zone(spear.transform, "SpearReach", 0, 0.9f, -1.6f, 1.8f, 2, 2);

		// forage harvester headers: corn or hay into the nearest silage wagon
		HayEquipmentController corn = Hay("Implements/FUSA_Forage_Header", "Forage Corn Header", 30000, HayEquipmentController.HayEquipmentType.forage_harvester_header, HT.forage_harvester, 6, 2, 6);
		corn.crop_type = CT.corn;
		HayEquipmentController pickup = Hay("Implements/FUSA_Hay_Pickup", "Forage Hay Pickup", 15000, HayEquipmentController.HayEquipmentType.forage_harvester_header, HT.forage_harvester, 3, 2, 3);
		pickup.crop_type = CT.hay;
		pickup.is_hay_pickup = true;
		// This loop has to run after Hay, because it reads working_width. It replaces Hay's mower
		// type with harvester and places skids at ±3 m for corn and ±1.5 m for the pickup.
		foreach (HayEquipmentController fh in new[] { corn, pickup }) {
			fh.equipment_type = ET.harvester;
			fh.base_position = Skids(fh, fh.working_width);
		}
	}

	// a hay tool working the width given under one trigger at its front (none for 0: the rake and the spear have their own)
	static HayEquipmentController Hay(string path, string name, int cost, HayEquipmentController.HayEquipmentType type, HT hitch, float w, float l, float width)
	{
		// Every hay tool starts as ET.mower with a 1.5 m tall body and mass 1.5. Callers change
		// the type where needed.
		HayEquipmentController he = Implement<HayEquipmentController>(path, name, cost, ET.mower, hitch, 0, 0, w, 1.5f, l, 1.5f);
		he.hay_equipment_type = type;
		he.working_width = width;
		if (width > 0) {
			// The trigger's front edge reaches the body's front face at l/2.
			he.triggers = new Collider[] { Zone(he.transform, "Pickup", 0, 0.3f, l / 2 - 0.5f, width, 1, 1) };
		}
		return he;
	}

	// the bale a baler holds until it leaves: a body of the bale's size, off until made
	static GameObject BaleShape(Component baler, string name, float z, Vector3 size)
	{
		Transform t = Pt(baler, name, 0, 0.9f, z);
		// Kinematic so the held bale rides on the baler. The collider is solid, not a trigger.
		Kinematic(t);
		Box(t.gameObject, size, false);
		t.gameObject.AddComponent<MeshRenderer>().sharedMaterial = Paint();
		t.gameObject.SetActive(false);
		return t.gameObject;
	}

	static void GrainWagon()
	{
		TrailerController w = Implement<TrailerController>("Implements/FUSA_Grain_Wagon", "Grain Cart", 15000, ET.trailer, HT.tongue, 345, 340, 2.8f, 2.6f, 6, 4);
		w.max_storage = 30000;
		w.mass_storage_increase = 20;
		// A second tow point 0.2 m past the 6 m cart's rear, for a following wagon.
		w.wagon_hitch = Pt(w, "WagonHitch", 0, 0.5f, -3.2f);
		Grain(w.transform, "GrainPit", 0, 2.3f, 0, 2.2f, 1.2f, 5).IC = w;
		// unloading auger: folded upright (its spout above everything), out to the left front
		Transform auger = Pt(w, "AugerArm", -1.3f, 2.6f, 2.6f);
		// In is -90° about x, which turns +z straight up. Out is -90° about y, which turns it to
		// the left. It starts in.
		w.HydraulicA = Hydraulic(w, auger, new Vector3(-90, 0, 0), new Vector3(0, -90, 0), false);
		GrainTriggers spout = Grain(auger, "AugerSpout", 0, -0.8f, 5, 1.5f, 3, 1.5f);
		spout.IC = w;
		spout.unloads_grain = true;
	}

	static void Wagons()
	{
		TrailerController silage = Implement<TrailerController>("Implements/FUSA_Silage_Wagon", "Silage Wagon", 20000, ET.trailer, HT.tongue, 0, 0, 2.8f, 3.2f, 7, 4);
		silage.crop_type = CT.silage;
		silage.max_storage = 20000;
		silage.mass_storage_increase = 15;
		// A point 0.3 m above the 3.2 m body, for aiming the forage spout.
		silage.forage_wagon_target = Pt(silage, "Target", 0, 3.5f, 0);
		// 0.5 m behind the 7 m body's rear face.
		GrainTriggers unload = Grain(silage.transform, "Unloader", 0, 1.5f, -4, 2, 3, 1.5f);
		unload.IC = silage;
		unload.unloads_grain = true;

		TrailerController mixer = Implement<TrailerController>("Implements/FUSA_Mixer_Wagon", "TMR Mixer Wagon", 25000, ET.trailer, HT.tongue, 0, 0, 2.6f, 2.8f, 6, 4);
		mixer.is_mixer_wagon = true;
		mixer.crop_type = CT.feed;
		mixer.max_storage = 24000;
		mixer.mixer_auger = Pt(mixer, "MixerAuger", 0, 1.5f, 0);
		// The door is on the left side and opens by -60° about z.
		mixer.HydraulicA = Hydraulic(mixer, Pt(mixer, "DischargeDoor", -1.3f, 1, 1.5f), Vector3.zero, new Vector3(0, 0, -60), false);
		Grain(mixer.transform, "Hopper", 0, 2.4f, 0, 2.2f, 1.4f, 5).IC = mixer;
		Grain(mixer.transform, "DischargeChute", -2, 0.8f, 1.5f, 1.5f, 1.6f, 1.5f).IC = mixer;
		// This has to follow both Grain calls. The chute is picked out by an exact name match, so
		// renaming either point changes which trigger unloads.
		foreach (GrainTriggers gt in mixer.GetComponentsInChildren<GrainTriggers>(true)) {
			gt.is_mixer_wagon = true;
			gt.unloads_grain = gt.name == "DischargeChute";
		}

		TrailerController feed = Implement<TrailerController>("Implements/FUSA_Feed_Wagon", "Feed Wagon", 15000, ET.trailer, HT.tongue, 0, 0, 2.6f, 2.6f, 5.5f, 3);
		feed.max_storage = 10000;
		GrainTriggers hopper = Grain(feed.transform, "Hopper", 0, 2.2f, 0, 2.2f, 1.2f, 4.5f);
		hopper.IC = feed;
		hopper.is_feedwagon = true;
		// the auger rests along the left side and swings to a bin in reach
		AugerLineup al = feed.gameObject.AddComponent<AugerLineup>();
		al.auger_base = Pt(feed, "AugerBase", -1.2f, 2.4f, -2.5f);
		// The tube starts at the base's own position. The end is 4 m along the tube, and the spout
		// rides on that end.
		al.auger_tube = Pt(al.auger_base, "AugerTube", 0, 0, 0);
		al.auger_end = Pt(al.auger_tube, "AugerEnd", 0, 0, 4);
		GrainTriggers spout = Grain(al.auger_end, "AugerSpout", 0, 0, 0, 1.2f, 2, 1.2f);
		spout.IC = feed;
		spout.is_feedwagon = true;
		spout.unloads_grain = true;
		spout.AL = al;

		TrailerController tender = Implement<TrailerController>("Implements/FUSA_Seed_Tender", "Seed Tender", 15000, ET.trailer, HT.gooseneck, 0, 0, 2.4f, 2.5f, 6, 3);
		tender.is_seedtender = true;
		// The auger starts along the body and swings -90° about y to the left.
		tender.HydraulicA = Hydraulic(tender, Pt(tender, "Auger", -1.2f, 2.2f, -2.5f), Vector3.zero, new Vector3(0, -90, 0), false);

		// flatbed: straps what stands on its deck; vehicles drive onto it (TrailerTriggerTrailer); seed/fertilizer tanks as an option
		TrailerController flat = Implement<TrailerController>("Implements/FUSA_Flatbed", "Flatbed Trailer", 10000, ET.trailer, HT.gooseneck, 0, 0, 2.5f, 1, 9, 2);
		flat.can_haul_bales = true;
		// The deck box covers y 0.9 to 2.9 over 8 of the trailer's 9 m.
		flat.trailer_object_bounds = Zone(flat.transform, "Deck", 0, 1.9f, -0.5f, 2.5f, 2, 8);
		Zone(flat.transform, "TrailerTriggerTrailer", 0, 1.6f, -1.5f, 2.3f, 1.2f, 6);
		// its ramp at the rear, in steps of 0.25 m: vehicles drive up it onto the 1 m deck
		for (int i = 1; i <= 3; i++) {
			// Each step is a solid box rising from the ground: 0.25, 0.5 and 0.75 m tall at z
			// -5.75, -5.25 and -4.75. The last one meets the 9 m body's rear at -4.5.
			Box(Pt(flat.transform, "Ramp" + i, 0, i * 0.125f, -6.25f + i * 0.5f).gameObject, new Vector3(2.5f, i * 0.25f, 0.5f), false);
		}
		flat.GetComponent<EquipmentOptions>().trailer_seedfert = true;
		flat.trailer_seedfert = Pt(flat, "SeedFertTanks", 0, 1.5f, 3).gameObject;
		// The tank option is offered, but the tanks start hidden.
		flat.trailer_seedfert.SetActive(false);

		Implement<TrailerController>("Implements/FUSA_Livestock_Trailer", "Livestock Trailer", 12000, ET.trailer, HT.gooseneck, 0, 0, 2.5f, 2.5f, 8, 3).max_animals = 10;

		TrailerController milk = Implement<TrailerController>("Implements/FUSA_Milk_Tanker", "Milk Tanker", 15000, ET.trailer, HT.gooseneck, 0, 0, 2.5f, 2.8f, 9, 3);
		milk.max_storage = 10000;
		Grain(milk.transform, "Hatch", 0, 2.4f, 0, 2, 1.2f, 6).IC = milk;
		// The valve is 0.5 m behind the body's rear. Below, only the trigger named "Valve" is set
		// to unload.
		Grain(milk.transform, "Valve", 0, 0.8f, -5, 1.5f, 1.6f, 1.5f).IC = milk;
		foreach (GrainTriggers gt in milk.GetComponentsInChildren<GrainTriggers>(true)) {
			gt.is_milk = true;
			gt.unloads_grain = gt.name == "Valve";
		}
	}

	static void Snow()
	{
		// The blade uses ET.cultivator and hangs on the truck's front plow hitch. Its two springs
		// sit on the same object.
		SnowPlowController blade = Implement<SnowPlowController>("Implements/FUSA_Snow_Blade", "Snow Blade", 5000, ET.cultivator, HT.snow_plow_truck_hitch, 0, 0, 3, 1, 0.8f, 0.8f);
		blade.snow_equipment_type = SnowPlowController.SnowEquipmentType.blade;
		blade.hjBladeVert = Hinge(blade, 0);
		blade.hjBladeHori = Hinge(blade, 0);
		blade.snow_resistance = 0.001f;
		// Output spots 1 and 2 m ahead of the edge points, which are 0.6 m ahead of centre.
		SnowPoints(blade, blade.transform, 0.6f, 1, 2);

		// Two-point hitch, so Implement adds no top link.
		SnowPlowController blower = Implement<SnowPlowController>("Implements/FUSA_Snow_Blower", "Snow Blower", 7000, ET.cultivator, HT.threept_2, 0, 0, 2.6f, 1.2f, 1.2f, 1);
		blower.snow_equipment_type = SnowPlowController.SnowEquipmentType.blower;
		blower.hjBladeHori = Hinge(blower, 0);
		blower.blower_propeller = Pt(blower, "Fan", 0, 0.6f, 0);
		blower.blower_auger_1 = Pt(blower, "AugerLeft", -0.7f, 0.4f, -0.4f);
		blower.blower_auger_2 = Pt(blower, "AugerRight", 0.7f, 0.4f, -0.4f);
		blower.PS = Pt(blower, "Chute", 0, 1.4f, 0).gameObject.AddComponent<ParticleSystem>();
		blower.PS.playOnAwake = false;
		blower.snow_resistance = 0.001f;
		// The blower sends snow to the side: 8 and 12 m out along +x from edge points 0.6 m behind
		// centre.
		SnowPoints(blower, blower.transform, -0.6f, 8, 12);

		SnowPlowController bucket = Implement<SnowPlowController>("Implements/FUSA_Loader_Bucket", "Loader Bucket", 2000, ET.cultivator, HT.tractor_loader, 0, 0, 2.4f, 1, 1.2f, 0.6f);
		bucket.snow_equipment_type = SnowPlowController.SnowEquipmentType.bucket;
		bucket.max_storage = 3000;
		bucket.snow_resistance = 0.001f;
		// The bucket's edge points hang from this point 0.5 m ahead, not from the root.
		bucket.triggers_root = Pt(bucket, "CuttingEdge", 0, 0, 0.5f);
		SnowPoints(bucket, bucket.triggers_root, 0, 1, 2);
	}

	// three points along a snow tool's edge, each with the spots it moves snow to (ahead, or out to the side for the blower)
	static void SnowPoints(SnowPlowController sp, Transform edge, float z, float near, float far)
	{
		// Here triggers holds Transforms, not Colliders.
		sp.triggers = new Transform[3];
		sp.snow_output_location = new Transform[3];
		sp.snow_output_location_ext = new Transform[3];
		for (int i = 0; i < 3; i++) {
			// Edge points at x -0.8, 0 and 0.8, 0.1 m above the ground.
			Transform t = sp.triggers[i] = Pt(edge, "Edge" + i, (i - 1) * 0.8f, 0.1f, z);
			bool side = sp.snow_equipment_type == SnowPlowController.SnowEquipmentType.blower;
			// Output points are children of their edge point, so they keep the same offset as the
			// edge moves.
			sp.snow_output_location[i] = Pt(t, "Out", side ? near : 0, 0, side ? 0 : near);
			sp.snow_output_location_ext[i] = Pt(t, "OutFar", side ? far : 0, 0, side ? 0 : far);
		}
	}

	static void Loader()
	{
		HayEquipmentController grapple = Implement<HayEquipmentController>("Implements/FUSA_Log_Grapple", "Log Grapple", 4000, ET.log_grapple, HT.tractor_loader, 0, 0, 1.6f, 1.2f, 1.4f, 0.6f);
		grapple.hay_equipment_type = HayEquipmentController.HayEquipmentType.loader_grapple;
		grapple.grapple_HJa = Hinge(grapple, 0);
		// Two springs on the one object, both aimed at 0°.
		grapple.grapple_HJb = Hinge(grapple, 0);
	}

	static void Sled()
	{
		// The sled hitch is at the front: 4.5 + 1.5 = 6 m ahead at y 0.5. The body mass of 5
		// equals start_mass.
		TrailerController sled = Implement<TrailerController>("Implements/FUSA_Pulling_Sled", "Pulling Sled", 20000, ET.pulling_sled, HT.sled_hitch, 0, 0, 2.6f, 1.5f, 9, 5);
		sled.is_pulling_sled = true;
		sled.start_mass = 5;
		sled.mass_to_add = 10;
		sled.sled_weight_box = Pt(sled, "WeightBox", 0, 1.446f, -4.59f);
		sled.sled_chain = Pt(sled, "Chain", 0, 0.5f, 5.5f);
		sled.sled_weights = new Transform[5];
		for (int i = 0; i < 5; i++) {
			sled.sled_weights[i] = Pt(sled.sled_weight_box, "Weight" + i, 0, 0.3f * i, 0);
			// Weights are stacked 0.3 m apart. Only the first starts at full scale, and the rest
			// start at zero scale.
			sled.sled_weights[i].localScale = i == 0 ? Vector3.one : Vector3.zero;
		}
	}

	// ---- bales, logs, the multiplayer player ----
	static void Bales()
	{
		// Paths without a folder give objects named the same as their keys.
		Bale("FUSA_Round_Bale_Hay", Vector3.one * 1.5f, "Bale", b => b.is_rb_hay = true);
		Bale("FUSA_Round_Bale_Straw", Vector3.one * 1.5f, "Bale", b => b.is_rb_straw = true);
		Bale("FUSA_Square_Bale_Hay", new Vector3(0.8f, 0.8f, 2), "Bale", b => b.is_sb_hay = true);
		Bale("FUSA_Square_Bale_Straw", new Vector3(0.8f, 0.8f, 2), "Bale", b => b.is_sb_straw = true);
		Bale("FUSA_Small_Log", new Vector3(0.4f, 0.4f, 4), "Small", b => b.is_s_log = true);
		Bale("FUSA_Medium_Log", new Vector3(0.6f, 0.6f, 5), "Medium", b => b.is_m_log = true);
		Bale("FUSA_Large_Log", new Vector3(0.8f, 0.8f, 6), "Large", b => b.is_l_log = true);
	}

	// a bale or log: a body centred on its pivot, and the trigger that hands it over (mixer wagon, feeder, sale point, sawmill)
	static void Bale(string path, Vector3 size, string trigger, System.Action<BaleLogMP> kind)
	{
		GameObject go = New(path, 0, 0);
		// Mass 0.5, with a solid box centred on the pivot, unlike Root's raised box.
		go.AddComponent<Rigidbody>().mass = 0.5f;
		Box(go, size, false);
		go.AddComponent<PhotonView>();
		go.AddComponent<MeshRenderer>().sharedMaterial = Paint();
		BaleLogMP mp = go.AddComponent<BaleLogMP>();
		// The kind flag must be set before the trigger flags below read it.
		kind(mp);
		// The trigger is 0.2 m larger in each dimension, a 0.1 m margin on every side.
		GrainTriggers gt = Grain(go.transform, trigger, 0, 0, 0, size.x + 0.2f, size.y + 0.2f, size.z + 0.2f);
		gt.unloads_grain = true;
		gt.is_haybale = mp.is_rb_hay || mp.is_sb_hay;
		gt.is_strawbale = mp.is_rb_straw || mp.is_sb_straw;
		// Logs are told apart by their trigger name, since only bales pass "Bale".
		gt.is_log = trigger != "Bale";
	}

	static void PlayerCapsule()
	{
		GameObject go = New("PlayerCapsule", 0, 0);
		go.layer = LayerMask.NameToLayer("Player");
		go.AddComponent<MeshRenderer>().sharedMaterial = Paint();
		go.AddComponent<PhotonView>();
		// the name tag (child 0, hidden for the local player) shows the sender's name: OnPhotonInstantiate reaches the root only
		Transform tag = Pt(go.transform, "NameTag", 0, 2.2f, 0);
		// The look-at component goes on the root but drives the child's text.
		go.AddComponent<TextMeshLookat>().tm = tag.gameObject.AddComponent<TextMesh>();
	}

	// ---- builders ----
	static GameObject New(string path, float x, float z)
	{
		// The object is named after the last path segment: "Vehicles/FUSA_ATV" gives "FUSA_ATV". A
		// path with no slash gives LastIndexOf -1, so the whole string is kept.
		GameObject go = new GameObject(path.Substring(path.LastIndexOf('/') + 1));
		// Deactivated before any component is added.
		go.SetActive(false);
		go.transform.position = new Vector3(x, G, z);
		built.Add(new KeyValuePair<string, GameObject>(path, go));
		return go;
	}

	// a vehicle's or implement's root: its body box standing on the pivot, a blank body, its PhotonView
	static GameObject Root(string path, string tag, float x, float z, float w, float h, float l, float mass)
	{
		GameObject go = New(path, x, z);
		go.tag = tag;
		go.AddComponent<Rigidbody>().mass = mass;
		// Raising the centre by h/2 puts the box's bottom on the pivot. For a 2.9 m tractor the
		// centre is at 1.45.
		Box(go, new Vector3(w, h, l), false).center = new Vector3(0, h / 2, 0);
		go.AddComponent<PhotonView>();
		// The renderer sits on a child, which is the object that body_mr and body_smr pick up.
		Pt(go.transform, "Body", 0, 0, 0).gameObject.AddComponent<MeshRenderer>().sharedMaterial = Paint();
		return go;
	}

	static void Options(GameObject go, string path, string name, int cost)
	{
		EquipmentOptions eo = go.AddComponent<EquipmentOptions>();
		eo.EquipmentTag = path;
		eo.EquipmentName = name;
		eo.base_cost = cost;
		eo.main_colors = colors;
		// Where the dealership camera looks from at this equipment, the same for every prefab.
		eo.camera_location = new Vector3(-8, 4, 8);
		eo.camera_rotation = new Vector3(20, 135, 0);
	}

	static Material Paint()
	{
		// Each call makes a new material, so no two objects share one.
		return new Material(Shader.Find("Standard"));
	}

	static Transform Pt(Component parent, string name, float x, float y, float z)
	{
		GameObject g = new GameObject(name);
		// false keeps the local frame, so x, y and z are read relative to the parent. Any
		// component can serve as the parent.
		g.transform.SetParent(parent.transform, false);
		g.transform.localPosition = new Vector3(x, y, z);
		return g.transform;
	}

	static BoxCollider Box(GameObject g, Vector3 size, bool trigger)
	{
		BoxCollider b = g.AddComponent<BoxCollider>();
		b.size = size;
		b.isTrigger = trigger;
		return b;
	}

	static BoxCollider Zone(Transform parent, string name, float x, float y, float z, float w, float h, float l)
	{
		// Always a trigger. Box's solid colliders come only from direct calls.
		return Box(Pt(parent, name, x, y, z).gameObject, new Vector3(w, h, l), true);
	}

	static GrainTriggers Grain(Transform parent, string name, float x, float y, float z, float w, float h, float l)
	{
		return Zone(parent, name, x, y, z, w, h, l).gameObject.AddComponent<GrainTriggers>();
	}

	// a body that rides on its parent (moved by the hierarchy and joints, not by physics)
	static Rigidbody Kinematic(Transform t)
	{
		Rigidbody rb = t.gameObject.AddComponent<Rigidbody>();
		rb.isKinematic = true;
		// Without gravity and kinematic, the body follows its parent's transform and does not
		// fall.
		rb.useGravity = false;
		return rb;
	}

	static HingeJoint Hinge(Component on, float target)
	{
		HingeJoint hj = on.gameObject.AddComponent<HingeJoint>();
		hj.useSpring = true;
		// The target is in degrees. Every hinge here gets spring 100 and damper 10.
		hj.spring = new JointSpring { spring = 100, damper = 10, targetPosition = target };
		return hj;
	}

	static HydraulicController Hydraulic(Component on, Transform part, Vector3 in_angles, Vector3 out_angles, bool out_now)
	{
		HydraulicController h = on.gameObject.AddComponent<HydraulicController>();
		// One part per controller, each moving at speed 3.
		h.transforms = new[] { part };
		h.in_angles = new[] { in_angles };
		h.out_angles = new[] { out_angles };
		h.speed = new[] { 3f };
		h.go_in = !out_now;
		h.go_out = out_now;
		// The part snaps to its starting pose, so the prefab begins fully in or fully out.
		part.localRotation = Quaternion.Euler(out_now ? out_angles : in_angles);
		return h;
	}
}
