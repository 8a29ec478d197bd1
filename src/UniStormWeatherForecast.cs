/*
 * Generates a yearly weather forecast and feeds it, each frame, to the UniStorm weather component
 * found in the scene. The year is split into 24 slots, two per month. Each slot holds a morning
 * code in YearWeather, an afternoon code in YearWeatherAfternoon and a temperature in YearTemp.
 * GenerateForecast rolls new codes for every slot, at start and whenever the year counter changes.
 * Update maps the system's month and day counters to a slot and writes the current code, the next
 * code and the temperature back to the system. UpdateWeather and GetWeatherThree give a
 * weekday-based lookup and a three-day view of the same data.
 */
using UnityEngine;

public class UniStormWeatherForecast : MonoBehaviour
{

	/// <summary>
	/// Weather component this class both reads from and writes to: it supplies the year, month, day
	/// and hour counters, and receives weatherForecaster, weatherForecaster_next and temperature
	/// every frame.
	/// </summary>
	private UniStormMobileWeatherSystem_C uniStormSystem; 
	private GameObject uniStormObject;
	
	public bool generateForecastOnStart = false;
	public int generatedOddsClear = 0;
	public int precipitationOdds = 0;
	/// <summary>
	/// When true, GenerateForecast does nothing unless this client is the Photon master client, so
	/// only one peer rolls the forecast.
	/// </summary>
	public bool is_multiplayer;
	/// <summary>
	/// Set to true by Update when the month counter crosses from 3 to 4, 6 to 7, 9 to 10 or 12 to
	/// 1; nothing in this class resets it to false.
	/// </summary>
	public bool change_season = false;

	/// <summary>
	/// Each weekday holds two weather codes: index 0 for hours 0 to 11 and index 1 for the rest of
	/// the day. UpdateWeather reads them by day counter modulo 7.
	/// </summary>
	public int[] Monday = new int[]{8,8}, Tuesday = new int[]{4,4}, Wednesday = new int[]{2,2}, Thursday = new int[]{8,8}, Friday = new int[]{8,8}, Saturday = new int[]{11,11}, Sunday = new int[]{8,8};
	/// <summary>
	/// Morning weather code for each of the 24 slots. Update indexes it by current_day, and
	/// GenerateForecast overwrites every entry.
	/// </summary>
	public int[] YearWeather = new int[]{7,2,11,3,4,8,11,8,2,8,4,3,8,4,2,11,7,2,8,2,4,3,7,1};
	/// <summary>
	/// Afternoon weather code for each slot, filled by the same rolls as YearWeather but with its
	/// own per-slot thresholds.
	/// </summary>
	public int[] YearWeatherAfternoon = new int[]{7,2,11,3,4,8,11,8,2,8,4,3,8,4,2,11,7,2,8,2,4,3,7,1};
	/// <summary>
	/// Temperature per slot, copied to the weather system's temperature every frame. Only Update
	/// restores it, and only when its length is not 24.
	/// </summary>
	public int[] YearTemp = new int[]{40,40,50,50,60,60,70,70,80,80,75,75,65,65,55,55,45,45,30,30,25,25,30,30};
	public int clearOdds = 70;
	public int temp = 7;
	
	public int[] PrecipitationWeatherTypes = new int[]{2, 3};//Make sure these are corispondent with the WeatherTypes in UniStormMobileWeatherSystem_C
	/// <summary>
	/// GenerateForecast picks uniformly from this list on a clear roll and from
	/// PrecipitationWeatherTypes otherwise. Both lists must be non-empty, or the indexing after
	/// Random.Range(0, 0) throws.
	/// </summary>
	public int[] ClearWeatherTypes = new int[]{1, 4, 7, 8, 11};

	/// <summary>
	/// Display labels indexed by weather code: the clear codes 1, 4, 7, 8 and 11 land on Foggy,
	/// Partly Cloudy, Mostly Clear, Clear and Mostly Cloudy, and the precipitation codes 2 and 3
	/// land on the two rain or snow labels.
	/// </summary>
	private string[] WeatherNames = new string[]{"none", "Foggy", "Light Rain/Snow", "Heavy Rain/Snow", "Partly Cloudy", "none", "none", "Mostly Clear", "Clear", "none", "none", "Mostly Cloudy"};
	/// <summary>
	/// One month label per forecast slot, two slots per month, in the same 24-entry order as the
	/// YearWeather arrays.
	/// </summary>
	private string[] DayNames = new string[]{"March", "March", "April", "April", "May", "May", "June", "June", "July", "July", "August", "August", "September", "September", "October", "October", "November", "November", "December", "December", "January", "January", "February", "February"};

	/// <summary>
	/// Slot index in 0 to 23, recomputed every frame by Update. It stays at -1 until the first
	/// Update, so GetWeatherThree would index out of range if called before then.
	/// </summary>
	public int current_day = -1;
	/// <summary>
	/// Both counters stay at -1 until Start copies them from the weather system; Update skips year
	/// and month change detection while they are -1.
	/// </summary>
	public int current_month = -1;
	public int current_year = -1;

	/// <summary>
	/// Which six-slot block of the year gets a scaled precipitation chance in GenerateForecast: 0
	/// for slots 0 to 5, 1 for slots 6 to 11, 2 for slots 12 to 17, 3 for slots 18 to 23, and -1
	/// for none.
	/// </summary>
	public int worse_season = -1;
	
	/// <summary>
	/// Runs before Start, so the component reference is ready when Start and Update use it. It
	/// throws if no object carries the UniStorm tag. Setting UWF gives the weather system a back
	/// reference to this forecaster.
	/// </summary>
	void Awake () 
	{
		uniStormObject = GameObject.FindGameObjectWithTag("UniStorm");
		uniStormSystem = uniStormObject.GetComponent<UniStormMobileWeatherSystem_C>();
		uniStormSystem.UWF = this;
	}

    // Start is called before the first frame update
    void Start()
    {
		// Turns on the weather system's staticWeather flag at start.
		uniStormSystem.staticWeather = true;
		// Replaces whatever clearOdds value the inspector held with 65.
		clearOdds = 65;
        // Copying the counters arms Update's change detection. From this point a later change of
        // year triggers a new forecast, and a later change of month is checked for season
        // boundaries.
        current_year = uniStormSystem.yearCounter;
		current_month = uniStormSystem.monthCounter;

        if (generateForecastOnStart)
        {
			GenerateForecast();
		}

    }
	 
	 
	/// <summary>
	/// Rolls a new code for every slot of both YearWeather arrays. Each slot has its own base
	/// precipitation chance, scaled by a multiplier when the slot lies in the block chosen by
	/// worse_season. YearTemp is left unchanged.
	/// </summary>
	public void GenerateForecast()
	{
		Debug.Log("Generating Forecast");

		// A non-master client returns before any roll and keeps its existing arrays. Update still
		// advances current_year, so that client does not retry until the next year change.
		if(is_multiplayer && !PhotonNetwork.isMasterClient)
		{
			return;
		}

		// The float Random.Range includes both ends, so this branch has a 60 percent chance. The
		// int Random.Range excludes its maximum, so worse_season is then uniform over 0, 1, 2 and
		// 3.
		if(Random.Range(0.0f, 1.0f) > 0.4f)
		{
			worse_season = Random.Range(0, 4);
		}
		else
		{
			worse_season = -1;
		}
		
		
		// Multiplier for slots 0 to 5. It is 1.75 only when worse_season is 0, which raises each
		// threshold in this block by three quarters.
		float odds = 1f;
		if(worse_season == 0){
			odds = 1.75f;
		}else
		{
			odds = 1f;
		}

		// A slot gets a clear code when the roll is at least odds times its base, and a
		// precipitation code otherwise. Here the base is 0.30, so the precipitation chance is 30
		// percent, or 0.525 (52.5 percent) when odds is 1.75.
		if(Random.Range(0.0f, 1.0f) >= odds*0.30f)
		{
			YearWeather[0] = ClearWeatherTypes[Random.Range(0, ClearWeatherTypes.Length)];
		}else
		{
			YearWeather[0] = PrecipitationWeatherTypes[Random.Range(0, PrecipitationWeatherTypes.Length)];
		}

		if(Random.Range(0.0f, 1.0f) >= odds*0.50f)
		{
			YearWeather[1] = ClearWeatherTypes[Random.Range(0, ClearWeatherTypes.Length)];
		}else
		{
			YearWeather[1] = PrecipitationWeatherTypes[Random.Range(0, PrecipitationWeatherTypes.Length)];
		}

		if(Random.Range(0.0f, 1.0f) >= odds*0.30f)
		{
			YearWeather[2] = ClearWeatherTypes[Random.Range(0, ClearWeatherTypes.Length)];
		}else
		{
			YearWeather[2] = PrecipitationWeatherTypes[Random.Range(0, PrecipitationWeatherTypes.Length)];
		}

		if(Random.Range(0.0f, 1.0f) >= odds*0.50f)
		{
			YearWeather[3] = ClearWeatherTypes[Random.Range(0, ClearWeatherTypes.Length)];
		}else
		{
			YearWeather[3] = PrecipitationWeatherTypes[Random.Range(0, PrecipitationWeatherTypes.Length)];
		}

		// The lowest base in the morning pass: a 10 percent precipitation chance, or 17.5 percent
		// with the 1.75 multiplier.
		if(Random.Range(0.0f, 1.0f) >= odds*0.10f)
		{
			YearWeather[4] = ClearWeatherTypes[Random.Range(0, ClearWeatherTypes.Length)];
		}else
		{
			YearWeather[4] = PrecipitationWeatherTypes[Random.Range(0, PrecipitationWeatherTypes.Length)];
		}

		if(Random.Range(0.0f, 1.0f) >= odds*0.30f)
		{
			YearWeather[5] = ClearWeatherTypes[Random.Range(0, ClearWeatherTypes.Length)];
		}else
		{
			YearWeather[5] = PrecipitationWeatherTypes[Random.Range(0, PrecipitationWeatherTypes.Length)];
		}



		// For slots 6 to 11 the multiplier falls to 0.3 when worse_season is 1, which cuts the
		// precipitation chance. Slot 6's base of 0.20 becomes 0.06.
		if(worse_season == 1){
			odds = 0.3f;
		}else
		{
			odds = 1f;
		}

		if(Random.Range(0.0f, 1.0f) >= odds*0.20f)
		{
			YearWeather[6] = ClearWeatherTypes[Random.Range(0, ClearWeatherTypes.Length)];
		}else
		{
			YearWeather[6] = PrecipitationWeatherTypes[Random.Range(0, PrecipitationWeatherTypes.Length)];
		}

		if(Random.Range(0.0f, 1.0f) >= odds*0.35f)
		{
			YearWeather[7] = ClearWeatherTypes[Random.Range(0, ClearWeatherTypes.Length)];
		}else
		{
			YearWeather[7] = PrecipitationWeatherTypes[Random.Range(0, PrecipitationWeatherTypes.Length)];
		}

		if(Random.Range(0.0f, 1.0f) >= odds*0.20f)
		{
			YearWeather[8] = ClearWeatherTypes[Random.Range(0, ClearWeatherTypes.Length)];
		}else
		{
			YearWeather[8] = PrecipitationWeatherTypes[Random.Range(0, PrecipitationWeatherTypes.Length)];
		}

		// The highest base in this block: 0.65 gives a 65 percent precipitation chance, or 0.195
		// when the 0.3 multiplier applies.
		if(Random.Range(0.0f, 1.0f) >= odds*0.65f)
		{
			YearWeather[9] = ClearWeatherTypes[Random.Range(0, ClearWeatherTypes.Length)];
		}else
		{
			YearWeather[9] = PrecipitationWeatherTypes[Random.Range(0, PrecipitationWeatherTypes.Length)];
		}

		if(Random.Range(0.0f, 1.0f) >= odds*0.30f)
		{
			YearWeather[10] = ClearWeatherTypes[Random.Range(0, ClearWeatherTypes.Length)];
		}else
		{
			YearWeather[10] = PrecipitationWeatherTypes[Random.Range(0, PrecipitationWeatherTypes.Length)];
		}

		if(Random.Range(0.0f, 1.0f) >= odds*0.30f)
		{
			YearWeather[11] = ClearWeatherTypes[Random.Range(0, ClearWeatherTypes.Length)];
		}else
		{
			YearWeather[11] = PrecipitationWeatherTypes[Random.Range(0, PrecipitationWeatherTypes.Length)];
		}



		// Slots 12 to 17 get a multiplier of 1.3 when worse_season is 2. For example, slot 12's
		// base of 0.35 becomes 0.455.
		if(worse_season == 2)
		{
			odds = 1.3f;
		}else
		{
			odds = 1f;
		}

		if(Random.Range(0.0f, 1.0f) >= odds*0.35f)
		{
			YearWeather[12] = ClearWeatherTypes[Random.Range(0, ClearWeatherTypes.Length)];
		}else
		{
			YearWeather[12] = PrecipitationWeatherTypes[Random.Range(0, PrecipitationWeatherTypes.Length)];
		}

		if(Random.Range(0.0f, 1.0f) >= odds*0.25f)
		{
			YearWeather[13] = ClearWeatherTypes[Random.Range(0, ClearWeatherTypes.Length)];
		}else
		{
			YearWeather[13] = PrecipitationWeatherTypes[Random.Range(0, PrecipitationWeatherTypes.Length)];
		}

		if(Random.Range(0.0f, 1.0f) >= odds*0.15f)
		{
			YearWeather[14] = ClearWeatherTypes[Random.Range(0, ClearWeatherTypes.Length)];
		}else
		{
			YearWeather[14] = PrecipitationWeatherTypes[Random.Range(0, PrecipitationWeatherTypes.Length)];
		}

		if(Random.Range(0.0f, 1.0f) >= odds*0.25f)
		{
			YearWeather[15] = ClearWeatherTypes[Random.Range(0, ClearWeatherTypes.Length)];
		}else
		{
			YearWeather[15] = PrecipitationWeatherTypes[Random.Range(0, PrecipitationWeatherTypes.Length)];
		}

		if(Random.Range(0.0f, 1.0f) >= odds*0.30f)
		{
			YearWeather[16] = ClearWeatherTypes[Random.Range(0, ClearWeatherTypes.Length)];
		}else
		{
			YearWeather[16] = PrecipitationWeatherTypes[Random.Range(0, PrecipitationWeatherTypes.Length)];
		}

		if(Random.Range(0.0f, 1.0f) >= odds*0.30f)
		{
			YearWeather[17] = ClearWeatherTypes[Random.Range(0, ClearWeatherTypes.Length)];
		}else
		{
			YearWeather[17] = PrecipitationWeatherTypes[Random.Range(0, PrecipitationWeatherTypes.Length)];
		}



		// Slots 18 to 23 get a multiplier of 1.5 when worse_season is 3.
		if(worse_season == 3)
		{
			odds = 1.5f;
		}else
		{
			odds = 1f;
		}

		if(Random.Range(0.0f, 1.0f) >= odds*0.45f)
		{
			YearWeather[18] = ClearWeatherTypes[Random.Range(0, ClearWeatherTypes.Length)];
		}else
		{
			YearWeather[18] = PrecipitationWeatherTypes[Random.Range(0, PrecipitationWeatherTypes.Length)];
		}

		// With base 0.85 and multiplier 1.5 the threshold is 1.275. That is above the largest
		// possible roll of 1.0, so slot 19's morning is then certain to be a precipitation code.
		if(Random.Range(0.0f, 1.0f) >= odds*0.85f)
		{
			YearWeather[19] = ClearWeatherTypes[Random.Range(0, ClearWeatherTypes.Length)];
		}else
		{
			YearWeather[19] = PrecipitationWeatherTypes[Random.Range(0, PrecipitationWeatherTypes.Length)];
		}

		if(Random.Range(0.0f, 1.0f) >= odds*0.50f)
		{
			YearWeather[20] = ClearWeatherTypes[Random.Range(0, ClearWeatherTypes.Length)];
		}else
		{
			YearWeather[20] = PrecipitationWeatherTypes[Random.Range(0, PrecipitationWeatherTypes.Length)];
		}

		if(Random.Range(0.0f, 1.0f) >= odds*0.50f)
		{
			YearWeather[21] = ClearWeatherTypes[Random.Range(0, ClearWeatherTypes.Length)];
		}else
		{
			YearWeather[21] = PrecipitationWeatherTypes[Random.Range(0, PrecipitationWeatherTypes.Length)];
		}

		if(Random.Range(0.0f, 1.0f) >= odds*0.30f)
		{
			YearWeather[22] = ClearWeatherTypes[Random.Range(0, ClearWeatherTypes.Length)];
		}else
		{
			YearWeather[22] = PrecipitationWeatherTypes[Random.Range(0, PrecipitationWeatherTypes.Length)];
		}

		if(Random.Range(0.0f, 1.0f) >= odds*0.50f)
		{
			YearWeather[23] = ClearWeatherTypes[Random.Range(0, ClearWeatherTypes.Length)];
		}else
		{
			YearWeather[23] = PrecipitationWeatherTypes[Random.Range(0, PrecipitationWeatherTypes.Length)];
		}

		// The afternoon pass reuses the same four block multipliers and the same worse_season, but
		// draws fresh rolls against its own base thresholds, so morning and afternoon of a slot
		// are rolled independently.
		odds = 1f;
		if(worse_season == 0){
			odds = 1.75f;
		}else
		{
			odds = 1f;
		}

		if(Random.Range(0.0f, 1.0f) >= odds*0.40f)
		{
			YearWeatherAfternoon[0] = ClearWeatherTypes[Random.Range(0, ClearWeatherTypes.Length)];
		}else
		{
			YearWeatherAfternoon[0] = PrecipitationWeatherTypes[Random.Range(0, PrecipitationWeatherTypes.Length)];
		}

		if(Random.Range(0.0f, 1.0f) >= odds*0.20f)
		{
			YearWeatherAfternoon[1] = ClearWeatherTypes[Random.Range(0, ClearWeatherTypes.Length)];
		}else
		{
			YearWeatherAfternoon[1] = PrecipitationWeatherTypes[Random.Range(0, PrecipitationWeatherTypes.Length)];
		}

		if(Random.Range(0.0f, 1.0f) >= odds*0.30f)
		{
			YearWeatherAfternoon[2] = ClearWeatherTypes[Random.Range(0, ClearWeatherTypes.Length)];
		}else
		{
			YearWeatherAfternoon[2] = PrecipitationWeatherTypes[Random.Range(0, PrecipitationWeatherTypes.Length)];
		}

		if(Random.Range(0.0f, 1.0f) >= odds*0.30f)
		{
			YearWeatherAfternoon[3] = ClearWeatherTypes[Random.Range(0, ClearWeatherTypes.Length)];
		}else
		{
			YearWeatherAfternoon[3] = PrecipitationWeatherTypes[Random.Range(0, PrecipitationWeatherTypes.Length)];
		}

		if(Random.Range(0.0f, 1.0f) >= odds*0.35f)
		{
			YearWeatherAfternoon[4] = ClearWeatherTypes[Random.Range(0, ClearWeatherTypes.Length)];
		}else
		{
			YearWeatherAfternoon[4] = PrecipitationWeatherTypes[Random.Range(0, PrecipitationWeatherTypes.Length)];
		}

		if(Random.Range(0.0f, 1.0f) >= odds*0.20f)
		{
			YearWeatherAfternoon[5] = ClearWeatherTypes[Random.Range(0, ClearWeatherTypes.Length)];
		}else
		{
			YearWeatherAfternoon[5] = PrecipitationWeatherTypes[Random.Range(0, PrecipitationWeatherTypes.Length)];
		}



		if(worse_season == 1){
			odds = 0.3f;
		}else
		{
			odds = 1f;
		}

		if(Random.Range(0.0f, 1.0f) >= odds*0.20f)
		{
			YearWeatherAfternoon[6] = ClearWeatherTypes[Random.Range(0, ClearWeatherTypes.Length)];
		}else
		{
			YearWeatherAfternoon[6] = PrecipitationWeatherTypes[Random.Range(0, PrecipitationWeatherTypes.Length)];
		}

		if(Random.Range(0.0f, 1.0f) >= odds*0.30f)
		{
			YearWeatherAfternoon[7] = ClearWeatherTypes[Random.Range(0, ClearWeatherTypes.Length)];
		}else
		{
			YearWeatherAfternoon[7] = PrecipitationWeatherTypes[Random.Range(0, PrecipitationWeatherTypes.Length)];
		}

		if(Random.Range(0.0f, 1.0f) >= odds*0.20f)
		{
			YearWeatherAfternoon[8] = ClearWeatherTypes[Random.Range(0, ClearWeatherTypes.Length)];
		}else
		{
			YearWeatherAfternoon[8] = PrecipitationWeatherTypes[Random.Range(0, PrecipitationWeatherTypes.Length)];
		}

		if(Random.Range(0.0f, 1.0f) >= odds*0.25f)
		{
			YearWeatherAfternoon[9] = ClearWeatherTypes[Random.Range(0, ClearWeatherTypes.Length)];
		}else
		{
			YearWeatherAfternoon[9] = PrecipitationWeatherTypes[Random.Range(0, PrecipitationWeatherTypes.Length)];
		}

		if(Random.Range(0.0f, 1.0f) >= odds*0.40f)
		{
			YearWeatherAfternoon[10] = ClearWeatherTypes[Random.Range(0, ClearWeatherTypes.Length)];
		}else
		{
			YearWeatherAfternoon[10] = PrecipitationWeatherTypes[Random.Range(0, PrecipitationWeatherTypes.Length)];
		}

		if(Random.Range(0.0f, 1.0f) >= odds*0.20f)
		{
			YearWeatherAfternoon[11] = ClearWeatherTypes[Random.Range(0, ClearWeatherTypes.Length)];
		}else
		{
			YearWeatherAfternoon[11] = PrecipitationWeatherTypes[Random.Range(0, PrecipitationWeatherTypes.Length)];
		}



		if(worse_season == 2)
		{
			odds = 1.3f;
		}else
		{
			odds = 1f;
		}

		if(Random.Range(0.0f, 1.0f) >= odds*0.35f)
		{
			YearWeatherAfternoon[12] = ClearWeatherTypes[Random.Range(0, ClearWeatherTypes.Length)];
		}else
		{
			YearWeatherAfternoon[12] = PrecipitationWeatherTypes[Random.Range(0, PrecipitationWeatherTypes.Length)];
		}

		if(Random.Range(0.0f, 1.0f) >= odds*0.35f)
		{
			YearWeatherAfternoon[13] = ClearWeatherTypes[Random.Range(0, ClearWeatherTypes.Length)];
		}else
		{
			YearWeatherAfternoon[13] = PrecipitationWeatherTypes[Random.Range(0, PrecipitationWeatherTypes.Length)];
		}

		if(Random.Range(0.0f, 1.0f) >= odds*0.15f)
		{
			YearWeatherAfternoon[14] = ClearWeatherTypes[Random.Range(0, ClearWeatherTypes.Length)];
		}else
		{
			YearWeatherAfternoon[14] = PrecipitationWeatherTypes[Random.Range(0, PrecipitationWeatherTypes.Length)];
		}

		if(Random.Range(0.0f, 1.0f) >= odds*0.25f)
		{
			YearWeatherAfternoon[15] = ClearWeatherTypes[Random.Range(0, ClearWeatherTypes.Length)];
		}else
		{
			YearWeatherAfternoon[15] = PrecipitationWeatherTypes[Random.Range(0, PrecipitationWeatherTypes.Length)];
		}

		if(Random.Range(0.0f, 1.0f) >= odds*0.40f)
		{
			YearWeatherAfternoon[16] = ClearWeatherTypes[Random.Range(0, ClearWeatherTypes.Length)];
		}else
		{
			YearWeatherAfternoon[16] = PrecipitationWeatherTypes[Random.Range(0, PrecipitationWeatherTypes.Length)];
		}

		if(Random.Range(0.0f, 1.0f) >= odds*0.20f)
		{
			YearWeatherAfternoon[17] = ClearWeatherTypes[Random.Range(0, ClearWeatherTypes.Length)];
		}else
		{
			YearWeatherAfternoon[17] = PrecipitationWeatherTypes[Random.Range(0, PrecipitationWeatherTypes.Length)];
		}


		if(worse_season == 3)
		{
			odds = 1.5f;
		}else
		{
			odds = 1f;
		}



		if(Random.Range(0.0f, 1.0f) >= odds*0.45f)
		{
			YearWeatherAfternoon[18] = ClearWeatherTypes[Random.Range(0, ClearWeatherTypes.Length)];
		}else
		{
			YearWeatherAfternoon[18] = PrecipitationWeatherTypes[Random.Range(0, PrecipitationWeatherTypes.Length)];
		}

		if(Random.Range(0.0f, 1.0f) >= odds*0.60f)
		{
			YearWeatherAfternoon[19] = ClearWeatherTypes[Random.Range(0, ClearWeatherTypes.Length)];
		}else
		{
			YearWeatherAfternoon[19] = PrecipitationWeatherTypes[Random.Range(0, PrecipitationWeatherTypes.Length)];
		}

		if(Random.Range(0.0f, 1.0f) >= odds*0.50f)
		{
			YearWeatherAfternoon[20] = ClearWeatherTypes[Random.Range(0, ClearWeatherTypes.Length)];
		}else
		{
			YearWeatherAfternoon[20] = PrecipitationWeatherTypes[Random.Range(0, PrecipitationWeatherTypes.Length)];
		}

		if(Random.Range(0.0f, 1.0f) >= odds*0.50f)
		{
			YearWeatherAfternoon[21] = ClearWeatherTypes[Random.Range(0, ClearWeatherTypes.Length)];
		}else
		{
			YearWeatherAfternoon[21] = PrecipitationWeatherTypes[Random.Range(0, PrecipitationWeatherTypes.Length)];
		}

		if(Random.Range(0.0f, 1.0f) >= odds*0.30f)
		{
			YearWeatherAfternoon[22] = ClearWeatherTypes[Random.Range(0, ClearWeatherTypes.Length)];
		}else
		{
			YearWeatherAfternoon[22] = PrecipitationWeatherTypes[Random.Range(0, PrecipitationWeatherTypes.Length)];
		}

		if(Random.Range(0.0f, 1.0f) >= odds*0.50f)
		{
			YearWeatherAfternoon[23] = ClearWeatherTypes[Random.Range(0, ClearWeatherTypes.Length)];
		}else
		{
			YearWeatherAfternoon[23] = PrecipitationWeatherTypes[Random.Range(0, PrecipitationWeatherTypes.Length)];
		}
	}

	/// <summary>
	/// Weekday-based alternative to the slot lookup in Update. It writes the same two weather
	/// system fields, and Update writes them again every frame.
	/// </summary>
	public void UpdateWeather()
    {

        // Checks only Monday's length. When Monday is empty, all seven weekdays are replaced by
        // two-entry arrays of zero.
        if(Monday.Length == 0)
        {
            Monday = new int[2];
            Tuesday = new int[2];
            Wednesday = new int[2];
            Thursday = new int[2];
            Friday = new int[2];
            Saturday = new int[2];
            Sunday = new int[2];
        }

        // A day counter modulo 7 of 1 selects Monday and 0 selects Sunday. A negative day counter
        // gives a negative remainder and matches none of these branches, so nothing is written.
        if (uniStormSystem.dayCounter % 7 == 1)
        {
            if (uniStormSystem.hourCounter >= 0 && uniStormSystem.hourCounter < 12)
            {
                uniStormSystem.weatherForecaster = Monday[0];
                uniStormSystem.weatherForecaster_next = Monday[1];
            }
            else
            {
                uniStormSystem.weatherForecaster = Monday[1];
                // After noon the current code is the day's second entry, and the next code is the
                // following weekday's first entry.
                uniStormSystem.weatherForecaster_next = Tuesday[0];
            }
        }
        if (uniStormSystem.dayCounter % 7 == 2)
        {
            if (uniStormSystem.hourCounter >= 0 && uniStormSystem.hourCounter < 12)
            {
                uniStormSystem.weatherForecaster = Tuesday[0];
                uniStormSystem.weatherForecaster_next = Tuesday[1];
            }
            else
            {
                uniStormSystem.weatherForecaster = Tuesday[1];
                uniStormSystem.weatherForecaster_next = Wednesday[0];
            }   
        }
        if (uniStormSystem.dayCounter % 7 == 3)
        {
            if (uniStormSystem.hourCounter >= 0 && uniStormSystem.hourCounter < 12)
            {
                uniStormSystem.weatherForecaster = Wednesday[0];
                uniStormSystem.weatherForecaster_next = Wednesday[1];
            }
            else
            {
                uniStormSystem.weatherForecaster = Wednesday[1];
                uniStormSystem.weatherForecaster_next = Thursday[0];
            }  
        }
        if (uniStormSystem.dayCounter % 7 == 4)
        {
            if (uniStormSystem.hourCounter >= 0 && uniStormSystem.hourCounter < 12)
            {
                uniStormSystem.weatherForecaster = Thursday[0];
                uniStormSystem.weatherForecaster_next = Thursday[1];
            }
            else
            {
                uniStormSystem.weatherForecaster = Thursday[1];
                uniStormSystem.weatherForecaster_next = Friday[0];
            }  
        }
        if (uniStormSystem.dayCounter % 7 == 5)
        {
            if (uniStormSystem.hourCounter >= 0 && uniStormSystem.hourCounter < 12)
            {
                uniStormSystem.weatherForecaster = Friday[0];
                uniStormSystem.weatherForecaster_next = Friday[1];
            }
            else
            {
                uniStormSystem.weatherForecaster = Friday[1];
                uniStormSystem.weatherForecaster_next = Saturday[0];
            }  
        }
        if (uniStormSystem.dayCounter % 7 == 6)
        {
            if (uniStormSystem.hourCounter >= 0 && uniStormSystem.hourCounter < 12)
            {
                uniStormSystem.weatherForecaster = Saturday[0];
                uniStormSystem.weatherForecaster_next = Saturday[1];
            }
            else
            {
                uniStormSystem.weatherForecaster = Saturday[1];
                uniStormSystem.weatherForecaster_next = Sunday[0];
            }  
        }
        if (uniStormSystem.dayCounter % 7 == 0)
        {
            if (uniStormSystem.hourCounter >= 0 && uniStormSystem.hourCounter < 12)
            {
                uniStormSystem.weatherForecaster = Sunday[0];
                uniStormSystem.weatherForecaster_next = Sunday[1];
            }
            else
            {
                // Sunday's afternoon wraps around to Monday's morning as the next code.
                uniStormSystem.weatherForecaster = Sunday[1];
                uniStormSystem.weatherForecaster_next = Monday[0];
            }   
        }
    }

	// Update is called once per frame
	void Update () 
	{
		// Restores the default 24-entry arrays before any indexing whenever one of the lengths is
		// off, for example after an inspector edit, so current_day in 0 to 23 stays in range.
		if(YearWeather.Length != 24 || YearWeatherAfternoon.Length != 24 || YearTemp.Length != 24)
		{
			YearWeather = new int[]{7,2,11,3,4,8,11,8,2,8,4,3,8,4,2,11,7,2,8,2,4,3,7,1};
			YearWeatherAfternoon = new int[]{7,2,11,3,4,8,11,8,2,8,4,3,8,4,2,11,7,2,8,2,4,3,7,1};
			YearTemp = new int[]{40,40,50,50,60,60,70,70,80,80,75,75,65,65,55,55,45,45,30,30,25,25,30,30};
		}

		// A new year triggers a fresh forecast. Storing the new year afterwards makes this run
		// once per change rather than every frame.
		if(current_year > -1 && current_year != uniStormSystem.yearCounter)
		{
			GenerateForecast();
			current_year = uniStormSystem.yearCounter;

		}
        
        if(current_month > -1 && current_month != uniStormSystem.monthCounter)
        {
			// Only these four month transitions raise change_season. Any other month change just
			// updates current_month.
			if(current_month == 3 && uniStormSystem.monthCounter == 4)
			{
				change_season = true;
			}

			if(current_month == 6 && uniStormSystem.monthCounter == 7)
			{
				change_season = true;
			}

			if(current_month == 9 && uniStormSystem.monthCounter == 10)
			{
				change_season = true;
			}

			if(current_month == 12 && uniStormSystem.monthCounter == 1)
			{
				change_season = true;
			}
        
            // Stored on every month change, so the next comparison is against the latest month.
            current_month = uniStormSystem.monthCounter;
        }
        
        

		// Gives two slots per month. Month 3, day 2 gives 1 + 2*2 = 5. The result stays in 0 to 23
		// only while dayCounter is 1 or 2 and monthCounter is 1 to 12.
		current_day = uniStormSystem.dayCounter-1 + (uniStormSystem.monthCounter-1)*2;



        //Calculate morning and evening weather
        if (uniStormSystem.hourCounter >= 0 && uniStormSystem.hourCounter < 12)
        {
            uniStormSystem.weatherForecaster = YearWeather[current_day];
            uniStormSystem.weatherForecaster_next = YearWeatherAfternoon[current_day];
        }
        else
        {
            uniStormSystem.weatherForecaster = YearWeatherAfternoon[current_day];
            // Next is the following slot's morning, clamped to 23, so the last slot of the year
            // reports its own morning code as next.
            uniStormSystem.weatherForecaster_next = YearWeather[Mathf.Clamp(current_day+1, 0, 23)];
        }
		// Temperature follows the slot and does not change between morning and afternoon.
		uniStormSystem.temperature = YearTemp[current_day];
	}

	/// <summary>
	/// Returns a 3 by 2 grid for today, the next slot and the one after. Column 0 is the morning
	/// code and column 1 the afternoon code. It relies on current_day as last set by Update.
	/// </summary>
	public int[,] GetWeatherThree()
	{
		int[,] weather = new int[3, 2];
		weather[0, 0] = YearWeather[current_day];
		weather[0, 1] = YearWeatherAfternoon[current_day];
		// The clamp repeats slot 23 near the end of the year: with current_day 22, the rows come
		// from slots 22, 23 and 23.
		weather[1, 0] = YearWeather[Mathf.Clamp(current_day + 1, 0, 23)];
		weather[1, 1] = YearWeatherAfternoon[Mathf.Clamp(current_day + 1, 0, 23)];
		weather[2, 0] = YearWeather[Mathf.Clamp(current_day + 2, 0, 23)];
		weather[2, 1] = YearWeatherAfternoon[Mathf.Clamp(current_day + 2, 0, 23)];

		return weather;
	}
}
