/*
 * Runs the farm level as one MonoBehaviour. Each frame, Update checks what the player is near and
 * raises prompt flags for entering vehicles, rope, fuel, filling, chainsaw and deer. It also
 * advances moisture, snow and season state from the weather system, and triggers autosaves and
 * plane flyovers. Entering, exiting and switching vehicles move control between the first-person
 * Player object and the VehicleController in current_vehicle; is_driving is the switch most checks
 * branch on. SaveGameCoRoutine writes one ES2 file per subsystem and LoadGame reads them back, and
 * saving is refused until LoadGame sets game_loaded. Cloud backup sends those same files as Base64
 * strings, and cloud restore writes them back and reloads the scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;

using System;

using System.Text;

using Opencoding.CommandHandlerSystem;
using Opencoding.Console;

using UnityStandardAssets.Utility;
using UnityStandardAssets.Characters.FirstPerson;

/// <summary>
/// Update dereferences IC, weather, Player, CameraWeatherEffects, rope and snow_plane every frame
/// without null checks, so each of these must be assigned in the scene before play starts.
/// </summary>
public class LevelController : MonoBehaviour {

	//Multiplayer ==============================
	public bool playing_multiplayer = false;

	public MultiplayerController MC;
	
	public BuildPlatform build_platform;

	//gamestate =============================

	//Store List of Vehicle Elements
	public List<VehicleController> Vehicles = new List<VehicleController>();

	//Store List of Implement Elements
	public List<ImplementController> Implements = new List<ImplementController>();

	//Store List of Fieldcontroller Elements
	public FieldController[] FieldControllers;
	
	//Store List of Bales Elements
	public List<Transform> RoundBalesHay = new List<Transform>();
	
	//Store List of Bales Elements
	public List<Transform> RoundBalesStraw = new List<Transform>();
	
	//Store List of Bales Elements
	public List<Transform> SquareBalesHay = new List<Transform>();
	
	//Store List of Bales Elements
	public List<Transform> SquareBalesStraw = new List<Transform>();
	
	//Store List of Small Log Elements
	public List<Transform> SmallLogs = new List<Transform>();
	
	//Store List of Medium Log Elements
	public List<Transform> MediumLogs = new List<Transform>();
	
	//Store List of Large Log Elements
	public List<Transform> LargeLogs = new List<Transform>();
	
	//Store Transform for Woods Tree Parent (so deleted trees can be recorded)
	public Transform WoodsOneLogTreesRoot;
	
	//Store Transform for Woods Tree Parent (so deleted trees can be recorded)
	public Transform WoodsTwoLogTreesRoot;
	
	//Store if the player is currently driving a vehicle
	public bool is_driving = false;
	
	//Store the current vehicle if driving
	public VehicleController current_vehicle;
	
	//Store the current vehicle if available
	public VehicleController nearby_vehicle;
	
	//Store Reference to External Camera
	public SmoothFollow ExternalCamera;
		
	//Store Player (FPS Controller)
	public GameObject Player;
	
	//Store PlayerCamera (For daytime night time environmental changes)
	public GameObject PlayerCamera;
	
	//Store PlayerLight (For daytime night time environmental changes)
	public GameObject PlayerLight;
	
	//Player's Money
	public float PlayerMoney;
	
	//Interface Controller
	public InterfaceController IC;
	
	//Grain Platform
	public GrainPlatform grain_platform;
		
	// WEATHER ============================
	public UniStormMobileWeatherSystem_C weather;
	
	//Timescale Variables
	public float daySpeed;
	/// <summary>
	/// Start sets this to 1 along with daySpeed and animalSpeed. Of the three, only daySpeed is
	/// pushed into the weather system each frame.
	/// </summary>
	public float cropSpeed;
	public float animalSpeed;
	
	//SETTINGS
	public bool highest_quality = false;
	/// <summary>
	/// Moved every frame to 10 units above Camera.main, whichever camera is main at that moment, so
	/// it follows both the walking view and the vehicle view.
	/// </summary>
	public Transform CameraWeatherEffects;
	/// <summary>
	/// Base multiplier for both touch pads, applied every frame in Update. The player pad gets half
	/// of it while the scope image is shown, e.g. 1 becomes 0.5.
	/// </summary>
	public float touchSensitivity;
	
	//ROPE
	public UltimateRope rope;
	/// <summary>
	/// Cleared at the top of Update and again in CheckRopeConnect. It is then set only when a tow
	/// point not yet selected is within 1.5 units of the player on foot.
	/// </summary>
	public bool show_connect_rope = false;
	/// <summary>
	/// Set only when the player stands within 1.5 units of one of the two selected tow points and
	/// both ends are filled.
	/// </summary>
	public bool show_disconnect_rope = false;
	/// <summary>
	/// First rope end, set by ConnectRope and cleared by DisconnectRope. CheckRopeConnect also
	/// drops it while the rope is inactive, either when the player starts driving or walks more
	/// than 30 units away.
	/// </summary>
	public GameObject tp1;
	/// <summary>
	/// Second rope end. Once it is filled, ConnectRope activates the rope between tp1 and this
	/// point.
	/// </summary>
	public GameObject tp2;
	
	//CHAINSAW
	public GameObject chainsaw;
	
	//GARDENHOSE
	public GameObject gardenhose;

	//FUEL
	public Transform[] fuel_hydrants;
	/// <summary>
	/// Raised by CheckHydrants on foot: within 3 units of a hydrant, or within 20 while the garden
	/// hose is active.
	/// </summary>
	public bool show_hydrants = false;
	/// <summary>
	/// Raised by CheckFuel only while driving. Update clears it first every frame, so it lasts only
	/// as long as the condition holds.
	/// </summary>
	public bool show_fuel = false;
	
	//TREES
	public bool near_tree = false;
	public bool use_chainsaw = false;
	
	//fillFromFertilizer
	public bool highrange = false;
	/// <summary>
	/// Raised when a planter is connected and any implement has show_planter_fill set. This does
	/// not depend on distance.
	/// </summary>
	public bool show_fill_planter = false;
	/// <summary>
	/// Raised when a fertilizer spreader, an anhydrous trailer, or an anhydrous trailer towed
	/// behind the implement is within 7 units of a seedfert implement.
	/// </summary>
	public bool show_fill_fertilizer = false;
	/// <summary>
	/// Holds the last implement in Implements order that matched a rule in CheckFertilizerSeed, so
	/// it is not always the nearest. It is not cleared when nothing matches.
	/// </summary>
	public ImplementController nearest_seed_fert;
	//fillFromFertilizer ends
	
	public DairyFarmController DFC;
	public HogBarnController HBC;
	public FeedLotController FLC;
	public BarnController BC;
	public LivestockYardController LYC;
	public DealershipController DLC;
	public GrainElevator GrainElevator;
	
	/// <summary>
	/// Soil moisture kept between 0 and 100 by AdjustMoisture. ChangeSeason resets it to 50 in
	/// month 1, and it is saved in weather.txt.
	/// </summary>
	public float globalMoisture;
	/// <summary>
	/// Recomputed every frame from globalMoisture and clamped to 15..40; see the worked numbers in
	/// AdjustMoisture.
	/// </summary>
	public float globalCropMoisture;
	
	/// <summary>
	/// Counts seconds since the last autosave. Going above 600 calls SaveGame and resets it to
	/// zero.
	/// </summary>
	public float autosave_timer = 0f;
	
	public float moisture_timer = 0f;
	public float moisture_timer_reset;
	
	/// <summary>
	/// Height used to pick the resolution tier in Start. It is the current screen height, or the
	/// height stored on first launch when that one is larger.
	/// </summary>
	public int screen_height;
	public int screen_width;
	
	//for tutorial
	public bool easy_mud = false;
	
	// CLOUD =============================
	public bool cloud_signedin = false;
	/// <summary>
	/// Set by CloudLoadDone once cloud values have arrived. CloudRestore does nothing until this
	/// and the sign-in are both true.
	/// </summary>
	public bool cloud_loaded = false;
	
	//Bales
	public GameObject RoundBaleHayPrefab;
	public GameObject RoundBaleStrawPrefab;
	public GameObject SquareBaleHayPrefab;
	public GameObject SquareBaleStrawPrefab;
	
	//Logs
	public GameObject SmallLogPrefab;
	public GameObject MediumLogPrefab;
	public GameObject LargeLogPrefab;
	
	//HomeLot
	public Transform homeLotSpaces;
	
	//Deer Stands
	public GameObject gun;
	/// <summary>
	/// Stands checked each frame by CheckDeerStands and CheckHarvestDeer. EnterStand, HarvestDeer
	/// and the save routine also search them by distance.
	/// </summary>
	public DeerStand[] deer_stands;
	public bool next_to_stand = false;
	public bool in_deer_stand = false;
	public bool next_to_deer = false;
	/// <summary>
	/// The stand the player is in, or null. SaveGameCoRoutine uses its entrance as the saved
	/// position so a reload does not start inside the stand.
	/// </summary>
	public DeerStand active_deer_stand;
	/// <summary>
	/// Played on every ShootDeer call that passes its checks, whether the shot hits or misses.
	/// </summary>
	public AudioSource GunShootSound;
	
	//Unlockables
	public bool UnlockedMultiplayer = false;
	/// <summary>
	/// Set only from the iap_hunting pref, and only on the single-player or master-client path of
	/// LoadGame.
	/// </summary>
	public bool UnlockedHunting = false;
	
	//Chainsaw Triggers
	public Collider[] chainsaw_triggers;
	/// <summary>
	/// World bounds of each chainsaw trigger, captured once in Start. CheckChainsaw tests against
	/// these stored bounds rather than the live colliders, so a trigger that moves after Start is
	/// tested at its old place.
	/// </summary>
	Bounds[] chainsaw_triggers_bounds;
	
	/// <summary>
	/// Set in Start when the installer package name contains neither of the two accepted store
	/// identifiers.
	/// </summary>
	private bool is_pirated = false;
	
	/// <summary>
	/// Turned on and off by Update together with is_winter.
	/// </summary>
	public GameObject snow_plane;
	
	/// <summary>
	/// True from month 9 on, and on day 1 or earlier of month 1 or earlier. While it holds,
	/// shader_dead_level rises toward 1.
	/// </summary>
	public bool is_dead = false;
	/// <summary>
	/// Recomputed every frame in Update: true from month 10 on, and on day 1 or earlier of month 1
	/// or earlier.
	/// </summary>
	public bool is_winter = false;
	/// <summary>
	/// Blend value between 0 and 1 sent to shaders as _DeadLevel. It rises while is_dead and falls
	/// otherwise, by time_weight_factor each frame.
	/// </summary>
	public float shader_dead_level;
	/// <summary>
	/// Blend value between 0 and 1 sent to shaders as _SnowLevel. It builds only in winter rain,
	/// melts whenever it is not winter, and is saved in weather.txt.
	/// </summary>
	public float shader_snow_level;
	
	public bool loading_game = false;
	/// <summary>
	/// Set at the end of LoadGame. Until then SaveGame refuses to save, the flyover cannot start,
	/// and Update keeps the start menu logic active.
	/// </summary>
	public bool game_loaded = false;
	/// <summary>
	/// Set in Start when the stored version is above 0.1 and below 1.38, e.g. a stored 1.2 sets it
	/// and 1.38 does not. LoadFields then keeps only the purchase flags, and LoadWeather returns
	/// early.
	/// </summary>
	public bool beta_reset = false;
	
	public CropDuster CropDusterPlane;
	public CropDuster CropDusterPlaneFlyover;
	public Transform PlaneFlyoverPoints;
	/// <summary>
	/// Seconds until the next crop duster flyover. LoadGame seeds it with a random 180 to 2700, and
	/// each flyover resets it to 9000.
	/// </summary>
	public float CropDusterPlaneFlyoverTimer;
	
	public enum BuildPlatform {
		Apple,
		Google,
		Amazon
	};
		
	void Awake () {
		
	}
	
	/// <summary>
	/// Filled in Start with one Random.value between 0 and 1 per cell. It is sized 256 by 256 like
	/// the per-field maps.
	/// </summary>
	[HideInInspector] public float[,] distance_values = new float[256,256];
	/// <summary>
	/// These grids are 256 by 256, the same size as the field layers SaveFields writes, with one
	/// ushort or byte per cell.
	/// </summary>
	[HideInInspector] public ushort[,] ngd = new ushort[256,256];
	[HideInInspector] public ushort[,] nfd = new ushort[256,256];
	[HideInInspector] public ushort[,] nyd = new ushort[256,256];
	[HideInInspector] public ushort[,] nmd = new ushort[256,256];
	[HideInInspector] public byte[,] nft = new byte[256,256];
	[HideInInspector] public byte[,] ntd = new byte[256,256];
	
	/// <summary>
	/// One byte per cell of a 256 by 256 map, which is 65536 bytes.
	/// </summary>
	[HideInInspector] public byte[] b_arr_foliage = new byte[256*256];
	/// <summary>
	/// Two bytes per cell, 131072 bytes, which is room for one ushort per cell of a 256 by 256 map.
	/// The fert, yield and moisture buffers below use the same size.
	/// </summary>
	[HideInInspector] public byte[] b_arr_growth = new byte[256*256*2];
	[HideInInspector] public byte[] b_arr_fert = new byte[256*256*2];
	[HideInInspector] public byte[] b_arr_yield = new byte[256*256*2];
	[HideInInspector] public byte[] b_arr_moisture = new byte[256*256*2];
	[HideInInspector] public byte[] b_arr_texture = new byte[256*256];
	
	public RaycastHit[] wheelHits = new RaycastHit[5];
	
	// Use this for initialization
	void Start () {
		
		// Asks the Android package manager for this app's installer package name, using the JNI
		// helper at the end of this class.
		AndroidJavaObject packageManager = Android_getPackageManager();
		string installer = string.Empty;
		installer = packageManager.Call<string>("getInstallerPackageName", "com.bowengames.farmingusa2");
		// The installer name comes back null when the installer is unknown, so it is replaced with
		// an empty string before Contains is called.
		if(installer == null) {installer = string.Empty;}
		// A name containing neither accepted identifier sets the flag; the empty string from the
		// line above also counts as neither.
		if(!(installer.Contains("com.android.vending") || installer.Contains("com.amazon.venezia") )) {
			is_pirated = true;
		}
		
		//Setup Cloud
		CloudOnce.Cloud.OnNewCloudValues += CloudLoadDone;
		CloudOnce.Cloud.OnSignedInChanged += CloudSignedIn;
		
		//Set TIMESCALE
        daySpeed = 1;
        // Timescales start at 1 each launch. LoadSettings may later pass a saved day speed to
        // IC.SetDaySpeed.
        cropSpeed = 1;
		animalSpeed = 1;
		touchSensitivity = 1;
		
		//Store Tractors with appropriate tag
		foreach(GameObject v in GameObject.FindGameObjectsWithTag("Vehicle")) {
			// Collects vehicles already placed in the scene by tag. Vehicles spawned by
			// LoadVehicles and the one-time pickup spawn are appended later. A tagged object
			// without the component adds a null entry.
			Vehicles.Add(v.GetComponent<VehicleController>());
		}
		
		//Store Implements with appropriate tag
		foreach(GameObject imp in GameObject.FindGameObjectsWithTag("Implement")) {
			// Implements placed in the scene; LoadImplements appends the saved ones after these.
			Implements.Add(imp.GetComponent<ImplementController>());
		}
		
		//Check Version, do beta reset if needed
		if(PlayerPrefs.HasKey("Version") && PlayerPrefs.GetFloat("Version") > 0.1f && PlayerPrefs.GetFloat("Version") < 1.38f) {
			beta_reset = true;
		}
		
		//Save New Version
		float xv = 0;
		// TryParse leaves xv at 0 when the version string is not a plain number, e.g. one with two
		// dots. In that case 0 is stored, and the next launch sees 0, which is not above 0.1, so
		// no reset follows.
		float.TryParse(Application.version, out xv);
		PlayerPrefs.SetFloat("Version", xv);
		
		//Device ID
		if(!PlayerPrefs.HasKey("device_id")) {
			// Four uppercase hex characters from a new GUID, created once and then kept.
			// ConnectToServer sends this id with its request.
			PlayerPrefs.SetString("device_id", Guid.NewGuid().ToString().Substring(0,4).ToUpper());
		}
		// Writes the version and device id to disk now instead of waiting for the application to
		// quit.
		PlayerPrefs.Save();
		
		Debug.Log(Screen.height);
		
		//Set Player Prefs start values if necessary
		screen_height = Screen.height;
		screen_width = Screen.width;
		
		// First launch records the native size. Later launches use the stored size when it is
		// larger than what the screen now reports, so the tier below is chosen from the first
		// recorded size even after SetResolution has lowered the reported one.
		if(!PlayerPrefs.HasKey("screen_height")) {
			PlayerPrefs.SetInt("screen_height", Screen.height);
			PlayerPrefs.SetInt("screen_width", Screen.width);
		} else if(PlayerPrefs.HasKey("screen_height") && PlayerPrefs.GetInt("screen_height") > Screen.height) {
			screen_height = PlayerPrefs.GetInt("screen_height");
			screen_width = PlayerPrefs.GetInt("screen_width");
		}

		//Set Screen Resolution and Graphics Quality
		if(screen_height < 800) { //480
		    if(screen_height > 490) {
			    Screen.SetResolution ((int)(screen_width * 0.75f),(int)(screen_height * 0.75f), true);
			}
			
			QualitySettings.SetQualityLevel(0, true);
			// Lower tiers update foliage less often (0.3 s against 0.1 and 0.05) and draw it less
			// far (100 against 175 and 250).
			SetFoliageCreatorTimer(0.3f, 100f);
			
			IC.qualityLevel = 0;
			IC.resolutionLevel = 2;
		} else if(screen_height < 1200) { //720
		    // Scales to 720 tall and keeps the aspect ratio. Example: 1920 by 1080 gives a factor
		    // of 720/1080 and becomes 1280 by 720; 1600 by 900 gives 0.8 and also becomes 1280 by
		    // 720.
		    Screen.SetResolution((int) ((720f/screen_height) * screen_width) ,(int) ((720f/screen_height) * screen_height), true);

			QualitySettings.SetQualityLevel(1, true);
			SetFoliageCreatorTimer(0.1f, 175f);
			
			IC.qualityLevel = 1;
			IC.resolutionLevel = 1;
		} else { //1080 and higher
		    // Scales to 1080 tall. Example: 2560 by 1440 gives a factor of 0.75 and becomes 1920
		    // by 1080. A height of exactly 1200 also lands in this branch.
		    Screen.SetResolution((int) ((1080f/screen_height) * screen_width) ,(int) ((1080f/screen_height) * screen_height), true);
		
			QualitySettings.SetQualityLevel(2, true);
			SetFoliageCreatorTimer(0.05f, 250f);
			highest_quality = true;
			
			IC.qualityLevel = 2;
			IC.resolutionLevel = 2;
		}

		// Keeps the device screen from dimming or sleeping during play.
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		
		// SetResolution takes effect at the end of the frame, so the coroutine waits briefly
		// before logging what was applied.
		StartCoroutine(DebugScreenRes());
		
		//SaveFileProvider
		if(ES2.Exists("vehicles.txt") && ES2.Exists("implements.txt")) {
			// Registers an export for the debug console that returns both save files as Base64
			// binaries. The files are read when the callback runs, but it is registered only if
			// both existed at Start.
			DebugConsole.SaveFileProvider += () => new SaveFileData[] {
				new SaveFileData("vehicles.txt", Convert.ToBase64String(ES2.LoadRaw("vehicles.txt")), SaveFileDataType.Binary),
				new SaveFileData("implements.txt", Convert.ToBase64String(ES2.LoadRaw("implements.txt")), SaveFileDataType.Binary)
			};
		}
		
		//Unlock Multiplayer if previous purchase
		if(PlayerPrefs.GetInt("iap_multiplayer", 1) == 1 || Debug.isDebugBuild) {
			UnlockedMultiplayer = true;
		}
		
		//Setup Chainsaw Triggers
		chainsaw_triggers_bounds = new Bounds[chainsaw_triggers.Length];
		for(int strig=0; strig < chainsaw_triggers.Length; strig++) {
			// Comparing a Collider with false uses Unity's implicit bool conversion. Unassigned or
			// destroyed colliders are skipped, and their slot keeps a default Bounds.
			if(chainsaw_triggers[strig] != false) {
				chainsaw_triggers_bounds[strig] = chainsaw_triggers[strig].bounds;
			}
		}
		
		//Random
		for(int i=0; i < 256; i++) {
			for(int j=0; j < 256; j++) {
				// Fills every cell with a fresh random value on each launch; these values are not
				// saved.
				distance_values[i,j] = UnityEngine.Random.value;
			}
		}
		
		// Starts the month counter at 2 before any load. LoadWeather replaces it when weather.txt
		// has a monthCounter tag.
		weather.monthCounter = 2;
	}
	
	/// <summary>
	/// Waits 0.1 s so the resolution change has taken effect, then logs the resolution, graphics
	/// API, memory sizes and the name of the active quality level.
	/// </summary>
	public IEnumerator DebugScreenRes() {
		yield return new WaitForSeconds(0.1f);
		Debug.Log(Screen.currentResolution);
		Debug.Log(SystemInfo.graphicsDeviceVersion);
		Debug.Log("System Mem: " + SystemInfo.systemMemorySize + ", Gfx Mem: " + SystemInfo.graphicsMemorySize);
		Debug.Log(QualitySettings.names[QualitySettings.GetQualityLevel()]);
	}
	
	/// <summary>
	/// Each frame runs in this order: reset prompt flags, run the on-foot or driving checks, keep
	/// the player at the driven vehicle, then light, timescale, touch input, autosave, audio caps,
	/// deer prompts, season and moisture, snow state and the plane flyover.
	/// </summary>
	void Update () {
		
		// Camera.main is used below without a null check; re-enabling the Player object is the
		// only fallback taken when no main camera is found.
		if(Camera.main == null) {
			Player.SetActive(true);
		}
		
		// Before the game has loaded, the start menu is shown whenever the loading label is
		// hidden.
		if(!game_loaded && !IC.loading_text_label.activeSelf) {
			IC.loading_text_label.SetActive(false);
			IC.StartMenuPanel.SetActive(true);
		}
		
		//Reset Show Rope
		show_connect_rope = false;
		// Prompt flags are cleared each frame, so a prompt disappears on the frame its condition
		// stops holding.
		show_disconnect_rope = false;
		
		//Perform Updates
		show_fuel = false;
		show_fill_planter = false; //fillFromFertilizer
		
		// The on-foot checks and the driving checks are chosen by is_driving. CheckRopeConnect
		// below runs in both states and handles the driving case itself.
		if(!is_driving) { 
		    CheckVehicleEntrance(); //enter vehicle
			CheckHydrants(); //show fuel hydrants
			CheckChainsaw(); //chainsaw
		}
		
		if(is_driving) { 
		    CheckFuel(); //show fuel
			CheckFertilizerSeed(); //fillFromFertilizer
		}
		
		CheckRopeConnect(); //rope stuffs
		
		//Camera Weather FX
		CameraWeatherEffects.position = Camera.main.transform.position + Vector3.up * 10;
		
		//Make sure Main Character is in vehicle when driving
		if(is_driving) {
			if(current_vehicle != null) {
				Player.transform.position = current_vehicle.door.position;
				Player.transform.rotation = current_vehicle.transform.rotation;
				
				//manage camera field of view/settings
				if(current_vehicle.connected_implement != null) {
					ExternalCamera.SetTarget(
						current_vehicle.transform, 
						current_vehicle.minmax_cam_height, 
						current_vehicle.minmax_cam_distance + new Vector2 (0, current_vehicle.connected_implement.camera_extension_distance)
					);
				} else {
					ExternalCamera.SetTarget(
						current_vehicle.transform, 
						current_vehicle.minmax_cam_height, 
						current_vehicle.minmax_cam_distance
					);
				}
			}
		}
		
		//hourcounter dependent
		if(weather.hourCounter > 19 || weather.hourCounter < 6) {
			PlayerLight.SetActive(true);
		} else {
			PlayerLight.SetActive(false);
		}
		
		//timescale
		weather.timeMultiplier = daySpeed;
		
		//Touch Sensitivity
		if(IC.ScopeImage.activeInHierarchy) {
			IC.playerTouchPad.sensitivityMultiplier = touchSensitivity * 0.5f;
		} else {
			IC.playerTouchPad.sensitivityMultiplier = touchSensitivity;
		}
		
		// The vehicle pad is not halved, because the scope is only used on foot in a deer stand.
		IC.vehicleTouchPad.sensitivityMultiplier = touchSensitivity;
		
		//AutoSave, Master Client Saves, if not on mp save
		if(playing_multiplayer && PhotonNetwork.isMasterClient) {
			autosave_timer += Time.deltaTime;
			if(autosave_timer > 600) {
				autosave_timer = 0;
				SaveGame();
			}
		} else if(!playing_multiplayer) {
			autosave_timer += Time.deltaTime;
			if(autosave_timer > 600) {
				autosave_timer = 0;
				SaveGame();
			}
		}
		
		// Weather sounds are capped at 0.1 volume while driving and at 1 on foot. The clamp only
		// lowers a volume; it never raises one the weather system set below the cap.
		weather.soundComponent.volume = Mathf.Clamp(weather.soundComponent.volume, 0, is_driving ? 0.1f : 1);
		weather.rainSoundComponent.volume = Mathf.Clamp(weather.rainSoundComponent.volume, 0, is_driving ? 0.1f : 1);
		weather.windSoundComponent.volume = Mathf.Clamp(weather.windSoundComponent.volume, 0, is_driving ? 0.1f : 1);
		
		//Deer Stands
		CheckDeerStands();
		CheckHarvestDeer();
		
		//season
		if(weather.UWF.change_season) {
			ChangeSeason();
			
			if(weather.monthCounter == 1 && globalMoisture > 75) {
				globalMoisture = 75;
			}
		}
		
		// Runs every frame, paused or not, so moisture and the shader blends follow the game clock
		// continuously.
		AdjustMoisture();
		
		//snow
		if(weather.monthCounter >= 9 || (weather.monthCounter <= 1 && weather.dayCounter <= 1)) {
			is_dead = true;
		} else {
			is_dead = false;
		}
		
		// Winter starts at month 10, one month after the dead window, and ends at the same point
		// that window does.
		if(weather.monthCounter >= 10 || (weather.monthCounter <= 1 && weather.dayCounter <= 1)) {
			snow_plane.SetActive(true);
			is_winter = true;
		} else {
			snow_plane.SetActive(false);
			is_winter = false;
		}
		
		//Plane Flyover
		CropDusterPlaneFlyoverTimer -= Time.deltaTime;
		
		// LoadGame seeds a fresh timer right after setting game_loaded, so any countdown before
		// the load is discarded.
		if(game_loaded && CropDusterPlaneFlyoverTimer <= 0) {
			// Later flyovers come 9000 seconds apart.
			CropDusterPlaneFlyoverTimer = 9000;
			
			// Int RandomRange excludes the upper bound, so the index falls between 0 and
			// childCount minus 1. PlaneFlyoverPoints needs at least one child, and each route
			// needs at least one point.
			int rand_flyover_start = UnityEngine.Random.RandomRange(0, PlaneFlyoverPoints.childCount);
			CropDusterPlaneFlyover.points = PlaneFlyoverPoints.GetChild(rand_flyover_start);
			// The plane is placed at the first point of its route, and the route restarts from
			// index 0 before the plane is enabled.
			CropDusterPlaneFlyover.transform.position = CropDusterPlaneFlyover.points.GetChild(0).position;
			CropDusterPlaneFlyover.transform.LookAt(CropDusterPlaneFlyover.points.GetChild(0).position);
			CropDusterPlaneFlyover.current_point_index = 0;
			
			CropDusterPlaneFlyover.gameObject.SetActive(true);
		}
	}
	
	/// <summary>
	/// Scales every rate by the share of a day or night that passed this frame. It then moves the
	/// dead and snow blends and the global moisture, derives crop moisture, and publishes both
	/// blends to shaders.
	/// </summary>
	public void AdjustMoisture() {
		
		float time_weight_factor = 1f;
		// Daytime rate: game speed times frame seconds, divided by dayLength in minutes. Example:
		// timeMultiplier 1, deltaTime 0.02 and dayLength 10 give 0.02/10/60, about 0.0000333 per
		// frame, so a whole 10-minute day adds up to about 1.
		if(weather.Hour >= weather.dayLengthHour && weather.Hour < weather.nightLengthHour) {
			time_weight_factor = weather.timeMultiplier*Time.deltaTime/weather.dayLength/60;
		}
		// Night uses nightLength instead. If the hour matches neither range, the factor stays 1
		// for this frame.
		if(weather.Hour >= weather.nightLengthHour || weather.Hour < weather.dayLengthHour) {
			time_weight_factor = weather.timeMultiplier*Time.deltaTime/weather.nightLength/60;
		}
		
		// The dead blend moves by the unscaled base rate, so it goes from 0 to 1 over about one
		// full day or night.
		if(!is_dead) {
			shader_dead_level -= time_weight_factor;
		} else {
			shader_dead_level += time_weight_factor;
		}
		
		if(!is_winter) {
			// Snow melts at the base rate whenever it is not winter, whatever the weather.
			shader_snow_level -= time_weight_factor;
		}

		// Snow is added from the base rate before the multiplier is applied. In winter, light rain
		// adds 2 times and heavy rain 4 times the base snow rate, while moisture rises 30 or 60
		// times the base rate. Codes 7 and 8 dry the soil at 30 times, codes 1, 4 and 11 at 15
		// times, and any other code leaves the small positive base rate.
		if(weather.weatherForecaster == 2) { //lightrain = snow 2 * tw, rain x 30
			if(is_winter) {
				shader_snow_level += time_weight_factor*2;
			}
			time_weight_factor *= 30;
		} else if(weather.weatherForecaster == 3 || weather.weatherForecaster == 12) { //heavyrain = snow 4 * tw, rain x 60
			if(is_winter) {
				shader_snow_level += time_weight_factor*4;
			}
			time_weight_factor *= 60;
		} else if(weather.weatherForecaster == 8 || weather.weatherForecaster == 7) { //drought, stormy
			time_weight_factor *= -30;
		} else if(weather.weatherForecaster == 1 || weather.weatherForecaster == 4 || weather.weatherForecaster == 11) { //clear, cloudy, mostlycloudy
			time_weight_factor *= -15;
		}
		
		// Both blends are clamped after all changes, so snow added in the same frame can never
		// take them past 1.
		shader_snow_level = Mathf.Clamp01(shader_snow_level);
		shader_dead_level = Mathf.Clamp01(shader_dead_level);
		
		// With the 0.0000333 rate from above and code 3, moisture gains 0.002 per frame. The crop
		// value below is (m − 27) × 60 / m, clamped to 15..40: m 50 gives 27.6, m 75 gives 38.4, m
		// 100 gives 43.8 and is cut to 40, m 30 gives 6 and is raised to 15. At m 0 the division
		// yields negative infinity, which the clamp also turns into 15.
		globalMoisture = Mathf.Clamp(globalMoisture + time_weight_factor, 0, 100);
		
		//60% is optimal, so make it a max for crops
		globalCropMoisture = Mathf.Clamp((globalMoisture - 27) * (60f/globalMoisture), 15f, 40f);

		// Shader globals are set every frame, so every material that reads _SnowLevel or
		// _DeadLevel follows these values.
		Shader.SetGlobalFloat("_SnowLevel", shader_snow_level);
		Shader.SetGlobalFloat("_DeadLevel", shader_dead_level);
	}
	
	/// <summary>
	/// Called when weather.UWF.change_season is raised, and once after LoadWeather. It logs, sets
	/// is_winter and, in month 1, resets moisture to 50. Months 2, 3, 5, 6, 8 and 9 match no case
	/// and leave is_winter unchanged, and Update recomputes is_winter every frame anyway.
	/// </summary>
	public void ChangeSeason() {
		if(weather.monthCounter == 1) {
			Debug.Log("Changing Season To Spring!");
			is_winter = false;
			globalMoisture = 50;
		}
		
		if(weather.monthCounter == 4) {
			Debug.Log("Changing Season To Summer!");
			is_winter = false;
		}
		
		if(weather.monthCounter == 7) {
			Debug.Log("Changing Season To Fall!");
			is_winter = false;
		}
		
		if(weather.monthCounter >= 10) {
			Debug.Log("Changing Season To Winter!");
			is_winter = true;
		}
		
		// Clearing the flag makes Update call this only once per change.
		weather.UWF.change_season = false;
	}
	
	/// <summary>
	/// Has no upper or lower bound; a negative amount lowers the money.
	/// </summary>
	public void AddMoney(float amount) {
		PlayerMoney += amount;
	}
	
	/// <summary>
	/// Returns true without comparing the amount to the balance, so callers that test the result go
	/// ahead in every case.
	/// </summary>
	public bool SubtractMoney(float amount) {
		//Subtracts, but maybe opposite, negative number is possible
		PlayerMoney -= amount;
		return true;
	}
	
	/// <summary>
	/// Picks the first vehicle in list order whose door is within 1 unit of the player; the
	/// nearby_vehicle == null test stops later matches from replacing it. In multiplayer, a vehicle
	/// driven by someone else is skipped unless a hired worker runs it.
	/// </summary>
	void CheckVehicleEntrance()
	{
		//Enter Vehicle
		//Loop over List of Elements
		nearby_vehicle = null;
		foreach(VehicleController v in Vehicles) {
			if(nearby_vehicle == null && Vector3.Distance(v.door.position, Player.transform.position) < 1) {
				if(playing_multiplayer) {
					if(v.is_mp_driven && !v.hired_worker) {
						continue;
					} else {
						nearby_vehicle = v;
					}
				} else {
					nearby_vehicle = v;
				}
			}
		}
	}
	
	/// <summary>
	/// Needs nearby_vehicle set by CheckVehicleEntrance, because it is used without a null check.
	/// Returns early if the Player object is already inactive, which blocks a second entry while
	/// driving.
	/// </summary>
	public void EnterVehicleFoot()
	{
		if(!Player.activeSelf) {
			return;
		}
		
		if(playing_multiplayer) {
			if(nearby_vehicle.is_mp_driven && !nearby_vehicle.hired_worker) {
				return;
			}
		}
		
		//Deactivate First Person Controller
		Player.SetActive(false);
		
		//Transfer control to the nearby vehicle
		current_vehicle = nearby_vehicle;
		
		//Reset External Camera
		ExternalCamera.SetTarget(current_vehicle.transform, current_vehicle.minmax_cam_height, current_vehicle.minmax_cam_distance);
		// The target is set before the follow camera object is disabled, so the stored target
		// already matches this vehicle when the camera is next enabled.
		ExternalCamera.gameObject.SetActive(false);
		
		//Take over Vehicle and Implement
		is_driving = true;
		// Both flags are set. This class's is_driving routes Update's checks, and the vehicle's
		// own flag is in place before its EnterVehicleFoot runs.
		current_vehicle.is_driving = true;
		current_vehicle.EnterVehicleFoot();
	}
	
	/// <summary>
	/// Same hand-over as EnterVehicleFoot, but without the check on Player being active, and ending
	/// with the vehicle's EnterVehicle instead.
	/// </summary>
	public void EnterVehicle()
	{
		if(playing_multiplayer) {
			if(nearby_vehicle.is_mp_driven && !nearby_vehicle.hired_worker) {
				return;
			}
		}
		
		//Deactivate First Person Controller
		Player.SetActive(false);
		
		//Transfer control to the nearby vehicle
		current_vehicle = nearby_vehicle;
		
		//Reset External Camera
		ExternalCamera.SetTarget(current_vehicle.transform, current_vehicle.minmax_cam_height, current_vehicle.minmax_cam_distance);
		ExternalCamera.gameObject.SetActive(false);
		
		//Take over Vehicle and Implement
		is_driving = true;
		current_vehicle.is_driving = true;
		current_vehicle.EnterVehicle();
	}
	
	/// <summary>
	/// Returns unless the driver is seated. Otherwise it puts the player at the door, drops it onto
	/// the ground, turns the view toward the door and runs the vehicle's own ExitVehicleFoot before
	/// clearing current_vehicle. Unlike ExitVehicle, it does not re-enable the Player object here.
	/// </summary>
	public void ExitVehicleFoot()
	{
		if(!current_vehicle.seated) {
			return;
		}
		
		current_vehicle.is_driving = false;
		
		Player.transform.position = current_vehicle.door.position;
		
		//collision detection
		RaycastHit hit;
		// The ray starts 4 units above the door and reaches 6 units down, so ground down to 2
		// units below the door is found. The mask covers every layer except Player, so the
		// player's own collider is not hit. The player ends 1 unit above the hit, e.g. ground at y
		// 10 gives y 11; with no hit the player stays at door height.
		if(Physics.Raycast(Player.transform.position + Vector3.up*4, Vector3.down, out hit, 6.0f, (~(1 << LayerMask.NameToLayer("Player")))))
        {
			Player.transform.position = new Vector3(Player.transform.position.x, hit.point.y + 1f, Player.transform.position.z);
        }
		//collision detection ends
		
		//mouselook
		Player.GetComponent<FirstPersonController>().m_MouseLook.LookAt(current_vehicle.door);
		
		// The vehicle's exit runs while current_vehicle still refers to it; the field is cleared
		// only after that call.
		current_vehicle.ExitVehicleFoot();
		current_vehicle = null;

		is_driving = false;
		ExternalCamera.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// The order differs from ExitVehicleFoot. The vehicle's ExitVehicle runs first, there is no
	/// seated check, the player takes the vehicle's yaw, and the Player object is enabled at the
	/// end.
	/// </summary>
	public void ExitVehicle()
	{
		current_vehicle.ExitVehicle();
		current_vehicle.is_driving = false;
		
		Player.transform.position = current_vehicle.door.position;
		
		//collision detection
		RaycastHit hit;
		// Same ground snap as in ExitVehicleFoot: starts 4 units up, reaches 6 down, ignores the
		// Player layer and lands 1 unit above the hit.
		if(Physics.Raycast(Player.transform.position + Vector3.up*4, Vector3.down, out hit, 6.0f, (~(1 << LayerMask.NameToLayer("Player")))))
        {
			Player.transform.position = new Vector3(Player.transform.position.x, hit.point.y + 1f, Player.transform.position.z);
        }
		//collision detection ends
		
		Player.transform.eulerAngles = new Vector3(0, current_vehicle.transform.eulerAngles.y, 0);
		
		current_vehicle = null;
		is_driving = false;
		ExternalCamera.gameObject.SetActive(false);

		// Enabled last, once position and rotation are final.
		Player.SetActive(true);
	}
	
	/// <summary>
	/// While seated, moves control to the next vehicle in list order. In single player with 3
	/// vehicles, index 2 goes to index 0. In multiplayer the loop tries offsets 1 to Count−1 and
	/// takes the first vehicle not marked is_mp_driven: with 4 vehicles and the current one at
	/// index 1, it checks 2, 3 and then 0, and stays put if all are taken.
	/// </summary>
	public void SwitchVehicle()
	{
		if(is_driving && current_vehicle != null && Vehicles.Count > 1) {
			if(current_vehicle.seated) {
				if(playing_multiplayer) {
					for(int vh=1; vh < Vehicles.Count; vh++) {
						// An IndexOf result of −1, meaning the current vehicle is not in the list,
						// maps to index 0. The same expression is evaluated again below, while
						// current_vehicle is still unchanged, so it picks the same vehicle.
						if(!Vehicles[(Vehicles.IndexOf(current_vehicle) == -1 ? 0 : ((Vehicles.IndexOf(current_vehicle) + vh) % Vehicles.Count))].is_mp_driven) {
							current_vehicle.is_driving = false;
							current_vehicle.ExitVehicle();
							
							// The Player object stays hidden; only the vehicle reference changes.
							Player.SetActive(false);
							
							current_vehicle = Vehicles[(Vehicles.IndexOf(current_vehicle) == -1 ? 0 : ((Vehicles.IndexOf(current_vehicle) + vh) % Vehicles.Count))];
							current_vehicle.is_driving = true;
							
							ExternalCamera.SetTarget(current_vehicle.transform, current_vehicle.minmax_cam_height, current_vehicle.minmax_cam_distance);
							ExternalCamera.gameObject.SetActive(false);
							
							current_vehicle.EnterVehicle();
							
							break;
						}
					}
				} else {
					current_vehicle.is_driving = false;
					current_vehicle.ExitVehicle();
					
					Player.SetActive(false);
					
					// Single player steps exactly one place forward and wraps around at the end of
					// the list.
					current_vehicle = Vehicles[(Vehicles.IndexOf(current_vehicle) == -1 ? 0 : ((Vehicles.IndexOf(current_vehicle) + 1) % Vehicles.Count))];
					current_vehicle.is_driving = true;
					
					ExternalCamera.SetTarget(current_vehicle.transform, current_vehicle.minmax_cam_height, current_vehicle.minmax_cam_distance);
					ExternalCamera.gameObject.SetActive(false);
					
					current_vehicle.EnterVehicle();
				}
			}
		}
	}
	
	/// <summary>
	/// Drives Vehicles[i] directly, so i must be a valid index. From foot it hides the player and
	/// enters. When already driving, it first exits the current vehicle without placing the player
	/// anywhere, then enters the chosen one.
	/// </summary>
	public void MapDriveVehicle(int i)
	{
		if(playing_multiplayer) {
			if(Vehicles[i].is_mp_driven && !Vehicles[i].hired_worker) {
				return;
			}
		}
		
		// Set before the branches. In multiplayer, a vehicle driven by someone else has already
		// returned above.
		is_driving = true;
		
		if(current_vehicle == null) {
			Player.SetActive(false);
			
			current_vehicle = Vehicles[i];
			current_vehicle.is_driving = true;
			
			ExternalCamera.SetTarget(current_vehicle.transform, current_vehicle.minmax_cam_height, current_vehicle.minmax_cam_distance);
			ExternalCamera.gameObject.SetActive(false);
			
			current_vehicle.EnterVehicle();	
		} else {
			current_vehicle.is_driving = false;
			current_vehicle.ExitVehicle();
			
			Player.SetActive(false);
			
			current_vehicle = Vehicles[i];
			current_vehicle.is_driving = true;
			
			ExternalCamera.SetTarget(current_vehicle.transform, current_vehicle.minmax_cam_height, current_vehicle.minmax_cam_distance);
			ExternalCamera.gameObject.SetActive(false);
			
			current_vehicle.EnterVehicle();
		}
	}
	
	/// <summary>
	/// Only raises the two prompt flags; ConnectRope and DisconnectRope do the actual work.
	/// </summary>
	void CheckRopeConnect() {
		show_connect_rope = false;
		show_disconnect_rope = false;
		
		// While driving no prompt is shown, and a half-made selection is dropped unless the rope
		// is already active.
		if(is_driving) {
			if(!rope.gameObject.activeSelf) {
				tp1 = null;
				tp2 = null;
			}
			return;
		}
		
		// With no active rope, a selected end is dropped once the player is more than 30 units
		// from it.
		if(!rope.gameObject.activeSelf) {
			if(tp1 != null && Vector3.Distance(tp1.transform.position, Player.transform.position) > 30) {
				tp1 = null;
			}
			if(tp2 != null && Vector3.Distance(tp2.transform.position, Player.transform.position) > 30) {
				tp2 = null;
			}
		}
		
		// Only tow points on vehicles without a hired worker are considered. A point not yet
		// selected within 1.5 units offers connect; a selected point offers disconnect only when
		// both ends are filled. Both flags can be true at once when several points are in range.
		foreach(VehicleController v in Vehicles) {
			if(!v.hired_worker) {
				foreach(GameObject t in v.tow_points) {
					if(Vector3.Distance(t.transform.position, Player.transform.position) < 1.5f) {
						if(t != tp1 && t != tp2) {
							show_connect_rope = true;
						} else if(t == tp1 || t == tp2) {
							if(tp1 != null && tp2 != null) {
								show_disconnect_rope = true;
							}
						}
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Fills tp1 and then tp2 from tow points within 1.5 units of the player, scanning every
	/// vehicle including hired-worker ones. One call near a vehicle stores tp1; a second call at
	/// another tow point stores tp2 and builds the rope. Two points in range during one call can
	/// fill both at once, in list order.
	/// </summary>
	public void ConnectRope() {
		foreach(VehicleController v in Vehicles) {
			foreach(GameObject t in v.tow_points) {
				if(Vector3.Distance(t.transform.position, Player.transform.position) < 1.5f) {
					if(tp1 == null && tp2 == null) {
						tp1 = t;
					} else if(tp1 != null && tp1 != t && tp2 == null) {
						tp2 = t;
					}
				}
			}
		}
		
		// The rope is the gap plus 0.5 so it starts slack, e.g. points 8 apart give a rope of 8.5.
		// Each root object's FollowAI, which both roots need, is told to stay at the gap minus 0.5
		// (7.5 here) and to steer toward the other hitch.
		if(tp1 != null && tp2 != null) {
			rope.gameObject.SetActive(true);
			rope.RopeStart = tp1;
			rope.RopeNodes[0].goNode = tp2;
			rope.RopeNodes[0].fLength = Vector3.Distance(tp1.transform.position, tp2.transform.position) + 0.5f;
			rope.Regenerate(false);
			
			tp1.transform.root.gameObject.GetComponent<FollowAI>().followDistance = Vector3.Distance(tp1.transform.position, tp2.transform.position) - 0.5f;
			tp2.transform.root.gameObject.GetComponent<FollowAI>().followDistance = Vector3.Distance(tp1.transform.position, tp2.transform.position) - 0.5f;
			
			tp1.transform.root.gameObject.GetComponent<FollowAI>().hitch = tp1.transform;
			tp2.transform.root.gameObject.GetComponent<FollowAI>().hitch = tp2.transform;
			tp1.transform.root.gameObject.GetComponent<FollowAI>().target = tp2.transform;
			tp2.transform.root.gameObject.GetComponent<FollowAI>().target = tp1.transform;
		}
	}
	
	/// <summary>
	/// Hides the rope and clears both ends. The FollowAI settings that ConnectRope wrote are left
	/// as they are.
	/// </summary>
	public void DisconnectRope() {
		rope.gameObject.SetActive(false);
		tp1 = null;
		tp2 = null;
	}
	
	/// <summary>
	/// Tests the main camera position rather than the Player transform. The first stored bounds
	/// that contain it turn the chainsaw on; if none do, it is turned off.
	/// </summary>
	void CheckChainsaw() {
		Vector3 player_pos = Camera.main.transform.position;
		
		for(int strig=0; strig < chainsaw_triggers_bounds.Length; strig++) {
			if(chainsaw_triggers_bounds[strig].Contains(player_pos)) {
				chainsaw.SetActive(true);
				return;
			}
		}
		
		chainsaw.SetActive(false);
	}
	
	/// <summary>
	/// Finds the nearest hydrant within 100 units and stops searching once one is under 3. The
	/// prompt shows within 3 units. While the garden hose is active it stays up to 20 units, and
	/// going past 20 puts the hose away.
	/// </summary>
	void CheckHydrants() {
		
		float lowest_distance = 100f;
		foreach(Transform fh in fuel_hydrants) {
			if(Vector3.Distance(Player.transform.position, fh.position) < lowest_distance) {
				lowest_distance = Vector3.Distance(Player.transform.position, fh.position);
			}
			if(lowest_distance < 3f) {
				break;
			}
		}
		
		if((lowest_distance < 3f) || (gardenhose.activeSelf && lowest_distance < 20f)) {
			show_hydrants = true;
		} else if(gardenhose.activeSelf && lowest_distance > 20f) {
			show_hydrants = false;
			gardenhose.SetActive(false);
		} else {
			show_hydrants = false;
		}
	}
	
	/// <summary>
	/// Driving-only fuel prompt: any hydrant within 7 units of the vehicle, or a repair fuel truck
	/// within 7. When the driven vehicle is that truck itself, the prompt shows only when its own
	/// fuel_level is 1 or less.
	/// </summary>
	public void CheckFuel() {		
		show_fuel = false;
		
		if(is_driving) {
			foreach(Transform fh in fuel_hydrants) {
				if(Vector3.Distance(current_vehicle.transform.position, fh.position) < 7f) {
					show_fuel = true;
					return;
				}
			}
			
			foreach(VehicleController v in Vehicles) {
				if(v.VT == VehicleController.VehicleType.truck && v.is_repair_fuel_truck) {
					if(current_vehicle == v) {
						if(current_vehicle.fuel_level <= 1) {
							show_fuel = true;
							return;
						}
					} else if(Vector3.Distance(current_vehicle.transform.position, v.transform.position) < 7f) {
						show_fuel = true;
						return;
					}
				}
			}
		}
	}
	
	//fillFromFertilizer
	public void CheckFertilizerSeed() {
		// Needs a connected implement. The loop walks every implement and applies three rules:
		// fertilizer fill near a spreader or anhydrous trailer, fertilizer fill near a trailer
		// towed behind the implement, and planter fill. Each match overwrites nearest_seed_fert,
		// so the last match wins.
		show_fill_fertilizer = false;
		show_fill_planter = false;
			
		if(is_driving && current_vehicle.connected_implement != null) {
			for(int si=0; si < Implements.Count; si++) {
				if(Implements[si].is_seedfert) {
					if(current_vehicle.connected_implement.equipment_type == ImplementController.EquipmentType.fert_spreader || current_vehicle.connected_implement.equipment_type == ImplementController.EquipmentType.anhydrous_trailer) {
						// The implement must be able to hold something (max_storage above 0) and
						// must be within 7 units of the seedfert source.
						if(current_vehicle.connected_implement.max_storage > 0 && Vector3.Distance(current_vehicle.connected_implement.transform.position, Implements[si].transform.position) < 7f) {
							show_fill_fertilizer = true;
							nearest_seed_fert = Implements[si];
						}
					}
				}
				
				if(Implements[si].is_seedfert && current_vehicle.connected_implement.connected_trailer != null && current_vehicle.connected_implement.connected_trailer.equipment_type == ImplementController.EquipmentType.anhydrous_trailer &&
					Vector3.Distance(current_vehicle.connected_implement.connected_trailer.transform.position, Implements[si].transform.position) < 7f) { 
					show_fill_fertilizer = true;
					nearest_seed_fert = Implements[si];
				}
				
				if(current_vehicle.connected_implement.equipment_type == ImplementController.EquipmentType.planter && Implements[si].show_planter_fill) { 
					show_fill_planter = true;
					nearest_seed_fert = Implements[si];
				}
			}
		}
	}
	//fillFromFertilizer ends
	
	public void SetFoliageCreatorTimer(float time, float view_distance) {
		// Pushes the update interval and view distance to every field, skipping null entries.
		// Start calls it when it picks the quality tier.
		foreach(FieldController f in FieldControllers) {
			if(f == null) {
				continue;
			}
		
			f.foliagecreator_update_timer = time;
			f.foliage_view_distance = view_distance;
		}
	}
	
	/// <summary>
	/// Does nothing on foot. Otherwise it passes the driven vehicle's transform and its FC to the
	/// GPSLine component, which must sit on this same GameObject.
	/// </summary>
	public void CreateGPSLine() {
		if(current_vehicle != null) {
			GetComponent<GPSLine>().CreateGPSLine(current_vehicle.transform, current_vehicle.FC);
		}
	}
	
	/// <summary>
	/// Every save goes through these checks, including autosave and ConnectToServer. Multiplayer
	/// clients, a game that has not loaded, and a player in the far corner with almost no money are
	/// all refused.
	/// </summary>
	public void SaveGame() {
		if(playing_multiplayer) {
			if(!PhotonNetwork.isMasterClient) {
				Debug.Log("Game not saved, is mp client.");
				return;
			}
		}

		if(!game_loaded) {
			Debug.Log("Game not saved, not loaded.");
			return;
		}
		
		// Both coordinates below −20 together with money under 10 is skipped. For example, x −30,
		// z −25 and money 5 is not saved, while the same spot with money 50 is.
		if(Player.transform.position.x < -20) {
			if(Player.transform.position.z < -20 && PlayerMoney < 10f) {
				Debug.Log("Game not saved, possible issue (main menu?)");
				return;
			}
		}
		
		//store money in prefs just in case saves mess up completely
		PlayerPrefs.SetFloat("PlayerMoneyBackup", PlayerMoney);
		
		// Money goes to PlayerPrefs first and is flushed at once, so LoadGame can fall back to it
		// if the saved PlayerMoney cannot be read.
		PlayerPrefs.Save();
		
		// The file writes run in a coroutine so the saving label can appear before they start.
		StartCoroutine(SaveGameCoRoutine());
					
	}
	
	/// <summary>
	/// Each subsystem is written inside its own try block, so a failing section is logged and the
	/// rest still save. Fields, bales, logs and woods are not wrapped here because those methods
	/// catch their own errors for each file.
	/// </summary>
	public IEnumerator SaveGameCoRoutine() {	
	    Debug.Log("Saving Game");
		
		IC.SavingLabel.SetActive(true);
		
		// The 0.1 s wait lets the label show first; every write after it runs within this one
		// frame.
		yield return new WaitForSeconds(0.1f);
		
		//Save Character Position
		try {
			// In a deer stand the stand's entrance is saved instead of the player's real spot,
			// which is restored right after the write.
			if(active_deer_stand != null && active_deer_stand.in_stand) {
				Vector3 last_pos = Player.transform.position;
				Player.transform.position = active_deer_stand.entrance.position;
				ES2.Save(Player.transform, "PlayerPosition");
				Player.transform.position = last_pos;
			} else {
				ES2.Save(Player.transform, "PlayerPosition");
			}
		} catch {
			Debug.LogError("Error Saving Position");
		}
		
		//Save Character Money
		try {
			ES2.Save(PlayerMoney, "PlayerMoney");
		} catch {
			Debug.LogError("Error Saving PlayerMoney");
		}
		
		//Save Settings
		try {
			SaveSettings();
		} catch {
			Debug.LogError("Error Saving Settings");
		}
		
		//Save Vehicles
		try {
			// If SaveVehicles throws, the existing vehicle file is copied to
			// vehicles_corrupted.txt, overwriting any older copy, then deleted and written fresh
			// once.
			SaveVehicles();
		} catch {
			Debug.LogError("Corrupt Vehicle File!");
			if(File.Exists(Application.persistentDataPath + "/vehicles.txt")) {
				File.Copy(Application.persistentDataPath + "/vehicles.txt", Application.persistentDataPath + "/vehicles_corrupted.txt", true);
				File.Delete(Application.persistentDataPath + "/vehicles.txt");
				SaveVehicles();
			}
		}
		
		//Save Implements
		try {
			// Same recovery for implements, with a second try around the copy and rewrite.
			SaveImplements();
		} catch {
			Debug.LogError("Corrupt Implement File!");
			try {
				if(File.Exists(Application.persistentDataPath + "/implements.txt")) {
					File.Copy(Application.persistentDataPath + "/implements.txt", Application.persistentDataPath + "/implements_corrupted.txt", true);
					File.Delete(Application.persistentDataPath + "/implements.txt");
					SaveImplements();
				}
			} catch {
				Debug.LogError("Corrupt Implement File!");
			}
		}
		
		//Save Fields
		SaveFields();
		
		//Save Round Bales
		SaveBales();
		
		//Save Logs
		SaveLogs();
		
		//Save Woods
		SaveWoods();
		
		//Save Weather
		try {
			SaveWeather();
		} catch {
			Debug.LogError("Error Saving Weather");
		}
		
		//Save Market
		try {
			SaveMarket();
		} catch {
			Debug.LogError("Error Saving Market");
		}
		
		//Save Grain Platform
		try {
			SaveGrainPlatform();
		} catch {
			Debug.LogError("Error Saving Grain Platform");
		}
		
		//Save Feedlot
		try {
			SaveFeedLot();
		} catch {
			Debug.LogError("Error Saving Feedlot");
		}
		
		//Save DairyFarm
		try {
			SaveDairyFarm();
		} catch {
			Debug.LogError("Error Saving DairyFarm");
		}
		
		//Save Hogbarns
		try {
			SaveHogBarns();
		} catch {
			Debug.LogError("Error Saving Hogbarns");
		}
		
		//Save Pastures
		try {
			SavePastures();
		} catch {
			Debug.LogError("Error Saving Pastures");
		}
		
		// Hidden only after every section has been attempted.
		IC.SavingLabel.SetActive(false);
	}
	
	/// <summary>
	/// Hides the start menu and waits 0.5 s; in multiplayer it also waits until
	/// PhotonNetwork.inRoom. The single player or master client then restores every subsystem from
	/// its ES2 file, with each step guarded so a failure only logs. Other clients only load
	/// settings and get a fixed spawn point. It ends by setting game_loaded, seeding the flyover
	/// timer and starting ConnectToServer.
	/// </summary>
	public IEnumerator LoadGame() {
		IC.StartMenuPanel.SetActive(false);
		IC.loading_text_label.SetActive(true);
		
		if(playing_multiplayer) {
			IC.chat_panel.SetActive(true);
		} else {
			IC.chat_panel.SetActive(false);
		}
			
		yield return new WaitForSeconds(0.5f);
		
		if(playing_multiplayer) {
			while(!PhotonNetwork.inRoom) {
			    yield return null;
			}
		}
		
		Debug.Log("Loading Game!");
		
		// Releases unreferenced assets before the saved objects are spawned.
		Resources.UnloadUnusedAssets();

		weather.UWF.is_multiplayer = playing_multiplayer;

		// Only the single player or the master client owns and reads the save files.
		if(!playing_multiplayer || PhotonNetwork.isMasterClient) {
			//New player picks a tractor
			if(!ES2.Exists("vehicles.txt")) {
				IC.PlayerHeaderPanel.SetActive(false);
				IC.MobileWalkingControls.SetActive(false);
				IC.choose_tractor_panel.SetActive(true);
			}
			
			//Player Position
			try {
			    // With no saved position, or on a read error, the player starts at the fixed
			    // default spot.
			    if(ES2.Exists("PlayerPosition")) {
					ES2.Load("PlayerPosition", Player.transform);
				} else {
					//default start position
					Player.transform.position = new Vector3(296.98f, 25.981f, 331.27f);
				}
			} catch {
				Debug.LogError("Error Loading Player Position!");
				Player.transform.position = new Vector3(296.98f, 25.981f, 331.27f);
			}
			
			//Player Money
			try {
				// Fallback order: the saved PlayerMoney, then the PlayerPrefs backup if it is
				// above 1, then, only when no backup key exists, a starting 25000. A backup of 1
				// or less leaves PlayerMoney at its inspector value.
				if(ES2.Exists("PlayerMoney")) {
					PlayerMoney = ES2.Load<float>("PlayerMoney");
				} else {
					if(PlayerPrefs.HasKey("PlayerMoneyBackup")) {
						if(PlayerPrefs.GetFloat("PlayerMoneyBackup") > 1) {
							PlayerMoney = PlayerPrefs.GetFloat("PlayerMoneyBackup");
						}
					} else {
					    AddMoney(25000);
					}
				}
			} catch {
				Debug.LogError("Error Loading Player Money!");
				// On a read error only a backup above 1 is used; otherwise money stays at its
				// current value.
				if(PlayerPrefs.GetFloat("PlayerMoneyBackup") > 1) {
					PlayerMoney = PlayerPrefs.GetFloat("PlayerMoneyBackup");
				}
			}
			
			//Settings
			try {
				LoadSettings();
			} catch {
				Debug.LogError("Error Loading Settings");
			}
			
			// Hunting is unlocked only when the pref is exactly 1; the default is locked.
			if(PlayerPrefs.GetInt("iap_hunting", 0) == 1) {
				UnlockedHunting = true;
			}
			
			//Load Vehicles
			try {
				// LoadVehicles and LoadImplements check ES2.Exists and the master client again
				// themselves; here both conditions already hold.
				if(ES2.Exists("vehicles.txt")) {
					LoadVehicles();
				}
			} catch {
				Debug.LogError("Error Loading Vehicles!");
			}
			
			
			//Load Implements
			try {
				if(ES2.Exists("implements.txt")) {
					LoadImplements();
				}
			} catch {
				Debug.LogError("Error Loading Implements!");
			}
			
			//Load Fields
			try {
				LoadFields();
			} catch {
				Debug.LogError("Error Loading Fields!");
			}
			
			//Load Bales
			LoadBales();

			//Load Logs
			LoadLogs();
			
			//Load Woods
			LoadWoods();
			
			//Load Weather
			try {
				LoadWeather();
			} catch {
				Debug.LogError("Error Loading Weather");
			}
			
			//Load Market
			try {
				LoadMarket();
			} catch {
				Debug.LogError("Error Loading Market");
			}
			
			//Load Grain Platform
			try {
				LoadGrainPlatform();
			} catch {
				Debug.LogError("Error Loading Grain Platform");
			}

			//Load Feedlot
			try {
				LoadFeedlot();
			} catch {
				Debug.LogError("Error Loading Feedlot");
			}
			
			//Load Dairy Farm
			try {
				LoadDairyFarm();
			} catch {
				Debug.LogError("Error Loading DairyFarm");
			}
			
			//Load Hog Barns
			try {
				LoadHogBarns();
			} catch {
				Debug.LogError("Error Loading Hog Barns");
			}
			
			//Load Pasture
			try {
				LoadPastures();
			} catch {
				Debug.LogError("Error Loading Pastures");
			}
			
			//Pickup Super Utility Spawn
			if(PlayerPrefs.GetInt("PUSA_SPAWNED", 0) == 0) {
			    // Spawns one extra vehicle from Resources once per install, tracked by the
			    // PUSA_SPAWNED pref. It is created with Instantiate rather than
			    // PhotonNetwork.Instantiate and added to Vehicles, so the next SaveVehicles
			    // records it.
			    GameObject pusa = Instantiate(Resources.Load("Vehicles/FUSA_SSD", typeof(GameObject))) as GameObject;
			    Vehicles.Add(pusa.GetComponent<VehicleController>());
			    // It moves to a home lot space only when one is returned; otherwise it stays where
			    // the prefab put it.
			    Transform ht = IC.FindHomeLotSpace();
			    if(ht != null) {
					pusa.transform.position = ht.position + 0.1f * Vector3.up;
					pusa.transform.rotation = ht.rotation;
				}
				
				// The flag is flushed at once, so a later launch does not spawn a second copy even
				// if no save happened in between.
				PlayerPrefs.SetInt("PUSA_SPAWNED", 1);
				PlayerPrefs.Save();
			}
		} else {
			//Load Settings
			try {
				LoadSettings();
			} catch {
				Debug.LogError("Error Loading Settings");
			}
			
			// Non-master clients always spawn at this fixed point; their position is not saved.
			Player.transform.position = new Vector3(296.761f, 26f, 331.376f);
		}
		
		StartCoroutine(DebugScreenRes());
		
		IC.loading_image.SetActive(false);
		
		IC.StartMenuPanel.SetActive(false);
		// Saving and the flyover are allowed from this point on.
		game_loaded = true;
		
		// The first flyover comes 180 to 2700 seconds after load.
		CropDusterPlaneFlyoverTimer = UnityEngine.Random.RandomRange(180f, 2700f);
		
		StartCoroutine(ConnectToServer());
	}
	
	/// <summary>
	/// File layout: a uidsList array, then tags for each vehicle named by its UID plus a suffix,
	/// e.g. UID abc gives abc_PATH, abc_TRANSFORM and abc_FUEL_LEVEL. The UID list includes every
	/// vehicle even if its later writes fail, and LoadVehicles skips any UID whose _PATH is
	/// missing.
	/// </summary>
	public void SaveVehicles() {
		//Save Vehicles
		
		int uid_index = 0;
		string[] uidsList = new string[Vehicles.Count];
		foreach(VehicleController v in Vehicles) {
			uidsList[uid_index] = v.UID;
			uid_index++;
		}
		
		using(ES2Writer writer = ES2Writer.Create("vehicles.txt")) {
			writer.Write<string>(uidsList, "uidsList");
			
			for(int vcount=0; vcount < Vehicles.Count; vcount++) {
				try {	
					// _PATH holds EO.EquipmentTag, which LoadVehicles passes to
					// PhotonNetwork.Instantiate as the prefab name.
					writer.Write<string>(Vehicles[vcount].EO.EquipmentTag, Vehicles[vcount].UID + "_PATH");
					writer.Write<Transform>(Vehicles[vcount].transform, Vehicles[vcount].UID + "_TRANSFORM");
					writer.Write<FieldController.CropType>(Vehicles[vcount].crop_type, Vehicles[vcount].UID + "_CROP_TYPE");
					writer.Write<int>(Vehicles[vcount].storage, Vehicles[vcount].UID + "_STORAGE");
					writer.Write<float>(Vehicles[vcount].moisture_level, Vehicles[vcount].UID + "_MOISTURE_LEVEL");
					writer.Write<float>(Vehicles[vcount].fuel_level, Vehicles[vcount].UID + "_FUEL_LEVEL");
					writer.Write<float>(Vehicles[vcount].dirt_level, Vehicles[vcount].UID + "_DIRT_LEVEL");
					writer.Write<float>(Vehicles[vcount].age, Vehicles[vcount].UID + "_AGE");
					writer.Write<int>(Vehicles[vcount].EO.saved_color, Vehicles[vcount].UID + "_COLOR");
					writer.Write<int>(Vehicles[vcount].EO.saved_wheels, Vehicles[vcount].UID + "_WHEELS");
					writer.Write<bool>(Vehicles[vcount].EO.saved_loader, Vehicles[vcount].UID + "_LOADER");
					writer.Write<bool>(Vehicles[vcount].EO.saved_fuel_truck, Vehicles[vcount].UID + "_FUEL_TRUCK");
					writer.Write<bool>(Vehicles[vcount].EO.saved_tracks, Vehicles[vcount].UID + "_TRACKS");
					
					// An empty string means no connected implement; the tag is written either way.
					if(Vehicles[vcount].connected_implement != null) {
						writer.Write<string>(Vehicles[vcount].connected_implement.UID, Vehicles[vcount].UID + "_CONNECTED_IMPLEMENT");
					} else {
						writer.Write<string>(string.Empty, Vehicles[vcount].UID + "_CONNECTED_IMPLEMENT");
					}
				} catch {
					// A failure part way through one vehicle keeps the tags already written for
					// it, and the loop moves on to the next vehicle.
					Debug.LogError("Error Saving: " + Vehicles[vcount].gameObject.name);
				}
			}
			
			// Data reaches disk on Save, and the using block then disposes the writer.
			writer.Save();
		}
	}
	
	/// <summary>
	/// Only the master client spawns saved vehicles, because each one is created over the network.
	/// Missing file or missing list returns quietly, and one corrupt entry is logged without
	/// stopping the rest.
	/// </summary>
	public void LoadVehicles() {
	    if(!PhotonNetwork.isMasterClient) {
			return;
		}
	
		//Load Vehicles
		if(!ES2.Exists("vehicles.txt")) {
			Debug.Log("No Vehicles");
			return;
		}
		
		using(ES2Reader reader = ES2Reader.Create("vehicles.txt")) {
			if(!reader.TagExists("uidsList")) { Debug.Log("No UID List!"); return; }
			string[] uidsList = reader.ReadArray<string>("uidsList");
		
			for(int vcount=0; vcount < uidsList.Length; vcount++) {
				try {
					// Paths of two characters or fewer are treated as empty and skipped, so an
					// empty _PATH never reaches PhotonNetwork.Instantiate.
					if(!(reader.TagExists(uidsList[vcount] + "_PATH") && reader.Read<string>(uidsList[vcount] + "_PATH").Length > 2)) {
						continue;
					}
						
					string FilePath = reader.Read<string>(uidsList[vcount] + "_PATH");
						
					// Spawned at the origin over the network, then moved into place below.
					GameObject nv = PhotonNetwork.Instantiate(FilePath, Vector3.zero, Quaternion.identity, 0);
						
					if(nv == null) {
						continue;
					}
						
					VehicleController v = nv.GetComponent<VehicleController>();
					v.UID = uidsList[vcount];
						
					// Added to Vehicles before its data is applied, so a vehicle whose later reads
					// throw still stays in the list.
					Vehicles.Add(v);
						
					// The saved transform is read into a temporary GameObject, and only position,
					// rotation and scale are copied across. A saved position of exactly zero
					// counts as unset: the vehicle goes to a home lot space and keeps its spawn
					// rotation.
					if(reader.TagExists(uidsList[vcount] + "_TRANSFORM")) {
						GameObject wrapper = new GameObject();
						reader.Read<Transform>(uidsList[vcount] + "_TRANSFORM", wrapper.transform);
						if(wrapper.transform.position == Vector3.zero) {
							wrapper.transform.position = IC.FindHomeLotSpace().position;
							nv.transform.position = wrapper.transform.position;
						} else {
							nv.transform.position = wrapper.transform.position;
							nv.transform.rotation = wrapper.transform.rotation;
							nv.transform.localScale = wrapper.transform.localScale;
						}
							
						Destroy(wrapper);
					}
					// Each value is applied only if its tag exists. A file without a tag leaves
					// that value at the prefab default.
					if(reader.TagExists(uidsList[vcount] + "_CROP_TYPE")) {
						v.crop_type = reader.Read<FieldController.CropType>(uidsList[vcount] + "_CROP_TYPE");
					}
					if(reader.TagExists(uidsList[vcount] + "_STORAGE")) {
						v.storage = reader.Read<int>(uidsList[vcount] + "_STORAGE");
					}
					if(reader.TagExists(uidsList[vcount] + "_MOISTURE_LEVEL")) {
						v.moisture_level = reader.Read<float>(uidsList[vcount] + "_MOISTURE_LEVEL");
					}
					if(reader.TagExists(uidsList[vcount] + "_FUEL_LEVEL")) {
						v.fuel_level = reader.Read<float>(uidsList[vcount] + "_FUEL_LEVEL");
					}
					if(reader.TagExists(uidsList[vcount] + "_DIRT_LEVEL")) {
						v.dirt_level = reader.Read<float>(uidsList[vcount] + "_DIRT_LEVEL");
					}
					if(reader.TagExists(uidsList[vcount] + "_AGE")) {
						v.age = reader.Read<float>(uidsList[vcount] + "_AGE");
					}
					if(reader.TagExists(uidsList[vcount] + "_COLOR")) {
						v.EO.saved_color = reader.Read<int>(uidsList[vcount] + "_COLOR");
					}
					if(reader.TagExists(uidsList[vcount] + "_WHEELS")) {
						v.EO.saved_wheels = reader.Read<int>(uidsList[vcount] + "_WHEELS");
					}
					if(reader.TagExists(uidsList[vcount] + "_LOADER")) {
						v.EO.saved_loader = reader.Read<bool>(uidsList[vcount] + "_LOADER");
					}
					if(reader.TagExists(uidsList[vcount] + "_FUEL_TRUCK")) {
						v.EO.saved_fuel_truck = reader.Read<bool>(uidsList[vcount] + "_FUEL_TRUCK");
					}
					if(reader.TagExists(uidsList[vcount] + "_TRACKS")) {
						v.EO.saved_tracks = reader.Read<bool>(uidsList[vcount] + "_TRACKS");
					}
					
					if(reader.TagExists(uidsList[vcount] + "_CONNECTED_IMPLEMENT")) {
						// Stored on the vehicle as UID_IMPLEMENT; an empty string means nothing
						// was connected when saved.
						v.UID_IMPLEMENT = reader.Read<string>(uidsList[vcount] + "_CONNECTED_IMPLEMENT");
					}
					
					// Equipment setup starts only after all the saved EO values are in place.
					StartCoroutine(v.EO.Initialize());
				} catch {
					Debug.LogError("Corrupt Vehicle!");
				}
			}
		}
	}
	
	/// <summary>
	/// Same uidsList layout as the vehicle file, plus mixer wagon amounts and the animals carried
	/// in trailers.
	/// </summary>
	public void SaveImplements() {
		//Save Implements

		int uid_index = 0;
		string[] uidsList = new string[Implements.Count];
		foreach(ImplementController i in Implements) {
			uidsList[uid_index] = i.UID;
			uid_index++;
		}

		using(ES2Writer writer = ES2Writer.Create("implements.txt")) {
			writer.Write<string>(uidsList, "uidsList");
			
			// One temporary GameObject is reused for every implement's transform and destroyed
			// after the file is saved.
			GameObject wrapper = new GameObject();
			
			for(int icount=0; icount < Implements.Count; icount++) {
				try {
					// Implements without EO or an EquipmentTag are skipped, even though their UID
					// is already in uidsList; LoadImplements later skips them because _PATH is
					// missing.
					if(Implements[icount].EO != null && Implements[icount].EO.EquipmentTag != null) {
						writer.Write<string>(Implements[icount].EO.EquipmentTag, Implements[icount].UID + "_PATH");
					} else {
						continue;
					}
					
					Transform t = wrapper.transform;
					t.position = Implements[icount].transform.position;
					t.rotation = Implements[icount].transform.rotation;
					// Scale is forced to 1 and the tag is copied, so the saved transform never
					// carries the implement's own scale.
					t.localScale = Vector3.one;
					t.tag = Implements[icount].tag;
					
					writer.Write<Transform>(t, Implements[icount].UID + "_TRANSFORM");
					writer.Write<FieldController.CropType>(Implements[icount].crop_type, Implements[icount].UID + "_CROP_TYPE");
					writer.Write<int>(Implements[icount].storage, Implements[icount].UID + "_STORAGE");
					writer.Write<float>(Implements[icount].moisture_level, Implements[icount].UID + "_MOISTURE_LEVEL");
					writer.Write<float>(Implements[icount].age, Implements[icount].UID + "_AGE");
					writer.Write<float>(Implements[icount].dirt_level, Implements[icount].UID + "_DIRT_LEVEL");
					writer.Write<int>(Implements[icount].EO.saved_color, Implements[icount].UID + "_COLOR");
					writer.Write<bool>(Implements[icount].EO.saved_seedfert, Implements[icount].UID + "_SEED_FERT");
					writer.Write<bool>(Implements[icount].EO.saved_tracks, Implements[icount].UID + "_TRACKS");
					
					//Save Mixer Wagon
					TrailerController this_t = Implements[icount].GetComponent<TrailerController>();
					
					// Mixer amounts are written only for mixer wagons; LoadImplements reads them
					// only for mixer wagons too.
					if(this_t != null && this_t.is_mixer_wagon) {
						writer.Write<float>(this_t.mixer_hay, Implements[icount].UID + "_mixer_hay");
						writer.Write<float>(this_t.mixer_straw, Implements[icount].UID + "_mixer_straw");
						writer.Write<float>(this_t.mixer_silage, Implements[icount].UID + "_mixer_silage");
						writer.Write<float>(this_t.mixer_feed, Implements[icount].UID + "_mixer_feed");
					}
					
					//Save Animals
					string[] animal_l = new string[0];
					
					// An animal id list is written in every case, empty when there is no trailer
					// or no animals. Animal tags join the implement UID and the animal id, e.g.
					// abc_cow7_health.
					if(this_t != null && this_t.animals.Count > 0) {
						animal_l = new string[this_t.animals.Count];
						for(int ac=0; ac < this_t.animals.Count; ac++) {
							animal_l[ac] = this_t.animals[ac].animal_id;
						}
						
						writer.Write<string>(animal_l, Implements[icount].UID + "_animal_idsList");
						
						for(int acount=0; acount < this_t.animals.Count; acount++) {
							try {
								writer.Write<string>(this_t.animals[acount].child_id, Implements[icount].UID + "_" + this_t.animals[acount].animal_id + "_child_id");
								writer.Write<Animal.AnimalType>(this_t.animals[acount].animal_type, Implements[icount].UID + "_" + this_t.animals[acount].animal_id + "_animal_type");
								writer.Write<Animal.AnimalSex>(this_t.animals[acount].animal_sex, Implements[icount].UID + "_" + this_t.animals[acount].animal_id + "_animal_sex");
								writer.Write<float>(this_t.animals[acount].health, Implements[icount].UID + "_" + this_t.animals[acount].animal_id + "_health");
								writer.Write<float>(this_t.animals[acount].hunger, Implements[icount].UID + "_" + this_t.animals[acount].animal_id + "_hunger");
								writer.Write<float>(this_t.animals[acount].production, Implements[icount].UID + "_" + this_t.animals[acount].animal_id + "_production");
								writer.Write<float>(this_t.animals[acount].age, Implements[icount].UID + "_" + this_t.animals[acount].animal_id + "_age");
								writer.Write<float>(this_t.animals[acount].child_age, Implements[icount].UID + "_" + this_t.animals[acount].animal_id + "_child_age");
								writer.Write<float>(this_t.animals[acount].pregnancy, Implements[icount].UID + "_" + this_t.animals[acount].animal_id + "_pregnancy");
								writer.Write<int>(this_t.animals[acount].barn_number, Implements[icount].UID + "_" + this_t.animals[acount].animal_id + "_barn_number");
							} catch {
								// One bad animal is logged and skipped; the implement's other tags
								// are kept.
								Debug.LogError("Error Saving Animal: " + this_t.animals[acount].animal_id);
							}
						}
					} else {
						writer.Write<string>(animal_l, Implements[icount].UID + "_animal_idsList");
					}
				} catch {
					Debug.LogError("Error Saving Implement: " + Implements[icount].gameObject.name);
				}
			}
			
			writer.Save();
			
			Destroy(wrapper);
		}
	}
	
	/// <summary>
	/// Mirror of LoadVehicles for implements: master client only, spawned over the network, placed
	/// from the saved transform, then filled with the stored values, mixer amounts and animals.
	/// </summary>
	public void LoadImplements() {
	    if(!PhotonNetwork.isMasterClient) {
			return;
		}
	
		//Load Implements
		if(!ES2.Exists("implements.txt")) {
			Debug.Log("No Implements");
			return;
		}
		
		using(ES2Reader reader = ES2Reader.Create("implements.txt")) {
			if(!reader.TagExists("uidsList")) { Debug.Log("No UID List!"); return; }
			string[] uidsList = reader.ReadArray<string>("uidsList");
		
			for(int vcount=0; vcount < uidsList.Length; vcount++) {
				try {
					if(!(reader.TagExists(uidsList[vcount] + "_PATH") && reader.Read<string>(uidsList[vcount] + "_PATH").Length > 2)) {
						continue;
					}
						
					string FilePath = reader.Read<string>(uidsList[vcount] + "_PATH");
					
					// Second length check; the "more than 2 characters" test above already rules
					// out an empty path.
					if(FilePath.Length == 0) {
						continue;
					}
						
					GameObject nv = PhotonNetwork.Instantiate(FilePath, Vector3.zero, Quaternion.identity, 0);
						
					if(nv == null) {
						continue;
					}
						
					ImplementController i = nv.GetComponent<ImplementController>();
					i.UID = uidsList[vcount];
						
					Implements.Add(i);
					if(reader.TagExists(uidsList[vcount] + "_TRANSFORM")) {
						GameObject wrapper = new GameObject();
						reader.Read<Transform>(uidsList[vcount] + "_TRANSFORM", wrapper.transform);
						// As with vehicles, a zero position sends the implement to a home lot
						// space without changing its rotation or scale.
						if(wrapper.transform.position == Vector3.zero) {
							wrapper.transform.position = IC.FindHomeLotSpace().position;
							nv.transform.position = wrapper.transform.position;
						} else {
							nv.transform.position = wrapper.transform.position;
							nv.transform.rotation = wrapper.transform.rotation;
							nv.transform.localScale = wrapper.transform.localScale;
						}
							
						Destroy(wrapper);
					}

					if(reader.TagExists(uidsList[vcount] + "_CROP_TYPE")) {
						i.crop_type = reader.Read<FieldController.CropType>(uidsList[vcount] + "_CROP_TYPE");
					}
					if(reader.TagExists(uidsList[vcount] + "_STORAGE")) {
						i.storage = reader.Read<int>(uidsList[vcount] + "_STORAGE");
					}
					if(reader.TagExists(uidsList[vcount] + "_MOISTURE_LEVEL")) {
						i.moisture_level = reader.Read<float>(uidsList[vcount] + "_MOISTURE_LEVEL");
					}
					if(reader.TagExists(uidsList[vcount] + "_AGE")) {
						i.age = reader.Read<float>(uidsList[vcount] + "_AGE");
					}
					if(reader.TagExists(uidsList[vcount] + "_DIRT_LEVEL")) {
						i.dirt_level = reader.Read<float>(uidsList[vcount] + "_DIRT_LEVEL");
					}
					if(reader.TagExists(uidsList[vcount] + "_COLOR")) {
						i.EO.saved_color = reader.Read<int>(uidsList[vcount] + "_COLOR");
					}
					if(reader.TagExists(uidsList[vcount] + "_SEED_FERT")) {
						i.EO.saved_seedfert = reader.Read<bool>(uidsList[vcount] + "_SEED_FERT");
					}
					if(reader.TagExists(uidsList[vcount] + "_TRACKS")) {
						i.EO.saved_tracks = reader.Read<bool>(uidsList[vcount] + "_TRACKS");
					}
					
					//Get Trailer to load Mixer wagon and Animals
					TrailerController t = i.GetComponent<TrailerController>();
					
					//Load Mixer Wagon
					if(t != null && t.is_mixer_wagon) {
						if(reader.TagExists(uidsList[vcount] + "_mixer_hay")) {
							t.mixer_hay = reader.Read<float>(uidsList[vcount] + "_mixer_hay");
						}
						if(reader.TagExists(uidsList[vcount] + "_mixer_straw")) {
							t.mixer_straw = reader.Read<float>(uidsList[vcount] + "_mixer_straw");
						}
						if(reader.TagExists(uidsList[vcount] + "_mixer_silage")) {
							t.mixer_silage = reader.Read<float>(uidsList[vcount] + "_mixer_silage");
						}
						if(reader.TagExists(uidsList[vcount] + "_mixer_feed")) {
							t.mixer_feed = reader.Read<float>(uidsList[vcount] + "_mixer_feed");
						}
					}

					//Load Animals
					if(reader.TagExists(uidsList[vcount] + "_animal_idsList") && t != null && reader.ReadArray<string>(uidsList[vcount] + "_animal_idsList").Length > 0) {
						string[] animal_l = reader.ReadArray<string>(uidsList[vcount] + "_animal_idsList");
						for(int acount=0; acount < animal_l.Length; acount++) {
							try {
								Animal a = new Animal();
								a.animal_id = animal_l[acount];
								
								if(reader.TagExists(uidsList[vcount] + "_" + animal_l[acount] + "_child_id")) {
									a.child_id = reader.Read<string>(uidsList[vcount] + "_" + animal_l[acount] + "_child_id");
								}
								if(reader.TagExists(uidsList[vcount] + "_" + animal_l[acount] + "_animal_type")) {
									a.animal_type = reader.Read<Animal.AnimalType>(uidsList[vcount] + "_" + animal_l[acount] + "_animal_type");
								}
								if(reader.TagExists(uidsList[vcount] + "_" + animal_l[acount] + "_animal_sex")) {
									a.animal_sex = reader.Read<Animal.AnimalSex>(uidsList[vcount] + "_" + animal_l[acount] + "_animal_sex");
								}
								if(reader.TagExists(uidsList[vcount] + "_" + animal_l[acount] + "_health")) {
									a.health = reader.Read<float>(uidsList[vcount] + "_" + animal_l[acount] + "_health");
								}
								if(reader.TagExists(uidsList[vcount] + "_" + animal_l[acount] + "_hunger")) {
									a.hunger = reader.Read<float>(uidsList[vcount] + "_" + animal_l[acount] + "_hunger");
								}
								if(reader.TagExists(uidsList[vcount] + "_" + animal_l[acount] + "_production")) {
									a.production = reader.Read<float>(uidsList[vcount] + "_" + animal_l[acount] + "_production");
								}
								if(reader.TagExists(uidsList[vcount] + "_" + animal_l[acount] + "_age")) {
									a.age = reader.Read<float>(uidsList[vcount] + "_" + animal_l[acount] + "_age");
								}
								if(reader.TagExists(uidsList[vcount] + "_" + animal_l[acount] + "_child_age")) {
									a.child_age = reader.Read<float>(uidsList[vcount] + "_" + animal_l[acount] + "_child_age");
								}
								if(reader.TagExists(uidsList[vcount] + "_" + animal_l[acount] + "_pregnancy")) {
									a.pregnancy = reader.Read<float>(uidsList[vcount] + "_" + animal_l[acount] + "_pregnancy");
								}
								if(reader.TagExists(uidsList[vcount] + "_" + animal_l[acount] + "_barn_number")) {
									a.barn_number = reader.Read<int>(uidsList[vcount] + "_" + animal_l[acount] + "_barn_number");
								}
								
								t.animals.Add(a);
							} catch {
								Debug.LogError("Corrupt Animal!");
							}
						}
					}
					
					// Equipment setup starts after all values and animals are in place.
					StartCoroutine(i.EO.Initialize());
				} catch {
					Debug.LogError("Corrupt Implement!");
				}
			}
		}
	}
	
	/// <summary>
	/// Writes one file per field index: field_0.txt, field_1.txt and so on, so FieldControllers
	/// must keep the same order between save and load. The purchase flag and growth layers 0 and 3
	/// are written for every field; layers 4, 5 and 8 and the foliage type map only where no_field
	/// is false. Each field has its own try.
	/// </summary>
	public void SaveFields() {
		ushort[,] growthmap = new ushort[256,256];
		FieldController.CropType[,] foliage_type_map = new FieldController.CropType[256,256];
		
		for(int fcount=0; fcount < FieldControllers.Length; fcount++) {
			try {
				using(ES2Writer writer = ES2Writer.Create("field_" + fcount + ".txt")) {
				
					writer.Write<bool>(FieldControllers[fcount].is_purchased, "is_purchased");
					
					// Copies one 256 by 256 layer of the three-dimensional growth_data into the 2D
					// buffer that ES2 writes. The same buffer is reused for each layer and each
					// field.
					for(int y=0; y < 256; y++) {
						for(int x=0; x < 256; x++) {
							growthmap[x,y] = FieldControllers[fcount].growth_data[x,y,0];
						}
					}
					writer.Write<ushort>(growthmap, "growth_data_0");
					
					for(int y=0; y < 256; y++) {
						for(int x=0; x < 256; x++) {
							growthmap[x,y] = FieldControllers[fcount].growth_data[x,y,3];
						}
					}
					writer.Write<ushort>(growthmap, "growth_data_3");
						
					if(!FieldControllers[fcount].no_field) {
						for(int y=0; y < 256; y++) {
							for(int x=0; x < 256; x++) {
								growthmap[x,y] = FieldControllers[fcount].growth_data[x,y,4];
								
								foliage_type_map[x,y] = FieldControllers[fcount].foliage_type[x,y];
							}
						}
						writer.Write<ushort>(growthmap, "growth_data_4");
						
						writer.Write<FieldController.CropType>(foliage_type_map, "foliage_type");
					}
					
					if(!FieldControllers[fcount].no_field) {
						for(int y=0; y < 256; y++) {
							for(int x=0; x < 256; x++) {
								growthmap[x,y] = FieldControllers[fcount].growth_data[x,y,5];
							}
						}
						writer.Write<ushort>(growthmap, "growth_data_5");
					}
					
					if(!FieldControllers[fcount].no_field) {
						for(int y=0; y < 256; y++) {
							for(int x=0; x < 256; x++) {
								growthmap[x,y] = FieldControllers[fcount].growth_data[x,y,8];
							}
						}
						writer.Write<ushort>(growthmap, "growth_data_8");
					}
					
					writer.Save();
				}
			} catch {
				Debug.LogError("Failed Saving Field " + fcount);
			}
		}
	}
	

	/// <summary>
	/// Reads field_N.txt for each index. The purchase flag is applied in every case and hides the
	/// purchase marker. Growth layers and foliage types are skipped under beta_reset, and the extra
	/// layers load only for real fields. A missing file or tag leaves the field as the scene set
	/// it.
	/// </summary>
	public void LoadFields() {
	    //Load Field Purchased Status
		   
		for(int fcount=0; fcount < FieldControllers.Length; fcount++) {
			try {
				if(ES2.Exists("field_" + fcount + ".txt")) {
					using(ES2Reader reader = ES2Reader.Create("field_" + fcount + ".txt")) {
						if(reader.TagExists("is_purchased")) {
							FieldControllers[fcount].is_purchased = reader.Read<bool>("is_purchased");
						}
						
						if(FieldControllers[fcount].purchase_transform != null && FieldControllers[fcount].is_purchased) {
							FieldControllers[fcount].purchase_transform.gameObject.SetActive(false);
						}
						
						if(!beta_reset) {
							if(reader.TagExists("growth_data_0")) {
								FieldControllers[fcount].InitializeField(reader.Read2DArray<ushort>("growth_data_0"), 0);
							}
							
							if(reader.TagExists("growth_data_3")) {
								FieldControllers[fcount].InitializeField(reader.Read2DArray<ushort>("growth_data_3"), 3);
							}

							if(!FieldControllers[fcount].no_field) {
								if(reader.TagExists("growth_data_4")) {
									FieldControllers[fcount].InitializeField(reader.Read2DArray<ushort>("growth_data_4"), 4);
								}

								if(reader.TagExists("growth_data_5")) {
									FieldControllers[fcount].InitializeField(reader.Read2DArray<ushort>("growth_data_5"), 5);
								}
								
								if(reader.TagExists("growth_data_8")) {
									FieldControllers[fcount].InitializeField(reader.Read2DArray<ushort>("growth_data_8"), 8);
								}
								
								if(reader.TagExists("foliage_type")) {
									FieldControllers[fcount].InitializeFoliageType(reader.Read2DArray<FieldController.CropType>("foliage_type"));
								}
							}
						}
					}
				}
			} catch {
				Debug.LogError("Field " + fcount + " Loading Error!");
			}
		}
	}

	/// <summary>
	/// The day speed is taken from IC, not from this class's daySpeed, and saved under the tag
	/// timeSpeed.
	/// </summary>
	public void SaveSettings() {
		using(ES2Writer writer = ES2Writer.Create("settings.txt")) {
			writer.Write<float>(IC.daySpeed, "timeSpeed");
			writer.Write<float>(touchSensitivity, "touchSensitivity");
			writer.Write<int>(IC.steeringMethod, "steeringMethod");
			writer.Write<bool>(easy_mud, "EasyMud");
			writer.Write<int>(IC.qualityLevel, "qualityLevel");
			writer.Write<int>(IC.resolutionLevel, "resolutionLevel");
			
			writer.Save();
		}
	}
	
	/// <summary>
	/// Each value goes through an IC setter rather than straight into a field, in this order: day
	/// speed, touch, steering, easy mud, resolution, then quality.
	/// </summary>
	public void LoadSettings() {
	    //Load Settings Data
		if(!ES2.Exists("settings.txt")) {
			Debug.Log("No Settings");
			return;
		}
		
		using(ES2Reader reader = ES2Reader.Create("settings.txt")) {
			if(reader.TagExists("timeSpeed")) {
				IC.SetDaySpeed(reader.Read<float>("timeSpeed"));
			}
			if(reader.TagExists("touchSensitivity")) {
				IC.SetTouchSensitivity(reader.Read<float>("touchSensitivity"));
			}
			if(reader.TagExists("steeringMethod")) {
				IC.SetupSteeringToggles(reader.Read<int>("steeringMethod"));
			}
			if(reader.TagExists("EasyMud")) {
				IC.SetEasyMudToggle(reader.Read<bool>("EasyMud"));
			}
			if(reader.TagExists("resolutionLevel")) {
				IC.SetupResolution(reader.Read<int>("resolutionLevel"));
			}
			if(reader.TagExists("qualityLevel")) {
				IC.SetupGraphicsQuality(reader.Read<int>("qualityLevel"));
			}
		}			
	}
	
	/// <summary>
	/// Four files, one per bale list, each holding bale_count and the transforms bale_0 onward.
	/// Each file has its own try, so a failing list does not stop the others.
	/// </summary>
	public void SaveBales() {
		try {
			using(ES2Writer writer1 = ES2Writer.Create("RoundBalesHay.txt")) {
	            writer1.Write<int>(RoundBalesHay.Count, "bale_count");
				if(RoundBalesHay.Count > 0) {
					for(int bcount=0; bcount < RoundBalesHay.Count; bcount++) {
						writer1.Write<Transform>(RoundBalesHay[bcount], "bale_" + bcount);
					}
				}
				writer1.Save();
			}
		} catch {
			Debug.LogError("Error Saving RoundBalesHay!");
		}
		
		try {
			using(ES2Writer writer2 = ES2Writer.Create("RoundBalesStraw.txt")) {
	            writer2.Write<int>(RoundBalesStraw.Count, "bale_count");
				if(RoundBalesStraw.Count > 0) {
					for(int bcount=0; bcount < RoundBalesStraw.Count; bcount++) {
						writer2.Write<Transform>(RoundBalesStraw[bcount], "bale_" + bcount);
					}
				}
				writer2.Save();
			}
		} catch {
			Debug.LogError("Error Saving RoundBalesStraw!");
		}
        
		try {
			using(ES2Writer writer3 = ES2Writer.Create("SquareBalesHay.txt")) {
	            writer3.Write<int>(SquareBalesHay.Count, "bale_count");
				if(SquareBalesHay.Count > 0) {
					for(int bcount=0; bcount < SquareBalesHay.Count; bcount++) {
						writer3.Write<Transform>(SquareBalesHay[bcount], "bale_" + bcount);
					}
				}
				writer3.Save();
			}
		} catch {
			Debug.LogError("Error Saving SquareBalesHay!");
		}
		
		try {
			using(ES2Writer writer4 = ES2Writer.Create("SquareBalesStraw.txt")) {
	            writer4.Write<int>(SquareBalesStraw.Count, "bale_count");
				if(SquareBalesStraw.Count > 0) {
					for(int bcount=0; bcount < SquareBalesStraw.Count; bcount++) {
						writer4.Write<Transform>(SquareBalesStraw[bcount], "bale_" + bcount);
					}
				}
				writer4.Save();
			}
		} catch {
			Debug.LogError("Error Saving SquareBalesStraw!");
		}
	}
	
	/// <summary>
	/// For each file, spawns bale_count networked bales by prefab name; the count is read again on
	/// every pass of the loop. An index whose tag is missing is skipped. A saved origin position
	/// puts the bale 1 unit above a home lot space.
	/// </summary>
	public void LoadBales() {
	    //Load Round Bales
		try {
			if(ES2.Exists("RoundBalesHay.txt")) {
				using(ES2Reader reader = ES2Reader.Create("RoundBalesHay.txt")) {
					if(reader.TagExists("bale_count") && reader.Read<int>("bale_count") > 0) {
						for(int i=0; i < reader.Read<int>("bale_count"); i++) {
							if(reader.TagExists("bale_"+i)) {
								GameObject rb = PhotonNetwork.Instantiate("FUSA_Round_Bale_Hay", Vector3.zero, Quaternion.identity, 0);
								
								GameObject wrap = new GameObject();
									
								reader.Read<Transform>("bale_"+i, wrap.transform);
								
								if(wrap.transform.position == Vector3.zero) {
									wrap.transform.position = IC.FindHomeLotSpace().position;
									rb.transform.position = new Vector3(wrap.transform.position.x, wrap.transform.position.y + 1, wrap.transform.position.z);
								} else {
									rb.transform.position = wrap.transform.position;
									rb.transform.rotation = wrap.transform.rotation;
									rb.transform.localScale = wrap.transform.localScale;
								}
								
								Destroy(wrap);
								// Overrides any scale copied above, so loaded bales always have
								// scale 1.
								rb.transform.localScale = Vector3.one;
								RoundBalesHay.Add(rb.transform);
							}
						}
					}
				}
			}
		} catch {
			Debug.LogError("Error Loading RoundBalesHay!");
		}
		
        //Load Round Bales
		try {
			if(ES2.Exists("RoundBalesStraw.txt")) {
				using(ES2Reader reader = ES2Reader.Create("RoundBalesStraw.txt")) {
					if(reader.TagExists("bale_count") && reader.Read<int>("bale_count") > 0) {
						for(int i=0; i < reader.Read<int>("bale_count"); i++) {
							if(reader.TagExists("bale_"+i)) {
								GameObject rb = PhotonNetwork.Instantiate("FUSA_Round_Bale_Straw", Vector3.zero, Quaternion.identity, 0);
								
								GameObject wrap = new GameObject();
									
								reader.Read<Transform>("bale_"+i, wrap.transform);
								
								if(wrap.transform.position == Vector3.zero) {
									wrap.transform.position = IC.FindHomeLotSpace().position;
									rb.transform.position = new Vector3(wrap.transform.position.x, wrap.transform.position.y + 1, wrap.transform.position.z);
								} else {
									rb.transform.position = wrap.transform.position;
									rb.transform.rotation = wrap.transform.rotation;
									rb.transform.localScale = wrap.transform.localScale;
								}
								
								Destroy(wrap);
								rb.transform.localScale = Vector3.one;
								RoundBalesStraw.Add(rb.transform);
							}
						}
					}
				}
			}
		} catch {
			Debug.LogError("Error Loading RoundBalesStraw!");
		}
		
		//Load Square Bales
		try {
			if(ES2.Exists("SquareBalesHay.txt")) {
				using(ES2Reader reader = ES2Reader.Create("SquareBalesHay.txt")) {
					if(reader.TagExists("bale_count") && reader.Read<int>("bale_count") > 0) {
						for(int i=0; i < reader.Read<int>("bale_count"); i++) {
							if(reader.TagExists("bale_"+i)) {
								GameObject sb = PhotonNetwork.Instantiate("FUSA_Square_Bale_Hay", Vector3.zero, Quaternion.identity, 0);
								
								GameObject wrap = new GameObject();
									
								reader.Read<Transform>("bale_"+i, wrap.transform);
								
								if(wrap.transform.position == Vector3.zero) {
									wrap.transform.position = IC.FindHomeLotSpace().position;
									sb.transform.position = new Vector3(wrap.transform.position.x, wrap.transform.position.y + 1, wrap.transform.position.z);
								} else {
									sb.transform.position = wrap.transform.position;
									sb.transform.rotation = wrap.transform.rotation;
									sb.transform.localScale = wrap.transform.localScale;
								}
								
								Destroy(wrap);
								sb.transform.localScale = Vector3.one;
								SquareBalesHay.Add(sb.transform);
							}
						}
					}
				}
			}
		} catch {
			Debug.LogError("Error Loading SquareBalesHay!");
		}
        
        //Load Square Bales
		try {
			if(ES2.Exists("SquareBalesStraw.txt")) {
				using(ES2Reader reader = ES2Reader.Create("SquareBalesStraw.txt")) {
					if(reader.TagExists("bale_count") && reader.Read<int>("bale_count") > 0) {
						for(int i=0; i < reader.Read<int>("bale_count"); i++) {
							if(reader.TagExists("bale_"+i)) {
								GameObject sb = PhotonNetwork.Instantiate("FUSA_Square_Bale_Straw", Vector3.zero, Quaternion.identity, 0);
								
								GameObject wrap = new GameObject();
									
								reader.Read<Transform>("bale_"+i, wrap.transform);
								
								if(wrap.transform.position == Vector3.zero) {
									wrap.transform.position = IC.FindHomeLotSpace().position;
									sb.transform.position = new Vector3(wrap.transform.position.x, wrap.transform.position.y + 1, wrap.transform.position.z);
								} else {
									sb.transform.position = wrap.transform.position;
									sb.transform.rotation = wrap.transform.rotation;
									sb.transform.localScale = wrap.transform.localScale;
								}
								
								Destroy(wrap);
								sb.transform.localScale = Vector3.one;
								SquareBalesStraw.Add(sb.transform);
							}
						}
					}
				}
			}
		} catch {
			Debug.LogError("Error Loading SquareBalesStraw!");
		}
	}
	
	/// <summary>
	/// Same layout as the bale files, with log_count and log_i tags, for the three log sizes.
	/// </summary>
	public void SaveLogs() {
		try {
			using(ES2Writer writer1 = ES2Writer.Create("SmallLogs.txt")) {
	            writer1.Write<int>(SmallLogs.Count, "log_count");
				if(SmallLogs.Count > 0) {
					for(int bcount=0; bcount < SmallLogs.Count; bcount++) {
						writer1.Write<Transform>(SmallLogs[bcount], "log_" + bcount);
					}
				}
				writer1.Save();
			}
		} catch {
			Debug.LogError("Error Saving SmallLogs!");
		}
		
		try {
			using(ES2Writer writer2 = ES2Writer.Create("MediumLogs.txt")) {
	            writer2.Write<int>(MediumLogs.Count, "log_count");
				if(MediumLogs.Count > 0) {
					for(int bcount=0; bcount < MediumLogs.Count; bcount++) {
						writer2.Write<Transform>(MediumLogs[bcount], "log_" + bcount);
					}
				}
				writer2.Save();
			}
		} catch {
			Debug.LogError("Error Saving MediumLogs!");
		}
        
		try {
			using(ES2Writer writer3 = ES2Writer.Create("LargeLogs.txt")) {
	            writer3.Write<int>(LargeLogs.Count, "log_count");
				if(LargeLogs.Count > 0) {
					for(int bcount=0; bcount < LargeLogs.Count; bcount++) {
						writer3.Write<Transform>(LargeLogs[bcount], "log_" + bcount);
					}
				}
				writer3.Save();
			}
		} catch {
			Debug.LogError("Error Saving LargeLogs!");
		}
	}
	
	/// <summary>
	/// Works like LoadBales, except that the saved scale is kept.
	/// </summary>
	public void LoadLogs() {
	    //Load Small Logs
		try {
			if(ES2.Exists("SmallLogs.txt")) {
				using(ES2Reader reader = ES2Reader.Create("SmallLogs.txt")) {
					if(reader.TagExists("log_count") && reader.Read<int>("log_count") > 0) {
						for(int i=0; i < reader.Read<int>("log_count"); i++) {
							if(reader.TagExists("log_"+i)) {
								GameObject sl = PhotonNetwork.Instantiate("FUSA_Small_Log", Vector3.zero, Quaternion.identity, 0);
								
								GameObject wrap = new GameObject();
									
								reader.Read<Transform>("log_"+i, wrap.transform);
								
								if(wrap.transform.position == Vector3.zero) {
									wrap.transform.position = IC.FindHomeLotSpace().position;
									sl.transform.position = new Vector3(wrap.transform.position.x, wrap.transform.position.y + 1, wrap.transform.position.z);
								} else {
									sl.transform.position = wrap.transform.position;
									sl.transform.rotation = wrap.transform.rotation;
									sl.transform.localScale = wrap.transform.localScale;
								}
								
								Destroy(wrap);
								
								SmallLogs.Add(sl.transform);
							}
						}
					}
				}
			}
		} catch {
			Debug.LogError("Error Loading SmallLogs!");
		}
		
        //Load Medium Logs
		try {
			if(ES2.Exists("MediumLogs.txt")) {
				using(ES2Reader reader = ES2Reader.Create("MediumLogs.txt")) {
					if(reader.TagExists("log_count") && reader.Read<int>("log_count") > 0) {
						for(int i=0; i < reader.Read<int>("log_count"); i++) {
							if(reader.TagExists("log_"+i)) {
								GameObject ml = PhotonNetwork.Instantiate("FUSA_Medium_Log", Vector3.zero, Quaternion.identity, 0);
								
								GameObject wrap = new GameObject();
									
								reader.Read<Transform>("log_"+i, wrap.transform);
								
								if(wrap.transform.position == Vector3.zero) {
									wrap.transform.position = IC.FindHomeLotSpace().position;
									ml.transform.position = new Vector3(wrap.transform.position.x, wrap.transform.position.y + 1, wrap.transform.position.z);
								} else {
									ml.transform.position = wrap.transform.position;
									ml.transform.rotation = wrap.transform.rotation;
									ml.transform.localScale = wrap.transform.localScale;
								}
								
								Destroy(wrap);
								
								MediumLogs.Add(ml.transform);
							}
						}
					}
				}
			}
		} catch {
			Debug.LogError("Error Loading MediumLogs!");
		}
		
		//Load Large Logs
		try {
			if(ES2.Exists("LargeLogs.txt")) {
				using(ES2Reader reader = ES2Reader.Create("LargeLogs.txt")) {
					if(reader.TagExists("log_count") && reader.Read<int>("log_count") > 0) {
						for(int i=0; i < reader.Read<int>("log_count"); i++) {
							if(reader.TagExists("log_"+i)) {
								GameObject ll = PhotonNetwork.Instantiate("FUSA_Large_Log", Vector3.zero, Quaternion.identity, 0);
								
								GameObject wrap = new GameObject();
									
								reader.Read<Transform>("log_"+i, wrap.transform);
								
								if(wrap.transform.position == Vector3.zero) {
									wrap.transform.position = IC.FindHomeLotSpace().position;
									ll.transform.position = new Vector3(wrap.transform.position.x, wrap.transform.position.y + 1, wrap.transform.position.z);
								} else {
									ll.transform.position = wrap.transform.position;
									ll.transform.rotation = wrap.transform.rotation;
									ll.transform.localScale = wrap.transform.localScale;
								}
								
								Destroy(wrap);
								
								LargeLogs.Add(ll.transform);
							}
						}
					}
				}
			}
		} catch {
			Debug.LogError("Error Loading LargeLogs!");
		}
	}
	
	/// <summary>
	/// Records one active flag for each child of each woods root, tagged tree_0, tree_1 and so on
	/// by child index. A root with no children produces an empty file.
	/// </summary>
	public void SaveWoods() {
		try {
			//Get Trees
			using(ES2Writer writer1 = ES2Writer.Create("WoodsOneLogTrees.txt")) {
				if(WoodsOneLogTreesRoot.childCount > 0) {
					for(int wccount=0; wccount < WoodsOneLogTreesRoot.childCount; wccount++) {
						writer1.Write<bool>(WoodsOneLogTreesRoot.GetChild(wccount).gameObject.activeSelf, "tree_" + wccount);
					}
				}
				
				writer1.Save();
			}
		} catch {
			Debug.LogError("Error Saving WoodsOneLogTrees!");
		}
		
		try {
			using(ES2Writer writer2 = ES2Writer.Create("WoodsTwoLogTrees.txt")) {
				if(WoodsTwoLogTreesRoot.childCount > 0) {
					for(int wccount=0; wccount < WoodsTwoLogTreesRoot.childCount; wccount++) {
						writer2.Write<bool>(WoodsTwoLogTreesRoot.GetChild(wccount).gameObject.activeSelf, "tree_" + wccount);
					}
				}
				
				writer2.Save();
			}
		} catch {
			Debug.LogError("Error Saving WoodsTwoLogTrees!");
		}
	}
	
	/// <summary>
	/// Matches flags to children by index, so the hierarchy order must match the one that was
	/// saved. Children beyond the saved count keep their scene state.
	/// </summary>
	public void LoadWoods() {
		//Load Trees
		try {
			if(ES2.Exists("WoodsOneLogTrees.txt")) {
				using(ES2Reader reader = ES2Reader.Create("WoodsOneLogTrees.txt")) {
					for(int i=0; i < WoodsOneLogTreesRoot.childCount; i++) {
						if(reader.TagExists("tree_"+i)) {
							WoodsOneLogTreesRoot.GetChild(i).gameObject.SetActive(reader.Read<bool>("tree_" + i));
						}
					}
				}
			}
		} catch {
			Debug.LogError("Error Loading WoodsOneLogTrees!");
		}
		
		//Load Trees
		try {
			if(ES2.Exists("WoodsTwoLogTrees.txt")) {
				using(ES2Reader reader = ES2Reader.Create("WoodsTwoLogTrees.txt")) {
					for(int i=0; i < WoodsTwoLogTreesRoot.childCount; i++) {
						if(reader.TagExists("tree_"+i)) {
							WoodsTwoLogTreesRoot.GetChild(i).gameObject.SetActive(reader.Read<bool>("tree_" + i));
						}
					}
				}
			}
		} catch {
			Debug.LogError("Error Loading WoodsTwoLogTrees!");
		}
	}
	
	/// <summary>
	/// Saves the clock, calendar, global moisture, snow level and the year weather tables. Hour is
	/// stored as a float, the other counters as ints.
	/// </summary>
	public void SaveWeather() {
		using(ES2Writer writer = ES2Writer.Create("weather.txt")) {
			writer.Write<float>(globalMoisture, "globalMoisture");
			writer.Write<float>(shader_snow_level, "shader_snow_level");
			writer.Write<int>(weather.minuteCounter, "minuteCounter");
			writer.Write<float>(weather.Hour, "Hour");
			writer.Write<int>(weather.dayCounter, "dayCounter");
			writer.Write<int>(weather.monthCounter, "monthCounter");
			writer.Write<int>(weather.yearCounter, "yearCounter");
			
			// YearWeather and YearWeatherAfternoon are arrays; LoadWeather reads them back with
			// ReadArray.
			writer.Write<int>(weather.UWF.YearWeather, "Weather_YearWeather");
			writer.Write<int>(weather.UWF.YearWeatherAfternoon, "Weather_YearWeatherAfternoon");
			
			writer.Save();
		}
	}
	
	/// <summary>
	/// Does nothing under beta_reset. Without a file, only the UWF day is set to 1. Otherwise the
	/// saved values are applied, then weather.LoadTime and ChangeSeason run.
	/// </summary>
	public void LoadWeather() {
		if(beta_reset) {
			return;
		}
		
		//Load Weather
		if(!ES2.Exists("weather.txt")) {
			Debug.Log("No Weather");
			
			weather.UWF.current_day = 1;
			
			return;
		}
		using(ES2Reader reader = ES2Reader.Create("weather.txt")) {
			if(reader.TagExists("globalMoisture")) {
				globalMoisture = reader.Read<float>("globalMoisture");
			}
			if(reader.TagExists("shader_snow_level")) {
				shader_snow_level = reader.Read<float>("shader_snow_level");
			}
			if(reader.TagExists("minuteCounter")) {
				// The saved clock goes into the start-time fields rather than the running
				// counters; weather.LoadTime is called once all reads are done.
				weather.startTimeMinute = reader.Read<int>("minuteCounter");
			}
			if(reader.TagExists("Hour")) {
				weather.startTimeHour = reader.Read<float>("Hour");
			}
			if(reader.TagExists("dayCounter")) {
				// Day, month and year are set on both weather and UWF so the two stay in step.
				weather.dayCounter = reader.Read<int>("dayCounter");
				weather.UWF.current_day = reader.Read<int>("dayCounter");
			} else {
				weather.UWF.current_day = 1;
			}
			if(reader.TagExists("monthCounter")) {
				weather.monthCounter = reader.Read<int>("monthCounter");
				weather.UWF.current_month = reader.Read<int>("monthCounter");
			}
			if(reader.TagExists("yearCounter")) {
				weather.yearCounter = reader.Read<int>("yearCounter");
				weather.UWF.current_year = reader.Read<int>("yearCounter");
			}
			
			if(reader.TagExists("Weather_YearWeather")) {
				weather.UWF.YearWeather = reader.ReadArray<int>("Weather_YearWeather");
			}
			if(reader.TagExists("Weather_YearWeatherAfternoon")) {
				weather.UWF.YearWeatherAfternoon = reader.ReadArray<int>("Weather_YearWeatherAfternoon");
			}
		}
		
		//Go ahead and load the time
		weather.LoadTime();
		// ChangeSeason also clears UWF.change_season here. In month 1 it resets globalMoisture to
		// 50, replacing the value just loaded.
		ChangeSeason();
	}
	
	/// <summary>
	/// Market state lives on GrainElevator and LYC. Each product has a multiplier array, a quantity
	/// multiplier and a Vector2 direction, and each source has an update timer.
	/// </summary>
	public void SaveMarket() {
		using(ES2Writer writer = ES2Writer.Create("market.txt")) {
			writer.Write<float>(GrainElevator.update_timer, "market_update_timer");
			writer.Write<float>(GrainElevator.corn_multiplier, "corn_multiplier");
			writer.Write<float>(GrainElevator.soybeans_multiplier, "soybeans_multiplier");
			writer.Write<float>(GrainElevator.wheat_multiplier, "wheat_multiplier");
			writer.Write<float>(GrainElevator.barley_multiplier, "barley_multiplier");
			writer.Write<float>(GrainElevator.feed_multiplier, "feed_multiplier");
			writer.Write<float>(GrainElevator.milk_multiplier, "milk_multiplier");
			
			writer.Write<float>(GrainElevator.corn_qty_multiplier, "corn_qty_multiplier");
			writer.Write<float>(GrainElevator.soybeans_qty_multiplier, "soybeans_qty_multiplier");
			writer.Write<float>(GrainElevator.wheat_qty_multiplier, "wheat_qty_multiplier");
			writer.Write<float>(GrainElevator.barley_qty_multiplier, "barley_qty_multiplier");
			writer.Write<float>(GrainElevator.feed_qty_multiplier, "feed_qty_multiplier");
			writer.Write<float>(GrainElevator.milk_qty_multiplier, "milk_qty_multiplier");
			
			writer.Write<Vector2>(GrainElevator.corn_dir, "corn_dir");
			writer.Write<Vector2>(GrainElevator.sb_dir, "sb_dir");
			writer.Write<Vector2>(GrainElevator.w_dir, "w_dir");
			writer.Write<Vector2>(GrainElevator.b_dir, "b_dir");
			writer.Write<Vector2>(GrainElevator.f_dir, "f_dir");
			writer.Write<Vector2>(GrainElevator.milk_dir, "milk_dir");
			
			writer.Write<float>(LYC.update_timer, "livestock_market_update_timer");
			writer.Write<float>(LYC.beef_multiplier, "beef_multiplier");
			writer.Write<float>(LYC.beef_qty_multiplier, "beef_qty_multiplier");
			writer.Write<Vector2>(LYC.beef_dir, "beef_dir");
			writer.Write<float>(LYC.pig_multiplier, "pig_multiplier");
			writer.Write<float>(LYC.pig_qty_multiplier, "pig_qty_multiplier");
			writer.Write<Vector2>(LYC.pig_dir, "pig_dir");
			
			writer.Save();
		}
	}
	
	/// <summary>
	/// Reads the same tags back; multipliers return through ReadArray and quantity multipliers as
	/// single floats. Missing tags keep the scene values.
	/// </summary>
	public void LoadMarket() {
	    //Load Market Data
		if(!ES2.Exists("market.txt")) {
			Debug.Log("No Market");
			return;
		}
		
		using(ES2Reader reader = ES2Reader.Create("market.txt")) {
			if(reader.TagExists("market_update_timer")) {
				GrainElevator.update_timer = reader.Read<float>("market_update_timer");
			}
			if(reader.TagExists("corn_multiplier")) {
				GrainElevator.corn_multiplier = reader.ReadArray<float>("corn_multiplier");
			}
			if(reader.TagExists("soybeans_multiplier")) {
				GrainElevator.soybeans_multiplier = reader.ReadArray<float>("soybeans_multiplier");
			}
			if(reader.TagExists("wheat_multiplier")) {
				GrainElevator.wheat_multiplier = reader.ReadArray<float>("wheat_multiplier");
			}
			if(reader.TagExists("barley_multiplier")) {
				GrainElevator.barley_multiplier = reader.ReadArray<float>("barley_multiplier");
			}
			if(reader.TagExists("feed_multiplier")) {
				GrainElevator.feed_multiplier = reader.ReadArray<float>("feed_multiplier");
			}
			if(reader.TagExists("milk_multiplier")) {
				GrainElevator.milk_multiplier = reader.ReadArray<float>("milk_multiplier");
			}
			
			if(reader.TagExists("corn_qty_multiplier")) {
				GrainElevator.corn_qty_multiplier = reader.Read<float>("corn_qty_multiplier");
			}
			if(reader.TagExists("soybeans_qty_multiplier")) {
				GrainElevator.soybeans_qty_multiplier = reader.Read<float>("soybeans_qty_multiplier");
			}
			if(reader.TagExists("wheat_qty_multiplier")) {
				GrainElevator.wheat_qty_multiplier = reader.Read<float>("wheat_qty_multiplier");
			}
			if(reader.TagExists("barley_qty_multiplier")) {
				GrainElevator.barley_qty_multiplier = reader.Read<float>("barley_qty_multiplier");
			}
			if(reader.TagExists("feed_qty_multiplier")) {
				GrainElevator.feed_qty_multiplier = reader.Read<float>("feed_qty_multiplier");
			}
			if(reader.TagExists("milk_qty_multiplier")) {
				GrainElevator.milk_qty_multiplier = reader.Read<float>("milk_qty_multiplier");
			}
			
			if(reader.TagExists("corn_dir")) {
				GrainElevator.corn_dir = reader.Read<Vector2>("corn_dir");
			}
			if(reader.TagExists("sb_dir")) {
				GrainElevator.sb_dir = reader.Read<Vector2>("sb_dir");
			}
			if(reader.TagExists("w_dir")) {
				GrainElevator.w_dir = reader.Read<Vector2>("w_dir");
			}
			if(reader.TagExists("b_dir")) {
				GrainElevator.b_dir = reader.Read<Vector2>("b_dir");
			}
			if(reader.TagExists("f_dir")) {
				GrainElevator.f_dir = reader.Read<Vector2>("f_dir");
			}
			if(reader.TagExists("milk_dir")) {
				GrainElevator.milk_dir = reader.Read<Vector2>("milk_dir");
			}
			
			if(reader.TagExists("livestock_market_update_timer")) {
				LYC.update_timer = reader.Read<float>("livestock_market_update_timer");
			}
			if(reader.TagExists("beef_multiplier")) {
				LYC.beef_multiplier = reader.ReadArray<float>("beef_multiplier");
			}
			if(reader.TagExists("beef_qty_multiplier")) {
				LYC.beef_qty_multiplier = reader.Read<float>("beef_qty_multiplier");
			}
			if(reader.TagExists("beef_dir")) {
				LYC.beef_dir = reader.Read<Vector2>("beef_dir");
			}
			if(reader.TagExists("pig_multiplier")) {
				LYC.pig_multiplier = reader.ReadArray<float>("pig_multiplier");
			}
			if(reader.TagExists("pig_qty_multiplier")) {
				LYC.pig_qty_multiplier = reader.Read<float>("pig_qty_multiplier");
			}
			if(reader.TagExists("pig_dir")) {
				LYC.pig_dir = reader.Read<Vector2>("pig_dir");
			}
		}
	}
	
	/// <summary>
	/// Four crops, each with an int storage amount and a float moisture.
	/// </summary>
	public void SaveGrainPlatform() {
		using(ES2Writer writer = ES2Writer.Create("grain_platform.txt")) {
			writer.Write<int>(grain_platform.storage_corn, "storage_corn");
			writer.Write<int>(grain_platform.storage_soybeans, "storage_soybeans");
			writer.Write<int>(grain_platform.storage_wheat, "storage_wheat");
			writer.Write<int>(grain_platform.storage_barley, "storage_barley");
			
			writer.Write<float>(grain_platform.moisture_corn, "moisture_corn");
			writer.Write<float>(grain_platform.moisture_soybeans, "moisture_soybeans");
			writer.Write<float>(grain_platform.moisture_wheat, "moisture_wheat");
			writer.Write<float>(grain_platform.moisture_barley, "moisture_barley");
			
			writer.Save();
		}
	}
	
	/// <summary>
	/// Missing file or tags leave the platform's scene values in place.
	/// </summary>
	public void LoadGrainPlatform() {
		if(!ES2.Exists("grain_platform.txt")) {
			Debug.Log("No Grain Platform");
			return;
		}
		
		using(ES2Reader reader = ES2Reader.Create("grain_platform.txt")) {
			if(reader.TagExists("storage_corn")) {
				grain_platform.storage_corn = reader.Read<int>("storage_corn");
			}
			if(reader.TagExists("storage_soybeans")) {
				grain_platform.storage_soybeans = reader.Read<int>("storage_soybeans");
			}
			if(reader.TagExists("storage_wheat")) {
				grain_platform.storage_wheat = reader.Read<int>("storage_wheat");
			}
			if(reader.TagExists("storage_barley")) {
				grain_platform.storage_barley = reader.Read<int>("storage_barley");
			}
			
			if(reader.TagExists("moisture_corn")) {
				grain_platform.moisture_corn = reader.Read<float>("moisture_corn");
			}
			if(reader.TagExists("moisture_soybeans")) {
				grain_platform.moisture_soybeans = reader.Read<float>("moisture_soybeans");
			}
			if(reader.TagExists("moisture_wheat")) {
				grain_platform.moisture_wheat = reader.Read<float>("moisture_wheat");
			}
			if(reader.TagExists("moisture_barley")) {
				grain_platform.moisture_barley = reader.Read<float>("moisture_barley");
			}
		}
	}
	
	/// <summary>
	/// Writes the animal ids first, then tags for each animal keyed by the animal id alone (e.g.
	/// cow7_health), so ids must be unique within the feedlot. Then the feed mound arrays, manure
	/// level, feed bin storage and both manure meshes' vertices and colours.
	/// </summary>
	public void SaveFeedLot() {
		string[] animal_l = new string[FLC.feedlot_cows.Count];
		for(int i=0; i < FLC.feedlot_cows.Count; i++) {
			animal_l[i] = FLC.feedlot_cows[i].animal_id;
		}

		using(ES2Writer writer = ES2Writer.Create("feedlot.txt")) {
			writer.Write<bool>(FLC.is_purchased, "is_purchased");
			
			writer.Write<string>(animal_l, "animal_idsList");
			
			for(int acount=0; acount < FLC.feedlot_cows.Count; acount++) {
				try {
					writer.Write<string>(FLC.feedlot_cows[acount].child_id, FLC.feedlot_cows[acount].animal_id + "_child_id");
					writer.Write<Animal.AnimalType>(FLC.feedlot_cows[acount].animal_type, FLC.feedlot_cows[acount].animal_id + "_animal_type");
					writer.Write<Animal.AnimalSex>(FLC.feedlot_cows[acount].animal_sex, FLC.feedlot_cows[acount].animal_id + "_animal_sex");
					writer.Write<float>(FLC.feedlot_cows[acount].health, FLC.feedlot_cows[acount].animal_id + "_health");
					writer.Write<float>(FLC.feedlot_cows[acount].hunger, FLC.feedlot_cows[acount].animal_id + "_hunger");
					writer.Write<float>(FLC.feedlot_cows[acount].production, FLC.feedlot_cows[acount].animal_id + "_production");
					writer.Write<float>(FLC.feedlot_cows[acount].age, FLC.feedlot_cows[acount].animal_id + "_age");
					writer.Write<float>(FLC.feedlot_cows[acount].child_age, FLC.feedlot_cows[acount].animal_id + "_child_age");
					writer.Write<float>(FLC.feedlot_cows[acount].pregnancy, FLC.feedlot_cows[acount].animal_id + "_pregnancy");
					writer.Write<int>(FLC.feedlot_cows[acount].barn_number, FLC.feedlot_cows[acount].animal_id + "_barn_number");
				} catch {
					Debug.LogError("Error Saving Feedlot Cow: " + FLC.feedlot_cows[acount].animal_id);
				}
			}
			
			writer.Write<float>(FLC.feed_mounds_storage1, "feed_mounds_storage1");
			writer.Write<float>(FLC.feed_mounds_storage2, "feed_mounds_storage2");
			writer.Write<float>(FLC.feed_mound_quality1, "feed_mound_quality1");
			writer.Write<float>(FLC.feed_mound_quality2, "feed_mound_quality2");
			writer.Write<float>(FLC.manure_level, "manure_level");
			writer.Write<int>(FLC.storage_feedbins, "storage_feedbins");
			
			writer.Write<Vector3>(FLC.VD1.vertices, "manure_mesh_verts_1");
			writer.Write<Color>(FLC.VD1.colors, "manure_mesh_colors_1");
			writer.Write<Vector3>(FLC.VD2.vertices, "manure_mesh_verts_2");
			writer.Write<Color>(FLC.VD2.colors, "manure_mesh_colors_2");
			
			writer.Save();
		}
	}
	
	/// <summary>
	/// Animals go through FLC.AddAnimal. Feed mound arrays are taken only when the saved length
	/// equals the current one, so a save with a different number of mounds keeps the scene
	/// defaults. The mesh update flags are raised even when no mesh data was read.
	/// </summary>
	public void LoadFeedlot() {
		if(!ES2.Exists("feedlot.txt")) {
			Debug.Log("No Feedlot");
			return;
		}
		
		using(ES2Reader reader = ES2Reader.Create("feedlot.txt")) {
			if(reader.TagExists("is_purchased")) {
				FLC.is_purchased = reader.Read<bool>("is_purchased");
			}
			
			if(FLC.purchase_transform != null && FLC.is_purchased) {
				FLC.purchase_transform.gameObject.SetActive(false);
			}
			
			if(reader.TagExists("animal_idsList")) {
				string[] animal_l = reader.ReadArray<string>("animal_idsList");
				for(int acount=0; acount < animal_l.Length; acount++) {
					
					try {
						Animal _a = new Animal();
						
						_a.animal_id = animal_l[acount];
						
						if(reader.TagExists(animal_l[acount] + "_child_id")) {
							_a.child_id = reader.Read<string>(animal_l[acount] + "_child_id");
						}
						if(reader.TagExists(animal_l[acount] + "_animal_type")) {
							_a.animal_type = reader.Read<Animal.AnimalType>(animal_l[acount] + "_animal_type");
						}
						if(reader.TagExists(animal_l[acount] + "_animal_sex")) {
							_a.animal_sex = reader.Read<Animal.AnimalSex>(animal_l[acount] + "_animal_sex");
						}
						if(reader.TagExists(animal_l[acount] + "_health")) {
							_a.health = reader.Read<float>(animal_l[acount] + "_health");
						}
						if(reader.TagExists(animal_l[acount] + "_hunger")) {
							_a.hunger = reader.Read<float>(animal_l[acount] + "_hunger");
						}
						if(reader.TagExists(animal_l[acount] + "_production")) {
							_a.production = reader.Read<float>(animal_l[acount] + "_production");
						}
						if(reader.TagExists(animal_l[acount] + "_age")) {
							_a.age = reader.Read<float>(animal_l[acount] + "_age");
						}
						if(reader.TagExists(animal_l[acount] + "_child_age")) {
							_a.child_age = reader.Read<float>(animal_l[acount] + "_child_age");
						}
						if(reader.TagExists(animal_l[acount] + "_pregnancy")) {
							_a.pregnancy = reader.Read<float>(animal_l[acount] + "_pregnancy");
						}
						if(reader.TagExists(animal_l[acount] + "_barn_number")) {
							_a.barn_number = reader.Read<int>(animal_l[acount] + "_barn_number");
						}
						
						FLC.AddAnimal(_a);
					} catch {
						Debug.LogError("Corrupt Animal!");
					}
				}
			} else {
				Debug.Log("No Animal IDs List!");
			}
			
			// The saved array is read twice, once to compare lengths and once to assign it.
			if(reader.TagExists("feed_mounds_storage1") && reader.ReadArray<float>("feed_mounds_storage1").Length == FLC.feed_mounds_storage1.Length) {
				FLC.feed_mounds_storage1 = reader.ReadArray<float>("feed_mounds_storage1");
			}
			if(reader.TagExists("feed_mounds_storage2") && reader.ReadArray<float>("feed_mounds_storage2").Length == FLC.feed_mounds_storage2.Length) {
				FLC.feed_mounds_storage2 = reader.ReadArray<float>("feed_mounds_storage2");
			}
			if(reader.TagExists("feed_mound_quality1") && reader.ReadArray<float>("feed_mound_quality1").Length == FLC.feed_mound_quality1.Length) {
				FLC.feed_mound_quality1 = reader.ReadArray<float>("feed_mound_quality1");
			}
			if(reader.TagExists("feed_mound_quality2") && reader.ReadArray<float>("feed_mound_quality2").Length == FLC.feed_mound_quality2.Length) {
				FLC.feed_mound_quality2 = reader.ReadArray<float>("feed_mound_quality2");
			}
			if(reader.TagExists("manure_level")) {
				FLC.manure_level = reader.Read<float>("manure_level");
			}
			if(reader.TagExists("storage_feedbins")) {
				FLC.storage_feedbins = reader.Read<int>("storage_feedbins");
			}
				
			if(reader.TagExists("manure_mesh_verts_1")) {
				FLC.VD1.vertices = reader.ReadArray<Vector3>("manure_mesh_verts_1");
			}
			if(reader.TagExists("manure_mesh_colors_1")) {
				FLC.VD1.colors = reader.ReadArray<Color>("manure_mesh_colors_1");
			}
			FLC.VD1.update_mesh = true;
			
			if(reader.TagExists("manure_mesh_verts_2")) {
				FLC.VD2.vertices = reader.ReadArray<Vector3>("manure_mesh_verts_2");
			}
			if(reader.TagExists("manure_mesh_colors_2")) {
				FLC.VD2.colors = reader.ReadArray<Color>("manure_mesh_colors_2");
			}
			FLC.VD2.update_mesh = true;
		}
	}
	
	/// <summary>
	/// Same layout as the feedlot file, with one feed mound array pair, silage and milk storage,
	/// and a single manure mesh.
	/// </summary>
	public void SaveDairyFarm() {
		string[] animal_l = new string[DFC.dairy_cows.Count];
		for(int i=0; i < DFC.dairy_cows.Count; i++) {
			animal_l[i] = DFC.dairy_cows[i].animal_id;
		}

		using(ES2Writer writer = ES2Writer.Create("dairyfarm.txt")) {
			writer.Write<bool>(DFC.is_purchased, "is_purchased");
			
			writer.Write<string>(animal_l, "animal_idsList");
			
			for(int acount=0; acount < DFC.dairy_cows.Count; acount++) {
				try {
					writer.Write<string>(DFC.dairy_cows[acount].child_id, DFC.dairy_cows[acount].animal_id + "_child_id");
					writer.Write<Animal.AnimalType>(DFC.dairy_cows[acount].animal_type, DFC.dairy_cows[acount].animal_id + "_animal_type");
					writer.Write<Animal.AnimalSex>(DFC.dairy_cows[acount].animal_sex, DFC.dairy_cows[acount].animal_id + "_animal_sex");
					writer.Write<float>(DFC.dairy_cows[acount].health, DFC.dairy_cows[acount].animal_id + "_health");
					writer.Write<float>(DFC.dairy_cows[acount].hunger, DFC.dairy_cows[acount].animal_id + "_hunger");
					writer.Write<float>(DFC.dairy_cows[acount].production, DFC.dairy_cows[acount].animal_id + "_production");
					writer.Write<float>(DFC.dairy_cows[acount].age, DFC.dairy_cows[acount].animal_id + "_age");
					writer.Write<float>(DFC.dairy_cows[acount].child_age, DFC.dairy_cows[acount].animal_id + "_child_age");
					writer.Write<float>(DFC.dairy_cows[acount].pregnancy, DFC.dairy_cows[acount].animal_id + "_pregnancy");
					writer.Write<int>(DFC.dairy_cows[acount].barn_number, DFC.dairy_cows[acount].animal_id + "_barn_number");
				} catch {
					Debug.LogError("Error Saving Dairy Cow: " + DFC.dairy_cows[acount].animal_id);
				}
			}
			
			writer.Write<float>(DFC.feed_mounds_storage, "feed_mounds_storage");
			writer.Write<float>(DFC.feed_mound_quality, "feed_mound_quality");
			writer.Write<int>(DFC.storage_feedbins, "storage_feedbins");
			writer.Write<int>(DFC.storage_silage, "storage_silage");
			writer.Write<float>(DFC.milk_storage, "milk_storage");
			
			writer.Write<Vector3>(DFC.VD.vertices, "manure_mesh_verts");
			writer.Write<Color>(DFC.VD.colors, "manure_mesh_colors");
			
			writer.Save();
		}
	}
	
	/// <summary>
	/// Animals go through DFC.AddAnimal, and mound arrays need matching lengths, as in LoadFeedlot.
	/// </summary>
	public void LoadDairyFarm() {
		if(!ES2.Exists("dairyfarm.txt")) {
			Debug.Log("No Dairy Farm");
			return;
		}
		
		using(ES2Reader reader = ES2Reader.Create("dairyfarm.txt")) {
			if(reader.TagExists("is_purchased")) {
				DFC.is_purchased = reader.Read<bool>("is_purchased");
			}
			
			if(DFC.purchase_transform != null && DFC.is_purchased) {
				DFC.purchase_transform.gameObject.SetActive(false);
			}
			
			if(reader.TagExists("animal_idsList")) {
				string[] animal_l = reader.ReadArray<string>("animal_idsList");
				for(int acount=0; acount < animal_l.Length; acount++) {
					
					try {
						Animal _a = new Animal();
						
						_a.animal_id = animal_l[acount];
						
						if(reader.TagExists(animal_l[acount] + "_child_id")) {
							_a.child_id = reader.Read<string>(animal_l[acount] + "_child_id");
						}
						if(reader.TagExists(animal_l[acount] + "_animal_type")) {
							_a.animal_type = reader.Read<Animal.AnimalType>(animal_l[acount] + "_animal_type");
						}
						if(reader.TagExists(animal_l[acount] + "_animal_sex")) {
							_a.animal_sex = reader.Read<Animal.AnimalSex>(animal_l[acount] + "_animal_sex");
						}
						if(reader.TagExists(animal_l[acount] + "_health")) {
							_a.health = reader.Read<float>(animal_l[acount] + "_health");
						}
						if(reader.TagExists(animal_l[acount] + "_hunger")) {
							_a.hunger = reader.Read<float>(animal_l[acount] + "_hunger");
						}
						if(reader.TagExists(animal_l[acount] + "_production")) {
							_a.production = reader.Read<float>(animal_l[acount] + "_production");
						}
						if(reader.TagExists(animal_l[acount] + "_age")) {
							_a.age = reader.Read<float>(animal_l[acount] + "_age");
						}
						if(reader.TagExists(animal_l[acount] + "_child_age")) {
							_a.child_age = reader.Read<float>(animal_l[acount] + "_child_age");
						}
						if(reader.TagExists(animal_l[acount] + "_pregnancy")) {
							_a.pregnancy = reader.Read<float>(animal_l[acount] + "_pregnancy");
						}
						if(reader.TagExists(animal_l[acount] + "_barn_number")) {
							_a.barn_number = reader.Read<int>(animal_l[acount] + "_barn_number");
						}
						
						DFC.AddAnimal(_a);
					} catch {
						Debug.LogError("Corrupt Animal!");
					}
				}
			} else {
				Debug.Log("No Animal IDs List!");
			}
			
			if(reader.TagExists("feed_mounds_storage") && reader.ReadArray<float>("feed_mounds_storage").Length == DFC.feed_mounds_storage.Length) {
				DFC.feed_mounds_storage = reader.ReadArray<float>("feed_mounds_storage");
			}
			if(reader.TagExists("feed_mound_quality") && reader.ReadArray<float>("feed_mound_quality").Length == DFC.feed_mound_quality.Length) {
				DFC.feed_mound_quality = reader.ReadArray<float>("feed_mound_quality");
			}
			if(reader.TagExists("storage_feedbins")) {
				DFC.storage_feedbins = reader.Read<int>("storage_feedbins");
			}
			if(reader.TagExists("storage_silage")) {
				DFC.storage_silage = reader.Read<int>("storage_silage");
			}
			if(reader.TagExists("milk_storage")) {
				DFC.milk_storage = reader.Read<float>("milk_storage");
			}
			
			if(reader.TagExists("manure_mesh_verts")) {
				DFC.VD.vertices = reader.ReadArray<Vector3>("manure_mesh_verts");
			}
			if(reader.TagExists("manure_mesh_colors")) {
				DFC.VD.colors = reader.ReadArray<Color>("manure_mesh_colors");
			}
			DFC.VD.update_mesh = true;
		}
	}
	
	/// <summary>
	/// Same animal layout; the two barn feed levels and the manure level are cast to float before
	/// writing.
	/// </summary>
	public void SaveHogBarns() {
		string[] animal_l = new string[HBC.hogs.Count];
		for(int i=0; i < HBC.hogs.Count; i++) {
			animal_l[i] = HBC.hogs[i].animal_id;
		}

		using(ES2Writer writer = ES2Writer.Create("hogbarns.txt")) {
			writer.Write<bool>(HBC.is_purchased, "is_purchased");
			
			writer.Write<string>(animal_l, "animal_idsList");
			
			for(int acount=0; acount < HBC.hogs.Count; acount++) {
				try {
					writer.Write<string>(HBC.hogs[acount].child_id, HBC.hogs[acount].animal_id + "_child_id");
					writer.Write<Animal.AnimalType>(HBC.hogs[acount].animal_type, HBC.hogs[acount].animal_id + "_animal_type");
					writer.Write<Animal.AnimalSex>(HBC.hogs[acount].animal_sex, HBC.hogs[acount].animal_id + "_animal_sex");
					writer.Write<float>(HBC.hogs[acount].health, HBC.hogs[acount].animal_id + "_health");
					writer.Write<float>(HBC.hogs[acount].hunger, HBC.hogs[acount].animal_id + "_hunger");
					writer.Write<float>(HBC.hogs[acount].production, HBC.hogs[acount].animal_id + "_production");
					writer.Write<float>(HBC.hogs[acount].age, HBC.hogs[acount].animal_id + "_age");
					writer.Write<float>(HBC.hogs[acount].child_age, HBC.hogs[acount].animal_id + "_child_age");
					writer.Write<float>(HBC.hogs[acount].pregnancy, HBC.hogs[acount].animal_id + "_pregnancy");
					writer.Write<int>(HBC.hogs[acount].barn_number, HBC.hogs[acount].animal_id + "_barn_number");
				} catch {
					Debug.LogError("Error Saving Hog: " + HBC.hogs[acount].animal_id);
				}
			}
			
			writer.Write<float>((float)HBC.feed_level_barn0, "feed_level_barn0");
			writer.Write<float>((float)HBC.feed_level_barn1, "feed_level_barn1");
			writer.Write<float>((float)HBC.manure_level, "manure_level");
			
			writer.Save();
		}
	}
	
	/// <summary>
	/// Hogs are added straight to HBC.hogs rather than through an AddAnimal call like the other
	/// farms.
	/// </summary>
	public void LoadHogBarns() {
		if(!ES2.Exists("hogbarns.txt")) {
			Debug.Log("No Hog Barns");
			return;
		}
		
		using(ES2Reader reader = ES2Reader.Create("hogbarns.txt")) {
			if(reader.TagExists("is_purchased")) {
				HBC.is_purchased = reader.Read<bool>("is_purchased");
			}
			
			if(HBC.purchase_transform != null && HBC.is_purchased) {
				HBC.purchase_transform.gameObject.SetActive(false);
			}
			
			if(reader.TagExists("animal_idsList")) {
				string[] animal_l = reader.ReadArray<string>("animal_idsList");
				for(int acount=0; acount < animal_l.Length; acount++) {
					
					try {
						Animal _a = new Animal();
						
						_a.animal_id = animal_l[acount];
						
						if(reader.TagExists(animal_l[acount] + "_child_id")) {
							_a.child_id = reader.Read<string>(animal_l[acount] + "_child_id");
						}
						if(reader.TagExists(animal_l[acount] + "_animal_type")) {
							_a.animal_type = reader.Read<Animal.AnimalType>(animal_l[acount] + "_animal_type");
						}
						if(reader.TagExists(animal_l[acount] + "_animal_sex")) {
							_a.animal_sex = reader.Read<Animal.AnimalSex>(animal_l[acount] + "_animal_sex");
						}
						if(reader.TagExists(animal_l[acount] + "_health")) {
							_a.health = reader.Read<float>(animal_l[acount] + "_health");
						}
						if(reader.TagExists(animal_l[acount] + "_hunger")) {
							_a.hunger = reader.Read<float>(animal_l[acount] + "_hunger");
						}
						if(reader.TagExists(animal_l[acount] + "_production")) {
							_a.production = reader.Read<float>(animal_l[acount] + "_production");
						}
						if(reader.TagExists(animal_l[acount] + "_age")) {
							_a.age = reader.Read<float>(animal_l[acount] + "_age");
						}
						if(reader.TagExists(animal_l[acount] + "_child_age")) {
							_a.child_age = reader.Read<float>(animal_l[acount] + "_child_age");
						}
						if(reader.TagExists(animal_l[acount] + "_pregnancy")) {
							_a.pregnancy = reader.Read<float>(animal_l[acount] + "_pregnancy");
						}
						if(reader.TagExists(animal_l[acount] + "_barn_number")) {
							_a.barn_number = reader.Read<int>(animal_l[acount] + "_barn_number");
						}
						
						HBC.hogs.Add(_a);
					} catch {
						Debug.LogError("Corrupt Animal!");
					}
				}
			} else {
				Debug.Log("No Animal IDs List!");
			}
			if(reader.TagExists("feed_level_barn0")) {
				HBC.feed_level_barn0 = reader.Read<float>("feed_level_barn0");
			}
			if(reader.TagExists("feed_level_barn1")) {
				HBC.feed_level_barn1 = reader.Read<float>("feed_level_barn1");
			}
			if(reader.TagExists("manure_level")) {
				HBC.manure_level = reader.Read<float>("manure_level");
			}
		}
	}
	
	
	/// <summary>
	/// No purchase flag in this file; three feeder levels follow the animals.
	/// </summary>
	public void SavePastures() {
		string[] animal_l = new string[BC.cows.Count];
		for(int i=0; i < BC.cows.Count; i++) {
			animal_l[i] = BC.cows[i].animal_id;
		}

		using(ES2Writer writer = ES2Writer.Create("pastures.txt")) {

			writer.Write<string>(animal_l, "animal_idsList");
			
			for(int acount=0; acount < BC.cows.Count; acount++) {
				try {
					writer.Write<string>(BC.cows[acount].child_id, BC.cows[acount].animal_id + "_child_id");
					writer.Write<Animal.AnimalType>(BC.cows[acount].animal_type, BC.cows[acount].animal_id + "_animal_type");
					writer.Write<Animal.AnimalSex>(BC.cows[acount].animal_sex, BC.cows[acount].animal_id + "_animal_sex");
					writer.Write<float>(BC.cows[acount].health, BC.cows[acount].animal_id + "_health");
					writer.Write<float>(BC.cows[acount].hunger, BC.cows[acount].animal_id + "_hunger");
					writer.Write<float>(BC.cows[acount].production, BC.cows[acount].animal_id + "_production");
					writer.Write<float>(BC.cows[acount].age, BC.cows[acount].animal_id + "_age");
					writer.Write<float>(BC.cows[acount].child_age, BC.cows[acount].animal_id + "_child_age");
					writer.Write<float>(BC.cows[acount].pregnancy, BC.cows[acount].animal_id + "_pregnancy");
					writer.Write<int>(BC.cows[acount].barn_number, BC.cows[acount].animal_id + "_barn_number");
				} catch {
					Debug.LogError("Error Saving Pastures: " + BC.cows[acount].animal_id);
				}
			}
			
			writer.Write<float>(BC.feed_level_feeder0, "feed_level_feeder0");
			writer.Write<float>(BC.feed_level_feeder1, "feed_level_feeder1");
			writer.Write<float>(BC.feed_level_feeder2, "feed_level_feeder2");
			
			writer.Save();
		}
	}
	
	/// <summary>
	/// Animals go through BC.AddAnimal; feeder levels are applied only when their tags exist.
	/// </summary>
	public void LoadPastures() {
		if(!ES2.Exists("pastures.txt")) {
			Debug.Log("No Pastures");
			return;
		}
		
		using(ES2Reader reader = ES2Reader.Create("pastures.txt")) {
			if(reader.TagExists("animal_idsList")) {
				string[] animal_l = reader.ReadArray<string>("animal_idsList");
				for(int acount=0; acount < animal_l.Length; acount++) {
					
					try {
						Animal _a = new Animal();
						
						_a.animal_id = animal_l[acount];
						
						if(reader.TagExists(animal_l[acount] + "_child_id")) {
							_a.child_id = reader.Read<string>(animal_l[acount] + "_child_id");
						}
						if(reader.TagExists(animal_l[acount] + "_animal_type")) {
							_a.animal_type = reader.Read<Animal.AnimalType>(animal_l[acount] + "_animal_type");
						}
						if(reader.TagExists(animal_l[acount] + "_animal_sex")) {
							_a.animal_sex = reader.Read<Animal.AnimalSex>(animal_l[acount] + "_animal_sex");
						}
						if(reader.TagExists(animal_l[acount] + "_health")) {
							_a.health = reader.Read<float>(animal_l[acount] + "_health");
						}
						if(reader.TagExists(animal_l[acount] + "_hunger")) {
							_a.hunger = reader.Read<float>(animal_l[acount] + "_hunger");
						}
						if(reader.TagExists(animal_l[acount] + "_production")) {
							_a.production = reader.Read<float>(animal_l[acount] + "_production");
						}
						if(reader.TagExists(animal_l[acount] + "_age")) {
							_a.age = reader.Read<float>(animal_l[acount] + "_age");
						}
						if(reader.TagExists(animal_l[acount] + "_child_age")) {
							_a.child_age = reader.Read<float>(animal_l[acount] + "_child_age");
						}
						if(reader.TagExists(animal_l[acount] + "_pregnancy")) {
							_a.pregnancy = reader.Read<float>(animal_l[acount] + "_pregnancy");
						}
						if(reader.TagExists(animal_l[acount] + "_barn_number")) {
							_a.barn_number = reader.Read<int>(animal_l[acount] + "_barn_number");
						}
						
						BC.AddAnimal(_a);
					} catch {
						Debug.LogError("Corrupt Animal!");
					}
				}
			} else {
				Debug.Log("No Animal IDs List!");
			}
			if(reader.TagExists("feed_level_feeder0")) {
				BC.feed_level_feeder0 = reader.Read<float>("feed_level_feeder0");
			}
			if(reader.TagExists("feed_level_feeder1")) {
				BC.feed_level_feeder1 = reader.Read<float>("feed_level_feeder1");
			}
			if(reader.TagExists("feed_level_feeder2")) {
				BC.feed_level_feeder2 = reader.Read<float>("feed_level_feeder2");
			}
		}
	}
	
	/// <summary>
	/// Reaches the current Android activity through UnityPlayer.currentActivity and returns its
	/// package manager through JNI, so it works only in an Android player.
	/// </summary>
	private static AndroidJavaObject Android_getPackageManager()
    {
        AndroidJavaObject packageManager = null;
 
        AndroidJavaClass unityPlayer = new AndroidJavaClass ("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject> ("currentActivity");
        packageManager = currentActivity.Call<AndroidJavaObject>("getPackageManager");
 
        return packageManager;
	}
	
	//CLOUD =============================================
	public void CloudSignedIn(bool b) {
		// Only logs and stores the sign-in state in cloud_signedin.
		if(b) {
			Debug.Log("Cloud Signed In");
		} else {
			Debug.Log("Cloud Signed Out");
		}
		
		cloud_signedin = b;
	}
	
	/// <summary>
	/// The keys passed in s are not used; only cloud_loaded is set.
	/// </summary>
	public void CloudLoadDone(string[] s) {
		Debug.Log("CloudLoadDone");
		cloud_loaded = true;
	}
	
	/// <summary>
	/// Needs both a sign-in and a finished cloud load. Each non-empty cloud string is
	/// Base64-decoded and written raw over the matching local save file; empty strings leave the
	/// local file alone. The scene then reloads so LoadGame reads the restored files.
	/// </summary>
	public void CloudRestore() {
		if(!CloudOnce.Cloud.IsSignedIn || !cloud_loaded) {
			Debug.Log("Not Restored");
			return;
		}
		
		int restore_count = 0;
		
		// Restored to the identifier PlayerMoney, the same one SaveGameCoRoutine saves to and
		// LoadGame reads.
		if(CloudOnce.CloudVariables.PlayerMoney.Length > 0) {
			byte[] b1 = Convert.FromBase64String(CloudOnce.CloudVariables.PlayerMoney);
			if(b1.Length > 0) {
				ES2.SaveRaw(b1, "PlayerMoney");
				restore_count++;
			}
		}
		if(CloudOnce.CloudVariables.vehicles.Length > 0) {
			byte[] b1 = Convert.FromBase64String(CloudOnce.CloudVariables.vehicles);
			if(b1.Length > 0) {
				ES2.SaveRaw(b1, "vehicles.txt");
				restore_count++;
			}
		}
		if(CloudOnce.CloudVariables.implements.Length > 0) {
			byte[] b1 = Convert.FromBase64String(CloudOnce.CloudVariables.implements);
			if(b1.Length > 0) {
				ES2.SaveRaw(b1, "implements.txt");
				restore_count++;
			}
		}
		if(CloudOnce.CloudVariables.RoundBalesHay.Length > 0) {
			byte[] b1 = Convert.FromBase64String(CloudOnce.CloudVariables.RoundBalesHay);
			if(b1.Length > 0) {
				ES2.SaveRaw(b1, "RoundBalesHay.txt");
				restore_count++;
			}
		}
		if(CloudOnce.CloudVariables.RoundBalesStraw.Length > 0) {
			byte[] b1 = Convert.FromBase64String(CloudOnce.CloudVariables.RoundBalesStraw);
			if(b1.Length > 0) {
				ES2.SaveRaw(b1, "RoundBalesStraw.txt");
				restore_count++;
			}
		}
		if(CloudOnce.CloudVariables.SquareBalesHay.Length > 0) {
			byte[] b1 = Convert.FromBase64String(CloudOnce.CloudVariables.SquareBalesHay);
			if(b1.Length > 0) {
				ES2.SaveRaw(b1, "SquareBalesHay.txt");
				restore_count++;
			}
		}
		if(CloudOnce.CloudVariables.SquareBalesStraw.Length > 0) {
			byte[] b1 = Convert.FromBase64String(CloudOnce.CloudVariables.SquareBalesStraw);
			if(b1.Length > 0) {
				ES2.SaveRaw(b1, "SquareBalesStraw.txt");
				restore_count++;
			}
		}
		if(CloudOnce.CloudVariables.SmallLogs.Length > 0) {
			byte[] b1 = Convert.FromBase64String(CloudOnce.CloudVariables.SmallLogs);
			if(b1.Length > 0) {
				ES2.SaveRaw(b1, "SmallLogs.txt");
				restore_count++;
			}
		}
		if(CloudOnce.CloudVariables.MediumLogs.Length > 0) {
			byte[] b1 = Convert.FromBase64String(CloudOnce.CloudVariables.MediumLogs);
			if(b1.Length > 0) {
				ES2.SaveRaw(b1, "MediumLogs.txt");
				restore_count++;
			}
		}
		if(CloudOnce.CloudVariables.LargeLogs.Length > 0) {
			byte[] b1 = Convert.FromBase64String(CloudOnce.CloudVariables.LargeLogs);
			if(b1.Length > 0) {
				ES2.SaveRaw(b1, "LargeLogs.txt");
				restore_count++;
			}
		}
		if(CloudOnce.CloudVariables.WoodsOneLogTrees.Length > 0) {
			byte[] b1 = Convert.FromBase64String(CloudOnce.CloudVariables.WoodsOneLogTrees);
			if(b1.Length > 0) {
				ES2.SaveRaw(b1, "WoodsOneLogTrees.txt");
				restore_count++;
			}
		}
		if(CloudOnce.CloudVariables.WoodsTwoLogTrees.Length > 0) {
			byte[] b1 = Convert.FromBase64String(CloudOnce.CloudVariables.WoodsTwoLogTrees);
			if(b1.Length > 0) {
				ES2.SaveRaw(b1, "WoodsTwoLogTrees.txt");
				restore_count++;
			}
		}
		if(CloudOnce.CloudVariables.grain_platform.Length > 0) {
			byte[] b1 = Convert.FromBase64String(CloudOnce.CloudVariables.grain_platform);
			if(b1.Length > 0) {
				ES2.SaveRaw(b1, "grain_platform.txt");
				restore_count++;
			}
		}
		if(CloudOnce.CloudVariables.feedlot.Length > 0) {
			byte[] b1 = Convert.FromBase64String(CloudOnce.CloudVariables.feedlot);
			if(b1.Length > 0) {
				ES2.SaveRaw(b1, "feedlot.txt");
				restore_count++;
			}
		}
		if(CloudOnce.CloudVariables.dairyfarm.Length > 0) {
			byte[] b1 = Convert.FromBase64String(CloudOnce.CloudVariables.dairyfarm);
			if(b1.Length > 0) {
				ES2.SaveRaw(b1, "dairyfarm.txt");
				restore_count++;
			}
		}
		if(CloudOnce.CloudVariables.hogbarns.Length > 0) {
			byte[] b1 = Convert.FromBase64String(CloudOnce.CloudVariables.hogbarns);
			if(b1.Length > 0) {
				ES2.SaveRaw(b1, "hogbarns.txt");
				restore_count++;
			}
		}
		if(CloudOnce.CloudVariables.pastures.Length > 0) {
			byte[] b1 = Convert.FromBase64String(CloudOnce.CloudVariables.pastures);
			if(b1.Length > 0) {
				ES2.SaveRaw(b1, "pastures.txt");
				restore_count++;
			}
		}
		if(CloudOnce.CloudVariables.weather.Length > 0) {
			byte[] b1 = Convert.FromBase64String(CloudOnce.CloudVariables.weather);
			if(b1.Length > 0) {
				ES2.SaveRaw(b1, "weather.txt");
				restore_count++;
			}
		}
		// FieldsOwned is a comma list with one 0 or 1 per field, e.g. 1,0,1 for three fields. It
		// is applied only when its length equals FieldControllers.Length. SaveFields then writes
		// the current fields, so the flags reach disk together with the live growth data.
		if(CloudOnce.CloudVariables.FieldsOwned.Length > 0) {
			string[] fields_purchased = CloudOnce.CloudVariables.FieldsOwned.Split(',');
			
			if(fields_purchased.Length == FieldControllers.Length) {
				for(int i=0; i < FieldControllers.Length; i++) {
					if(fields_purchased[i].Equals("1")) {
						FieldControllers[i].is_purchased = true;
					} else {
						FieldControllers[i].is_purchased = false;
					}
				}
			}
			
			SaveFields();
			restore_count++;
		}
		
		Debug.Log("Restored " + restore_count + " things.");
		
		// Reloading the active scene runs Start and the load again from a fresh state, this time
		// reading the restored files.
		UnityEngine.SceneManagement.SceneManager.LoadScene(UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex);
	}
	
	public IEnumerator CloudSaveDelayed() {
		
		// Waits 10 s, then backs up the files as they are at that moment.
		yield return new WaitForSeconds(10f);
		
		CloudSave();
	}
	
	/// <summary>
	/// Copies each local save file raw into a Base64 cloud variable, adds field ownership as
	/// FieldsOwned, and then saves cloud storage once. Field growth files are not uploaded; only
	/// their purchase flags are.
	/// </summary>
	public void CloudSave() {
		CloudOnce.CloudVariables.PlayerMoney = Convert.ToBase64String(ES2.LoadRaw("PlayerMoney"));
		CloudOnce.CloudVariables.vehicles = Convert.ToBase64String(ES2.LoadRaw("vehicles.txt"));
		CloudOnce.CloudVariables.implements = Convert.ToBase64String(ES2.LoadRaw("implements.txt"));
		CloudOnce.CloudVariables.RoundBalesHay = Convert.ToBase64String(ES2.LoadRaw("RoundBalesHay.txt"));
		CloudOnce.CloudVariables.RoundBalesStraw = Convert.ToBase64String(ES2.LoadRaw("RoundBalesStraw.txt"));
		CloudOnce.CloudVariables.SquareBalesHay = Convert.ToBase64String(ES2.LoadRaw("SquareBalesHay.txt"));
		CloudOnce.CloudVariables.SquareBalesStraw = Convert.ToBase64String(ES2.LoadRaw("SquareBalesStraw.txt"));
		CloudOnce.CloudVariables.SmallLogs = Convert.ToBase64String(ES2.LoadRaw("SmallLogs.txt"));
		CloudOnce.CloudVariables.MediumLogs = Convert.ToBase64String(ES2.LoadRaw("MediumLogs.txt"));
		CloudOnce.CloudVariables.LargeLogs = Convert.ToBase64String(ES2.LoadRaw("LargeLogs.txt"));
		CloudOnce.CloudVariables.WoodsOneLogTrees = Convert.ToBase64String(ES2.LoadRaw("WoodsOneLogTrees.txt"));
		CloudOnce.CloudVariables.WoodsTwoLogTrees = Convert.ToBase64String(ES2.LoadRaw("WoodsTwoLogTrees.txt"));
		CloudOnce.CloudVariables.grain_platform = Convert.ToBase64String(ES2.LoadRaw("grain_platform.txt"));
		CloudOnce.CloudVariables.feedlot = Convert.ToBase64String(ES2.LoadRaw("feedlot.txt"));
		CloudOnce.CloudVariables.dairyfarm = Convert.ToBase64String(ES2.LoadRaw("dairyfarm.txt"));
		CloudOnce.CloudVariables.hogbarns = Convert.ToBase64String(ES2.LoadRaw("hogbarns.txt"));
		CloudOnce.CloudVariables.pastures = Convert.ToBase64String(ES2.LoadRaw("pastures.txt"));
		CloudOnce.CloudVariables.weather = Convert.ToBase64String(ES2.LoadRaw("weather.txt"));
		
		// Builds one "1," or "0," per field, e.g. purchased, not, purchased gives 1,0,1,.
		string fields_cloud = string.Empty;
		for(int i=0; i < FieldControllers.Length; i++) {
			if(FieldControllers[i].is_purchased) {
				fields_cloud += "1,";
			} else {
				fields_cloud += "0,";
			}
		}
		// TrimEnd removes the final comma, so 1,0,1, becomes 1,0,1, which CloudRestore splits back
		// into one entry per field.
		fields_cloud = fields_cloud.TrimEnd(',');
		CloudOnce.CloudVariables.FieldsOwned = fields_cloud;
		
		CloudOnce.Cloud.Storage.Save();
		
		Debug.Log("Backed up to cloud");
		// The message shows for 5 seconds.
		IC.AddMessage("CloudBackup", "Saved To Cloud", 5.0f);
	}
	
	/// <summary>
	/// On foot outside a stand, raises next_to_stand when any stand entrance is within 1 unit; the
	/// same distance EnterStand uses.
	/// </summary>
	private void CheckDeerStands() {
		next_to_stand = false;
		
		if(!in_deer_stand) {
			for(int i=0; i < deer_stands.Length; i++) {
				if(Vector3.Distance(deer_stands[i].entrance.position, Player.transform.position) < 1) {
					next_to_stand = true;
					break;
				}
			}
		}
	}
	
	/// <summary>
	/// Raises next_to_deer when any stand's spawned deer is dead and within 2 units of the player;
	/// the same test HarvestDeer uses.
	/// </summary>
	private void CheckHarvestDeer() {
		next_to_deer = false;
		
		for(int i=0; i < deer_stands.Length; i++) {
			if(deer_stands[i].spawned_deer != null && deer_stands[i].dead_deer && (Vector3.Distance(deer_stands[i].spawned_deer.transform.position, Player.transform.position) < 2)) {
				next_to_deer = true;
				break;
			}
		}
	}
	
	/// <summary>
	/// Runs only when no stand is active. It searches for an entrance within 1 unit, moves the
	/// player to that stand's interior, marks the stand occupied and shows the gun. It needs the
	/// next_to_stand condition to hold, since active_deer_stand is used right after the search.
	/// </summary>
	public void EnterStand() {
		// The ! on the component uses Unity's null check, so a destroyed stand also counts as
		// none.
		if(!active_deer_stand) {
			if(!in_deer_stand) {
				for(int i=0; i < deer_stands.Length; i++) {
					if(Vector3.Distance(deer_stands[i].entrance.position, Player.transform.position) < 1) {
						in_deer_stand = true;
						active_deer_stand = deer_stands[i];
						break;
					}
				}
			}
			
			Player.transform.position = active_deer_stand.interior.position;
			
			active_deer_stand.in_stand = true;
			gun.SetActive(true);
		}
	}
	
	/// <summary>
	/// Puts the player back at the entrance and undoes the zoom: field of view 60, gun hidden and
	/// scope overlay off.
	/// </summary>
	public void ExitStand() {
		if(in_deer_stand && active_deer_stand != null) {
			active_deer_stand.in_stand = false;
			
			Player.transform.position = active_deer_stand.entrance.position;
			PlayerCamera.GetComponent<Camera>().fieldOfView = 60;
			
			in_deer_stand = false;
			active_deer_stand = null;
			gun.SetActive(false);
			IC.ScopeImage.SetActive(false);
		}
	}
	
	/// <summary>
	/// Casts a ray from the centre of the player camera's view, 256 units long, against the deer
	/// layer only. A hit calls KillDeer and anything else calls ShootMiss; the shot sound plays
	/// either way.
	/// </summary>
	public void ShootDeer() {
		if(in_deer_stand && active_deer_stand != null && active_deer_stand.in_stand && active_deer_stand.spawned_deer != null) {
			Ray ray = PlayerCamera.GetComponent<Camera>().ViewportPointToRay(new Vector3(0.5f, 0.5f, 0));
			GunShootSound.Play();

			RaycastHit hit;
			if(Physics.Raycast(ray, out hit, 256f, 1 << LayerMask.NameToLayer("deer"))) {
				active_deer_stand.KillDeer();
			} else {
				active_deer_stand.ShootMiss();
			}
		}
	}
	
	/// <summary>
	/// Pays 500 for the first dead deer within 2 units and lets that stand clear it; the return
	/// stops further matches in the same call.
	/// </summary>
	public void HarvestDeer() {
		for(int i=0; i < deer_stands.Length; i++) {
			if(deer_stands[i].spawned_deer != null && deer_stands[i].dead_deer && (Vector3.Distance(deer_stands[i].spawned_deer.transform.position, Player.transform.position) < 2)) {
				next_to_deer = false;
				
				AddMoney(500);
				IC.AddMessage("deer", "Deer Harvested +$500", 5.0f);
				deer_stands[i].HarvestDeer();
				
				return;
			}
		}
	}
	
	/// <summary>
	/// Toggles between 60 and 15 degrees of field of view; any value under 50 counts as zoomed.
	/// While zoomed the gun model is hidden and the scope overlay is shown, which Update also uses
	/// to halve touch sensitivity.
	/// </summary>
	public void ZoomGun() {
		if(in_deer_stand && active_deer_stand != null && active_deer_stand.in_stand) {
			if(PlayerCamera.GetComponent<Camera>().fieldOfView < 50) {
				PlayerCamera.GetComponent<Camera>().fieldOfView = 60;
				gun.SetActive(true);
				IC.ScopeImage.SetActive(false);
			} else {
				PlayerCamera.GetComponent<Camera>().fieldOfView = 15;
				gun.SetActive(false);
				IC.ScopeImage.SetActive(true);
			}
		}
	}
	
	//Game Data Hack
	public IEnumerator ConnectToServer() {
		// Runs 5 s after load, in single player only. It sends the stored device id as a query
		// parameter and reads the reply as a number. A failed parse or a value of 0 or less does
		// nothing; a positive value is added to money and saved at once.
		yield return new WaitForSeconds(5);
		
		if(!playing_multiplayer) {
			if(PlayerPrefs.HasKey("device_id")) {
				string url = "https://game-services.example/game_requests/fusa2_helper.php?device=" + PlayerPrefs.GetString("device_id").ToUpper();
				WWW result = new WWW(url);
				yield return result;
				
				if(result.error != null) {
					Debug.Log("No connection: " + result.error);
				} else {
					float f = 0;
					float.TryParse(result.text, out f);
					
					if(f > 0) {
						AddMoney(f);
						IC.AddMessage("money", "Money Recovered", 5.0f);
						Debug.Log("Money Added: " + f.ToString());
						SaveGame();
					}
				}
			}
		}
	}
	
	/// <summary>
	/// field indexes FieldControllers directly. The 2000 charge goes through SubtractMoney, which
	/// does not check the balance first.
	/// </summary>
	public void HireCropDuster(int field) {
		CropDusterPlane.gameObject.SetActive(true);
		CropDusterPlane.StartDusting(FieldControllers[field]);
		SubtractMoney(2000);
	}
}
