/*
 * Simulates one 256×256 grid of farm cells, one cell per world unit, and keeps it in sync across
 * Photon clients. Each cell has a CropType in foliage_type and nine ushort layers in growth_data.
 * Start loads the mask resources and sets start_finished; until then Update does nothing. After
 * that, Update runs two kinds of background threads on timers. GrowFoliage advances growth, yield
 * and snow, and GenerateTexture paints the cells into new_colors, which Update uploads to
 * texture2. Implements change cells through FieldAction and the single-cell actions. Every change
 * sets the mark_mp_sync flags, which SendFieldData reads to send partial or full arrays to the
 * PunRPC receivers at the end.
 */
using UnityEngine;
using System.Threading;

public class FieldController : MonoBehaviour 
{
	/// <summary>
	/// Found by tag in Start. It supplies weather, daySpeed, cropSpeed, globalMoisture and the
	/// message sink IC, plus the shared ngd/nfd/nyd/nmd/nft arrays and byte buffers that sync
	/// copies through.
	/// </summary>
	public LevelController LC;

	public PhotonView photonView;

	/// <summary>
	/// FieldAction writes the snapped implement angle to x, and each Harvest call then overwrites
	/// the whole vector with its (amount, tag) result.
	/// </summary>
	public Vector2 harvest_debug;
	
	/// <summary>
	/// Sync sends and receives these as a (byte) cast, so each member's position is its network
	/// value; reordering or inserting members changes what other clients decode.
	/// </summary>
	public enum CropType
	{
		none,
		harvested,
		corn,
		soybeans,
		wheat,
		barley,
		hay,
		grass,
		hay_mound,
		hay_mound_dry,
		straw_mound,
		silage,
		feed,
		harvested_corn,
	}
	
	/// <summary>
	/// Selects the branch taken per sample in FieldAction; the four single-crop harvest members
	/// also select the y tag of its result.
	/// </summary>
	public enum ActionType
	{
		cultivate,
		plant,
		harvest_corn,
		harvest_wheat,
		harvest_soybeans,
		harvest_barley,
		harvest_wsb,
		marker,
		mow,
		ted,
		rake,
		bale,
		spray,
		forage_corn,
		forage_hay,
		plow_snow,
		swather,
	}

	/// <summary>
	/// Indexed [x,z] in field-local cells. InitializeFoliageType replaces the array reference, so
	/// an array passed in is shared rather than copied.
	/// </summary>
	public CropType[,] foliage_type = new CropType[256,256];
	/// <summary>
	/// When true, Start allocates no colour buffers, Update never enables texture work, every
	/// action except mow and swather is refused, and sync leaves out foliage, fertilizer and yield.
	/// </summary>
	public bool no_field;
	public string mask_name;
	/// <summary>
	/// World x/z of cell (0,0); every world position is converted by subtracting map_offset.x from
	/// x and map_offset.y from z before rounding to a cell.
	/// </summary>
	public Vector2 map_offset;
	public Vector2 test_offset;
	public float test_multiplier;
	/// <summary>
	/// update gates texture work in Update. thread_done is set by GenerateTexture once new_colors
	/// is complete and cleared by Update when it uploads them.
	/// </summary>
	public bool update;
	public bool thread_done;
	public Material mat;
	public Material far_mat;
	public Material snow_mat;

	public Transform trans;
	private float trans_x;
	private float trans_z;
	private float trans_x_pos;
	private float trans_z_pos;
	public float angle;

	private MeshRenderer MR;
	public Texture2D texture;
	public Texture2D texture2;
	private Color32 color;
	private Color32[] new_colors;
	private Color32[,] colors;

	public bool is_purchased;

	/// <summary>
	/// Layer use as read in this class: 0 growth counter, 1 stage, 2 progress 0–1000 (1001 =
	/// finished), 3 moisture/snow level (baseline 40), 4 fertilizer, 5 angle in degrees, 6 mask
	/// field type, 7 mask height, 8 yield percent (starts at 100, clamped 0–150).
	/// </summary>
	public ushort[,,] growth_data = new ushort[256,256,9];
	
	public int x_u_min;
	public int x_u_max;
	public int z_u_min;
	public int z_u_max;

	public float mov_x;
	public float mov_z;
	public float prev_mov_x;
	public float prev_mov_z;

	/// <summary>
	/// Starts at a random value in Start. Update adds real seconds, starts a texture thread once
	/// the value passes update_timer_limit, and forces update on after 10 seconds even when the
	/// camera is elsewhere.
	/// </summary>
	public float update_timer;
	public float update_timer_limit;
	private bool update_far_only;

	private Thread GTThread;

	public int offset_update_newtexture;

	public CropType start_crop;

	/// <summary>
	/// Collects game time scaled by daySpeed and cropSpeed. When a growth pass starts, the total is
	/// moved into grow_update_amount, which GrowFoliage adds to each growing cell's counter.
	/// </summary>
	public float grow_timer;
	public float grow_update_amount;
	public float moisture_timer;
	public float moisture_timer_reset = 450;
	/// <summary>
	/// Holds its serialized value only until the first growth pass. GrowFoliage overwrites it with
	/// the threshold of each crop it visits, so afterwards it holds the value of the last crop
	/// processed.
	/// </summary>
	public float full_growth_time = 360;
	public int growth_speed_time;

	public float foliagecreator_update_timer;
	public float foliage_view_distance;
	
	public Transform WaypointBottom;
	public Transform WaypointTop;
	public Transform WaypointLeft;
	public Transform WaypointRight;

	public Transform purchase_transform;
	public float purchase_price;

	/// <summary>
	/// Recomputed every frame in Update from the calendar, and read by Plant, so a planting pass
	/// always checks the current date.
	/// </summary>
	private bool can_plant_corn;
	private bool can_plant_soybeans;
	private bool can_plant_wheat;
	private bool can_plant_barley;
	private bool can_plant_hay;

	/// <summary>
	/// Chosen at each day/night change: 0 normally, 1 for forecast 2, and 2 for forecast 3 or 12.
	/// It scales snow accumulation in the next growth pass.
	/// </summary>
	private float snow_amount;

	/// <summary>
	/// Dirty flags. Any cell change sets both the global flag and the cell's entry. SendFieldData
	/// clears them once the data has been sent.
	/// </summary>
	public bool mark_mp_sync;
	public bool[,] mark_mp_sync_arr = new bool[256,256];
	/// <summary>
	/// After a full send these hold compressed byte lengths; after a partial send they hold the
	/// negated number of cells sent.
	/// </summary>
	public int mp_size_growth;
	public int mp_size_fert;
	public int mp_size_yield;
	public int mp_size_foliage;
	public int mp_size_texture;


	private Thread GrowthThread;

	public bool start_finished;

	public Transform crop_dusting_points;

	// -- VARIABLES FOR MULTIPLAYER SYNCRONIZATION --
	
	private bool update_yield;
	
	/// <summary>
	/// The previous day/night state, kept so Update acts only on the frame where the state flips.
	/// </summary>
	private bool is_day;
	
	/// <summary>
	/// Compressed full-array payloads built by SendFieldData, one per layer sent.
	/// </summary>
	private byte[] b_arr_foliage_compressed;
	private byte[] b_arr_growth_compressed;
	private byte[] b_arr_fert_compressed;
	private byte[] b_arr_yield_compressed;
	private byte[] b_arr_moisture_compressed;
	private byte[] b_arr_texture_compressed;

	/// <summary>
	/// Scratch arrays for partial sync: ushort values per dirty cell and their raw byte images (two
	/// bytes per value). SendFieldData reallocates them on the sending side and
	/// SendFieldDataPartial on the receiving side.
	/// </summary>
	private	ushort[] ngd_partial;
	private	ushort[] nfd_partial;
	private	ushort[] nyd_partial;
	private	ushort[] nmd_partial;
	private	byte[] ngd_partial_array;
	private	byte[] nfd_partial_array;
	private	byte[] nyd_partial_array;
	private byte[] nft_partial;
	private byte[] ntd_partial;
	private	byte[] nmd_partial_array;

	/// <summary>
	/// Caches components and allocates the colour buffers only for real fields. The timers are
	/// randomized so fields spread their thread starts over different frames. LoadFieldMasks runs
	/// last, and it sets start_finished.
	/// </summary>
	void Start() 
	{
		LC = GameObject.FindGameObjectWithTag("LevelController").GetComponent<LevelController>();

		MR = gameObject.GetComponent<MeshRenderer>();

		photonView = gameObject.GetComponent<PhotonView>();
		
		if (no_field == false)
		{
			new_colors = new Color32[65536];
			colors = new Color32[256,256];
		}
		
		// A random head start of 0–2 time units, so fields loaded in the same frame don't all
		// reach growth_speed_time together.
		grow_timer = Random.Range(0.0f,2f);
		
		update_timer = Random.Range(-1f,0.2f);
		
		// Unity's renderer.material gives this renderer its own material instance, so changes to
		// mat affect only this field.
		mat = gameObject.GetComponent<MeshRenderer>().material;
		
		LoadFieldMasks ();
		
	}


	/// <summary>
	/// Reads two TextAssets named mask_name + "_height" and mask_name + "_type". Each holds a
	/// BinaryFormatter-serialized 256×256 array (ushort and byte) that seeds layers 7 and 6. If
	/// either resource is missing, Resources.Load returns null, reading .bytes throws, and
	/// start_finished stays false, so Update keeps returning early.
	/// </summary>
	void LoadFieldMasks()
	{
		TextAsset savedHeightData = Resources.Load(mask_name + "_height") as TextAsset;
		TextAsset savedFieldType = Resources.Load(mask_name + "_type") as TextAsset;
		
		ushort[,] loaded_height = new ushort[256, 256];
		byte[,] loaded_fieldtype = new byte[256, 256];
		System.Runtime.Serialization.Formatters.Binary.BinaryFormatter binaryFormatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();

		System.IO.MemoryStream memStream = new System.IO.MemoryStream(savedHeightData.bytes);
		memStream.Position = 0;
		loaded_height = (ushort[,])binaryFormatter.Deserialize (memStream);
		
		binaryFormatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
		memStream = new System.IO.MemoryStream(savedFieldType.bytes);
		loaded_fieldtype = (byte[,])binaryFormatter.Deserialize (memStream);
		
		for (int x = 0; x < 256; x++)
		{
			for (int z = 0; z < 256; z++)
			{	
				growth_data[x,z,7] = loaded_height[x,z];
				// Sets the moisture level to the baseline of 40, which is also the floor that snow
				// melt and plowing clamp to.
				growth_data[x,z,3] = 40;

				growth_data[x,z,6] = loaded_fieldtype[x,z];
				
				// Mask types 1, 3 and 4 start as grass at counter 2200. That is progress
				// 2200/14400×1000 = 152 and just below the 2399 young threshold, so the first
				// growth pass soon moves them to stage 1.
				if (growth_data[x,z,6] == 1 || growth_data[x,z,6] == 3 || growth_data[x,z,6] == 4)
				{
					foliage_type[x,z] = CropType.grass;
					growth_data[x,z,0] = 2200;
				}
				else if (growth_data[x,z,6] == 2 && growth_data[x,z,0] < 5)
				{
					// A type-2 cell whose counter is still 0 gets start_crop at counter 16200. For
					// corn that is 16200/36000 = 0.45, which does not exceed the 0.45 mark, so it
					// starts at stage 1 with progress 450. The yield is reset to 100 even when
					// start_crop is none.
					if (start_crop != FieldController.CropType.none)
					{
						foliage_type[x,z] = start_crop;
						growth_data[x,z,0] = 16200;
					}
					
					growth_data[x,z,8] = 100;
				}
				
				// Runs after the grass branch, so type-3 cells keep the grass crop but take the
				// serialized full_growth_time as their counter; GrowFoliage has not run yet at
				// this point.
				if (growth_data[x,z,6] == 3)
				{
					growth_data[x,z,0] = (ushort)full_growth_time;
				}
			}
		}
		
		binaryFormatter = null;
		memStream = null;
		loaded_height = null;
		loaded_fieldtype = null;
		
		// Unloads the text assets once the arrays have been copied into growth_data, so their
		// memory is not held for the life of the field.
		Resources.UnloadAsset(savedHeightData);
		Resources.UnloadAsset(savedFieldType);

		// Update waits on this flag, so no thread starts before the masks are in growth_data.
		start_finished = true;
	}
	
	/// <summary>
	/// Copies one loaded layer into growth_data. loaded_growth must be at least 256×256 and layer a
	/// valid index into the third dimension (0–8).
	/// </summary>
	public void InitializeField(ushort[,] loaded_growth, int layer)
	{
		for (int x = 0; x < 256; x++)
		{
			for (int z = 0; z < 256; z++)
			{
				if (layer == 300)
				{
					growth_data[x,z,layer] = (ushort)Mathf.Clamp(loaded_growth[x,z],40,240);
				}
				else
				{
					growth_data[x,z,layer] = loaded_growth[x,z];
				}
			}
		}
	}
	
	/// <summary>
	/// Adopts the given array, runs one growth pass synchronously to recompute stages, then fixes
	/// what that pass leaves alone: mounds get stage 2 so Ted, Rake and Bale accept them, and
	/// harvested cells get stage and progress 0.
	/// </summary>
	public void InitializeFoliageType(CropType[,] crop_type)
	{
		foliage_type = crop_type;
		GrowFoliage ();
		
		for (int x = 0; x < 256; x++)
		{
			for (int z = 0; z < 256; z++)
			{
				if (foliage_type[x,z] == CropType.hay_mound || foliage_type[x,z] == CropType.hay_mound_dry || foliage_type[x,z] == CropType.straw_mound) 
				{
					growth_data[x,z,1] = 2;
				}
				
				if (foliage_type[x,z] == CropType.harvested || foliage_type[x,z] == CropType.harvested_corn)
				{
					growth_data[x,z,1] = 0;
					growth_data[x,z,2] = 0;
				}
			}
		}
	}
	
	// EVERY FRAME:
	void Update ()
	{

		// Everything below relies on the mask data; the guard keeps the body idle if Start did not
		// complete.
		if (start_finished == false)
		{
			return;
		}
		
		update_timer += Time.deltaTime;
		moisture_timer += Time.deltaTime * LC.daySpeed;
		
		Vector3 cameraPos = Camera.main.transform.position;
		
		trans = Camera.main.transform;
		
		
		// Texture work is enabled when the renderer is on and either 10 seconds have passed or the
		// camera is over this field. For example, with map_offset (512,0), a camera at x 600, z
		// 100 is inside. Otherwise update is cleared only once thread_done is set, so it stays on
		// while a texture thread is still running.
		if (MR.enabled && (update_timer > 10 || (cameraPos.x >= map_offset.x && cameraPos.x < 256 + map_offset.x && cameraPos.z >= map_offset.y && cameraPos.z < 256 + map_offset.y)))
		{
			update = no_field == false;
			
		}
		else if (thread_done == true)
		{

			update = false;
			
		}

		if (purchase_transform != null)
		{
			purchase_transform.Rotate(Vector3.up, 45 * Time.deltaTime);
		}
			
		// Resets to an empty range (min above max) every frame.
		x_u_min = 256;
		x_u_max = 0;
		z_u_min = 256;
		z_u_max = 0;
		
		// The camera position in field-local cells, which GenerateTexture copies when it starts.
		trans_x = trans.position.x - map_offset.x;
		trans_z = trans.position.z - map_offset.y;
		
		// On frames with update on, a finished texture is uploaded before any new thread is
		// considered. While no result is pending, a new pass starts once update_timer passes
		// update_timer_limit, and the timer is then reset.
		if (update == true)
		{
			if (thread_done == true)
			{
				thread_done = false;

				// new_colors has 65536 entries, so texture2 must be 256×256 for SetPixels32 to
				// accept it.
				texture2.SetPixels32(new_colors);
				texture2.Apply();
			}
			else if (update_timer > update_timer_limit)
			{
				StartThread();
				
				update_timer = 0;
			}
			
			
		}
		
		// Both branches run the same reset on a flip, so yield and snow are processed twice per
		// game day: once at dawn and once at dusk. Each flip sets update_yield, which the next
		// growth pass consumes.
		if (LC.weather.Hour >= LC.weather.dayLengthHour && LC.weather.Hour < LC.weather.nightLengthHour)
		{
			if (is_day == false)
			{
				update_yield = true;

				snow_amount = 0f;
				if (LC.weather.weatherForecaster == 2)
				{
					snow_amount = 1f;
				}
				if (LC.weather.weatherForecaster == 3 || LC.weather.weatherForecaster == 12)
				{
					snow_amount = 2f;
				}
			}
			is_day = true;
		}	
		else
		{
			if (is_day == true)
			{
				update_yield = true;
				
				snow_amount = 0f;
				if (LC.weather.weatherForecaster == 2)
				{
					snow_amount = 1f;
				}
				if (LC.weather.weatherForecaster == 3 || LC.weather.weatherForecaster == 12)
				{
					snow_amount = 2f;
				}
			}
			is_day = false;
		}
		
		
		grow_timer += Time.deltaTime * LC.daySpeed * LC.cropSpeed;
		
		// At most one growth thread runs at a time. While one is still alive, grow_timer keeps
		// accumulating, so the next pass adds a larger step. For example, with growth_speed_time
		// 10 and grow_timer 12.5, each growing counter gains 12, because of the int cast in
		// GrowFoliage.
		if (grow_timer > growth_speed_time && (GrowthThread == null || !GrowthThread.IsAlive))
		{
			grow_update_amount = grow_timer;
			StartGrowthThread();
			grow_timer = 0;
		}

		// Seasonal windows by monthCounter/dayCounter: soybeans stay plantable through all of
		// month 4 while corn stops after day 1 of it; wheat uses months 7–8 instead of the spring
		// window.
		can_plant_corn = ((LC.weather.monthCounter == 2 && LC.weather.dayCounter == 2) || LC.weather.monthCounter == 3 || (LC.weather.monthCounter == 4 && LC.weather.dayCounter == 1));
		can_plant_soybeans = ((LC.weather.monthCounter == 2 && LC.weather.dayCounter == 2) || LC.weather.monthCounter == 3 || (LC.weather.monthCounter == 4));
		can_plant_wheat = ((LC.weather.monthCounter == 7 && LC.weather.dayCounter == 2) || LC.weather.monthCounter == 8);
		can_plant_barley = ((LC.weather.monthCounter == 2 && LC.weather.dayCounter == 2) || LC.weather.monthCounter == 3);
		can_plant_hay = ((LC.weather.monthCounter == 2 && LC.weather.dayCounter == 2) || (LC.weather.monthCounter == 3 || LC.weather.monthCounter == 4 || LC.weather.monthCounter == 5 || LC.weather.monthCounter == 6) || LC.weather.monthCounter == 7);
		
	}
	
	// Convert 2D Array of Colors to 1D Array 
	void ConvertArrayColors()
	{
		// colors is indexed [x,z], and the flat array is filled row by row with z as the row and x
		// as the column. For example, cell x=3, z=1 lands at index 1×256+3 = 259, which
		// SetPixels32 reads as pixel (3,1).
		for (int i = 0; i < 256; i++)
		{
			for (int j = 0; j < 256; j++)
			{
				new_colors[i * 256 + j] = colors[j,i];
			}
		}
	}
	
	// Starts the thread containing the Generate Texture Method
	void StartThread()
	{
		// A fresh thread is created for each pass; the reference is kept only so OnApplicationQuit
		// can abort it.
		GTThread = new Thread(GenerateTexture);

		GTThread.Start();
	}

	/// <summary>
	/// Aborts whichever background thread was last started, so a growth or texture loop does not
	/// keep running after play stops.
	/// </summary>
	public void OnApplicationQuit()
	{
		if (GTThread != null)
		{
			GTThread.Abort();
		}
		if (GrowthThread != null)
		{
			GrowthThread.Abort();
		}
	}

	// Generates Texture Using Multithreading
	void GenerateTexture()
	{
		thread_done = false;

		// Copies the camera position once, so the whole pass uses one position even if Update
		// moves it meanwhile.
		trans_x_pos = trans_x;
		trans_z_pos = trans_z;
		
		float red;
		float green;
		float blue; 
		
		float grass_multiplier = 1f;
		
		for (int i = 0; i < 256; i++)
		{
			for (int j = 0; j < 256; j++)
			{
				if (update_far_only == false)
				{
					// Perlin noise over cells, scaled by 0.03 per cell, is remapped with (n+1)×0.5
					// and clamped, so a noise value of 0.4 gives 0.7. This varies the blue channel
					// smoothly across the field.
					grass_multiplier = Mathf.Clamp01((Mathf.PerlinNoise(i * 0.03f, j * 0.03f) + 1f) * 0.5f);
					
					// Unfinished cells with fertilizer are dimmed by 0.8, and cells at 90 or more
					// (the marker bonus) are dimmed twice, to 0.64.
					if (growth_data[i,j,2] != 1001 && growth_data[i,j,4] >= 1f)
					{
						grass_multiplier *= 0.8f;
						
						if (growth_data[i,j,4] >= 90f)
						{
							grass_multiplier *= 0.8f;
						}
					}
					
					
					// Drier ground raises the multiplier and wetter ground lowers it. Moisture 20
					// gives |(0.2−0.5)/2|+1 = 1.15; moisture 80 gives 1−0.15 = 0.85. At moisture 0
					// the maximum is 1.25, and 204×1.25 = 255 still fits a byte.
					if (LC.globalMoisture < 50) // Dry
					{
						grass_multiplier *= Mathf.Abs((((LC.globalMoisture / 100f) - 0.5f) / 2f)) + 1f;
					}
					else
					{
						grass_multiplier *= 1f - (((LC.globalMoisture / 100f) - 0.5f) / 2f);
					}
					
					
					// The stored angle is converted to radians and scaled by 81 into the alpha
					// channel; for example, 90° gives 1.5708×81 = 127.
					byte rotation_value = (byte)Mathf.Abs((Mathf.Deg2Rad * growth_data[i,j,5]) * 81);
					
					// Red and green encode state per crop class. Empty cells get (0,128);
					// harvested cells and straw get (0,0); grass and hay get (0,255) once stage is
					// at least 1 and (255,128) before that. Other crops blend with progress, and
					// finished ones drop to (0,0).
					if (foliage_type[i,j] == CropType.none)
					{
						red = 0;
						green = 128;
						blue = 204 * grass_multiplier;
						colors[i,j] = new Color32((byte)red, (byte)green, (byte)blue, rotation_value);
					}
					else if (foliage_type[i,j] == CropType.harvested || foliage_type[i,j] == CropType.harvested_corn || foliage_type[i,j] == CropType.straw_mound)
					{
						red = 0;
						green = 0;
						blue = 204 * grass_multiplier;
						colors[i,j] = new Color32((byte)red, (byte)green, (byte)blue, rotation_value);
					}
					else if (foliage_type[i,j] == CropType.grass || foliage_type[i,j] == CropType.hay || foliage_type[i,j] == CropType.hay_mound || foliage_type[i,j] == CropType.hay_mound_dry)
					{
						if (growth_data[i,j,1] >= 1) // Green
						{
							red = 0;
							green = 255;
							blue = 204 * grass_multiplier;
							colors[i,j] = new Color32((byte)red, (byte)green, (byte)blue, rotation_value);
						}
						else
						{
							red = 255;
							green = 128;
							blue = 204 * grass_multiplier;
							colors[i,j] = new Color32((byte)red, (byte)green, (byte)(blue), rotation_value);
						}
					}
					else
					{		
						if (growth_data[i,j,2] > 1000)
						{
							red = 0;
							green = 0;
							blue = 204 * grass_multiplier;
							colors[i,j] = new Color32((byte)red, (byte)green, (byte)blue, rotation_value);
						}
						else
						{
							// Progress runs red down by 0.128 and green up by 0.064 per unit. At
							// progress 500 that gives red 191 and green 160; at 1000, red 127 and
							// green 192.
							red = (float)(255d - growth_data[i,j,2] * 0.128);
							green = (float)(128d + growth_data[i,j,2] * 0.064);
							blue = 204 * grass_multiplier;
							
							colors[i,j] = new Color32((byte)red, (byte)green, (byte)blue, rotation_value);
						}
					}
				}
			}
		}

		if (update_far_only == false)
		{
			ConvertArrayColors();
		}
		// Set only after ConvertArrayColors, so Update never uploads a half-filled new_colors.
		thread_done = true;

		offset_update_newtexture = 1;
	}

	/// <summary>
	/// Rounds up to the next multiple of 0.25: 3.1 → ceil(12.4) = 13 → 3.25, and −0.1 → ceil(−0.4)
	/// → 0.
	/// </summary>
	private float RoundQuarter(float number)
	{
		return Mathf.Ceil(number * 4f) / 4f;
	}
	
	// Grows all the foliage in the field (can be called with a multithread)
	public void GrowFoliage()
	{
		// Runs on the growth thread or synchronously from InitializeFoliageType. If update_yield
		// is set, the pass first applies the once-per-flip snow and yield changes. Every pass then
		// adds grow_update_amount to growing counters and recomputes stage and progress.
		// update_yield is cleared at the end, so the flip work happens exactly once.
		for (int x = 0; x < 256; x++)
		{
			for (int z = 0; z < 256; z++)
			{
				// MOISTURE CHANGING
				if (update_yield)
				{
					// Snow melt
					if (LC.weather.monthCounter < 10 || CheckBuildingsSnow(x,z))
					{
						// Melting takes 50 off the level and clamps it to 40–200, so 130 becomes
						// 80. It applies outside months 10+ and, in any month, inside the building
						// rectangles from CheckBuildingsSnow.
						growth_data[x,z,3] = (ushort)Mathf.Clamp(growth_data[x,z,3] - 50, 40, 200);
					}
					else // Snow acumulation
					{
						// With moisture 60 and snow_amount 2, accumulation adds 0.6×4×2 = 4.8,
						// truncated to 4 per flip. No upper clamp is applied here.
						growth_data[x,z,3] += (ushort)((LC.globalMoisture / 100f) * 4 * snow_amount);
					}
				}

				// Empty and harvested cells are skipped. Mound types pass this test but match none
				// of the crop branches below, so only their counter and yield change.
				if (foliage_type[x,z] != CropType.none && foliage_type[x,z] != CropType.harvested && foliage_type[x,z] != CropType.harvested_corn)
				{
					if (update_yield)
					{
						mark_mp_sync = true;
						mark_mp_sync_arr[x,z] = true;
						
						// Problem fields
						if (LC.weather.monthCounter >= 10)
						{
							if (foliage_type[x,z] == CropType.corn || foliage_type[x,z] == CropType.soybeans || foliage_type[x,z] == CropType.barley)
							{
								// In months 10 and up, corn, soybeans and barley still in the
								// field lose 4 yield per flip, 8 if moisture is above 50. Yield
								// never goes below 0.
								growth_data[x,z,8] = (ushort)Mathf.Clamp(growth_data[x,z,8] - 4, 0, 150);
								
								if (LC.globalMoisture > 50)
								{
									growth_data[x,z,8] = (ushort)Mathf.Clamp(growth_data[x,z,8] - 4, 0, 150);
								}
							}
						}
						// Normal fields
						else
						{				
							// For unfinished crops, yield changes by moisture each flip: ≤25 gives
							// −2, 25–45 gives −1, 45–55 no change, 55–75 gives +1, 75–90 gives +2,
							// and above 90 gives −1. For example, moisture 80 raises yield 100 to
							// 102, within the 0–150 range.
							if (growth_data[x,z,2] < 1000)
							{
								if (LC.globalMoisture <= 25f)
								{
									growth_data[x,z,8] = (ushort)Mathf.Clamp(growth_data[x,z,8] - 2, 0, 150);
								}
								else if (LC.globalMoisture > 25f && LC.globalMoisture <= 45f)
								{
									growth_data[x,z,8] = (ushort)Mathf.Clamp(growth_data[x,z,8] - 1, 0, 150);
								}
								else if (LC.globalMoisture > 45f && LC.globalMoisture <= 55f)
								{
									// Do nothing
								}
								else if (LC.globalMoisture > 55 && LC.globalMoisture <= 75)
								{
									growth_data[x,z,8] = (ushort)Mathf.Clamp(growth_data[x,z,8] + 1, 0, 150);
								}
								else if (LC.globalMoisture > 75f && LC.globalMoisture <= 90f)
								{
									growth_data[x,z,8] = (ushort)Mathf.Clamp(growth_data[x,z,8] + 2, 0, 150);
								}
								else if (LC.globalMoisture > 90f)
								{
									growth_data[x,z,8] = (ushort)Mathf.Clamp(growth_data[x,z,8] - 1, 0, 150);
								}
								
								
								// Month 9 pushes corn, soybeans and barley to counter 36500. That
								// is above all three thresholds (36000, 33600, 24000), so the
								// stage code below finishes them on this same pass.
								if (LC.weather.monthCounter >= 9)
								{
									if (foliage_type[x,z] == CropType.corn || foliage_type[x,z] == CropType.soybeans || foliage_type[x,z] == CropType.barley)
									{
										growth_data[x,z,0] = 36500;
									}
								}
							}
							
							
							// On day 1 of month 1, grain crops at stage 2 or more are cleared to
							// harvested, with counter, stage, progress and fertilizer reset.
							if (LC.weather.monthCounter == 1 && LC.weather.dayCounter == 1 && growth_data[x,z,1] >= 2)
							{
								if (foliage_type[x,z] == CropType.corn || foliage_type[x,z] == CropType.soybeans || foliage_type[x,z] == CropType.barley || foliage_type[x,z] == CropType.wheat)
								{
									foliage_type[x,z] = CropType.harvested;
									growth_data[x,z,0] = 0;
									growth_data[x,z,1] = 0;
									growth_data[x,z,2] = 0;
									growth_data[x,z,4] = 0;
									
									// Sync to MP
									mark_mp_sync = true;
									mark_mp_sync_arr[x,z] = true;
								}
							}

						}


						
					}
					
					if (LC.weather.monthCounter <= 8)
					{
						// Counters grow only through month 8, and the clamp at 50000 keeps the sum
						// within ushort.
						growth_data[x,z,0] = (ushort)Mathf.Clamp(growth_data[x,z,0] + (int)grow_update_amount, 0, 50000);
					}
					
					// Corn has four stages: 1 above 5400, 2 above 16200, 3 above 27000, and 4
					// (finished, progress 1001) above 36000. For example, a counter of 20000 gives
					// progress 555 and stage 2. Sync is flagged only when the stage actually
					// changes.
					if (foliage_type[x,z] == CropType.corn)
					{
						full_growth_time = 36000f;
						
						growth_data[x,z,2] = (ushort)(Mathf.Clamp01(growth_data[x,z,0] / full_growth_time) * 1000);
						
						if (growth_data[x,z,0] > full_growth_time) //end
						{
							if (growth_data[x,z,1] != 4)
							{
								mark_mp_sync = true;
								mark_mp_sync_arr[x,z] = true;
								growth_data[x,z,1] = 4;
							}
							
							growth_data[x,z,2] = 1001;
						}
						else if (growth_data[x,z,0] > full_growth_time * 0.75f) // ripe
						{
							if (growth_data[x,z,1] != 3)
							{
								mark_mp_sync = true;
								mark_mp_sync_arr[x,z] = true;
								growth_data[x,z,1] = 3;
							}
						}
						else if (growth_data[x,z,0] > full_growth_time * 0.45) // wet milk
						{
							if (growth_data[x,z,1] != 2)
							{
								mark_mp_sync = true;
								mark_mp_sync_arr[x,z] = true;
								growth_data[x,z,1] = 2;
							}
						}
						else if (growth_data[x,z,0] > full_growth_time * 0.15f) // young
						{
							if (growth_data[x,z,1] != 1)
							{
								mark_mp_sync = true;
								mark_mp_sync_arr[x,z] = true;
								growth_data[x,z,1] = 1;
							}
						}
					}
					
					else if (foliage_type[x,z] == CropType.wheat)
					{
						full_growth_time = 36000f;
						
						// Wheat, barley and soybeans use three stages at one third, two thirds and
						// the full threshold. Stage 3 is their finished stage, which Harvest and
						// WheelHarvest check for, where corn uses 4.
						growth_data[x,z,2] = (ushort)(Mathf.Clamp01(growth_data[x,z,0] / full_growth_time) * 1000);
						
						if (growth_data[x,z,0] > full_growth_time) //end
						{
							if (growth_data[x,z,1] != 3)
							{
								mark_mp_sync = true;
								mark_mp_sync_arr[x,z] = true;
								growth_data[x,z,1] = 3;
							}
							
							growth_data[x,z,2] = 1001;
						}
						else if (growth_data[x,z,0] > full_growth_time * 0.666f) // ripe
						{
							if (growth_data[x,z,1] != 2)
							{
								mark_mp_sync = true;
								mark_mp_sync_arr[x,z] = true;
								growth_data[x,z,1] = 2;
							}
						}
						else if (growth_data[x,z,0] > full_growth_time * 0.333f) // young
						{
							if (growth_data[x,z,1] != 1)
							{
								mark_mp_sync = true;
								mark_mp_sync_arr[x,z] = true;
								growth_data[x,z,1] = 1;
							}
						}
					}
					
					else if (foliage_type[x,z] == CropType.barley)
					{
						full_growth_time = 24000f;
						
						growth_data[x,z,2] = (ushort)(Mathf.Clamp01(growth_data[x,z,0] / full_growth_time) * 1000);
						
						if (growth_data[x,z,0] > full_growth_time) //end
						{
							if (growth_data[x,z,1] != 3)
							{
								mark_mp_sync = true;
								mark_mp_sync_arr[x,z] = true;
								growth_data[x,z,1] = 3;
							}
							
							growth_data[x,z,2] = 1001;
						}
						else if (growth_data[x,z,0] > full_growth_time * 0.666f) // ripe
						{
							if (growth_data[x,z,1] != 2)
							{
								mark_mp_sync = true;
								mark_mp_sync_arr[x,z] = true;
								growth_data[x,z,1] = 2;
							}
						}
						else if (growth_data[x,z,0] > full_growth_time * 0.333f) // young
						{
							if (growth_data[x,z,1] != 1)
							{
								mark_mp_sync = true;
								mark_mp_sync_arr[x,z] = true;
								growth_data[x,z,1] = 1;
							}
						}
					}
					
					else if (foliage_type[x,z] == CropType.soybeans)
					{
						full_growth_time = 33600f;
						
						growth_data[x,z,2] = (ushort)(Mathf.Clamp01(growth_data[x,z,0] / full_growth_time) * 1000);
						
						if (growth_data[x,z,0] > full_growth_time) //end
						{
							if (growth_data[x,z,1] != 3)
							{
								mark_mp_sync = true;
								mark_mp_sync_arr[x,z] = true;
								growth_data[x,z,1] = 3;
							}
							
							growth_data[x,z,2] = 1001;
						}
						else if (growth_data[x,z,0] > full_growth_time * 0.666f) // ripe
						{
							if (growth_data[x,z,1] != 2)
							{
								mark_mp_sync = true;
								mark_mp_sync_arr[x,z] = true;
								growth_data[x,z,1] = 2;
							}
						}
						else if (growth_data[x,z,0] > full_growth_time * 0.333f) // young
						{
							if (growth_data[x,z,1] != 1)
							{
								mark_mp_sync = true;
								mark_mp_sync_arr[x,z] = true;
								growth_data[x,z,1] = 1;
							}
						}
					}
					
					else if (foliage_type[x,z] == CropType.hay)
					{
						full_growth_time = 14400f;
						
						growth_data[x,z,2] = (ushort)(Mathf.Clamp01(growth_data[x,z,0] / full_growth_time) * 1000);
						
						// Hay finishes at half its threshold: above 7200 it reaches stage 2 and
						// progress 1001, and above 2399 it is young (stage 1).
						if (growth_data[x,z,0] > full_growth_time * 0.5f) //end 
						{
							if (growth_data[x,z,1] != 2)
							{
								mark_mp_sync = true;
								mark_mp_sync_arr[x,z] = true;
								growth_data[x,z,1] = 2;
							}
							
							growth_data[x,z,2] = 1001;
						}
						else if (growth_data[x,z,0] > full_growth_time * 0.1666f) // young
						{
							if (growth_data[x,z,1] != 1)
							{
								mark_mp_sync = true;
								mark_mp_sync_arr[x,z] = true;
								growth_data[x,z,1] = 1;
							}
						}
					}
					
					else if (foliage_type[x,z] == CropType.grass)
					{
						full_growth_time = 14400f;
						
						growth_data[x,z,2] = (ushort)(Mathf.Clamp01(growth_data[x,z,0] / full_growth_time) * 1000);
						
						if (growth_data[x,z,0] > full_growth_time * 0.5f) //end
						{
							// Finished grass is held at counter 7200, so it stays finished until
							// mowed. Grass stage changes do not flag sync.
							growth_data[x,z,0] = (ushort)(full_growth_time * 0.5f);
							growth_data[x,z,1] = 2;
							growth_data[x,z,2] = 1001;
						}
						else if (growth_data[x,z,0] > full_growth_time * 0.1666f && growth_data[x,z,1] != 1) // young
						{
							growth_data[x,z,1] = 1;
						}
						
						if (growth_data[x,z,6] == 4)
						{
							// On mask type-4 cells, grass progress is capped at 500, even after
							// finishing set it to 1001.
							growth_data[x,z,2] = (ushort)Mathf.Clamp(growth_data[x,z,2], 0, 500);
						}
					}
				}
			}
		}

		update_yield = false;
	}
	
	/// <summary>
	/// Applies one forecast step to the whole grid: snow and blizzard add to the level, sunny and
	/// the clear forecasts subtract 1, and others leave it unchanged. The floor here is 15, not 40,
	/// so only this method produces the 15–39 band that GetMoistureMud responds to.
	/// </summary>
	public void AdjustMoisture()
	{
		for (int x = 0; x < 256; x++)
		{
			for (int z = 0; z < 256; z++)
			{
				if (LC.weather.weatherForecaster == 2)
				{
					growth_data[x,z,3] += 3; // snow
				}
				else if (LC.weather.weatherForecaster == 3 || LC.weather.weatherForecaster == 12)
				{
					growth_data[x,z,3] += 4; // blizzard
				}
				else if (LC.weather.weatherForecaster == 8)
				{
					growth_data[x,z,3] -= 1; // sunny
				}
				else if (LC.weather.weatherForecaster == 1 || LC.weather.weatherForecaster == 4 || LC.weather.weatherForecaster == 7 || LC.weather.weatherForecaster == 11)
				{
					growth_data[x,z,3] -= 1;// clear
				}
				
				growth_data[x,z,3] = (ushort)Mathf.Clamp(growth_data[x,z,3], 15, 240);
			}
		}
	}

	/// <summary>
	/// Maps the wheel's cell level in the 15–40 band linearly onto 1..0: 15 → 1, 27 → 0.52, 40 → 0.
	/// Levels outside the band, cells outside the field, and non-fields return 1.
	/// </summary>
	public float GetMoistureMud(Wheel wheel)
	{
		if (no_field == true)
		{
			return 1f;
		}
		int x = Mathf.RoundToInt(wheel.transform.position.x - map_offset.x);
		int z = Mathf.RoundToInt(wheel.transform.position.z - map_offset.y);
		
		if (x >= 0 && x <= 255.4f && z >= 0 && z <= 255.4f && growth_data[x,z,3] >= 15 && growth_data[x,z,3] <= 40)
		{
			return 1f - ((growth_data[x,z,3] - 15) / 25f);
		}
		else
		{
			
			return 1f;
		}
	}

	/// <summary>
	/// Takes world coordinates and returns height/100 plus (level−40)/200×4. For height 150 and
	/// level 90 that is 1.5 + 1.0 = 2.5. Positions outside the field return 0.
	/// </summary>
	public float GetSnowHeight(int x, int z)
	{
		x = Mathf.RoundToInt(x - map_offset.x);
		z = Mathf.RoundToInt(z - map_offset.y);

		float snow_height_multiplier = 0f;
		
		if (x >= 0 && x <= 255 && z >= 0 && z <= 255)
		{
			snow_height_multiplier = (growth_data[x,z,7] / 100f);
			snow_height_multiplier += ((growth_data[x,z,3] - 40f) / 200f) * 4f;
		}
			
		return snow_height_multiplier;
	}
	
	// Main function interacting with field
	public Vector2 FieldAction(ActionType action, CropType crop, Collider implement_trigger)
	{
		// With a zero output location, the target cell works out to −map_offset. That cell is off
		// the grid unless map_offset is zero, so actions that need a second cell skip that part.
		return FieldAction(action, crop, implement_trigger, Vector3.zero);
	}
	
	public Vector2 FieldAction(ActionType action, CropType crop, Collider implement_trigger, Vector3 output_location)
	{
		// Unowned fields and non-fields still accept mow and swather; every other action returns
		// (0,0).
		if ((no_field == true || is_purchased == false) && action != ActionType.mow && action != ActionType.swather)
		{
			return Vector2.zero;
		}
		
		int return_value = 0;
		Vector2 M_return_value = Vector2.zero;
		float return_value2 = 0;
		
		// Snapped to 5° steps, so 47.4° becomes 45°; this value is written into layer 5 of the
		// cells the pass touches.
		float angle = Mathf.Round(implement_trigger.transform.rotation.eulerAngles.y / 5f) * 5f;
		
		harvest_debug.x = angle;
		
		float CX = implement_trigger.bounds.center.x - map_offset.x;
		float CY = implement_trigger.bounds.center.z - map_offset.y;


		// Samples the implement's axis-aligned bounds every 0.25 units, from the quarter-rounded
		// minimum up to, but not including, the quarter-rounded maximum. Each sample is rounded to
		// a cell with round-half-to-even. For bounds 10.1–11.9, the samples 10.25…11.75 map to
		// cells 10,10,11,11,11,12,12. A cell can therefore be visited several times, and counts
		// reflect successful samples.
		for (float x = RoundQuarter(CX - implement_trigger.bounds.extents.x); x < RoundQuarter(CX + implement_trigger.bounds.extents.x); x+= 0.25f)
		{
			for (float y = RoundQuarter(CY - implement_trigger.bounds.extents.z);
			     y < RoundQuarter(CY + implement_trigger.bounds.extents.z); y+= 0.25f)
			{
				if (x < 256 && y < 256 && x >= 0 && y >= 0)
				{
					if (action == ActionType.cultivate)
					{
						Cultivate(Mathf.RoundToInt(x), Mathf.RoundToInt(y));

						// Cultivated cells take the implement angle. Sync is flagged here only in
						// multiplayer.
						if (x >= 0 && x <= 255.4f && y >= 0 && y <= 255.4f && foliage_type[Mathf.RoundToInt(x),Mathf.RoundToInt(y)] == CropType.none)
						{
							growth_data[Mathf.FloorToInt(x), Mathf.FloorToInt(y), 5] = (ushort)(Mathf.Abs((Mathf.RoundToInt(angle))));

							if (LC.playing_multiplayer)
							{
								mark_mp_sync = true;
								mark_mp_sync_arr[Mathf.RoundToInt(x), Mathf.RoundToInt(y)] = true;
							}
						}
					}
					
					else if (action == ActionType.plant)
					{
						if (Plant(crop, Mathf.RoundToInt(x), Mathf.RoundToInt(y)) == true)
						{
							return_value = return_value + 1;
						}
						
						if (x >= 0 && x <= 255.4f && y >= 0 && y <= 255.4f && foliage_type[Mathf.RoundToInt(x),Mathf.RoundToInt(y)] != CropType.none &&
						    foliage_type[Mathf.RoundToInt(x),Mathf.RoundToInt(y)] != CropType.harvested && foliage_type[Mathf.RoundToInt(x),Mathf.RoundToInt(y)] != CropType.harvested_corn)
						{

							growth_data[Mathf.FloorToInt(x), Mathf.FloorToInt(y), 5] = (ushort)(Mathf.Abs((Mathf.RoundToInt(angle))));
							
							if (LC.playing_multiplayer)
							{
								mark_mp_sync = true;
								mark_mp_sync_arr[Mathf.RoundToInt(x), Mathf.RoundToInt(y)] = true;
							}
						}
					}
					
					else if (action == ActionType.harvest_wsb || action == ActionType.harvest_corn || 
					         action == ActionType.harvest_wheat || action == ActionType.harvest_soybeans 
					         || action == ActionType.harvest_barley)
					{
						// Harvest returns (amount, tag) with tag 0, 100, 200 or 300. When crop is
						// none, the first successful sample rewrites action and crop from its tag,
						// so the rest of the pass harvests only that crop. For example, tag 200
						// selects soybeans.
						M_return_value = Harvest(crop, Mathf.RoundToInt(x), Mathf.RoundToInt(y), Mathf.RoundToInt(output_location.x - map_offset.x), Mathf.RoundToInt(output_location.z - map_offset.y));
						harvest_debug = M_return_value;

						if (M_return_value.x > 0)
						{
							if (M_return_value.y <= 90)
							{
								action = ActionType.harvest_corn;
								crop = CropType.corn;
							}
							else if (M_return_value.y >= 99 && M_return_value.y <= 190)
							{
								action = ActionType.harvest_wheat;
								crop = CropType.wheat;
							}
							else if (M_return_value.y >= 199 && M_return_value.y <= 290)
							{
								action = ActionType.harvest_soybeans;
								crop = CropType.soybeans;
							}
							else if (M_return_value.y >= 299)
							{
								action = ActionType.harvest_barley;
								crop = CropType.barley;
							}
						}
						
						return_value = return_value + (int)M_return_value.x;
						
						if (x >= 0 && x <= 255.4f && y >= 0 && y <= 255.4f)
						{
							// Wheat and barley stubble takes the implement angle after harvesting.
							if ((foliage_type[Mathf.RoundToInt(x),Mathf.RoundToInt(y)] == CropType.harvested || 
							     foliage_type[Mathf.RoundToInt(x),Mathf.RoundToInt(y)] == CropType.harvested_corn) &&
							    (crop == CropType.wheat || crop == CropType.barley))
							{
								growth_data[Mathf.FloorToInt(x), Mathf.FloorToInt(y), 5] = (ushort)(Mathf.Abs((Mathf.RoundToInt(angle))));
							}
						}
					}
					
					else if (action == ActionType.mow)
					{
						if (Mow(Mathf.RoundToInt(x), Mathf.RoundToInt(y)) == true)
						{
							// Mow and swather report 1 if any sample succeeded, not a per-sample
							// count.
							return_value = 1;
						}
						
						if (x >= 0 && x <= 255.4f && y >= 0 && y <= 255.4f &&
						    foliage_type[Mathf.RoundToInt(x),Mathf.RoundToInt(y)] == CropType.hay_mound)
						{
							growth_data[Mathf.FloorToInt(x), Mathf.FloorToInt(y), 5] = (ushort)(Mathf.Abs((Mathf.RoundToInt(angle))));
						}
					}
					

					else if (action == ActionType.swather)
					{
						if (Swather(Mathf.RoundToInt(x), Mathf.RoundToInt(y), Mathf.RoundToInt(output_location.x - map_offset.x), Mathf.RoundToInt(output_location.z - map_offset.y)) == true)
						{
							return_value = 1;
						}
						
						if (x >= 0 && x <= 255.4f && y >= 0 && y <= 255.4f &&
						    foliage_type[Mathf.RoundToInt(x),Mathf.RoundToInt(y)] == CropType.hay_mound)
						{
							growth_data[Mathf.FloorToInt(x), Mathf.FloorToInt(y), 5] = (ushort)(Mathf.Abs((Mathf.RoundToInt(angle))));
						}
					}


					else if (action == ActionType.ted)
					{
						Ted(Mathf.RoundToInt(x), Mathf.RoundToInt(y));
						growth_data[Mathf.FloorToInt(x), Mathf.FloorToInt(y), 5] = (ushort)(Mathf.Abs((Mathf.RoundToInt(angle))));
					}
					
					else if (action == ActionType.rake)
					{
						Rake(Mathf.RoundToInt(x), Mathf.RoundToInt(y), Mathf.RoundToInt(output_location.x - map_offset.x), Mathf.RoundToInt(output_location.z - map_offset.y));
						growth_data[Mathf.FloorToInt(x), Mathf.FloorToInt(y), 5] = (ushort)(Mathf.Abs((Mathf.RoundToInt(angle))));
					}
					
					else if (action == ActionType.bale)
					{
						// Bale amounts are summed, while y keeps the last non-zero tag: 1 for hay
						// and −1 for straw.
						M_return_value = Bale(Mathf.RoundToInt(x), Mathf.RoundToInt(y));
						return_value = return_value + (int)M_return_value.x;
						
						if (!Mathf.Approximately(M_return_value.y, 0f))
						{
							return_value2 = M_return_value.y;
						}
					}
					
					else if (action == ActionType.spray)
					{
						if (Spray(Mathf.RoundToInt(x), Mathf.RoundToInt(y)) == true)
						{
							return_value += 1;
						}
					}
					
					else if (action == ActionType.forage_corn)
					{
						if (action == ActionType.forage_corn)
						{
							return_value += Forage(CropType.corn, Mathf.RoundToInt(x), Mathf.RoundToInt(y));
						}
					}
					
					else if (action == ActionType.forage_hay)
					{
						if (action == ActionType.forage_hay)
						{
							return_value += Forage(CropType.hay, Mathf.RoundToInt(x), Mathf.RoundToInt(y));
						}
					}
					else if (action == ActionType.plow_snow)
					{
						if (PlowSnow(Mathf.RoundToInt(x), Mathf.RoundToInt(y), Mathf.RoundToInt(output_location.x - map_offset.x), Mathf.RoundToInt(output_location.z - map_offset.y)) == true)
						{
							return_value += 1;
						}
					}
				}
			}
		}
		
		// The y value tells the caller which crop was harvested. A harvest_wsb pass that never
		// switched falls through to the final (count, 0).
		if (action == ActionType.harvest_corn)
		{
			return new Vector2(return_value, 0);
		}
		else if (action == ActionType.harvest_wheat)
		{
			return new Vector2(return_value, 100f);
		}
		else if (action == ActionType.harvest_soybeans)
		{
			return new Vector2(return_value, 200f);
		}
		else if (action == ActionType.harvest_barley)
		{
			return new Vector2(return_value, 300f);
		}
		else if (action == ActionType.bale)
		{
			return new Vector2(return_value, return_value2);
		}
		
		return new Vector2(return_value, 0);
	}

	/// <summary>
	/// Snaps the marker heading to 15° steps. Both steps need the cell's current values to pass a
	/// check: an angle more than 10° off the snapped heading gains 90, and fertilizer at or below
	/// 10 gains 90. That 90 bonus later dims the cell in GenerateTexture, and Plant removes it. For
	/// example, a stored angle of 0 under a 47° marker (snapped to 45) becomes 90.
	/// </summary>
	public void Marker(Transform marker)
	{
		if (no_field == true)
		{
			return;
		}

		Vector3 marker_pos = marker.position;

		float angle = Mathf.Round(marker.rotation.eulerAngles.y / 15f) * 15f;

		int mx = Mathf.RoundToInt(marker.position.x - map_offset.x);
		int mz = Mathf.RoundToInt(marker.position.z - map_offset.y);

		if (mx >= 0 && mx <= 255.4f && mz >= 0 && mz <= 255.4f)
		{
			if (Mathf.Abs(growth_data[mx,mz,5] - angle) > 10f)
			{
				growth_data[mx,mz,5] += 90;
			}

			if (growth_data[mx,mz,4] <= 10)
			{
				growth_data[mx,mz,4] += 90;
			}

		}

		marker.position = marker_pos;
	}
	
	// Wheel version of HarvestField
	public bool WheelHarvest(Wheel wheel, bool narrow)
	{
		if (no_field == true)
		{
			return false;
		}

		if (narrow == true)
		{
			return false;
		}
		
		// Fractions are taken from world coordinates, and Truncate rounds toward zero, so negative
		// world coordinates give negative fractions.
		float frac_x = (float)(wheel.transform.position.x - System.Math.Truncate(wheel.transform.position.x));
		float frac_z = (float)(wheel.transform.position.z - System.Math.Truncate(wheel.transform.position.z));
		
		int x = Mathf.RoundToInt(wheel.transform.position.x - map_offset.x);
		int z = Mathf.RoundToInt(wheel.transform.position.z - map_offset.y);
		
		
		// Check for texture location within bounds of terrain and skip if wheel is trying to plow
		if (x >= 0 && x <= 255.4f && z >= 0 && z <= 255.4f)
		{
			// Skip harvesting if wheel is hitting a mound
			if (frac_x > 0.25f && frac_x < 0.75f || frac_z > 0.25f && frac_z < 0.75f)
			{
			}
			else if (foliage_type[x,z] == CropType.corn && growth_data[x,z,1] == 4)
			{
				foliage_type[x,z] = CropType.harvested_corn;
				growth_data[x,z,0] = 0;
				growth_data[x,z,1] = 0;
				growth_data[x,z,2] = 0;
				growth_data[x,z,4] = 0;
			}
			else if ((foliage_type[x,z] == CropType.soybeans || foliage_type[x,z] == CropType.wheat 
			         || foliage_type[x,z] == CropType.barley) && growth_data[x,z,1] == 3)
			{
				foliage_type[x,z] = CropType.harvested;
				growth_data[x,z,0] = 0;
				growth_data[x,z,1] = 0;
				growth_data[x,z,2] = 0;
				growth_data[x,z,4] = 0;
			}
			else if (foliage_type[x,z] == CropType.corn || foliage_type[x,z] == CropType.soybeans || foliage_type[x,z] == CropType.wheat || 
			         foliage_type[x,z] == CropType.barley)
			{
				// Standing grain that is past stage 0 but not finished is destroyed to none, not
				// harvested.
				if (growth_data[x,z,1] >= 1)
				{
					foliage_type[x,z] = CropType.none;
					growth_data[x,z,0] = 0;
					growth_data[x,z,1] = 0;
					growth_data[x,z,2] = 0;
				}
			}
			
			return (growth_data[x,z,6] == 2);
		}
		else
		{
			return false;
		}
	}
	
	// Below contains single command functions used by the field controller
	
	// Cultivates field
	public void Cultivate(int x, int y)
	{
		if (x < 0 || x > 255 || y < 0 || y > 255)
		{
			return;
		}
		
		if (growth_data[x,y,6] != 2)
		{
			return;
		}

		if (foliage_type[x,y] != CropType.none)
		{
			// Sync to MP
			mark_mp_sync = true;
			mark_mp_sync_arr[x,y] = true;
		}

		foliage_type[x,y] = CropType.none;
		growth_data[x,y,0] = 0;
		growth_data[x,y,1] = 0;
		growth_data[x,y,2] = 0;
	}
	
	// Plant
	public bool Plant(CropType crop, int x, int y)
	{
		if (x < 0 || x > 255 || y < 0 || y > 255)
		{
			return false;
		}

		if (foliage_type[x,y] != CropType.none)
		{
			return false;
		}
		
		if (growth_data[x,y,6] != 2)
		{
			return false;
		}
		
		if (crop == CropType.corn)
		{
			// The month is March, or end of feb, or Apr 1
			if (can_plant_corn == true)
			{
				foliage_type[x,y] = CropType.corn;
			}
			else
			{
				LC.IC.AddMessage("Planting", "-Incorrect Planting Season", 5);
				return false;
			}
		}
		else if (crop == CropType.soybeans)
		{
			if (can_plant_soybeans == true)
			{
				foliage_type[x,y] = CropType.soybeans;
			}
			else
			{
				LC.IC.AddMessage("Planting", "-Incorrect Planting Season", 5);
				return false;
			}
		}
		else if (crop == CropType.wheat)
		{
			if (can_plant_wheat == true)
			{
				foliage_type[x,y] = CropType.wheat;
			}
			else
			{
				LC.IC.AddMessage("Planting", "-Incorrect Planting Season", 5);
				return false;
			}
		}
		else if (crop == CropType.barley)
		{
			if (can_plant_barley == true)
			{
				foliage_type[x,y] = CropType.barley;
			}
			else
			{
				LC.IC.AddMessage("Planting", "-Incorrect Planting Season", 5);
				return false;
			}
		}
		else if (crop == CropType.grass)
		{
			foliage_type[x,y] = CropType.grass;
		}
		else if (crop == CropType.hay)
		{
			if (can_plant_hay == true)
			{
				foliage_type[x,y] = CropType.hay;
			}
			else
			{
				LC.IC.AddMessage("Planting", "-Incorrect Planting Season", 5);
				return false;
			}
		}
		else if (crop == CropType.hay_mound)
		{
			foliage_type[x,y] = CropType.hay_mound;
		}
		else if (crop == CropType.hay_mound_dry)
		{
			foliage_type[x,y] = CropType.hay_mound_dry;
		}
		
		// Each new crop starts at yield 100, and later flips move it within 0–150.
		growth_data[x,y,8] = 100;
		
		// Sync to MP
		mark_mp_sync = true;
		mark_mp_sync_arr[x,y] = true;
		
		// Planting removes the 90 marker bonus and keeps any ordinary fertilizer below it.
		if (growth_data[x,y,4] >= 90)
		{
			growth_data[x,y,4] -= 90;
		}
		
		return true;
	}
	
	// Harvest
	public Vector2 Harvest(CropType crop, int x, int y, int x2, int y2)
	{
		if (x < 0 || x > 255 || y < 0 || y > 255)
		{
			return Vector3.zero;
		}
		
		if (foliage_type[x,y] != crop && crop != CropType.none)
		{
			return Vector3.zero;
		}
		
		int fert = Mathf.Clamp(growth_data[x,y,4], 0, 10);
		
		if (foliage_type[x,y] == crop || crop == CropType.none)
		{
			print (foliage_type[x,y].ToString() + ":" + growth_data[x,y,1]);
			if (foliage_type[x,y] == CropType.corn)
			{
				// Finished corn can be harvested from month 7. From month 9, stage-3 corn is also
				// accepted.
				if ((growth_data[x,y,1] == 4 && LC.weather.monthCounter >= 7) ||
				    (growth_data[x,y,1] == 3 && LC.weather.monthCounter >= 9))
				{
					foliage_type[x,y] = CropType.harvested_corn;
					
					growth_data[x,y,0] = 0;
					growth_data[x,y,1] = 0;
					growth_data[x,y,2] = 0;
					growth_data[x,y,4] = 0;
					
					// Sync to MP
					mark_mp_sync = true;
					mark_mp_sync_arr[x,y] = true;
					
					if (x2 > 0 && x2 < 255 && y2 > 0 && y2 < 255)
					{
						mark_mp_sync_arr[x2,y2] = true;
					}
					
					// Amount = (10+fert) × yield/100. For example, fert 6 and yield 120 give
					// 16×1.2 = 19.2.
					return new Vector3((10f + fert) * (growth_data[x,y,8] / 100f),0);
				}
			}
			else if (foliage_type[x,y] == CropType.wheat)
			{
				if (growth_data[x,y,1] == 3)
				{
					foliage_type[x,y] = CropType.harvested;
					
					growth_data[x,y,0] = 0;
					growth_data[x,y,1] = 0;
					growth_data[x,y,2] = 0;
					growth_data[x,y,4] = 0;
					


					// Straw Mounds - Replace Old Ones when harvesting
					if (x2 > 0 && x2 < 255 && y2 > 0 && y2 < 255)
					{
						// The straw mound appears only if the output cell is already harvested, so
						// straw never covers a standing crop.
						if (foliage_type[x2,y2] == CropType.harvested)
						{
							foliage_type[x2,y2] = CropType.straw_mound;
							growth_data[x2,y2,1] = 1;
						}
					}
					
					// Sync to MP
					mark_mp_sync = true;
					mark_mp_sync_arr[x,y] = true;
					
					if (x2 > 0 && x2 < 255 && y2 > 0 && y2 < 255)
					{
						mark_mp_sync_arr[x2,y2] = true;
					}
					
					// Amount = (5+ceil(fert/2)) × yield/100, so fert 5 and yield 100 give 5+3 = 8;
					// the y value 100 tags wheat.
					return new Vector3((5f + Mathf.CeilToInt(fert * 0.5f)) * (growth_data[x,y,8] / 100f),100);
				}
			}
			else if (foliage_type[x,y] == CropType.soybeans)
			{
				if (growth_data[x,y,1] == 3)
				{
					foliage_type[x,y] = CropType.harvested;
					
					growth_data[x,y,0] = 0;
					growth_data[x,y,1] = 0;
					growth_data[x,y,2] = 0;
					growth_data[x,y,4] = 0;
					
					// Sync to MP
					mark_mp_sync = true;
					mark_mp_sync_arr[x,y] = true;
					
					if (x2 > 0 && x2 < 255 && y2 > 0 && y2 < 255)
					{
						mark_mp_sync_arr[x2,y2] = true;
					}
					
					return new Vector3((5f + Mathf.CeilToInt(fert * 0.5f)) * (growth_data[x,y,8] / 100f),200);
				}
			}
			else if (foliage_type[x,y] == CropType.barley)
			{
				if (growth_data[x,y,1] == 3)
				{
					foliage_type[x,y] = CropType.harvested;
					
					growth_data[x,y,0] = 0;
					growth_data[x,y,1] = 0;
					growth_data[x,y,2] = 0;
					growth_data[x,y,4] = 0;
					

					// Straw Mounds - Replace Old Ones when harvesting
					if (x2 > 0 && x2 < 255 && y2 > 0 && y2 < 255)
					{
						if (foliage_type[x2,y2] == CropType.harvested)
						{
							foliage_type[x2,y2] = CropType.straw_mound;
							growth_data[x2,y2,1] = 1;
						}
					}
					
					// Sync to MP
					mark_mp_sync = true;
					mark_mp_sync_arr[x,y] = true;
					
					if (x2 > 0 && x2 < 255 && y2 > 0 && y2 < 255)
					{
						mark_mp_sync_arr[x2,y2] = true;
					}
					
					return new Vector3((5f + Mathf.CeilToInt(fert * 0.5f)) * (growth_data[x,y,8] / 100f),300);
				}
			}
		}
		
		return Vector3.zero;
	}
	
	// Mow
	public bool Mow(int x, int y)
	{
		if (x < 0 || x > 255 || y < 0 || y > 255)
		{
			return false;
		}
		
		if (foliage_type[x,y] != CropType.hay && foliage_type[x,y] != CropType.grass)
		{
			return false;
		}

		if (LC.weather.monthCounter >= 10)
		{
			LC.IC.AddMessage("Mowing", "-Cannot Mow During Winter", 5);
			return false;
		}
		
		if (growth_data[x,y,1] >= 1 && foliage_type[x,y] == CropType.hay && growth_data[x,y,2] > 400)
		{
			foliage_type[x,y] = CropType.hay_mound;
			growth_data[x,y,4] = (ushort)(10f * (growth_data[x,y,2] / 1000f)); // Give extra fert to mound

			// Sync to MP
			mark_mp_sync = true;
			mark_mp_sync_arr[x,y] = true;

			return true;
		}
		else if (growth_data[x,y,1] > 0 && foliage_type[x,y] == CropType.grass)
		{
			growth_data[x,y,0] = 2400;
			growth_data[x,y,1] = 1;
			growth_data[x,y,4] = 0;

			// Sync to MP
			mark_mp_sync = true;
			mark_mp_sync_arr[x,y] = true;

			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Like Mow, but the mound is placed at the output cell, which is overwritten whatever it held
	/// and gains fertilizer with +=. The hay cell stays hay, restarting at counter 2000 with
	/// progress 0. Both cells must be in range.
	/// </summary>
	public bool Swather(int x, int y, int x2, int y2)
	{
		if (x < 0 || x > 255 || y < 0 || y > 255 || x2 < 0 || x2 > 255 || y2 < 0 || y2 > 255)
		{
			return false;
		}
		
		if (foliage_type[x,y] != CropType.hay && foliage_type[x,y] != CropType.grass)
		{
			return false;
		}
		
		if (LC.weather.monthCounter >= 10)
		{
			LC.IC.AddMessage("Mowing", "-Cannot Mow During Winter", 5);
			return false;
		}
		
		if (growth_data[x,y,1] >= 1 && foliage_type[x,y] == CropType.hay && growth_data[x,y,2] > 400)
		{
			foliage_type[x,y] = CropType.hay;
			foliage_type[x2,y2] = CropType.hay_mound;
			growth_data[x2,y2,4] += (ushort)(10f * (growth_data[x,y,2] / 1000f)); // Give extra fert to mound

			growth_data[x,y,4] = 0;
			growth_data[x,y,0] = 2000;
			growth_data[x,y,2] = 0;

			// Sync to MP
			mark_mp_sync = true;
			mark_mp_sync_arr[x,y] = true;
			mark_mp_sync_arr[x2,y2] = true;
			
			return true;
		}
		else if (growth_data[x,y,1] > 0 && foliage_type[x,y] == CropType.grass)
		{
			growth_data[x,y,0] = 2000;
			growth_data[x,y,1] = 0;
			growth_data[x,y,2] = 0;
			growth_data[x,y,4] = 0;
			
			// Sync to MP
			mark_mp_sync = true;
			mark_mp_sync_arr[x,y] = true;
			
			return true;
		}
		
		return false;
	}
	
	// Ted (used if a wet mound is present)
	public void Ted(int x, int y)
	{
		if (x < 0 || x > 255 || y < 0 || y > 255)
		{
			return;
		}
		
		if (foliage_type[x,y] != CropType.hay_mound)
		{
			return;
		}

		if (LC.weather.monthCounter >= 10)
		{
			LC.IC.AddMessage("Tedding", "-Cannot Ted During Winter", 5);
			return;
		}
		
		if (growth_data[x,y,1] == 2)
		{
			foliage_type[x,y] = CropType.hay_mound_dry;

			// Sync to MP
			mark_mp_sync = true;
			mark_mp_sync_arr[x,y] = true;
			return;
		}
	}
	
	// Rake
	public void Rake(int x, int y, int x2, int y2)
	{
		if (x < 0 || x > 255 || y < 0 || y > 255 || x2 < 0 || x2 > 255 || y2 < 0 || y2 > 255)
		{
			return;
		}
		
		if (foliage_type[x,y] != CropType.hay_mound_dry && foliage_type[x,y] != CropType.hay_mound)
		{
			return;
		}
		
		if (LC.weather.monthCounter >= 10)
		{
			LC.IC.AddMessage("Raking", "-Cannot Rake During Winter", 5);
			return;
		}
		
		if (growth_data[x,y,1] == 2)
		{
			if (foliage_type[x2,y2] == CropType.none ||
			    (foliage_type[x,y] == CropType.hay_mound_dry && foliage_type[x2,y2] == CropType.hay_mound_dry) ||
			    (foliage_type[x,y] == CropType.hay_mound && foliage_type[x2,y2] == CropType.hay_mound) || 
			    foliage_type[x2,y2] == CropType.hay)
			{
				ushort temp_fert = growth_data[x,y,4];
				
				foliage_type[x2,y2] = foliage_type[x,y];
				growth_data[x2,y2,0] = growth_data[x,y,0];
				growth_data[x2,y2,1] = growth_data[x,y,1];
				growth_data[x2,y2,2] = growth_data[x,y,2];
				growth_data[x2,y2,4] += temp_fert;
				
				growth_data[x,y,4] -= temp_fert;
				
				if (growth_data[x,y,4] == 0)
				{
					foliage_type[x,y] = CropType.hay;
					growth_data[x,y,0] = 2410;
					growth_data[x,y,1] = 1;
					growth_data[x,y,2] = 166;
				}
				
				
				// Sync to MP
				mark_mp_sync = true;
				mark_mp_sync_arr[x,y] = true;		
				mark_mp_sync_arr[x2,y2] = true;

				return;
			}
		}
	}
	
	// Baling
	public Vector2 Bale(int x, int y)
	{
		if (x < 0 || x > 255 || y < 0 || y > 255)
		{
			return Vector2.zero;
		}
		
		if (foliage_type[x,y] != CropType.hay_mound_dry && foliage_type[x,y] != CropType.straw_mound)
		{
			return Vector2.zero;
		}
		
		if (LC.weather.monthCounter >= 10)
		{
			LC.IC.AddMessage("Baling", "-Cannot Bale During Winter", 5);
			return Vector2.zero;
		}
		
		if (growth_data[x,y,1] == 2 && foliage_type[x,y] == CropType.hay_mound_dry)
		{
			ushort temp_fert = growth_data[x,y,4];
			foliage_type[x,y] = CropType.hay;
			growth_data[x,y,0] = 2410;
			growth_data[x,y,1] = 1;
			growth_data[x,y,2] = 166;
			growth_data[x,y,4] = 0;

			// Sync to MP
			mark_mp_sync = true;
			mark_mp_sync_arr[x,y] = true;

			return new Vector2(temp_fert, 1);
		}
		else if (foliage_type[x,y] == CropType.straw_mound)
		{
			foliage_type[x,y] = CropType.harvested;			
			growth_data[x,y,0] = 0;
			growth_data[x,y,1] = 0;
			growth_data[x,y,2] = 0;
			growth_data[x,y,4] = 0;

			// Sync to MP
			mark_mp_sync = true;
			mark_mp_sync_arr[x,y] = true;

			return new Vector2(30, -1);
		}
		
		return Vector2.zero;
	}
	
	// Spray
	public bool Spray(int x, int y)
	{
		if (x < 0 || x > 255 || y < 0 || y > 255 || growth_data[x,y,6] != 2)
		{
			return false;
		}

		if (LC.playing_multiplayer)
		{
			mark_mp_sync = true;
			mark_mp_sync_arr[x,y] = true;
		}

		if (growth_data[x,y,4] == 0 || growth_data[x,y,4] > 10)
		{
			if (growth_data[x,y,2] < 1000 &&
			    (foliage_type[x,y] == CropType.none || foliage_type[x,y] == CropType.harvested || foliage_type[x,y] == CropType.harvested_corn ||
			 foliage_type[x,y] == CropType.barley || foliage_type[x,y] == CropType.corn || foliage_type[x,y] == CropType.wheat || foliage_type[x,y] == CropType.soybeans))
			{
				// Sets fertilizer to round((1000−progress)/100). Progress 0 gives 10, and progress
				// 350 gives 6.5, which rounds half-to-even to 6. This replaces any marker bonus.
				growth_data[x,y,4] = (ushort)(Mathf.RoundToInt((1000 - growth_data[x,y,2]) / 1000f * 10));
				return true;
			}
		}
		
		return false;
	}
	
	// Forage
	public int Forage(CropType crop, int x, int y)
	{
		if (x < 0 || x > 255 || y < 0 || y > 255)
		{
			return 0;
		}
		
		if (foliage_type[x,y] != CropType.hay_mound && foliage_type[x,y] != CropType.hay_mound_dry && foliage_type[x,y] != CropType.corn)
		{
			return 0;
		}
		
		int fert = growth_data[x,y,4];
		
		if (crop == CropType.hay && (foliage_type[x,y] == CropType.hay_mound || foliage_type[x,y] == CropType.hay_mound_dry))
		{
			foliage_type[x,y] = CropType.hay;
			growth_data[x,y,0] = 0;
			growth_data[x,y,1] = 0;
			growth_data[x,y,2] = 0;
			growth_data[x,y,4] = 0;
			
			// Sync to MP
			mark_mp_sync = true;
			mark_mp_sync_arr[x,y] = true;

			return fert;
		}
		
		if (crop == CropType.corn && foliage_type[x,y] == CropType.corn)
		{
			if (growth_data[x,y,1] == 3)
			{
				foliage_type[x,y] = CropType.harvested_corn;
				growth_data[x,y,0] = 0;
				growth_data[x,y,1] = 0;
				growth_data[x,y,2] = 0;
				growth_data[x,y,4] = 0;
				
				// Sync to MP
				mark_mp_sync = true;
				mark_mp_sync_arr[x,y] = true;
				
				return (int)(10f + fert);
			}
			else if (growth_data[x,y,1] == 4)
			{
				foliage_type[x,y] = CropType.harvested_corn;
				growth_data[x,y,0] = 0;
				growth_data[x,y,1] = 0;
				growth_data[x,y,2] = 0;
				growth_data[x,y,4] = 0;
				
				// Sync to MP
				mark_mp_sync = true;
				mark_mp_sync_arr[x,y] = true;
				
				return (int)(5f + fert);
			}
		}
		
		return 0;
	}
	
	// Plow snow
	public bool PlowSnow(int x, int y, int x2, int y2)
	{
		if (x < 0 || x > 255 || y < 0 || y > 255 || x2 < 0 || x2 > 255 || y2 < 0 || y2 > 255)
		{
			return false;
		}

		
		// The unit direction is rounded per axis to choose the next cell, so a diagonal (0.707,
		// 0.707) becomes (1,1).
		Vector2 dir = (new Vector2(x2, y2) - new Vector2(x, y)).normalized;
		
		
		if (x != x2 || y != y2)
		{
			if (growth_data[x,y,3] > 40)
			{
				ushort temp_snow = (ushort)(growth_data[x,y,3] - 40);
				
				if (temp_snow > 15)
				{
					growth_data[x2,y2,3] = (ushort)Mathf.Clamp(growth_data[x2,y2,3] + temp_snow * 0.6666667f, 40, 240);
					growth_data[Mathf.Clamp(x2 + Mathf.RoundToInt(dir.x), 0, 255),Mathf.Clamp(y2 + Mathf.RoundToInt(dir.y), 0, 255),3] = (ushort)Mathf.Clamp(growth_data[Mathf.Clamp(x2 + Mathf.RoundToInt(dir.x), 0, 255),Mathf.Clamp(y2 + Mathf.RoundToInt(dir.y), 0, 255),3] + temp_snow * 0.33333334f, 40, 240);
				}
				else
				{
					growth_data[x2,y2,3] = (ushort)Mathf.Clamp(growth_data[x2,y2,3] + temp_snow, 40, 240);
				}
				
				growth_data[x,y,3] = 40;
				
				return true;
			}
		}
		
		return false;
	}

	/// <summary>
	/// Inclusive cell rectangles, listed per mask name. Cells inside them melt even in months 10
	/// and up, because GrowFoliage treats them like the growing season.
	/// </summary>
	private bool CheckBuildingsSnow(int x, int z)
	{
		// Farm - Bins
		if (mask_name == "Terrain_0_2_Mask")
		{
			if (x >= 150 && x <= 170 && z >= 27 && z <= 48)
			{
				return true;
			}
			if (x >= 176 && x <= 194 && z >= 66 && z <= 76)
			{
				return true;
			}
			if (x >= 202 && x <= 220 && z >= 66 && z <= 76)
			{
				return true;
			}
		}


		// Farm - Shed
		if (mask_name == "Terrain_0_3_Mask")
		{
			if (x >= 146 && x <= 160 && z >= 77 && z <= 93)
			{
				return true;
			}
		}


		// Warehouse
		if (mask_name == "Terrain_1_1_Mask")
		{
			if (x >= 231 && x <= 244 && z >= 71 && z <= 94)
			{
				return true;
			}
			if (x >= 43 && x <= 67 && z >= 157 && z <= 220)
			{
				return true;
			}
		}


		// Warehouse
		if (mask_name == "Terrain_2_3_Mask")
		{
			if (x >= 128 && x <= 190 && z >= 118 && z <= 133)
			{
				return true;
			}
			if (x >= 235 && x <= 245 && z >= 162 && z <= 180)
			{
				return true;
			}
		}


		// Trailer
		if (mask_name == "Terrain_3_1_Mask")
		{
			if (x >= 40 && x <= 77 && z >= 59 && z <= 69)
			{
				return true;
			}
		}


		// Warehouse
		if (mask_name == "Terrain_3_3_Mask")
		{
			if (x >= 9 && x <= 19 && z >= 113 && z <= 150)
			{
				return true;
			}
		}
		
		return false;
	}
	
	void StartGrowthThread()
	{
		// A fresh thread per pass; Update checks IsAlive on this reference before starting
		// another.
		GrowthThread = new Thread(GrowFoliage);

		GrowthThread.Start();
	}

	/// <summary>
	/// Returns at once without a PhotonView, or when nothing is dirty and override_sync is false.
	/// The full path rebuilds the whole grid into the level controller's shared arrays and
	/// compresses them. The partial path sends only dirty cells with their exact values. Either way
	/// the dirty flags end cleared and no RPC goes to the master client.
	/// </summary>
	public void SendFieldData(int[] player_array, bool override_sync, bool update_all)
	{
		if (photonView == null)
		{
			return;
		}

		if (mark_mp_sync == false && override_sync == false)
		{
			return;
		}

		// Moisture is sent on the full path only in months 10 and up and on day 1 of month 1 or
		// earlier, so outside that time clients keep their own values.
		bool snow_months = (LC.weather.monthCounter >= 10 || (LC.weather.monthCounter <= 1 && LC.weather.dayCounter <= 1));

		if (update_all == true)
		{
			for (int x = 0; x < 256; x++)
			{
				for (int z = 0; z < 256; z++)
				{
					// Values are quantised to shrink the compressed data: growth to thousands,
					// fertilizer and moisture to even numbers, and yield to multiples of 5.
					// Math.Round rounds half to even, so a counter of 2500 gives 2.5 → 2 → 2000.
					LC.ngd[x,z] = (ushort)(System.Math.Round(growth_data[x,z,0] / 1000.0) * 1000);
					if (no_field == false)
						LC.nfd[x,z] = (ushort)(System.Math.Round(growth_data[x,z,4] / 2.0) * 2);
					if (no_field == false)
						LC.nyd[x,z] = (ushort)(System.Math.Round(growth_data[x,z,8] / 5.0) * 5);
					if (snow_months == true)
						LC.nmd[x,z] = (ushort)(System.Math.Round(growth_data[x,z,3] / 2.0) * 2);
					if (no_field == false)
						LC.nft[x,z] = (byte)foliage_type[x,z];
					
					mark_mp_sync_arr[x,z] = false;
				}
			}
			
			// BlockCopy moves each ushort array's raw bytes, two per value, into the matching byte
			// buffer, up to that buffer's length.
			System.Buffer.BlockCopy(LC.ngd, 0, LC.b_arr_growth, 0, LC.b_arr_growth.Length);
			if (no_field == false)
				System.Buffer.BlockCopy(LC.nfd, 0, LC.b_arr_fert, 0, LC.b_arr_fert.Length);
			if (no_field == false)
				System.Buffer.BlockCopy(LC.nyd, 0, LC.b_arr_yield, 0, LC.b_arr_yield.Length);
			if (snow_months == true)
				System.Buffer.BlockCopy(LC.nmd, 0, LC.b_arr_moisture, 0, LC.b_arr_moisture.Length);
			if (no_field == false)
				System.Buffer.BlockCopy(LC.nft, 0, LC.b_arr_foliage, 0, LC.b_arr_foliage.Length);
			
			if (no_field == false)
				b_arr_foliage_compressed = MultiplayerController.Compress(LC.b_arr_foliage);
			
			b_arr_growth_compressed = MultiplayerController.Compress(LC.b_arr_growth);
			
			if (no_field == false)
				b_arr_fert_compressed = MultiplayerController.Compress(LC.b_arr_fert);
			
			if (no_field == false)
				b_arr_yield_compressed = MultiplayerController.Compress(LC.b_arr_yield);
			
			if (snow_months == true)
				b_arr_moisture_compressed = MultiplayerController.Compress(LC.b_arr_moisture);
			
			for (int i = 0; i < player_array.Length; i++)
			{
				PhotonPlayer target = PhotonPlayer.Find(player_array[i]);
				
				if (target.ID != PhotonNetwork.masterClient.ID)
				{

					if (no_field == false)
						photonView.RPC("SendFieldDataFoliage", target, b_arr_foliage_compressed);
					
					photonView.RPC("SendFieldDataGrowth", target, b_arr_growth_compressed);
					
					if (no_field == false)
						photonView.RPC("SendFieldDataFert", target, b_arr_fert_compressed);
					
					if (no_field == false)
						photonView.RPC("SendFieldDataYield", target, b_arr_yield_compressed);
					
					if (snow_months == true)
						photonView.RPC("SendFieldDataMoisture", target, b_arr_moisture_compressed);
					
				}
			}
			
			mark_mp_sync = false;
			mp_size_growth = b_arr_growth_compressed.Length;
			
			if (no_field == false)
				mp_size_fert = b_arr_fert_compressed.Length;
			
			if (no_field == false)
				mp_size_yield = b_arr_yield_compressed.Length;
			
			if (no_field == false)
				mp_size_foliage = b_arr_foliage_compressed.Length;
		}
		else
		{
			int counter = 0;
			
			for (int x = 0; x < 256; x++)
			{
				for (int z = 0; z < 256; z++)
				{
					if (mark_mp_sync_arr[x,z] == true)
					{
						counter++;
					}
				}
			}
			
			// Above 500 dirty cells, the call sends everything instead, passing override_sync so
			// the early dirty check cannot stop it.
			if (counter > 500) // More efficient to send entire array
			{
				SendFieldData(player_array, true, true);
				return;
			}
			
			Vector2[] vector_array = new Vector2[counter];
			ngd_partial = new ushort[counter];
			nfd_partial = new ushort[counter];
			nyd_partial = new ushort[counter];
			nmd_partial = new ushort[counter];

			nft_partial = new byte[counter];

			ngd_partial_array = new byte[counter * 2];
			nfd_partial_array = new byte[counter * 2];
			nyd_partial_array = new byte[counter * 2];
			nmd_partial_array = new byte[counter * 2];

			counter = 0;
			
			for (int x = 0; x < 256; x++)
			{
				for (int z = 0; z < 256; z++)
				{
					if (mark_mp_sync_arr[x,z] == true)
					{
						// Coordinates travel as Vector2. The values sent are raw, without the
						// quantisation of the full path, and moisture is included whatever the
						// month.
						vector_array[counter] = new Vector2(x, z);
						ngd_partial[counter] = growth_data[x,z,0];
						nfd_partial[counter] = growth_data[x,z,4];
						nyd_partial[counter] = growth_data[x,z,8];
						nmd_partial[counter] = growth_data[x,z,3];
						nft_partial[counter] = (byte)foliage_type[x,z];
						counter++;
						mark_mp_sync_arr[x,z] = false;
					}
				}
			}
			
			System.Buffer.BlockCopy(ngd_partial, 0, ngd_partial_array, 0, ngd_partial_array.Length);
			System.Buffer.BlockCopy(nfd_partial, 0, nfd_partial_array, 0, nfd_partial_array.Length);
			System.Buffer.BlockCopy(nyd_partial, 0, nyd_partial_array, 0, nyd_partial_array.Length);
			System.Buffer.BlockCopy(nmd_partial, 0, nmd_partial_array, 0, nmd_partial_array.Length);
			
			for (int i = 0; i < player_array.Length; i++)
			{
				PhotonPlayer target = PhotonPlayer.Find(player_array[i]);
				
				if (target.ID != PhotonNetwork.masterClient.ID)
				{
					photonView.RPC("SendFieldDataPartial", target, vector_array, ngd_partial_array, nfd_partial_array, nyd_partial_array, nmd_partial_array, nft_partial);
				}
			}
			
			mark_mp_sync = false;
			// Negated counts tell a partial send apart from a full send's byte lengths.
			mp_size_growth = ngd_partial.Length * -1;
			mp_size_fert = nfd_partial.Length * -1;
			mp_size_yield = nyd_partial.Length * -1;
			mp_size_foliage = nft_partial.Length * -1;
		}
	}
	
	[PunRPC]
	void SendFieldDataFoliage(byte[] new_foliage_type)
	{
		// Copies at most the size of nft (one byte per cell) and sets each cell's crop. It then
		// fixes stages the growth pass does not recompute: mounds get stage 2, and empty cells get
		// stage and progress 0.
		byte[] uncompressed = MultiplayerController.Decompress(new_foliage_type);
		
		System.Buffer.BlockCopy(uncompressed, 0, LC.nft, 0, System.Math.Min((LC.nft.GetLength(0) * LC.nft.GetLength(1)) * 1, uncompressed.Length));
		
		for (int x = 0; x < 256; x++)
		{
			for (int z = 0; z < 256; z++)
			{
				foliage_type[x,z] = (CropType)LC.nft[x,z];
				
				if (foliage_type[x,z] == CropType.straw_mound || foliage_type[x,z] == CropType.hay_mound || foliage_type[x,z] == CropType.hay_mound_dry)
				{
					growth_data[x,z,1] = 2;
				}
				else if (foliage_type[x,z] == CropType.none)
				{
					growth_data[x,z,1] = 0;
					growth_data[x,z,2] = 0;
				}
			}
		}
	}
	
	[PunRPC]
	void SendFieldDataGrowth(byte[] new_growth_data)
	{
		byte[] uncompressed = MultiplayerController.Decompress(new_growth_data);
		
		// Copies at most 256×256×2 bytes, so a shorter payload leaves the rest of ngd holding its
		// previous values before the layer is overwritten.
		System.Buffer.BlockCopy(uncompressed, 0, LC.ngd, 0, System.Math.Min((LC.ngd.GetLength(0) * LC.ngd.GetLength(1)) * 2, uncompressed.Length));
		
		for (int x = 0; x < 256; x++)
		{
			for (int z = 0; z < 256; z++)
			{
				growth_data[x,z,0] = LC.ngd[x,z];
			}
		}
	}
	
	[PunRPC]
	void SendFieldDataFert(byte[] new_fert_data)
	{
		byte[] uncompressed = MultiplayerController.Decompress(new_fert_data);
		
		// Same bounded copy as growth, applied to the fertilizer layer.
		System.Buffer.BlockCopy(uncompressed, 0, LC.nfd, 0, System.Math.Min((LC.nfd.GetLength(0) * LC.nfd.GetLength(1)) * 2, uncompressed.Length));
		
		for (int x = 0; x < 256; x++)
		{
			for (int z = 0; z < 256; z++)
			{
				growth_data[x,z,4] = LC.nfd[x,z];
			}
		}
	}
	
	[PunRPC]
	void SendFieldDataYield(byte[] new_yield_data)
	{
		byte[] uncompressed = MultiplayerController.Decompress(new_yield_data);
		
		// Same bounded copy as growth, applied to the yield layer.
		System.Buffer.BlockCopy(uncompressed, 0, LC.nyd, 0, System.Math.Min((LC.nyd.GetLength(0) * LC.nyd.GetLength(1)) * 2, uncompressed.Length));
		
		for (int x = 0; x < 256; x++)
		{
			for (int z = 0; z < 256; z++)
			{
				growth_data[x,z,8] = LC.nyd[x,z];
			}
		}
	}
	
	[PunRPC]
	void SendFieldDataMoisture(byte[] new_moisture_data)
	{
		byte[] uncompressed = MultiplayerController.Decompress(new_moisture_data);
		
		// Same bounded copy as growth, applied to the moisture layer.
		System.Buffer.BlockCopy(uncompressed, 0, LC.nmd, 0, System.Math.Min((LC.nmd.GetLength(0) * LC.nmd.GetLength(1)) * 2, uncompressed.Length));
		
		for (int x = 0; x < 256; x++)
		{
			for (int z = 0; z < 256; z++)
			{
				growth_data[x,z,3] = LC.nmd[x,z];
			}
		}
	}

	[PunRPC]
	void SendFieldDataPartial(Vector2[] vector_array, byte[] new_growth_data, byte[] new_fert_data, byte[] new_yield_data, byte[] new_moisture_data, byte[] new_foliage_type)
	{
		// Rebuilds the ushort values from their byte images. Copies are bounded by both the
		// coordinate count and the payload length, so entries a short payload does not reach stay
		// 0.
		ngd_partial = new ushort[vector_array.Length];
		nfd_partial = new ushort[vector_array.Length];
		nyd_partial = new ushort[vector_array.Length];
		nmd_partial = new ushort[vector_array.Length];
		
		System.Buffer.BlockCopy(new_growth_data, 0, ngd_partial, 0, System.Math.Min(vector_array.Length * 2, new_growth_data.Length));
		System.Buffer.BlockCopy(new_fert_data, 0, nfd_partial, 0, System.Math.Min(vector_array.Length * 2, new_fert_data.Length));
		System.Buffer.BlockCopy(new_yield_data, 0, nyd_partial, 0, System.Math.Min(vector_array.Length * 2, new_yield_data.Length));
		System.Buffer.BlockCopy(new_moisture_data, 0, nmd_partial, 0, System.Math.Min(vector_array.Length * 2, new_moisture_data.Length));
		
		for (int i = 0; i < vector_array.Length; i++)
		{
			int px = (int)(vector_array[i].x);
			int pz = (int)(vector_array[i].y);
			
			// Entries whose cell lies outside the grid, or that have no foliage byte, are skipped
			// rather than thrown on.
			if (px < 0 || px > 255 || pz < 0 || pz > 255 || i >= new_foliage_type.Length)
			{
				continue;
			}
			
			growth_data[(int)(vector_array[i].x), (int)(vector_array[i].y), 0] = ngd_partial[i];
			growth_data[(int)(vector_array[i].x), (int)(vector_array[i].y), 4] = nfd_partial[i];
			growth_data[(int)(vector_array[i].x), (int)(vector_array[i].y), 8] = nyd_partial[i];
			growth_data[(int)(vector_array[i].x), (int)(vector_array[i].y), 3] = nmd_partial[i];

			foliage_type[(int)(vector_array[i].x), (int)(vector_array[i].y)] = (CropType)new_foliage_type[i];

			// Empty cells also get stage and progress 0, since those layers are not part of the
			// payload.
			if (foliage_type[(int)(vector_array[i].x), (int)(vector_array[i].y)] == CropType.none)
			{
				growth_data[(int)(vector_array[i].x), (int)(vector_array[i].y), 1] = 0;
				growth_data[(int)(vector_array[i].x), (int)(vector_array[i].y), 2] = 0;
			}
		}
	}
}
