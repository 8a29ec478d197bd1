/*
 * Drives several InterfaceController panels: it picks a fullscreen resolution from the screen size
 * stored on LC, fills eight 73-point price graphs, labels a three-day weather forecast, and runs
 * the equipment dealership. In the dealership, DealershipSelectEquipment loads a prefab as a
 * preview in a free lot space and resets the option toggles. The DealershipSet* handlers pass each
 * option change to the preview's EquipmentOptions and reprice through DealershipUpdatePrices.
 * DealershipPurchase charges that price, spawns a networked copy carrying the saved choices, and
 * clears the preview. The fields dealershipEquipmentSpawned and equipmentOptions hold the preview
 * between these calls, so a purchase works on whatever the last selection left there.
 */
using UnityEngine.UI;
using UnityEngine;

public partial class InterfaceController : MonoBehaviour {

	/// <summary>
	/// Levels 0, 1 and 2 apply only while their own toggle is on, so a call for a toggle that is
	/// turning off stores nothing and changes no resolution. Aspect ratio is kept because width and
	/// height are scaled by the same factor. Heights of 490 or less are left as they are at levels
	/// 0 and 1.
	/// </summary>
	public void SetResolution(int value){

		if(value == 0 && toggle_lowRES.isOn) {

			resolutionLevel	=	value;

			// Heights between 491 and 799 get a flat 75%, for example 1024x768 becomes 768x576.
			if(LC.screen_height < 800) {
				if(LC.screen_height > 490) {
					Screen.SetResolution((int)(LC.screen_width * 0.75f), (int)(LC.screen_height * 0.75f), true);
				}
			}
			else if(LC.screen_height < 1200) {
				// Heights from 800 to 1199 scale to a 540-pixel height, for example 1920x1080
				// times 540/1080 gives 960x540; heights of 1200 and up target 720 instead.
				Screen.SetResolution((int)(540f/LC.screen_height * LC.screen_width), (int)(540f/LC.screen_height * LC.screen_height), true);
			}
			else {
				Screen.SetResolution((int)(720f/LC.screen_height * LC.screen_width), (int)(720f/LC.screen_height * LC.screen_height), true);
			}
		}
		else if(value == 1 && toggle_mediumRES.isOn) {

			resolutionLevel	=	value;

			if(LC.screen_height < 800) {
				if(LC.screen_height > 490) {
					Screen.SetResolution((int)(LC.screen_width * 0.75f), (int)(LC.screen_height * 0.75f), true);
				}
			}
			else if(LC.screen_height < 1200) {
				// At the medium level the same bands target 720 and 1080 pixels, for example
				// 2560x1440 times 1080/1440 gives 1920x1080.
				Screen.SetResolution((int)(720f/LC.screen_height * LC.screen_width), (int)(720f/LC.screen_height * LC.screen_height), true);
			}
			else {
				Screen.SetResolution((int)(1080f/LC.screen_height * LC.screen_width), (int)(1080f/LC.screen_height * LC.screen_height), true);
			}
		}
		else if(value == 2 && toggle_highRES.isOn) {

			resolutionLevel	=	value;

			// The high level always uses the stored native size, with no band checks.
			Screen.SetResolution(LC.screen_width, LC.screen_height, true);
		}

		// Runs on every call, even when no level was applied.
		StartCoroutine(LC.DebugScreenRes());
	}

	/// <summary>
	/// Each series plots 73 points where x is i and y is multiplier[72 - i], so array index 0 lands
	/// at the right edge (x = 72) and index 72 at x = 0. Only that rightmost point is also scaled
	/// by the matching quantity multiplier. Every multiplier array needs at least 73 entries.
	/// </summary>
	public void UpdateMarketPanel() {
		// Init runs only on the corn graph, before any series is set; the other graphs only get
		// Refresh.
		corn_series.theGraph.Init();

		// One array is refilled in place for every commodity, with SetList and Refresh called
		// between fills.
		Vector2[] point_values = new Vector2[73];

		for(int i=0; i<73; i++) {
			if(i==72)
				point_values[i] = new Vector2(i, LC.GrainElevator.corn_multiplier[(72 - i)] * LC.GrainElevator.corn_qty_multiplier);
			else
				point_values[i] = new Vector2(i, LC.GrainElevator.corn_multiplier[(72 - i)]);
		}

		corn_series.pointValues.SetList(point_values);
		corn_series.theGraph.Refresh();

		for(int i=0; i<73; i++) {
			if(i==72)
				point_values[i] = new Vector2(i, LC.GrainElevator.soybeans_multiplier[(72 - i)] * LC.GrainElevator.soybeans_qty_multiplier);
			else
				point_values[i] = new Vector2(i, LC.GrainElevator.soybeans_multiplier[(72 - i)]);
		}
		soybeans_series.pointValues.SetList(point_values);
		soybeans_series.theGraph.Refresh();

		for(int i=0; i<73; i++) {
			if(i==72)
				point_values[i] = new Vector2(i, LC.GrainElevator.wheat_multiplier[(72 - i)] * LC.GrainElevator.wheat_qty_multiplier);
			else
				point_values[i] = new Vector2(i, LC.GrainElevator.wheat_multiplier[(72 - i)]);
		}
		wheat_series.pointValues.SetList(point_values);
		wheat_series.theGraph.Refresh();

		for(int i=0; i<73; i++) {
			if(i==72)
				point_values[i] = new Vector2(i, LC.GrainElevator.barley_multiplier[(72 - i)] * LC.GrainElevator.barley_qty_multiplier);
			else
				point_values[i] = new Vector2(i, LC.GrainElevator.barley_multiplier[(72 - i)]);
		}
		barley_series.pointValues.SetList(point_values);
		barley_series.theGraph.Refresh();

		for(int i=0; i<73; i++) {
			if(i==72)
				point_values[i] = new Vector2(i, LC.GrainElevator.milk_multiplier[(72 - i)] * LC.GrainElevator.milk_qty_multiplier);
			else
				point_values[i] = new Vector2(i, LC.GrainElevator.milk_multiplier[(72 - i)]);
		}
		milk_series.pointValues.SetList(point_values);
		milk_series.theGraph.Refresh();

		for(int i=0; i<73; i++) {
			if(i==72)
				point_values[i] = new Vector2(i, LC.GrainElevator.feed_multiplier[(72 - i)] * LC.GrainElevator.feed_qty_multiplier);
			else
				point_values[i] = new Vector2(i, LC.GrainElevator.feed_multiplier[(72 - i)]);
		}
		feed_series.pointValues.SetList(point_values);
		feed_series.theGraph.Refresh();

		// Beef and pigs read their arrays from LC.LYC, not the grain elevator, with the same
		// layout and last-point scaling.
		for(int i=0; i<73; i++) {
			if(i==72)
				point_values[i] = new Vector2(i, LC.LYC.beef_multiplier[(72 - i)] * LC.LYC.beef_qty_multiplier);
			else
				point_values[i] = new Vector2(i, LC.LYC.beef_multiplier[(72 - i)]);

		}
		beef_series.pointValues.SetList(point_values);
		beef_series.theGraph.Refresh();

		for(int i=0; i<73; i++) {
			if(i==72)
				point_values[i] = new Vector2(i, LC.LYC.pig_multiplier[(72 - i)] * LC.LYC.pig_qty_multiplier);
			else
				point_values[i] = new Vector2(i, LC.LYC.pig_multiplier[(72 - i)]);

		}
		pigs_series.pointValues.SetList(point_values);
		pigs_series.theGraph.Refresh();

	}

	/// <summary>
	/// monthCounter is 1-based: index monthCounter - 1 is the current month and monthCounter % 12
	/// is the next, so month 12 wraps to index 0. Every name in MonthNames needs at least three
	/// characters for Substring(0, 3).
	/// </summary>
	public void SetupWeatherPanel() {
		weather_day1_text.text = LC.weather.MonthNames[LC.weather.monthCounter - 1].Substring(0, 3) + " " + LC.weather.dayCounter;

		// On day 1 the next two labels are this month's day 2 and next month's day 1. On any other
		// day both later labels jump to days 1 and 2 of the next month.
		if(LC.weather.dayCounter == 1) {
			weather_day2_text.text = LC.weather.MonthNames[LC.weather.monthCounter - 1].Substring(0, 3) + " 2";
			weather_day3_text.text = LC.weather.MonthNames[LC.weather.monthCounter % 12].Substring(0, 3) + " 1";
		}
		else {
			weather_day2_text.text = LC.weather.MonthNames[LC.weather.monthCounter % 12].Substring(0, 3) + " 1";
			weather_day3_text.text = LC.weather.MonthNames[LC.weather.monthCounter % 12].Substring(0, 3) + " 2";
		}

		// The int casts truncate, so a moisture of 67.9 shows as "67%".
		moisture_condition_text.text = "Ground Moisture: " + ((int)LC.globalMoisture).ToString() + "%" + "\n" + "Crop Moisture: " + ((int)LC.globalCropMoisture).ToString() + "%";

		// Each row i is one forecast day, and its columns 0 and 1 pick that day's two sprites.
		int[,] array_weather = LC.weather.UWF.GetWeatherThree();

		for(int i=0; i<3; i++) {
			if(i == 0) {
				weather_day1_sprite1.sprite = GetWeatherSprite(array_weather[i, 0]);
				weather_day1_sprite2.sprite = GetWeatherSprite(array_weather[i, 1]);
			}
			if(i == 1) {
				weather_day2_sprite1.sprite = GetWeatherSprite(array_weather[i, 0]);
				weather_day2_sprite2.sprite = GetWeatherSprite(array_weather[i, 1]);
			}
			if(i == 2) {
				weather_day3_sprite1.sprite = GetWeatherSprite(array_weather[i, 0]);
				weather_day3_sprite2.sprite = GetWeatherSprite(array_weather[i, 1]);
			}
		}

	}

	/// <summary>
	/// Code 1 gives fog, 2 gives rain, 3 and 12 give storm, and 4, 7 and 11 give cloud. From month
	/// 10 on, rain becomes snow and storm becomes blizzard. Every other code, 0 included, falls
	/// through to sunny.
	/// </summary>
	Sprite GetWeatherSprite(int weather_type) {
		if(weather_type == 1)
			return weather_foggy;
		else if(weather_type == 2) {
			if(LC.weather.monthCounter >= 10)
				return weather_snow;
			return weather_raining;
		}
		else if(weather_type == 3 || weather_type == 12) {
			if(LC.weather.monthCounter >= 10)
				return weather_blizzard;
			return weather_storm;
		}
		else if(weather_type == 4 || weather_type == 7 || weather_type == 11)
			return weather_cloudy;
		else
			return weather_sunny;
	}

	/// <summary>
	/// Shows only the panel at index category and hides all others, skipping null slots. SetActive
	/// is called only when the state actually differs. A category outside the array hides every
	/// panel.
	/// </summary>
	public void DealershipSelectCategory(int category) {

		for(int i=0; i<dealershipSelections.Length; i++) {

			if(dealershipSelections[i] == null)
				continue;

			if(category != i && dealershipSelections[i].activeSelf)
				dealershipSelections[i].SetActive(false);
			if(category == i && !dealershipSelections[i].activeSelf)
				dealershipSelections[i].SetActive(true);
		}
	}

	/// <summary>
	/// Option toggles go back to their defaults first (single wheels on, everything else off), so
	/// the preview starts unequipped and option prices evaluate to zero below.
	/// </summary>
	public void DealershipSelectEquipment(string equipment_path) {
		int money_count	=	0;

		customizationPurchased.SetActive(false);
		//field
		customizationLoaderToggle.isOn			=	false;
		customizationWheelSingleToggle.isOn		=	true;
		customizationWheelNarrowToggle.isOn		=	false;
		customizationWheelDualToggle.isOn		=	false;
		//truck
		customizationTruckBoxToggle.isOn		=	false;
		//farmstead
		customizationTrailerToggle.isOn			=	false;
		customizationTracksToggle.isOn			=	false;

		// Destroy takes effect at the end of the frame, so the old preview still exists when
		// FindLotSpace runs below; lifting it 50 units first moves it away from its old spot.
		// Clearing equipmentOptions turns the DealershipSet* handlers into no-ops until a new
		// preview is loaded.
		if(dealershipEquipmentSpawned != null) {
			dealershipEquipmentSpawned.transform.position += Vector3.up * 50;
			Destroy(dealershipEquipmentSpawned);
			Resources.UnloadUnusedAssets();
			equipmentOptions = null;
		}

		Transform spawner	=	LC.DLC.FindLotSpace();

		// Returning here leaves no preview loaded and equipmentOptions null.
		if(spawner == null)	// in case there's not enough room for anything to be spawned
			return;

		customizationContainer.SetActive(true);
		purchaseEquipmentPackButton.SetActive(false);

		dealershipEquipmentSpawned 	= 	Instantiate(Resources.Load(equipment_path, typeof(GameObject))) as GameObject;
		equipmentOptions			=	dealershipEquipmentSpawned.GetComponent<EquipmentOptions>();

		// The lock check runs only when the "dlcall" key is 0. Pack -1 is then always locked, and
		// packs 1 to 14 lock when their own "dlcN" key is 0. Missing keys read as 1 and so count
		// as owned. A locked item still spawns and gets a camera, but customization is hidden and
		// the purchase-pack button is shown instead.
		if(PlayerPrefs.GetInt("dlcall", 1) == 0) {
			if(equipmentOptions.equipment_pack==-1) {
				customizationContainer.SetActive(false);
				purchaseEquipmentPackButton.SetActive(true);
			}
			if(equipmentOptions.equipment_pack==1&&PlayerPrefs.GetInt("dlc1", 1) == 0) {
				customizationContainer.SetActive(false);
				purchaseEquipmentPackButton.SetActive(true);
			}
			if(equipmentOptions.equipment_pack==2&&PlayerPrefs.GetInt("dlc2", 1) == 0) {
				customizationContainer.SetActive(false);
				purchaseEquipmentPackButton.SetActive(true);
			}
			if(equipmentOptions.equipment_pack==3&&PlayerPrefs.GetInt("dlc3", 1) == 0) {
				customizationContainer.SetActive(false);
				purchaseEquipmentPackButton.SetActive(true);
			}
			if(equipmentOptions.equipment_pack==4&&PlayerPrefs.GetInt("dlc4", 1) == 0) {
				customizationContainer.SetActive(false);
				purchaseEquipmentPackButton.SetActive(true);
			}
			if(equipmentOptions.equipment_pack==5&&PlayerPrefs.GetInt("dlc5", 1) == 0) {
				customizationContainer.SetActive(false);
				purchaseEquipmentPackButton.SetActive(true);
			}
			if(equipmentOptions.equipment_pack==6&&PlayerPrefs.GetInt("dlc6", 1) == 0) {
				customizationContainer.SetActive(false);
				purchaseEquipmentPackButton.SetActive(true);
			}
			if(equipmentOptions.equipment_pack==7&&PlayerPrefs.GetInt("dlc7", 1) == 0) {
				customizationContainer.SetActive(false);
				purchaseEquipmentPackButton.SetActive(true);
			}
			if(equipmentOptions.equipment_pack==8&&PlayerPrefs.GetInt("dlc8", 1) == 0) {
				customizationContainer.SetActive(false);
				purchaseEquipmentPackButton.SetActive(true);
			}
			if(equipmentOptions.equipment_pack==9&&PlayerPrefs.GetInt("dlc9", 1) == 0) {
				customizationContainer.SetActive(false);
				purchaseEquipmentPackButton.SetActive(true);
			}
			if(equipmentOptions.equipment_pack==10&&PlayerPrefs.GetInt("dlc10", 1) == 0) {
				customizationContainer.SetActive(false);
				purchaseEquipmentPackButton.SetActive(true);
			}
			if(equipmentOptions.equipment_pack==11&&PlayerPrefs.GetInt("dlc11", 1) == 0) {
				customizationContainer.SetActive(false);
				purchaseEquipmentPackButton.SetActive(true);
			}
			if(equipmentOptions.equipment_pack==12&&PlayerPrefs.GetInt("dlc12", 1) == 0) {
				customizationContainer.SetActive(false);
				purchaseEquipmentPackButton.SetActive(true);
			}
			if(equipmentOptions.equipment_pack==13&&PlayerPrefs.GetInt("dlc13", 1) == 0) {
				customizationContainer.SetActive(false);
				purchaseEquipmentPackButton.SetActive(true);
			}
			if(equipmentOptions.equipment_pack==14&&PlayerPrefs.GetInt("dlc14", 1) == 0) {
				customizationContainer.SetActive(false);
				purchaseEquipmentPackButton.SetActive(true);
			}
		}

		dealershipEquipmentSpawned.transform.rotation	=	spawner.rotation;
		
		// The component's bool conversion is false when the prefab has no EquipmentOptions. That
		// case gets a fixed camera offset and returns before the name, colors and prices are set.
		if(equipmentOptions) {
			equipmentOptions.GenerateUID();
			dealershipEquipmentSpawned.transform.position	=	spawner.position + Vector3.up * equipmentOptions.vertical_offset;
			LC.DLC.SetupCamera(dealershipEquipmentSpawned.transform, equipmentOptions.camera_location, equipmentOptions.camera_rotation);
			// Also reprices through DealershipUpdatePrices, whose labels are then rewritten by the
			// flat-price lines below.
			DealershipSetTracks(false);
		}
		else {
			dealershipEquipmentSpawned.transform.position	=	spawner.position;
			LC.DLC.SetupCamera(dealershipEquipmentSpawned.transform, new Vector3(-4, 2, 4), new Vector3(7, 130, 0));
			return;
		}

		EquipmentName.text	=	equipmentOptions.EquipmentName;


		// Swatches past the prefab's color count are hidden. The first swatch's parent Toggle is
		// switched on and color 0 applied, which needs at least one entry in
		// customizationColorToggles.
		if(equipmentOptions.main_colors != null && equipmentOptions.main_colors.Length > 0) {
			customizationColor.SetActive(true);
			for(int i=0; i<customizationColorToggles.Length; i++) {

				if(i > equipmentOptions.main_colors.Length-1)
					customizationColorToggles[i].transform.parent.gameObject.SetActive(false);
				else {
					customizationColorToggles[i].color	=	equipmentOptions.main_colors[i];
					customizationColorToggles[i].transform.parent.gameObject.SetActive(true);
				}
			}
			customizationColorToggles[0].transform.parent.gameObject.GetComponent<Toggle>().isOn = true;
			DealershipSetColor(0);
		}
		else {
			customizationColor.SetActive(false);
		}

		// Each option section is shown only if the equipment reports that capability.
		customizationWheels.SetActive(equipmentOptions.tractor_wheels);
		customizationLoader.SetActive(equipmentOptions.tractor_loader_attachment);
		customizationTruck.SetActive(equipmentOptions.truck_toolbox);
		customizationTrailer.SetActive(equipmentOptions.trailer_seedfert);
		customizationTracks.SetActive(equipmentOptions.has_tracks);

		// These flat amounts differ from the percentage prices in DealershipUpdatePrices. With the
		// toggles as reset above, money_count stays 0 here and the total equals base_cost.
		customizationLoaderMoney.text = customizationLoaderToggle.isOn ? "+$1,000" : "+$0";
		customizationWheelsMoney.text = customizationWheelDualToggle.isOn ? "+$1,000" : "+$0";
		customizationTruckMoney.text = customizationTruckBoxToggle.isOn ? "+$1,000" : "+$0";
		customizationTrailerMoney.text = customizationTrailerToggle.isOn ? "+$5,000" : "+$0";
		customizationTracksMoney.text = customizationTracksToggle.isOn ? "+$5,000" : "+$0";

		money_count += equipmentOptions.tractor_wheels && customizationWheelDualToggle.isOn ? 1000 : 0;
		money_count += equipmentOptions.tractor_loader_attachment && customizationLoaderToggle.isOn ? 1000 : 0;
		money_count += equipmentOptions.truck_toolbox && customizationTruckBoxToggle.isOn ? 1000 : 0;
		money_count += equipmentOptions.trailer_seedfert && customizationTrailerToggle.isOn ? 5000 : 0;
		money_count += equipmentOptions.has_tracks && customizationTracksToggle.isOn ? 5000 : 0;

		// The char '+' concatenated with "$" gives "+$". N0 adds group separators, so in a comma
		// culture 120000 shows as "+$120,000".
		customizationOptionsMoney.text = '+' + "$" + money_count.ToString("N0");

		basecostMoney.text = '+' + "$" + equipmentOptions.base_cost.ToString("N0");
		totalcostMoney.text = '+' + "$" + (equipmentOptions.base_cost + money_count).ToString("N0");
	}

	/// <summary>
	/// Each handler below forwards the choice to the preview's EquipmentOptions and then reprices,
	/// and does nothing while no preview is loaded.
	/// </summary>
	public void DealershipSetColor(int i) {
		if(equipmentOptions != null) {
			equipmentOptions.SetColor(i);
			DealershipUpdatePrices();
		}
	}
	public void DealershipSetWheels(int i) {
		if(equipmentOptions != null) {
			equipmentOptions.SetWheels(i, true);
			DealershipUpdatePrices();
		}
	}
	public void DealershipSetLoader(bool b) {
		if(equipmentOptions != null) {
			equipmentOptions.SetLoader(b);
			DealershipUpdatePrices();
		}
	}
	public void DealershipSetTruck(bool b) {
		if(equipmentOptions != null) {
			equipmentOptions.SetTruck(b);
			DealershipUpdatePrices();
		}
	}
	public void DealershipSetTrailer(bool b) {
		if(equipmentOptions != null) {
			equipmentOptions.SetTrailer(b);
			DealershipUpdatePrices();
		}
	}
	public void DealershipSetTracks(bool b) {
		if(equipmentOptions != null) {
			equipmentOptions.SetTracks(b);
			DealershipUpdatePrices();
		}
	}
	/// <summary>
	/// Loader and dual wheels each cost 6.5% of base_cost, and tracks cost 10%; the toolbox is a
	/// flat 1,000 and the trailer a flat 5,000. A label reflects only its toggle, but the sum also
	/// needs the matching capability flag. For example, a base of 100,000 with loader and tracks
	/// gives 6,500 + 10,000, so the total is 116,500. It returns 0 with no preview.
	/// </summary>
	public float DealershipUpdatePrices() {
		if(equipmentOptions != null) {
			int money_count	=	0;

			customizationLoaderMoney.text = customizationLoaderToggle.isOn ? "+$" + Mathf.RoundToInt(0.065f * equipmentOptions.base_cost).ToString("N0") : "+$0";
			customizationWheelsMoney.text = customizationWheelDualToggle.isOn ? "+$" + Mathf.RoundToInt(0.065f * equipmentOptions.base_cost).ToString("N0") : "+$0";
			customizationTruckMoney.text = customizationTruckBoxToggle.isOn ? "+$1,000" : "+$0";
			customizationTrailerMoney.text = customizationTrailerToggle.isOn ? "+$5,000" : "+$0";
			customizationTracksMoney.text = customizationTracksToggle.isOn ? "+$" + Mathf.RoundToInt(0.1f * equipmentOptions.base_cost).ToString("N0") : "+$0";

			money_count += equipmentOptions.tractor_wheels && customizationWheelDualToggle.isOn ? Mathf.RoundToInt(0.065f * equipmentOptions.base_cost) : 0;
			money_count += equipmentOptions.tractor_loader_attachment && customizationLoaderToggle.isOn ? Mathf.RoundToInt(0.065f * equipmentOptions.base_cost) : 0;
			money_count += equipmentOptions.truck_toolbox && customizationTruckBoxToggle.isOn ? 1000 : 0;
			money_count += equipmentOptions.trailer_seedfert && customizationTrailerToggle.isOn ? 5000 : 0;
			money_count += equipmentOptions.has_tracks && customizationTracksToggle.isOn ? Mathf.RoundToInt(0.1f * equipmentOptions.base_cost) : 0;

			customizationOptionsMoney.text = '+' + "$" + money_count.ToString("N0");

			basecostMoney.text = '+' + "$" + equipmentOptions.base_cost.ToString("N0");
			totalcostMoney.text = '+' + "$" + (equipmentOptions.base_cost + money_count).ToString("N0");

			return equipmentOptions.base_cost + money_count;
		}
		return 0;
	}
	/// <summary>
	/// Vehicles (VC set) and implements (IC set) share one flow: charge the current price, spawn a
	/// networked copy at the preview's pose, copy the saved choices, register it, then clear the
	/// preview. When SubtractMoney returns false, nothing changes. Equipment with neither VC nor IC
	/// is destroyed without being charged.
	/// </summary>
	public void DealershipPurchase() {
		if(equipmentOptions.VC != null) {
			if(LC.SubtractMoney(DealershipUpdatePrices())) {

				// PhotonNetwork.Instantiate spawns by prefab name, here EquipmentTag, in interest
				// group 0.
				GameObject purchased		=	PhotonNetwork.Instantiate(equipmentOptions.EquipmentTag, equipmentOptions.transform.position, equipmentOptions.transform.rotation, 0);
				EquipmentOptions purchased_options	=	purchased.GetComponent<EquipmentOptions>();

				// Vehicles carry over color, wheels, loader, fuel truck and tracks; implements
				// copy only color, seed/fert and tracks.
				purchased_options.saved_color		=	equipmentOptions.saved_color;
				purchased_options.saved_wheels	=	equipmentOptions.saved_wheels;
				purchased_options.saved_loader	=	equipmentOptions.saved_loader;
				purchased_options.saved_fuel_truck	=	equipmentOptions.saved_fuel_truck;
				purchased_options.saved_tracks	=	equipmentOptions.saved_tracks;

				// Started only after the saved fields are copied, so Initialize sees the chosen
				// options.
				StartCoroutine(purchased_options.Initialize());
				LC.Vehicles.Add(purchased_options.VC);
				if(LC.playing_multiplayer)
					StartCoroutine(LC.MC.DealershipSyncEO(true, purchased_options));

				Destroy(dealershipEquipmentSpawned);
				dealershipEquipmentSpawned	=	null;
				equipmentOptions			=	null;
				customizationColor.SetActive(false);
				customizationContainer.SetActive(false);
				customizationWheels.SetActive(false);
				customizationLoader.SetActive(false);
				customizationTruck.SetActive(false);
				customizationTrailer.SetActive(false);
				customizationTracks.SetActive(false);
				customizationPurchased.SetActive(true);
			}
		}
		else if(equipmentOptions.IC != null) {
			if(LC.SubtractMoney(DealershipUpdatePrices())) {
				GameObject purchased		=	PhotonNetwork.Instantiate(equipmentOptions.EquipmentTag, equipmentOptions.transform.position, equipmentOptions.transform.rotation, 0);
				EquipmentOptions purchased_options	=	purchased.GetComponent<EquipmentOptions>();

				purchased_options.saved_color		=	equipmentOptions.saved_color;
				purchased_options.saved_seedfert	=	equipmentOptions.saved_seedfert;
				purchased_options.saved_tracks	=	equipmentOptions.saved_tracks;

				StartCoroutine(purchased_options.Initialize());
				LC.Implements.Add(purchased_options.IC);
				if(LC.playing_multiplayer)
					StartCoroutine(LC.MC.DealershipSyncEO(false, purchased_options));

				Destroy(dealershipEquipmentSpawned);
				dealershipEquipmentSpawned	=	null;
				equipmentOptions			=	null;
				customizationColor.SetActive(false);
				customizationContainer.SetActive(false);
				customizationWheels.SetActive(false);
				customizationLoader.SetActive(false);
				customizationTruck.SetActive(false);
				customizationTrailer.SetActive(false);
				customizationTracks.SetActive(false);
				customizationPurchased.SetActive(true);
			}
		}
		else {
			Destroy(dealershipEquipmentSpawned);
			Resources.UnloadUnusedAssets();
		}
	}
}
