/*
 * Runs one vehicle's per-frame behaviour on top of a separate vehicle physics component (VP).
 * Awake caches sibling components and renderer materials, and Start fills in a missing UID and
 * captures the joint springs. Update then takes one of two branches: while driven (or worked by a
 * hired worker) it handles fuel, dirt, lights, hitch search, input and worker automation; while
 * parked it handles the engine, brakes, distance-based wheel culling and towing. ConnectImplement
 * builds physics joints and DisconnectImplement destroys them, sharing the CJ, HJ, HJ2, FJ and FJ2
 * references with Update and the header controls. Entering and leaving play a camera path whose
 * progress Update watches to set seated and getting_out. In multiplayer the owning client sends
 * its state through the SyncVehicleData RPC, and entering or leaving moves ownership between the
 * local player and the master client.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;
using UnityStandardAssets.Cameras;
using Jacovone;
using InControl;
/// <summary>
/// Awake fetches VehicleParent, FollowAI, AIWorker, DynamicOC and EquipmentOptions from the same
/// GameObject, and Update dereferences VP, FAI, DOC and LC without null checks, so a vehicle prefab
/// needs those components and a tagged LevelController in the scene.
/// </summary>
public class VehicleController : MonoBehaviour {
	/// <summary>
	/// Prefixes every message key passed to LC.IC.AddMessage, so each vehicle's worker messages are
	/// keyed apart from other vehicles'; Start generates one when it is empty.
	/// </summary>
	public string UID;
	public string UID_IMPLEMENT;
	public PhotonView PV;
	public PhotonTransformView PTV;

	public LevelController LC;
	public EquipmentOptions EO;
	LODGroup LODG;
	public VehicleParent VP;
	FollowAI FAI;
	AIWorker AIW;
	public DynamicOC DOC;
	public FieldController FC;
	public LoaderController LoaderControls;
	public GameObject Loader;
	public PathMagic cam_path;
	BucketController BC;

	/// <summary>
	/// Chooses the per-type branches for the feeder hinge, auger, header controls and hired-worker
	/// logic; truck has no branch of its own in this class and follows the generic paths.
	/// </summary>
	public enum VehicleType {tractor, truck, combine, swather, forage_harvester}

	public VehicleType VT;
	public FieldController.CropType crop_type;

	GearboxTransmission GT;

	/// <summary>
	/// Combine fill level; Update interpolates grain_texture by storage / max_storage, so a combine
	/// needs max_storage above zero, and LateUpdate clears crop_type and moisture_level once
	/// storage reaches zero.
	/// </summary>
	public int storage;
	public int max_storage;
	public float moisture_level;
	public float fuel_level;
	public float max_fuel_level;
	public float fuel_consumption_rate;
	/// <summary>
	/// Kept in 0..1 by the Clamp01 calls before it is written to the "_DirtCutoff" shader property.
	/// </summary>
	public float dirt_level;
	public float age;
	public float health;
	public float mud_capability;
	public bool is_driving;
	public bool loader_attached;
	public bool hired_worker;
	public Transform door;
	public Transform door_model;
	public Vector3 door_opened;
	Vector3 door_closed;

	/// <summary>
	/// Parallel to hitch_types: hitch_types[i] is the type of hitches[i], and every loop over
	/// hitches indexes hitch_types with the same i, so hitch_types must be at least as long.
	/// </summary>
	public Transform[] hitches;
	public ImplementController.HitchType[] hitch_types;
	public Transform threept_top_base;
	public Transform threept_top_end;
	public GameObject[] Cameras;

	FreeLookCam flc;

	public Vector2 minmax_cam_height;
	public Vector2 minmax_cam_distance;

	/// <summary>
	/// Rebuilt on each driven frame by the hitch search; the loader's implement is held in
	/// LoaderControls.connected_implement and the forage harvester's in fh_connected_implement,
	/// leaving connected_implement for every other hitch type.
	/// </summary>
	public ImplementController nearby_implement;
	public ImplementController connected_implement;
	public ImplementController fh_connected_implement;
	/// <summary>
	/// Local point on the implement's rigidbody that Update eases CJ.connectedAnchor toward after a
	/// tongue-style connection.
	/// </summary>
	Vector3 connected_anchor_pos;

	/// <summary>
	/// CJ is made for tongue, semi, gooseneck and sled hitches. HJ is made for three-point hitches,
	/// but on combines, swathers and forage harvesters it is the feeder hinge taken in Start. HJ2
	/// is the top link. FJ fixes implements to the Feeder, and FJ2 fixes them to the body or front
	/// section.
	/// </summary>
	ConfigurableJoint CJ;
	HingeJoint HJ, HJ2;
	FixedJoint FJ, FJ2;

	public HydraulicController HydraulicA;
	public GameObject Auger, straw_output;
	public Rigidbody Feeder;
	/// <summary>
	/// JointSpring is a struct, so edits to this copy only reach the joint when it is assigned back
	/// with HJ.spring = feeder_spring; each header change below does that assignment.
	/// </summary>
	public JointSpring feeder_spring;
	public float header_angle_down;

	public HingeJoint articulated_front, articulated_back;
	/// <summary>
	/// Copies of the articulation hinge springs, reassigned to the joints each driven frame after
	/// their target positions change.
	/// </summary>
	JointSpring articulated_front_spring, articulated_back_spring;
	public float max_articulation, cur_articulation;

	public Transform[] combine_spreaders;
	public Transform swather_bar;
	public SkinnedMeshRenderer body_smr;
	public SkinnedMeshRenderer interior_smr;
	public SkinnedMeshRenderer wheels_smr;
	public SkinnedMeshRenderer wheels_standard_smr;
	public SkinnedMeshRenderer wheels_duals_smr;
	public MeshRenderer body_mr;
	public Renderer body_lod, wheels_lod, wheels_standard_lod, wheels_duals_lod;
	public Material[] body_mats, lod_mats;
	public Material window_interior, window_exterior, wheels_mat, wheels_lod_mat;
	Material window_interior_instance, window_exterior_instance;
	public int body_mat_index, lod_body_mat_index, window_mat_index, lod_wheel_mat_index;
	public bool get_truck_wheel_mat, hide_wheels_interior, using_narrow_wheels, using_duals, using_tracks;
	public Animation track_animation;
	public TrackAnimator track_animator;
	public SkidSteerWheels SSW;

	public LensFlare[] LF_Beacons;
	public GameObject[] lights;
	public GameObject auger_light;

	/// <summary>
	/// Cleared at the start of every Update and set again only in the driven branch, so they
	/// reflect the current frame only.
	/// </summary>
	public bool show_fold, show_raise, show_activate, show_trailer_attach, show_auger_fold, show_hire_worker;

	public Transform grain_texture;
	public Vector3 grain_max_pos, grain_max_scale;
	Vector3 grain_min_pos, grain_min_scale;

	public ParticleSystem[] exhaust, particle_systems;
	public ParticleSystem fh_PS;
	/// <summary>
	/// Counts down by Time.deltaTime each frame; the particle_systems play while it is positive and
	/// are stopped once it goes below zero. Its value is also sent in SyncVehicleData.
	/// </summary>
	[HideInInspector] public float particle_timer;

	public GameObject[] tow_points;
	/// <summary>
	/// Recomputed near the end of every Update from LC.tp1 and LC.tp2, so any value set elsewhere
	/// lasts only until that point.
	/// </summary>
	public bool is_towed;
	public bool is_attached_trailer;
	public GameObject nearby_trailer, nearby_mud;
	public SpringJoint TrailerJoint;
	public ImplementController attached_to_trailer;

	public bool is_repair_fuel_truck;
	public GameObject truck_toolbox;

	[HideInInspector] public bool auger_out;
	[HideInInspector] public bool open_door;

	/// <summary>
	/// seated becomes true when the entry camera path reaches position 1. getting_out stays true
	/// while the exit path runs back toward 0, and ChangeMeshes uses it to keep the interior
	/// visible during that run.
	/// </summary>
	public bool seated, getting_out;
	/// <summary>
	/// Together these detect a hired worker whose storage has not changed: the difference holds
	/// last frame's storage and the timer adds up the seconds it stayed equal.
	/// </summary>
	float worker_storage_timer;
	int worker_storage_difference;

	public Transform raycast_point;

	public int blade_version;

	public float wheelie_power;

	public bool is_mp_driven;

	/// <summary>
	/// Seconds since the last SyncVehicleData broadcast; only the owner resets it when sending.
	/// </summary>
	private float mpSyncVehicleDataTimer;
	private float mpTransformsSyncTimer;

	/// <summary>
	/// Indexed by the i argument of SyncVehicleMPTransforms; receivers must list the same
	/// transforms in the same order as the sender.
	/// </summary>
	public Transform[] mpTransformsToSync;

	void Awake(){
		if(body_smr){
			// Cached so ChangeMeshes can swap the window slot and Update can set shader floats on
			// the body material; the skinned renderer takes priority when both renderers are set.
			body_mats = body_smr.materials;
		}else if(body_mr){
			body_mats = body_mr.materials;
		}
		if(body_lod){
			lod_mats = body_lod.materials;
		}
		if(wheels_smr){
			wheels_mat = wheels_smr.material;
		}else if( get_truck_wheel_mat){
			// Takes the wheel material from the body renderer's slot lod_wheel_mat_index, so this
			// flag needs body_smr to be assigned.
			wheels_mat = body_smr.materials[lod_wheel_mat_index];
		}
		if(wheels_lod){
			wheels_lod_mat = wheels_lod.material;
		}
		
		// Awake throws if no object carries the "LevelController" tag or it lacks that component.
		LC = GameObject.FindGameObjectWithTag ("LevelController").GetComponent<LevelController> ();
		LODG = gameObject.GetComponent<LODGroup>();
		VP = gameObject.GetComponent<VehicleParent> ();
		// Hands the level controller to VehicleParent here, before its Start runs.
		VP.LC = LC;
		FAI = gameObject.GetComponent<FollowAI> ();
		AIW = gameObject.GetComponent<AIWorker> ();
		DOC = gameObject.GetComponent<DynamicOC> ();
		LoaderControls = gameObject.GetComponent<LoaderController> ();
		GT = gameObject.GetComponentInChildren<GearboxTransmission> ();
		EO = gameObject.GetComponent<EquipmentOptions> ();
	}

	// Use this for initialization
	void Start () {
		//just incase there's no unique ID, only should happen for earlier versions of the trucks, so they will have random IDs that won't be saved. Truck sleep should take care of it
		if(UID == null || UID.Length == 0){
			UID = System.Guid.NewGuid().ToString("N").Substring(0,8).ToUpper();
		}
		
		PV = gameObject.GetComponent<PhotonView> ();
		if(GT != null){
			// Sets the highest selectable gear to the last index of the gears array, e.g. 6 gears
			// give maxGear 5.
			GT.maxGear = GT.gears.Length - 1;
		}
		// Starts with exterior materials and the interior hidden, since nobody is seated yet.
		ChangeMeshes(false);
		flc = Cameras[0].GetComponent<FreeLookCam>();
		// FreeLookCam's Awake is called by hand so the camera is initialised before entry.
		flc.Awake();

		// These types keep their feeder hinge from the prefab, and its starting spring becomes the
		// working copy that the header controls change.
		if(VT == VehicleType.combine){
			HJ = gameObject.GetComponent<HingeJoint>();
			feeder_spring = HJ.spring;
			// The grain mesh's start pose is the empty end of the storage interpolation in Update.
			grain_min_pos = grain_texture.localPosition;
			grain_min_scale =  grain_texture.localScale;
		}
		if(VT == VehicleType.swather){
			HJ = gameObject.GetComponent<HingeJoint>();
			feeder_spring = HJ.spring;
		}
		if(VT == VehicleType.forage_harvester){
			HJ = gameObject.GetComponent<HingeJoint>();
			feeder_spring = HJ.spring;
		}
		// Only articulated_front is checked, so a vehicle that sets it must also set
		// articulated_back.
		if(articulated_front){
			articulated_front_spring = articulated_front.spring;
			articulated_back_spring = articulated_back.spring;
		}
	}

	// Update is called once per frame
	void Update () {


		show_fold = show_raise = show_activate = show_trailer_attach = show_auger_fold = show_hire_worker = false;
		//they hitched it up to the corn and then never unhitched it haha
		if(transform.position.x > 1024 || transform.position.z > 1024 || transform.position.x < 0 || transform.position.z < 0){
			LC.IC.ResetEquipmentHome(this, null);
		}
		if(LC.playing_multiplayer){
			// Scene-owned views skip the rest of Update, including driving, parking and dirt
			// handling.
			if(PV.isSceneView) return;
			mpSyncVehicleDataTimer += Time.deltaTime;
			// The owner sends every 3 seconds, or every second while driven.
			if(mpSyncVehicleDataTimer > 3 || (mpSyncVehicleDataTimer > 1 && is_driving)){
				if(PV.isMine){
					mpSyncVehicleDataTimer = 0;
					// Argument order and types must match SyncVehicleData's parameters; crop_type
					// is sent as a byte and cast back on receipt.
					PV.RPC("SyncVehicleData", PhotonTargets.Others, is_driving || hired_worker, VP.highrange, (byte)crop_type, storage, moisture_level, fuel_level, dirt_level, age, HydraulicA != null && HydraulicA.go_in, feeder_spring.targetPosition, particle_timer);
				}
			}
			if(PV.isMine){
				// The owner's own record of whether anyone drives the vehicle, the same value it
				// sends to others.
				is_mp_driven = is_driving || hired_worker;
				if(is_attached_trailer){
					VP.EnableWheels();
				}
			}else{
				// Remote copies keep wheel physics off and follow the network transform, then
				// reapply the synced feeder spring whenever the hinge's target differs.
				VP.DisableWheels();
				if(HJ != null){
					if(HJ.spring.targetPosition != feeder_spring.targetPosition){
						HJ.spring = feeder_spring;
					}
				}
			}
			if(!PV.isMine && !PhotonNetwork.isMasterClient){
				float dist = Vector3.Distance(transform.position, Camera.main.transform.position);
				// On clients that neither own the vehicle nor are master, it teleports only when
				// over 200 units from the main camera, or over 30 units while DynamicOC is not
				// showing it.
				if(dist > 200 || (dist > 30 && !DOC.currently_showing)){
					PV.teleport_only = true;
				}else{
					PV.teleport_only = false;
				}
			}
			if(!PV.isMine){
				VP.RotateWheelsMultiplayer();
			}
		}
		// Vehicles without a camera path count as seated at once; with one, seated turns true only
		// when the path reaches position 1, which also swaps to interior meshes and frees the look
		// camera.
		if(cam_path){
			if(cam_path.currentPos == 1){
				if(!seated){
					seated = true;
					ChangeMeshes(true);
					cam_path.target = null;
					flc.enabled = true;
				}
			}else{
				seated = false;
			}
		}else{
			seated = true;
		}
		// The exit path runs backward; once it is within 0.03 of the start, the vehicle camera is
		// turned off and the on-foot player returns.
		if(getting_out && cam_path && cam_path.currentPos < 0.03f){
			Cameras[0].SetActive(false);
			LC.Player.SetActive(true);
			getting_out = false;
			ChangeMeshes(false);
		}
		// Parses as (is_driving && seated) || hired_worker, so a hired worker runs this branch
		// with nobody seated.
		if(is_driving && seated || hired_worker){
			// The map is a 4 by 4 grid of field controllers, each 256 units wide. For example, x =
			// 300 and z = 700 give floor(1.17) * 4 + floor(2.73) = 1 * 4 + 2 = index 6.
			FC = LC.FieldControllers[Mathf.FloorToInt(transform.position.x / 1024f * 4) * 4 + Mathf.FloorToInt(transform.position.z/ 1024f * 4)];
			if(FC != null){
				// Vehicles whose GameObject name contains that literal skip the per-wheel field
				// harvesting.
				if(!gameObject.name.Contains("4730")){
					for(int i = 0; i < VP.wheels.Length; i++){
						VP.wheels[i].in_field = FC.WheelHarvest (VP.wheels[i], using_narrow_wheels);
					}
				}
				// Outside any field, FollowAI powers the vehicle only when it is not towed.
				FAI.use_power = true;
			}else{
				FAI.use_power = !is_towed;
			}
			VP.highrange = LC.highrange;
			if(VP.engine != null){
				// Age grows with throttle magnitude: full throttle for one second adds 32.
				age += Mathf.Abs(VP.accelInput * Time.deltaTime * 32);

				// Burn rate scales with rpm over (maxRPM * 1000) and with torque + 0.25 clamped to
				// 0.5..1.5. For example, rpm 1000, maxRPM 2 and torque 0.5 give 0.5 * 0.75 = 0.375
				// times fuel_consumption_rate per second; the result is clamped to
				// 0..max_fuel_level.
				fuel_level = Mathf.Clamp (fuel_level - ((VP.engine.targetDrive.rpm/(VP.engine.maxRPM * 1000) * Mathf.Clamp(VP.engine.targetDrive.torque + 0.25f, 0.5f, 1.5f)) * fuel_consumption_rate * Time.deltaTime), 0, max_fuel_level);
				// An empty tank turns the ignition off, and below 0.5 fuel high range is forced
				// off too.
				VP.engine.ignition = fuel_level > 0;
				if(fuel_level < 0.5f){
					VP.highrange = false;
				}
			}
			// Dirt rises by 0.0006 per second of driving, so a clean vehicle reaches 1 after about
			// 1667 seconds.
			dirt_level += 0.0006f * Time.deltaTime;
			if(body_mats.Length > 0){
				dirt_level = Mathf.Clamp01(dirt_level);
				body_mats[body_mat_index].SetFloat ("_DirtCutoff", dirt_level);
				if(wheels_mat){
					wheels_mat.SetFloat ("_DirtCutoff", dirt_level);
				}
				if(window_interior != null){
					if(body_smr){
						body_smr.materials[window_mat_index].SetFloat ("_DirtCutoff", dirt_level);
					}else if(body_mr){
						body_mr.materials[window_mat_index].SetFloat ("_DirtCutoff", dirt_level);
					}
				}
				// Lights, the body's "_Lights" value and the auger light (only while the auger is
				// out) are on from hour 19 until hour 6.
				if(LC.weather.hourCounter >= 19 || LC.weather.hourCounter < 6){
					body_mats[body_mat_index].SetFloat ("_Lights", 0.75f);
					foreach(GameObject go in lights){
						go.SetActive(true);
					}
					if(auger_light){
						auger_light.SetActive(auger_out);
					}
				}else{
					body_mats[body_mat_index].SetFloat ("_Lights", 0);
					foreach(GameObject go in lights){
						go.SetActive(false);
					}
					if(auger_light){
						auger_light.SetActive(false);
					}
				}
			}
			if(LF_Beacons != null && LF_Beacons.Length > 0){
				for(int i = 0; i < LF_Beacons.Length; i++){
					// AngleSigned returns -180..180 degrees around the up axis, so brightness
					// ranges from about -1.9 to 2.1; a beacon facing the same way as the camera
					// gives 0.1.
					LF_Beacons[i].brightness = 0.1f + (AngleSigned(LF_Beacons[i].transform.forward, Camera.main.transform.forward, Vector3.up) / 90f);
					// Beacons spin at 480 degrees per second.
					LF_Beacons[i].transform.Rotate(0, 480 * Time.deltaTime, 0);
				}
			}
			// Keeps the driven vehicle on its most detailed LOD; the parked branch hands LOD
			// choice back to Unity with ForceLOD(-1).
			if(LODG && LC.current_vehicle == this){
				LODG.ForceLOD(0);
			}
			nearby_implement = null;
			if(hitches.Length > 0){
				// The search runs only while a slot is free: the main hitch, an attached loader,
				// or a forage harvester's front hitch.
				if(connected_implement == null || (loader_attached && LoaderControls.connected_implement == null) || (VT == VehicleType.forage_harvester && fh_connected_implement == null)){
					//hitch stuff
					for(int i = 0; i < hitches.Length; i++){
						foreach(ImplementController IC in LC.Implements){
							// The nearby_implement == null check keeps the first match found. A
							// match must be unconnected, of the same hitch type and within 0.9
							// units of the hitch.
							if(nearby_implement == null && IC.connected_vehicle == null && IC.hitch_type == hitch_types[i] && Vector3.Distance(hitches[i].position, IC.hitch.position) < 0.9f){
								//specific case for if there are multiple hitches on a vehicle and the loader is already connected we don't want the implement attaching to the back hitch.
								if(hitch_types[i] == ImplementController.HitchType.tractor_loader && loader_attached && LoaderControls.connected_implement == null){
									nearby_implement = IC;
								}else if(hitch_types[i] == ImplementController.HitchType.forage_harvester && fh_connected_implement == null){
									nearby_implement = IC;
								}else if(hitch_types[i] != ImplementController.HitchType.tractor_loader && hitch_types[i] != ImplementController.HitchType.forage_harvester){
									nearby_implement = IC;
								}
							}
						}
					}
				}
			}
			if(connected_implement != null && HJ != null){
				for(int i = 0; i < hitches.Length; i++){
					if(hitch_types[i] == ImplementController.HitchType.threept_2 || hitch_types[i] == ImplementController.HitchType.threept_3){
						// Keeps the three-point hinge anchored at the hitch's current position as
						// the hitch moves with the linkage.
						HJ.anchor = transform.InverseTransformPoint(hitches[i].position);
					}
				}
			}
			// Releases the parking brake each driven frame; CheckControllerInputs may then apply a
			// light one.
			VP.SetEbrake(0);
			if(!hired_worker){
				CheckControllerInputs();
			}
			// With a controller, holding the left bumper stops the free-look camera so the stick
			// can be used for other input.
			flc.is_enabled = !LC.IC.using_controller || (LC.IC.using_controller && !InputManager.ActiveDevice.LeftBumper.IsPressed);
			if(VT == VehicleType.combine){
				// Fill fraction example: storage 300 of max_storage 600 puts the grain mesh
				// halfway between its empty and full poses.
				grain_texture.localScale = Vector3.Lerp (grain_min_scale, grain_max_scale, (float)storage / max_storage);
				grain_texture.localPosition = Vector3.Lerp (grain_min_pos, grain_max_pos, (float)storage / max_storage);
			}
			if(articulated_front != null){
				// Articulation follows steering at up to 20 degrees per second toward steerInput *
				// max_articulation, and the back section bends the opposite way.
				cur_articulation = Mathf.MoveTowards (cur_articulation, VP.steerInput * max_articulation, Time.deltaTime * 20);
				articulated_front_spring.targetPosition = cur_articulation;
				articulated_back_spring.targetPosition = cur_articulation * -1;
				articulated_front.spring = articulated_front_spring;
				articulated_back.spring = articulated_back_spring;
				if(CJ != null){
					// CJ's anchor is moved to follow the first hitch, which shifts as the vehicle
					// articulates.
					CJ.anchor = transform.InverseTransformPoint (hitches[0].position);
				}
			}
			// The two spreaders spin at slightly different rates, 720 and 700 degrees per second.
			if(VT == VehicleType.combine && combine_spreaders.Length == 2 && connected_implement != null && connected_implement.is_active){
				combine_spreaders[0].Rotate (Vector3.down, 720 * Time.deltaTime, Space.Self);
				combine_spreaders[1].Rotate (Vector3.down, 700 * Time.deltaTime, Space.Self);
			}
			if(VT == VehicleType.swather && swather_bar != null){
				// The bar's rotation is nine times the header hinge angle.
				swather_bar.localRotation = Quaternion.Euler(HJ.angle * 9, 0,0);
			}
			if(!hired_worker){
				if(VT == VehicleType.combine){
					if(HJ != null){
						show_raise = true;
					}
					if(HydraulicA != null){
						show_auger_fold = true;
					}
				}else if(VT == VehicleType.swather ){
					if(HJ != null){
						show_raise = true;
					}
				}else if(VT == VehicleType.forage_harvester ){
					if(HJ != null){
						show_raise = true;
					}
				}else if(VT == VehicleType.tractor && threept_top_base != null){
					show_raise = true;
					if(connected_implement != null && connected_implement.hitch_type == ImplementController.HitchType.tongue){
						show_raise = false;
					}
				}
				// Attaching to a trailer is offered only when the nearby trailer is not this
				// vehicle's connected implement.
				show_trailer_attach = nearby_trailer != null && (connected_implement == null || connected_implement.gameObject != nearby_trailer);
				if(is_towed){
					FAI.enabled = false;
					FAI.is_towed = true;
				}
				// While riding on a trailer the engine component is disabled.
				if(is_attached_trailer){
					VP.engine.enabled = false;   
				}else{
					VP.engine.enabled = true;
				}
			}
			if(hired_worker || (connected_implement != null && connected_implement.is_hireable) || (fh_connected_implement != null && fh_connected_implement.is_hireable)){
				show_hire_worker = true;
			}
			if(hired_worker && (connected_implement != null || fh_connected_implement != null)){
				VP.highrange = false;
				FAI.pause = false;
				// The worker pauses while anything other than terrain is within 3 units ahead of
				// raycast_point.
				if(Physics.Raycast (raycast_point.position, raycast_point.forward, 3, ~(1 << LayerMask.NameToLayer("terrain")))){
					FAI.pause = true;
					LC.IC.AddMessage (UID + "blocked", "Hired Worker Blocked", 2);
				}
				if(fuel_level <= 0.1f){
					LC.IC.AddMessage (UID + "fuel", "Hired Worker Low Fuel", 2);
				}
				// FollowAI's target name tells this branch apart from the in-field branch.
				if(FAI.target.name.Contains ("GenMid")){//next waypoint is the headlands

					if(VT == VehicleType.combine){
						// Resetting the baseline here means the stall timer in the field branch
						// starts fresh after each headland.
						worker_storage_difference = storage;
						if(storage >= max_storage){
							FAI.pause = true;
							LC.IC.AddMessage (UID + "full", "Hired Worker Storage Full", 2);
						}
						connected_implement.is_active = !FAI.pause;
					}else if(VT != VehicleType.forage_harvester){
						// Implements that carry material (max_storage above 5) stop the worker
						// once empty.
						if(connected_implement.max_storage > 5 && connected_implement.storage <= 0){
							FAI.pause = true;
							LC.IC.AddMessage (UID + "empty", "Hired Worker Storage Empty", 2);
						}

						// On headlands the three-point hydraulics are set to go_in, and the
						// in-field branch sets go_out.
						if(connected_implement.hitch_type == ImplementController.HitchType.threept_2 || connected_implement.hitch_type == ImplementController.HitchType.threept_3){
							if(HydraulicA != null){
								HydraulicA.go_in = true;
								HydraulicA.go_out = false;
							}
						}
						connected_implement.is_active = !FAI.pause;
						connected_implement.raise = false;
						connected_implement.fold = false;
					}
				}else{//we're in the main field
					if(VT == VehicleType.combine){
						if(storage >= max_storage){
							FAI.pause = true;
							LC.IC.AddMessage (UID + "full", "Hired Worker Storage Full", 2);
						}
						// A header above -2 is lowered to header_angle_down.
						if(HJ != null && feeder_spring.targetPosition > -2){
							feeder_spring.targetPosition = header_angle_down;
							HJ.spring = feeder_spring;
						}

						// The stall timer runs only when the worker is moving, storage has not
						// changed since last frame, the auger is in and CheckPauseWorker reports
						// true. After 10 seconds of that the worker pauses.
						if(!FAI.pause && worker_storage_difference == storage && !auger_out && CheckPauseWorker()){
							worker_storage_timer += Time.deltaTime;
						}else{
							worker_storage_timer = 0;
						}

						if(worker_storage_timer > 10){
							FAI.pause = true;
							LC.IC.AddMessage (UID + "paused", "Hired Worker Paused", 2);
						}
						worker_storage_difference = storage;
						connected_implement.is_active = !FAI.pause;
					}else if(VT == VehicleType.forage_harvester){
						// A forage harvester pauses without a linked forage wagon, or when that
						// wagon is full.
						if(fh_connected_implement.forage_wagon == null){
							FAI.pause = true;
							LC.IC.AddMessage (UID + "NFW", "No Forage Wagon", 2);
						}else if(fh_connected_implement.forage_wagon.storage >= fh_connected_implement.forage_wagon.max_storage){
							FAI.pause = true;
							LC.IC.AddMessage (UID + "full", "Hired Worker Storage Full", 2);
						}
						if(HJ != null && feeder_spring.targetPosition > -2){
							feeder_spring.targetPosition = -4f;
							HJ.spring = feeder_spring;
						}
					}else if(VT == VehicleType.swather){
						// The swather header is raised to 0 whenever it sits below -2.
						if(HJ != null && feeder_spring.targetPosition < -2){
							feeder_spring.targetPosition = 0;
							HJ.spring = feeder_spring;
						}
					}else{
						// Only planters and fertiliser spreaders get the empty check and the
						// 10-second stall check on the implement's own storage.
						if(connected_implement.equipment_type == ImplementController.EquipmentType.planter || connected_implement.equipment_type == ImplementController.EquipmentType.fert_spreader){
							if(connected_implement.max_storage > 5 && connected_implement.storage <= 0){
								FAI.pause = true;
								LC.IC.AddMessage (UID + "empty", "Hired Worker Storage Empty", 2);
							}

							if(!FAI.pause && worker_storage_difference == connected_implement.storage && CheckPauseWorker()){
								worker_storage_timer += Time.deltaTime;
							}else{
								worker_storage_timer = 0;
							}

							if(worker_storage_timer > 10 && connected_implement.max_storage > 0){
								FAI.pause = true;
								LC.IC.AddMessage (UID + "paused", "Hired Worker Paused", 2);
							}
							worker_storage_difference = connected_implement.storage;
						}
						if(connected_implement.hitch_type == ImplementController.HitchType.threept_2 || connected_implement.hitch_type == ImplementController.HitchType.threept_3){
							if(HydraulicA != null){
								HydraulicA.go_in = false;
								HydraulicA.go_out = true;
							}
						}
						connected_implement.is_active = !FAI.pause;
						// In the field, implements are set active unless paused, with raise true
						// and fold false.
						connected_implement.raise = true;
						connected_implement.fold = false;
					}
					
				}
				if(!FAI.pause){
					// Wages are 100/60 per second, i.e. 100 per minute, charged only while the
					// worker is not paused.
					LC.SubtractMoney (100f/60 * Time.deltaTime);
				}
				// Reaching the end of the waypoints dismisses the worker, which clears
				// hired_worker and deactivates the implements.
				if(FAI.reached_end){
					DismissWorker();
					LC.IC.AddMessage (UID + "done", "Hired Worker Finished", 5);
				}
			}
			if(particle_systems.Length > 0){
				for(int i = 0; i < particle_systems.Length; i++){
					// Systems start while particle_timer is positive; stopping them is done
					// outside this branch, so it also happens when parked.
					if(particle_timer > 0 && !particle_systems[i].isPlaying){
						particle_systems[i].Play();
					}
				}
			}
			if(exhaust.Length > 0){
				for(int i = 0; i < exhaust.Length; i++){
					if(exhaust[i].isPlaying){
						// Exhaust follows the torque of the first output drive. For example,
						// torque 0.5 gives emission 50, alpha 0.5 and start speed 1.5; emission is
						// clamped to 15..100 and alpha to 0.4..1.
						exhaust[i].emissionRate = Mathf.Clamp (100 * VP.engine.outputDrives[0].torque, 15, 100);
						exhaust[i].startColor = new Color (exhaust[i].startColor.r, exhaust[i].startColor.g, exhaust[i].startColor.b, Mathf.Clamp (VP.engine.outputDrives[0].torque, 0.4f, 1f));
						exhaust[i].startSpeed = 1 + VP.engine.outputDrives[0].torque;
					}else{
						exhaust[i].Play();
					}
				}
			}
			// With no front implement, all three combine_spreaders entries rotate at 10 degrees
			// per second to fixed rest poses, so a forage harvester needs at least three of them.
			if(VT == VehicleType.forage_harvester && fh_connected_implement == null){
				//not connected, pull stuff up
				combine_spreaders[0].localRotation = Quaternion.RotateTowards(combine_spreaders[0].localRotation, Quaternion.Euler(0, 180, 0), Time.deltaTime * 10);
				combine_spreaders[1].localRotation = Quaternion.RotateTowards(combine_spreaders[1].localRotation, Quaternion.identity, Time.deltaTime * 10);
				combine_spreaders[2].localRotation = Quaternion.RotateTowards(combine_spreaders[2].localRotation, Quaternion.Euler(60.556f, 0, 0), Time.deltaTime * 10);
			}
		}else{//not being driven, just sit here
			// The parked branch does nothing while a hired worker holds the vehicle.
			if(!hired_worker){
				if(VP.engine != null){
					VP.engine.ignition = false;
				}
				if(body_mats.Length > 0){
					body_mats[body_mat_index].SetFloat ("_Lights", 0);
				}
				foreach(GameObject go in lights){
					go.SetActive(false);
				}
				if(auger_light){
					auger_light.SetActive(false);
				}
				if(LODG){
					LODG.ForceLOD(-1);
				}
				// A towed vehicle is unbraked with wheels enabled so it can roll; otherwise the
				// parking brake is fully on.
				if(is_towed){
					VP.SetEbrake(0);
					VP.EnableWheels();
				}else{
					VP.SetEbrake(1);
					if(LC.is_driving && LC.current_vehicle != null){
						// Parked vehicles more than 15 units from the driven vehicle (or from the
						// player on foot) get their wheels disabled, except when riding a trailer.
						if(!is_attached_trailer && Vector3.Distance (transform.position,LC.current_vehicle.transform.position) > 15){
							VP.DisableWheels();
						}else{
							// Master-owned vehicles reset their physics when EnableWheels returns
							// true.
							if(PhotonNetwork.isMasterClient && PV.isMine && VP.EnableWheels()){
								ResetVehiclePhysics();
							}
							if(window_interior != null){
								if(body_smr){
									body_smr.materials[window_mat_index].SetFloat ("_DirtCutoff", dirt_level);
								}else if(body_mr){
									body_mr.materials[window_mat_index].SetFloat ("_DirtCutoff", dirt_level);
								}
							}
						}
					}else if(!LC.is_driving){
						if(!is_attached_trailer && Vector3.Distance (transform.position, LC.Player.transform.position) > 15){
							VP.DisableWheels();
						}else{
							if(PhotonNetwork.isMasterClient && PV.isMine && VP.EnableWheels()){
								ResetVehiclePhysics();
							}
							if(window_interior != null){
								if(body_smr){
									body_smr.materials[window_mat_index].SetFloat ("_DirtCutoff", dirt_level);
								}else if(body_mr){
									body_mr.materials[window_mat_index].SetFloat ("_DirtCutoff", dirt_level);
								}
							}
						}
					}
				}
				if(exhaust.Length > 0){
					for(int i = 0; i < exhaust.Length; i++){
						if(exhaust[i].isPlaying){
							exhaust[i].Stop();
						}
					}
				}
				// A towed vehicle lets FollowAI drive it, in reverse when this vehicle's first tow
				// point is one of the two active tow points.
				if(is_towed){
					FAI.enabled = true;
					FAI.is_towed = true;
					if(LC.tp1 == tow_points[0] || LC.tp2 == tow_points[0]){
						FAI.reverse = true;
					}else{
						FAI.reverse = false;
					}
				}else{
					FAI.enabled = false;
					FAI.is_towed = false;
				}
				show_trailer_attach = false;
			}
		}
		// Recomputed every frame: any of this vehicle's tow points equal to LC.tp1 or LC.tp2 marks
		// it towed, and both must be set.
		is_towed = false; //trailer dealio. trailer will reset it, towing vehicle and trailer will both enable it.
		foreach(GameObject go in tow_points){//reset towed state outside of trailer loop so that two trailers wont collide
			if(LC.tp1 != null && LC.tp2 != null){
				if(go == LC.tp1 || go == LC.tp2){
					is_towed = true;
				}
			}
		}
		if(is_towed && LODG){
			LODG.ForceLOD(0);
		}
		// A hired combine pushes the auger out once storage passes 90% of max_storage; e.g. 540 of
		// 600 is not enough but 541 is. The hydraulics then follow auger_out.
		if(hired_worker && VT == VehicleType.combine){
			if(storage > 0.9f * max_storage){
				auger_out = true;
			}
			if(HydraulicA != null){
				if(auger_out){
					HydraulicA.go_in = false;
					HydraulicA.go_out = true;
				}else{
					HydraulicA.go_in = true;
					HydraulicA.go_out = false;
				}
			}
		}
		if(door_model != null){
			if(open_door){
				// Each frame eases the door 3 * deltaTime of the remaining way toward the target,
				// so it slows as it closes in.
				door_model.localRotation = Quaternion.Lerp (door_model.localRotation, Quaternion.Euler (door_opened), 3 * Time.deltaTime);
			}else{
				door_model.localRotation = Quaternion.Lerp (door_model.localRotation, Quaternion.Euler (door_closed), 3 * Time.deltaTime);
			}
		}
		particle_timer -= Time.deltaTime;
		if(particle_systems.Length > 0){
			for(int i = 0; i < particle_systems.Length; i++){
				if(particle_timer < 0 && particle_systems[i].isPlaying){
					particle_systems[i].Stop();
				}
			}
		}
		// Dirt is pushed to the shaders on every frame as well, so synced or parked values still
		// show.
		if(body_mats.Length > 0){
			dirt_level = Mathf.Clamp01(dirt_level);
			body_mats[body_mat_index].SetFloat ("_DirtCutoff", dirt_level);
			if(wheels_mat){
				wheels_mat.SetFloat ("_DirtCutoff", dirt_level);
			}
			if(window_interior != null){
				if(body_smr){
					body_smr.materials[window_mat_index].SetFloat ("_DirtCutoff", dirt_level);
				}else if(body_mr){
					body_mr.materials[window_mat_index].SetFloat ("_DirtCutoff", dirt_level);
				}
			}
		}
		// Exceptions from the terrain pass are discarded and the rest of the frame runs.
		try{
			WheelsTerrain();
		}catch{
			
		}
		// After a tongue-style connection the anchor was auto-configured; this turns that off and
		// moves it toward the exact hitch point at 0.25 units per second.
		if(connected_implement != null && CJ != null && !object.Equals(CJ.connectedAnchor, connected_anchor_pos)){
			CJ.autoConfigureConnectedAnchor = false;
			CJ.connectedAnchor = Vector3.MoveTowards(CJ.connectedAnchor, connected_anchor_pos, Time.deltaTime * 0.25f);
		}
	}
	/// <summary>
	/// Once storage is empty, the crop type and moisture are cleared.
	/// </summary>
	void LateUpdate(){
		if(storage <= 0 && crop_type != FieldController.CropType.none){
			crop_type = FieldController.CropType.none;
			moisture_level = 0;
		}
	}
	void CheckControllerInputs(){
		VP.SetAccel (CrossPlatformInputManager.GetAxis("Throttle"));
		VP.SetBrake (CrossPlatformInputManager.GetAxis("Brake"));
		VP.SetSteer (CrossPlatformInputManager.GetAxis("Steering"));
		// With neither pedal above 0.05, a light 0.005 parking brake is applied.
		if(CrossPlatformInputManager.GetAxis("Throttle") < 0.05f && CrossPlatformInputManager.GetAxis("Brake") < 0.05f ){
			VP.SetEbrake (0.005f); 
		}
	}

	/// <summary>
	/// Entry from on foot: the camera starts at the player's eye point and plays cam_path into the
	/// seat. Update finishes the entry when the path reaches 1, and vehicles without a path use the
	/// instant EnterVehicle.
	/// </summary>
	public void EnterVehicleFoot(){
		ResetVehiclePhysics();
		if(LC.playing_multiplayer){
			// Takes ownership of the vehicle and every attached implement so this client's physics
			// drives them.
			PV.TransferOwnership(PhotonNetwork.player.ID);
			if(connected_implement != null){
				connected_implement.PV.TransferOwnership(PhotonNetwork.player.ID);
			}
			if(fh_connected_implement != null){
				fh_connected_implement.PV.TransferOwnership(PhotonNetwork.player.ID);
			}
			if(loader_attached && LoaderControls.connected_implement != null){
				LoaderControls.connected_implement.PV.TransferOwnership(PhotonNetwork.player);
			}
		}
		if(cam_path){
			getting_out = false;
			Cameras[0].transform.position = LC.PlayerCamera.transform.position;
			Cameras[0].transform.rotation = Quaternion.Euler (LC.PlayerCamera.transform.eulerAngles.x, LC.Player.transform.eulerAngles.y, 0);
			ForceInsideView ();
			flc.enabled = false;
			// Waypoint 0 is stored in vehicle-local space, so the path starts where the player's
			// camera was.
			cam_path.waypoints[0].position = transform.InverseTransformPoint(Cameras[0].transform.position);
			cam_path.waypoints[0].lookAt = null;
			cam_path.waypoints[0].rotation = Cameras[0].transform.rotation.eulerAngles;
			cam_path.target = Cameras[0].transform;
			// A positive bias plays the path forward; ExitVehicleFoot makes it negative.
			cam_path.velocityBias = Mathf.Abs (cam_path.velocityBias);
			cam_path.Rewind();
			cam_path.Play();
			// DynamicOC is made to show everything and then disabled, so no part of the vehicle is
			// hidden while inside.
			DOC.ShowAll();
			DOC.enabled = false;
			if(DOC.LOSMC){
				DOC.LOSMC.ExcludeFromManager = true;
			}
			if(LF_Beacons != null && LF_Beacons.Length > 0){
				for(int i = 0; i < LF_Beacons.Length; i++){
					LF_Beacons[i].enabled = true;
				}
			}
			VP.EnableWheels();
		}else{
			EnterVehicle();
		}
	}
	/// <summary>
	/// Instant entry: the camera is placed at the last waypoint and currentPos set to 1, so the
	/// next Update sees the path complete and marks the vehicle seated.
	/// </summary>
	public void EnterVehicle(){
		ResetVehiclePhysics();
		if(LC.playing_multiplayer){
			PV.TransferOwnership(PhotonNetwork.player);
			if(connected_implement != null){
				connected_implement.PV.TransferOwnership(PhotonNetwork.player);
			}
			if(fh_connected_implement != null){
				fh_connected_implement.PV.TransferOwnership(PhotonNetwork.player);
			}
			if(loader_attached && LoaderControls.connected_implement != null){
				LoaderControls.connected_implement.PV.TransferOwnership(PhotonNetwork.player);
			}
		}
		// The panel shows while that pref is 0 and the vehicle's only hitch is a sled hitch.
		if(PlayerPrefs.GetInt ("PUSA2_AD", 0) == 0 && hitches.Length == 1 && hitch_types[0] == ImplementController.HitchType.sled_hitch){
			LC.IC.pusa2_ad_panel.SetActive (true);
		}
		ForceInsideView ();
		if(cam_path){
			cam_path.currentPos = 1;
			Cameras[0].transform.localPosition = cam_path.waypoints[cam_path.waypoints.Length - 1].position;
			Cameras[0].transform.localRotation = Quaternion.Euler (cam_path.waypoints[cam_path.waypoints.Length - 1].rotation);
		}
		DOC.ShowAll();
		DOC.enabled = false;
		if(DOC.LOSMC){
			DOC.LOSMC.ExcludeFromManager = true;
		}
		if(LF_Beacons != null && LF_Beacons.Length > 0){
			for(int i = 0; i < LF_Beacons.Length; i++){
				LF_Beacons[i].enabled = true;
			}
		}
		VP.EnableWheels();
	}
	/// <summary>
	/// Exit on foot: ownership goes to the master client, and the path plays backward from 0.99.
	/// Update hands control back to the player when it drops below 0.03.
	/// </summary>
	public void ExitVehicleFoot(){
		if(LC.playing_multiplayer){
			PV.TransferOwnership(PhotonNetwork.masterClient);
			if(connected_implement != null){
				connected_implement.PV.TransferOwnership(PhotonNetwork.masterClient);
			}
			if(fh_connected_implement != null){
				fh_connected_implement.PV.TransferOwnership(PhotonNetwork.masterClient);
			}
			if(loader_attached && LoaderControls.connected_implement != null){
				LoaderControls.connected_implement.PV.TransferOwnership(PhotonNetwork.masterClient);
			}
		}
		if(!hired_worker){//if we're hired out, we need to keep the connected implement alive.
			if(connected_implement != null){
				connected_implement.is_active = false;
			}
			if(fh_connected_implement != null){
				fh_connected_implement.is_active = false;
			}
		}
		if(cam_path){
			ForceInsideView ();
			getting_out = true;
			flc.enabled = false;
			// The path ends at the player camera's current position, expressed in vehicle-local
			// space.
			cam_path.waypoints[0].position = transform.InverseTransformPoint(LC.PlayerCamera.transform.position);
			cam_path.waypoints[0].lookAt = cam_path.waypoints[1].lookAt;
			cam_path.target = Cameras[0].transform;
			cam_path.velocityBias = Mathf.Abs (cam_path.velocityBias) * -1f;
			cam_path.currentPos = 0.99f;
			cam_path.Play();
			DOC.enabled = true;
			if(DOC.LOSMC){
				DOC.LOSMC.ExcludeFromManager = false;
			}
			ChangeMeshes(false);
			if(LF_Beacons != null && LF_Beacons.Length > 0){
				for(int i = 0; i < LF_Beacons.Length; i++){
					LF_Beacons[i].enabled = false;
				}
			}
			VP.EnableWheels();
		}else{
			ExitVehicle();
		}
	}
	/// <summary>
	/// Instant exit: all vehicle cameras are turned off and the player is reactivated at once.
	/// </summary>
	public void ExitVehicle(){
		if(LC.playing_multiplayer){
			PV.TransferOwnership(PhotonNetwork.masterClient.ID);
			if(connected_implement != null){
				connected_implement.PV.TransferOwnership(PhotonNetwork.masterClient.ID);
			}
			if(fh_connected_implement != null){
				fh_connected_implement.PV.TransferOwnership(PhotonNetwork.masterClient.ID);
			}
			if(loader_attached && LoaderControls.connected_implement != null){
				LoaderControls.connected_implement.PV.TransferOwnership(PhotonNetwork.masterClient);
			}
		}
		if(!hired_worker){//if we're hired out, we need to keep the connected implement alive.
			if(connected_implement != null){
				connected_implement.is_active = false;
			}
			if(fh_connected_implement != null){
				fh_connected_implement.is_active = false;
			}
		}
		foreach(GameObject go in Cameras){
			go.SetActive(false);
		}
		DOC.enabled = true;
		if(DOC.LOSMC){
			DOC.LOSMC.ExcludeFromManager = false;
		}
		ChangeMeshes(false);
		if(LF_Beacons != null && LF_Beacons.Length > 0){
			for(int i = 0; i < LF_Beacons.Length; i++){
				LF_Beacons[i].enabled = false;
			}
		}
		LC.Player.SetActive(true);
	}

	//makes it so the physics dont go crazy on the player, who has their velocities set to zero when entering the vehicle.
	private void ResetVehiclePhysics(){
		// Skipped for hired workers so entering does not disturb a vehicle under AI control.
		if(hired_worker) return;
		VP.EnableWheels();
		//had to add this so entering the vehicle, then after only a sec or less driving it into the water, won't instanly jump the player up/down much like what happens when you reset the truck.
		VP.rb.velocity = Vector3.zero;
		VP.rb.angularVelocity = Vector3.zero;
        // Moves VP.norm to the vehicle's position before the wheels are teleported.
        VP.norm.transform.position = transform.position;
		VP.WheelsTeleport();
	}
	
	/// <summary>
	/// Joins an implement using the last hitch whose type matches it; with no match index stays 0.
	/// The vehicle is first shifted horizontally so the two hitch points line up, then a joint
	/// fitting the hitch type is added.
	/// </summary>
	public void ConnectImplement(ImplementController implement, bool mp_sync){
		if(hitches.Length == 0) return;
		// Only a call with mp_sync false takes ownership and tells other clients; passing true
		// applies the connection locally without sending again.
		if(LC.playing_multiplayer && !mp_sync){
			implement.PV.TransferOwnership(PhotonNetwork.player);
			LC.MC.photonView.RPC("ConnectImplementMultiplayer", PhotonTargets.Others, PV.viewID, implement.PV.viewID);
		}
		// Both bodies are kinematic while they are moved and jointed; DisableKinematic releases
		// them 0.25 seconds later.
		gameObject.GetComponent<Rigidbody>().isKinematic = true;
		implement.transform.root.gameObject.GetComponent<Rigidbody>().isKinematic = true;
		int index = 0;
		// Later matches overwrite earlier ones, so the last hitch of the implement's type is used.
		for(int i = 0; i < hitches.Length; i++){
			if(hitch_types[i] == implement.hitch_type){
				index = i;
			}
		}
		Transform hitch = hitches[index];
		
		if(hitch_types[index] == ImplementController.HitchType.tongue || hitch_types[index] == ImplementController.HitchType.semi || hitch_types[index] == ImplementController.HitchType.gooseneck || hitch_types[index] == ImplementController.HitchType.sled_hitch){
			CJ = gameObject.AddComponent<ConfigurableJoint>();
			CJ.anchor = transform.InverseTransformPoint (hitch.position);
			// With auto-configuration on, the engine picks the connected anchor; Update later
			// moves it to connected_anchor_pos.
			CJ.autoConfigureConnectedAnchor = true;
			connected_anchor_pos = implement.attachment_rb.transform.InverseTransformPoint (implement.hitch.position);
			CJ.connectedBody = implement.attachment_rb;
			CJ.enableCollision = true;
			CJ.xMotion = ConfigurableJointMotion.Limited;
			CJ.yMotion = ConfigurableJointMotion.Limited;
			CJ.zMotion = ConfigurableJointMotion.Limited;
			CJ.angularXMotion = ConfigurableJointMotion.Free;
			CJ.angularYMotion = ConfigurableJointMotion.Free;
			// Linear axes are limited (no limit values set) and pitch and yaw are free; roll is
			// limited to 10 degrees.
			CJ.angularZMotion = ConfigurableJointMotion.Limited;
			SoftJointLimit sjl;
			sjl = new SoftJointLimit();
			sjl.limit = 10;
			CJ.angularZLimit = sjl;
		}else if(hitch_types[index] == ImplementController.HitchType.threept_2){
			// The vehicle moves by the x/z gap between its hitch and the implement's, leaving
			// height alone.
			gameObject.GetComponent<Rigidbody>().MovePosition(transform.position - new Vector3(hitch.position.x - implement.hitch.position.x, 0, hitch.position.z - implement.hitch.position.z));
			HJ = gameObject.AddComponent<HingeJoint>();
			HJ.anchor = hitch.localPosition;
			HJ.autoConfigureConnectedAnchor = false;
			HJ.connectedAnchor = implement.attachment_rb.transform.InverseTransformPoint (implement.hitch.position);
			HJ.connectedBody = implement.attachment_rb;
		}else if(hitch_types[index] == ImplementController.HitchType.threept_3){
			gameObject.GetComponent<Rigidbody>().MovePosition(transform.position - new Vector3(hitch.position.x - implement.hitch.position.x, 0, hitch.position.z - implement.hitch.position.z));

			// The arms are forced out before the implement is placed under the hitch and both
			// hinges are built.
			HydraulicA.ForceOut();
			implement.transform.rotation = transform.rotation;
			implement.transform.position += new Vector3(hitch.position.x - implement.hitch.position.x, hitch.position.y - implement.hitch.position.y, hitch.position.z - implement.hitch.position.z);
			HJ = gameObject.AddComponent<HingeJoint>();
			HJ.anchor = hitch.localPosition;
			HJ.autoConfigureConnectedAnchor = false;
			HJ.connectedAnchor = implement.attachment_rb.transform.InverseTransformPoint (implement.hitch.position);
			HJ.connectedBody = implement.attachment_rb;
			// The top link is aimed at the implement's top point and its end placed there, then a
			// second hinge ties it to the implement.
			threept_top_base.rotation = Quaternion.LookRotation (threept_top_base.position - implement.threept_top.position);
			threept_top_end.position = implement.threept_top.position;
			HJ2 = threept_top_base.gameObject.AddComponent<HingeJoint>();
			HJ2.anchor = threept_top_base.InverseTransformPoint(threept_top_end.position);
			HJ2.autoConfigureConnectedAnchor = false;
			HJ2.connectedAnchor = implement.attachment_rb.transform.InverseTransformPoint (implement.threept_top.position);
			HJ2.connectedBody = implement.attachment_rb;
		}else if(hitch_types[index] == ImplementController.HitchType.header){
			gameObject.GetComponent<Rigidbody>().MovePosition(transform.position - new Vector3(hitch.position.x - implement.hitch.position.x, 0, hitch.position.z - implement.hitch.position.z));
			implement.transform.rotation = hitch.rotation;
			implement.transform.position += new Vector3(hitch.position.x - implement.hitch.position.x, hitch.position.y - implement.hitch.position.y, hitch.position.z - implement.hitch.position.z);
			FJ = Feeder.gameObject.AddComponent<FixedJoint>();
			FJ.connectedBody = implement.attachment_rb;
			// With an implement mass above 2.1 on a vehicle below 7.5, the Feeder gets drag 90;
			// DisconnectImplement restores 0.2.
			if(FJ.connectedBody.mass > 2.1f && gameObject.GetComponent<Rigidbody>().mass < 7.5f){
				Feeder.drag = 90f;
			}
		}else if(hitch_types[index] == ImplementController.HitchType.forage_harvester){
			gameObject.GetComponent<Rigidbody>().MovePosition(transform.position - new Vector3(hitch.position.x - implement.hitch.position.x, 0, hitch.position.z - implement.hitch.position.z));
			implement.transform.rotation = hitch.rotation;
			implement.transform.position += new Vector3(hitch.position.x - implement.hitch.position.x, hitch.position.y - implement.hitch.position.y, hitch.position.z - implement.hitch.position.z);
			FJ = Feeder.gameObject.AddComponent<FixedJoint>();
			FJ.connectedBody = implement.attachment_rb;
		}else if(hitch_types[index] == ImplementController.HitchType.belly_hitch){
			gameObject.GetComponent<Rigidbody>().MovePosition(transform.position - new Vector3(hitch.position.x - implement.hitch.position.x, 0, hitch.position.z - implement.hitch.position.z));
			implement.transform.rotation = hitch.rotation;
			implement.transform.position += new Vector3(hitch.position.x - implement.hitch.position.x, hitch.position.y - implement.hitch.position.y, hitch.position.z - implement.hitch.position.z);
			FJ2 = gameObject.AddComponent<FixedJoint>();
			FJ2.connectedBody = implement.attachment_rb;
		}else if(hitch_types[index] == ImplementController.HitchType.skidsteer || hitch_types[index] == ImplementController.HitchType.wheel_loader){
			gameObject.GetComponent<Rigidbody>().MovePosition(transform.position - new Vector3(hitch.position.x - implement.hitch.position.x, 0, hitch.position.z - implement.hitch.position.z));
			// The Feeder is zeroed before the implement's yaw and roll are matched. It is then
			// tilted to the implement hitch's x angle, the loader's start bucket angle.
			Feeder.transform.localRotation = Quaternion.identity;
			implement.transform.rotation = Quaternion.Euler (0, hitch.rotation.eulerAngles.y, hitch.rotation.eulerAngles.z);
			Feeder.transform.localRotation = Quaternion.Euler (implement.hitch.localEulerAngles.x, 0, 0);
			LoaderControls.bucket_angle = implement.hitch.localEulerAngles.x;
			implement.transform.position += new Vector3(hitch.position.x - implement.hitch.position.x, hitch.position.y - implement.hitch.position.y, hitch.position.z - implement.hitch.position.z);
			FJ = Feeder.gameObject.AddComponent<FixedJoint>();
			FJ.connectedBody = implement.attachment_rb;
		}else if(hitch_types[index] == ImplementController.HitchType.tractor_loader){
			gameObject.GetComponent<Rigidbody>().MovePosition(transform.position - new Vector3(hitch.position.x - implement.hitch.position.x, 0, hitch.position.z - implement.hitch.position.z));
			// Loader implements are scaled by loader_scale; disconnecting resets the scale to one.
			implement.transform.localScale = Vector3.one * LoaderControls.loader_scale;
			Feeder.transform.localRotation = Quaternion.identity;
			implement.transform.rotation = Quaternion.Euler (0, hitch.rotation.eulerAngles.y, hitch.rotation.eulerAngles.z);
			// The loader Feeder gets an extra 13 degrees over the implement hitch's x angle.
			Feeder.transform.localRotation = Quaternion.Euler (implement.hitch.localEulerAngles.x + 13, 0, 0);
			LoaderControls.bucket_angle = implement.hitch.localEulerAngles.x;
			implement.transform.position += new Vector3(hitch.position.x - implement.hitch.position.x, hitch.position.y - implement.hitch.position.y, hitch.position.z - implement.hitch.position.z);
			FJ = Feeder.gameObject.AddComponent<FixedJoint>();
			FJ.connectedBody = implement.attachment_rb;
			HayEquipmentController HE = implement.GetComponent<HayEquipmentController>();
			if(HE != null && HE.hay_equipment_type == HayEquipmentController.HayEquipmentType.loader_grapple){
				HE.FixGrappleScale();
			}
		}else if(hitch_types[index] == ImplementController.HitchType.snow_plow_large_hitch || hitch_types[index] == ImplementController.HitchType.snow_plow_small_hitch || hitch_types[index] == ImplementController.HitchType.snow_plow_truck_hitch){
			gameObject.GetComponent<Rigidbody>().MovePosition(transform.position - new Vector3(hitch.position.x - implement.hitch.position.x, 0, hitch.position.z - implement.hitch.position.z));
			implement.transform.rotation = hitch.rotation;
			implement.transform.position += new Vector3(hitch.position.x - implement.hitch.position.x, hitch.position.y - implement.hitch.position.y, hitch.position.z - implement.hitch.position.z);
			if(articulated_front != null){
				FJ2 = articulated_front.gameObject.AddComponent<FixedJoint>();
			}else{
				FJ2 = gameObject.AddComponent<FixedJoint>();
			}
			FJ2.connectedBody = implement.attachment_rb;
		}
		// Loader, forage harvester and all other implements each go into their own slot, so a
		// vehicle can hold one of each.
		if(hitch_types[index] == ImplementController.HitchType.tractor_loader){
			implement.connected_vehicle = this;
			implement.is_connected = true;
			LoaderControls.connected_implement = implement;
		}else if(hitch_types[index] == ImplementController.HitchType.forage_harvester){
			implement.connected_vehicle = this;
			implement.is_connected = true;
			fh_connected_implement = implement;
		}else{
			implement.connected_vehicle = this;
			implement.is_connected = true;
			connected_implement = implement;
		}
		if(implement.GetComponent<BucketController>() != null){
			implement.GetComponent<BucketController>().bucket_rb = gameObject.GetComponent<Rigidbody>();
		}
		// Starts the delayed release of the kinematic flags set above.
		StartCoroutine(DisableKinematic());
	}
	/// <summary>
	/// After 0.25 seconds, turns kinematic off for the vehicle and every connected implement and
	/// resets the implements' physics. Three-point tractors then raise their hydraulics (go_in).
	/// </summary>
	IEnumerator DisableKinematic(){
		yield return new WaitForSeconds(0.25f);
		gameObject.GetComponent<Rigidbody>().isKinematic = false;
		if(connected_implement != null){
			connected_implement.gameObject.GetComponent<Rigidbody>().isKinematic = false;
			connected_implement.ResetVehiclePhysics();
		}
		if(fh_connected_implement != null){
			fh_connected_implement.gameObject.GetComponent<Rigidbody>().isKinematic = false;
			fh_connected_implement.ResetVehiclePhysics();
		}
		if(LoaderControls != null && LoaderControls.connected_implement != null){
			LoaderControls.connected_implement.gameObject.GetComponent<Rigidbody>().isKinematic = false;
		}

		if(threept_top_base != null && HydraulicA != null){
			HydraulicA.go_in = true;
			HydraulicA.go_out = false;
		}
	}
	/// <summary>
	/// Detaches one implement per call, in order: the loader's, but only when nothing else is
	/// connected or nearby; then the main slot; then the forage harvester slot.
	/// </summary>
	public void DisconnectImplement(bool mp_sync){
		if(hitches.Length == 0) return;
		// Requiring nearby_implement == null means the loader implement is not dropped while
		// another implement is near a hitch.
		if(loader_attached && LoaderControls.connected_implement != null && connected_implement == null && nearby_implement == null){
			if(LC.playing_multiplayer && !mp_sync){
				LoaderControls.connected_implement.PV.TransferOwnership(PhotonNetwork.masterClient);
				LC.MC.photonView.RPC("DisconnectImplementMultiplayer", PhotonTargets.Others, PV.viewID);
			}
			Destroy(FJ);
			LoaderControls.connected_implement.transform.localScale = Vector3.one;
			HayEquipmentController HE = LoaderControls.connected_implement.GetComponent<HayEquipmentController>();
			if(HE != null && HE.hay_equipment_type == HayEquipmentController.HayEquipmentType.loader_grapple){
				HE.FixGrappleScale();
			}
			LoaderControls.connected_implement.connected_vehicle = null;
			LoaderControls.connected_implement.is_connected = false;
			LoaderControls.connected_implement = null;
		}else if(connected_implement != null){
			if(LC.playing_multiplayer && !mp_sync){
				connected_implement.PV.TransferOwnership(PhotonNetwork.masterClient);
				LC.MC.photonView.RPC("DisconnectImplementMultiplayer", PhotonTargets.Others, PV.viewID);
			}
			if(hired_worker){
				DismissWorker();
			}
			Destroy(CJ);
			Destroy(FJ2);
			// On combines, swathers and forage harvesters HJ is the feeder hinge from Start, so it
			// is kept.
			if(VT != VehicleType.swather && VT != VehicleType.combine && VT != VehicleType.forage_harvester){
				Destroy(HJ);
				Destroy(HJ2);
			}
			// FJ is kept while a loader is attached to a non-loader-type vehicle, since it then
			// holds the loader's implement.
			if(!loader_attached || (loader_attached && (hitch_types[0] == ImplementController.HitchType.skidsteer || hitch_types[0] == ImplementController.HitchType.wheel_loader))){
				if(VT != VehicleType.forage_harvester){
					Destroy(FJ);
				}
			}
			
			connected_implement.connected_vehicle = null;
			connected_implement.is_connected = false;
			connected_implement = null;
		}else if(fh_connected_implement != null){
			if(LC.playing_multiplayer && !mp_sync){
				fh_connected_implement.PV.TransferOwnership(PhotonNetwork.masterClient);
				LC.MC.photonView.RPC("DisconnectImplementMultiplayer", PhotonTargets.Others, PV.viewID);
			}
			if(hired_worker){
				DismissWorker();
			}
			Destroy(CJ);
			Destroy(FJ2);
			if(VT != VehicleType.swather && VT != VehicleType.combine && VT != VehicleType.forage_harvester){
				Destroy(HJ);
				Destroy(HJ2);
			}
			if(!loader_attached || (loader_attached && (hitch_types[0] == ImplementController.HitchType.skidsteer || hitch_types[0] == ImplementController.HitchType.wheel_loader))){
				Destroy(FJ);
			}
			
			fh_connected_implement.connected_vehicle = null;
			fh_connected_implement.is_connected = false;
			fh_connected_implement = null;
		}
		// Clears any raised drag from a header connection.
		if(Feeder != null){
			Feeder.drag = 0.2f;
		}
	}
	/// <summary>
	/// Cycles views: from the external camera back to Cameras[0], and otherwise from the active
	/// camera to the next, with the last one going to the external camera. Interior meshes show
	/// only on Cameras[0], and cycling is blocked until seated or while getting out.
	/// </summary>
	public void ChangeCamera(){
		if(getting_out || !seated) return;
		for(int i = 0; i < Cameras.Length; i++){
			if(LC.ExternalCamera.gameObject.activeSelf){
				LC.ExternalCamera.gameObject.SetActive(false);
				Cameras[0].SetActive(true);
				flc = Cameras[0].GetComponent<FreeLookCam>();
				ChangeMeshes(true);
				return;
			}else if(Cameras[i].activeSelf){
				if(i == Cameras.Length - 1){
					Cameras[i].SetActive(false);
					LC.ExternalCamera.gameObject.SetActive(true);
				}else{
					Cameras[i].SetActive(false);
					Cameras[i+1].SetActive(true);
					flc = Cameras[i+1].GetComponent<FreeLookCam>();
				}
				ChangeMeshes(false);
				return;

			}

		}
	}
	/// <summary>
	/// Switches to the first camera with interior meshes; it returns early if that camera is
	/// already active.
	/// </summary>
	public void ForceInsideView(){
		if(Cameras[0].activeSelf) return;
		Cameras[0].SetActive(true);
		for(int i = 1; i < Cameras.Length; i++){
			Cameras[i].SetActive(false);
		}
		LC.ExternalCamera.gameObject.SetActive(false);
		ChangeMeshes(true);
		flc = Cameras[0].GetComponent<FreeLookCam>();
	}
	public void OpenCloseDoor(){
		open_door = !open_door;
	}
	/// <summary>
	/// Switches between interior and exterior looks. Renderers go on the "driven_vehicle" layer
	/// while driven and the default layer otherwise, and the window material slot swaps.
	/// </summary>
	public void ChangeMeshes(bool inside){
		if(interior_smr != null){
			if(is_driving){
				interior_smr.gameObject.layer = LayerMask.NameToLayer("driven_vehicle");
			}else{
				interior_smr.gameObject.layer = 0;
			}
			if(inside){
				interior_smr.gameObject.SetActive(true);
			}else{
				// The interior stays visible during the exit path.
				if(!getting_out){
					interior_smr.gameObject.SetActive(false);
				}
			}
		}
		if(wheels_smr != null){
			if(is_driving){
				wheels_smr.gameObject.layer = LayerMask.NameToLayer("driven_vehicle");
			}else{
				wheels_smr.gameObject.layer = 0;
			}
			// With hide_wheels_interior set, wheels are hidden while inside and seated or getting
			// out.
			if(hide_wheels_interior){
				if(inside && (seated || getting_out)){
					wheels_smr.enabled = false;
				}else{
					wheels_smr.enabled = true;
				}
			}
		}
		// The window slot keeps the interior material while getting out and nothing else replaces
		// it.
		if(inside && window_interior != null){
			body_mats[window_mat_index] = window_interior;
		}else if(window_exterior != null && !getting_out){
			body_mats[window_mat_index] = window_exterior;
		}
		if(body_smr != null){
			if(is_driving){
				body_smr.gameObject.layer = LayerMask.NameToLayer("driven_vehicle");
			}else{
				body_smr.gameObject.layer = 0;
			}
			// Assigning the array back to the renderer is what applies the window swap.
			body_smr.materials = body_mats;
		}else if(body_mr != null){
			if(is_driving){
				body_mr.gameObject.layer = LayerMask.NameToLayer("driven_vehicle");
			}else{
				body_mr.gameObject.layer = 0;
			}
			body_mr.materials = body_mats;
		}
	}
	/// <summary>
	/// Signed angle in degrees from v1 to v2 around n, in -180..180: the cross product projected on
	/// n gives the sign and the dot product the cosine. For example, forward to right around up
	/// gives 90.
	/// </summary>
	static float AngleSigned(Vector3 v1, Vector3 v2, Vector3 n)
	{
		return Mathf.Atan2(
			Vector3.Dot(n, Vector3.Cross(v1, v2)),
			Vector3.Dot(v1, v2)) * Mathf.Rad2Deg;
	}
	public void Action1()//LB
	{

	}
	/// <summary>
	/// Toggles raise and lower. A hinge target at or below -1 counts as lowered and is raised to 0;
	/// otherwise it is lowered to header_angle_down, -15 or -4 depending on the type.
	/// </summary>
	public void Action2()//BTN2
	{
		//raise lower functionally
		if(VT == VehicleType.combine){
			if(HJ != null){
				if(HJ.spring.targetPosition <= -1){
					feeder_spring.targetPosition = 0;
				}else{
					feeder_spring.targetPosition = header_angle_down;
				}
				HJ.spring = feeder_spring;
			}
		}else if(VT == VehicleType.swather){
			if(HJ != null){
				if(HJ.spring.targetPosition <= -1){
					feeder_spring.targetPosition = 0;
				}else{
					feeder_spring.targetPosition = -15;
				}
				HJ.spring = feeder_spring;
			}
		}else if(VT == VehicleType.forage_harvester){
			if(HJ != null){
				if(HJ.spring.targetPosition <= -1){
					feeder_spring.targetPosition = 0;
				}else{
					feeder_spring.targetPosition = -4f;
				}
				HJ.spring = feeder_spring;
			}
		}else if(VT == VehicleType.tractor){
			// A tractor toggles its hydraulics when it has a three-point base and either no
			// implement or a three-point implement.
			if(threept_top_base != null && connected_implement == null || (threept_top_base != null && connected_implement != null && (connected_implement.hitch_type == ImplementController.HitchType.threept_2 || connected_implement.hitch_type == ImplementController.HitchType.threept_3))){
				if(HydraulicA != null){
					if(HydraulicA.go_in){
						HydraulicA.go_in = false;
						HydraulicA.go_out = true;
					}else{
						HydraulicA.go_in = true;
						HydraulicA.go_out = false;
					}
				}
			}
		}
	}
	public void Action3()//BTN3
	{

	}
	/// <summary>
	/// Toggles the combine auger's hydraulics between in and out.
	/// </summary>
	public void Action4()//BTN4
	{
		if(VT == VehicleType.combine && HydraulicA != null){//hydraulic out transports the grain.
			if(HydraulicA.go_in){
				HydraulicA.go_in = false;
				HydraulicA.go_out = true;
			}else{
				HydraulicA.go_in = true;
				HydraulicA.go_out = false;
			}
		}
	}
	public void ActionDpadDown()//dpad-down
	{
		if(hired_worker){
			DismissWorker();
		}else{
			HireWorker();
		}
	}
	/// <summary>
	/// Each call toggles: it attaches to the nearby trailer with a stiff spring joint (2000 spring,
	/// 0.025 slack) when offered, or else removes that joint.
	/// </summary>
	public void AttachDetachToTrailer()
	{
		if(!is_attached_trailer && show_trailer_attach && nearby_trailer != null){
			TrailerJoint = gameObject.AddComponent<SpringJoint>();
			TrailerJoint.maxDistance = 0.025f;
			TrailerJoint.spring = 2000f;
			TrailerJoint.damper = 1;///doesnt fix the truck wiggle
			TrailerJoint.connectedBody = nearby_trailer.GetComponent<Rigidbody>();
			attached_to_trailer = nearby_trailer.GetComponent<ImplementController>();
			is_attached_trailer = true;
		}else if(is_attached_trailer){
			Destroy (TrailerJoint);
			TrailerJoint = null;
			is_attached_trailer = false;
			attached_to_trailer = null;
		}
	}
	/// <summary>
	/// Moves a lowered header by amount times deltaTime times (speed + 2), held between
	/// header_angle_down and -0.01. For example, amount 1 at speed 3 raises it by 5 per second. A
	/// raised header (target 0 or above) is left alone.
	/// </summary>
	public void AdjustHeader(int amount)
	{
		if(HJ != null){
			if(HJ.spring.targetPosition < 0){
				feeder_spring.targetPosition += amount * Time.deltaTime * (Mathf.Abs(VP.velMag) + 2);
				feeder_spring.targetPosition = Mathf.Clamp(feeder_spring.targetPosition, header_angle_down, -0.01f);
				HJ.spring = feeder_spring;
			}
		}
	}
	/// <summary>
	/// Same as AdjustHeader, but with a (speed + 0.5) factor and limits -4..-0.05.
	/// </summary>
	public void AdjustForageHeader(int amount){
		if(HJ != null){
			if(HJ.spring.targetPosition < 0){
				feeder_spring.targetPosition += amount * Time.deltaTime * (Mathf.Abs(VP.velMag) + 0.5f);
				feeder_spring.targetPosition = Mathf.Clamp(feeder_spring.targetPosition, -4f, -0.05f);
				HJ.spring = feeder_spring;
			}
		}
	}
	/// <summary>
	/// Starts AI work only with a hireable implement and while not towed. The implement's field and
	/// working width build the waypoints, and nothing happens if none are returned.
	/// </summary>
	public void HireWorker()
	{
		if((connected_implement != null && !is_towed && connected_implement.is_hireable) || (fh_connected_implement != null && !is_towed && fh_connected_implement.is_hireable)){
			Transform first_waypoint = null;
			if(VT == VehicleType.forage_harvester){
				first_waypoint = AIW.SetupWaypoints(fh_connected_implement.FC, fh_connected_implement.working_width);
			}else{
				first_waypoint = AIW.SetupWaypoints(connected_implement.FC, connected_implement.working_width);
			}
			if(first_waypoint != null){
				FAI.target = first_waypoint;
				FAI.reverse = false;
				FAI.enabled = true;
				FAI.is_towed = false;
				FAI.reached_end = false;
				hired_worker = true;
				worker_storage_timer = 0;
				worker_storage_difference = 0;
				if(VT == VehicleType.combine){
					// Starting the baseline at max_storage keeps the stall timer off on the first
					// field frame unless storage is already full.
					worker_storage_difference = max_storage;
					if(HJ != null){
						feeder_spring.targetPosition = header_angle_down;
						HJ.spring = feeder_spring;
					}
					connected_implement.is_active = true;
				}
				if(VT == VehicleType.swather){
					if(HJ != null){
						feeder_spring.targetPosition = 0;
						HJ.spring = feeder_spring;
					}
					connected_implement.is_active = true;
				}
				if(VT == VehicleType.forage_harvester){
					if(HJ != null){
						feeder_spring.targetPosition = -4f;
						HJ.spring = feeder_spring;
					}
					fh_connected_implement.is_active = true;
				}
			}
		}
	}
	/// <summary>
	/// Deactivates both implement slots and removes the waypoints before turning the AI off.
	/// </summary>
	public void DismissWorker()
	{
		if(connected_implement != null){
			connected_implement.is_active = false;
		}
		if(fh_connected_implement != null){
			fh_connected_implement.is_active = false;
		}
		AIW.DeleteWaypoints();
		FAI.target = null;
		FAI.enabled = false;
		hired_worker = false;
	}
	/// <summary>
	/// Returns false inside either of two fixed rectangles of world x/z and true everywhere else;
	/// the stall timers only run while it returns true.
	/// </summary>
	public bool CheckPauseWorker()
	{
		bool pause = true;
		if(transform.position.x > 50 && transform.position.x < 145 && transform.position.z > 280 && transform.position.z < 400){
			pause = false;
		}
		if(transform.position.x > 356 && transform.position.x < 436 && transform.position.z > 55 && transform.position.z < 130){
			pause = false;
		}
		return pause;
	}
	/// <summary>
	/// Sets per-wheel terrain_modifier and body drag from what lies under each wheel. Tracks lower
	/// mud_capability by 0.2, duals by 0.1, and narrow wheels raise it by 0.1; the terrain target
	/// is scaled by exp(capability).
	/// </summary>
	void WheelsTerrain(){
		FieldController FCi = FC;
		float wheel_mud_capability = mud_capability;
		if(using_tracks){
			wheel_mud_capability -= 0.2f;
		}else if(using_duals){
			wheel_mud_capability -= 0.1f;
		}else if(using_narrow_wheels){
			wheel_mud_capability += 0.1f;
		}
		float mud = 0;

		for(int i = 0; i < VP.wheels.Length; i++){
			// Each wheel looks up its own field controller with the same 4 by 4 grid formula as
			// Update.
			FCi = LC.FieldControllers[Mathf.FloorToInt(VP.wheels[i].transform.position.x / 1024f * 4) * 4 + Mathf.FloorToInt(VP.wheels[i].transform.position.z/ 1024f * 4)];
			// Converts to the field's local 256-cell map. For example, a wheel at x = 300.4 with
			// map_offset.x = 256 reads column 44; values outside are clamped to 0..255.
			int x = Mathf.Clamp(Mathf.RoundToInt(VP.wheels[i].transform.position.x - FCi.map_offset.x), 0, 255);
			int z = Mathf.Clamp(Mathf.RoundToInt(VP.wheels[i].transform.position.z - FCi.map_offset.y), 0, 255);
			if(LC.is_winter){
				// Winter adds per wheel: a channel-3 value of 90 gives (50 / 200 * 4 - 0.1)
				// clamped to 0.9, times 0.5 = 0.45.
				mud += Mathf.Clamp01((FCi.growth_data[x,z,3] - 40) / 200f * 4 - 0.1f) * 0.5f;
			}else{
				if(FCi.growth_data[x,z,6] == 2){
					// Outside winter the value is assigned, not added, so it is set by the last
					// wheel on a channel-6 value of 2. Moisture 80 gives 30 / 50 = 0.6, or about
					// 0.4 with easy_mud.
					mud = (Mathf.Clamp(LC.globalMoisture - 50, 0, 50)/50f);
					if(LC.easy_mud){
						mud *= 0.6666f;
					}
				}
			}
			if(FCi.growth_data[x,z,6] == 2 || LC.is_winter){
				if(!LC.is_winter){
					// Eases toward exp(capability) * (mud + up to 0.1 of Perlin noise), at a rate
					// that scales with speed, so a stationary vehicle keeps its current modifier.
					VP.wheels[i].terrain_modifier = Mathf.Lerp(VP.wheels[i].terrain_modifier, Mathf.Exp(wheel_mud_capability) * (mud + Mathf.PerlinNoise(x * 0.03f, z * 0.03f) * 0.1f), Time.deltaTime * VP.velMag * 0.1f);
				}
				
			}else{
				VP.wheels[i].terrain_modifier = Mathf.Lerp(VP.wheels[i].terrain_modifier, 0, Time.deltaTime * VP.velMag * 0.1f);
			}
		}
		if(mud > 0){
			if(!LC.is_winter){
				// Drag grows as exp(mud * 6.39) * 0.01: mud 0.6 gives about 0.46. It is clamped to
				// at least mass * 0.03 and at most 6, or 10 in winter, where the exponent is also
				// scaled by exp(capability).
				VP.rb.drag = Mathf.Clamp(Mathf.Exp(mud*6.39f)*0.01f, VP.rb.mass * 0.03f, 6f);
			}else{
				VP.rb.drag = Mathf.Clamp(Mathf.Exp(Mathf.Exp(wheel_mud_capability) * mud*6.39f)*0.01f, VP.rb.mass * 0.03f, 10f);
			}
		}else{
			// With no mud, drag eases back toward mass * 0.03.
			VP.rb.drag = Mathf.Lerp(VP.rb.drag, VP.rb.mass * 0.03f, Time.deltaTime);
		}
	}
	/// <summary>
	/// On non-master clients a network-spawned vehicle adds itself to LC.Vehicles; OnDestroy
	/// removes it again.
	/// </summary>
	public void OnPhotonInstantiate(PhotonMessageInfo info){
		if(!PhotonNetwork.isMasterClient){
			Debug.Log ("Spawned Vehicle");
			LC.Vehicles.Add(this);
		}
	}
	void OnDestroy(){
		if(LC.Vehicles.Contains(this)){
			LC.Vehicles.Remove(this);
		}
	}
	/// <summary>
	/// Sets one listed transform's local pose; out-of-range or null entries are ignored.
	/// </summary>
	[PunRPC]
	void SyncVehicleMPTransforms(int i, Vector3 position, Quaternion rotation){
		if(mpTransformsToSync == null || i < 0 || i >= mpTransformsToSync.Length || mpTransformsToSync[i] == null) return;
		mpTransformsToSync[i].localPosition = position;
		mpTransformsToSync[i].localRotation = rotation;
	}
	/// <summary>
	/// Applies the owner's periodic state in the order the Update RPC sends it. Hydraulics are set
	/// to exactly one of in or out, and the hinge target goes only into feeder_spring; Update
	/// reapplies it to remote copies.
	/// </summary>
	[PunRPC]
	void SyncVehicleData(bool mp_is_driven, bool range, byte mp_crop_type, int mp_storage, float mp_moisture_level, float mp_fuel_level, float mp_dirt_level, float mp_age, bool hyd_a_go_in, float hj_target_pos, float mp_particle_timer){
		if(PV == null) return;
		is_mp_driven = mp_is_driven;
		crop_type = (FieldController.CropType)mp_crop_type;
		//make sure we don't overwrite storage for a combine that's already dumping, it causes problems when we're offline
		if(!PhotonNetwork.isMasterClient || VT != VehicleType.combine){
			storage = mp_storage;
		}
		moisture_level = mp_moisture_level;
		fuel_level = mp_fuel_level;
		dirt_level = mp_dirt_level;
		age = mp_age;
		if(HydraulicA != null){
			HydraulicA.go_in = hyd_a_go_in;
			HydraulicA.go_out = !hyd_a_go_in;
		}
		if(HJ != null){
			feeder_spring.targetPosition = hj_target_pos;
		}
		particle_timer = mp_particle_timer;
		// High range is taken from the sender only on copies this client does not own.
		if(!PV.isMine){
			VP.highrange = range;
		}
	}
}
