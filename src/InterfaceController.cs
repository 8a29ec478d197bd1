/*
 * Drives the in-game heads-up interface each frame: a queue of timed messages, the header readouts
 * for money, clock, date, weather, fuel, speed and storage, and the context buttons offered on
 * foot or while driving. Start looks up the LevelController, adapts the layout to narrow screens,
 * pre-creates map icons and applies the settings sliders. Update reads the LevelController's
 * state, then the current vehicle and its rear, loader and front implements, and toggles each
 * button with its label from that state. LoadTriggerStay feeds a livestock trailer's position into
 * the next Update, which consumes and clears it.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.CrossPlatformInput;
using System.Collections.Generic;

public partial class InterfaceController : MonoBehaviour
{
    /// <summary>
    /// Found by tag in Start; Update dereferences it right after the message step, so Start must
    /// run first.
    /// </summary>
    private LevelController LC;

    public GameObject choose_tractor_panel,
    loading_image,
    loading_text_label,
    pirated_panel,
    iap_panel,
    pusa2_ad_panel,
    chat_panel;

    public Text IAPMoneyLabel;

    //groups container for convienience
    public bool using_controller = false;
    public GameObject TouchControls,
    MobileSteeringControls,
    MobileWalkingControls,
    ControllerLabels,
    LookTouchpad,
    SavingLabel;
    private bool is_fourthree; //device has unusual aspect ratio

    //buttons
    public GameObject joystickWalking,
    joystickLoader,
    buttonEnterVehicle,
    buttonConnectImplement,
    buttonTowRope,
    buttonFillPlanter,
    buttonChangeSeed,
    buttonAttachTrailer,
    buttonDisconnectImplement,
    buttonRaiseLower,
    buttonFoldUnfold,
    buttonActivate,
    buttonMarkers,
    buttonAuger,
    buttonLoaderGrapple,
    buttonHireWorker,
    buttonConnectSecondHitch,
    buttonDisconnectSecondHitch,
    buttonFillCorn,
    buttonFillWheat,
    buttonFillSoybeans,
    buttonFillBarley,
    buttonFillFeed,
    buttonGPS,
    buttonGardenHose,
    buttonChainsaw,
    buttonRefillFuel,
    buttonLoadLivestock,
    buttonDealershipPanel,
    buttonFillFertilizer,
    buttonEnterStand,
    buttonHarvestDeer,
    buttonAttachDetachObject,
    buttonAttachDetachObjectRear;

    public Image buttonActivateIndicator,
    buttonAttachedIndicator;

    //joysticks/touchpads
    public TouchPad playerTouchPad;
    public TouchPad vehicleTouchPad;

    /// <summary>
    /// Text of each pending message, keyed by id; any id placed here needs an entry under the same
    /// key in message_array_times, or Update throws when it reads the time.
    /// </summary>
    public Dictionary<string, string> message_array_messages = new Dictionary<string, string>();
    /// <summary>
    /// Seconds left on screen for each message, counted down only while that message is at the head
    /// of message_order.
    /// </summary>
    public Dictionary<string, float> message_array_times = new Dictionary<string, float>();
    /// <summary>
    /// Ids in the order Update first saw them; re-adding an id still queued changes its text and
    /// time but keeps its place.
    /// </summary>
    private List<string> message_order = new List<string>();

    //input widgets
    public GameObject tiltInput, sliderSteering;
    public Slider ThrottleSlider, SteeringSlider;

    private bool ShowHeaderTouchActions = true;
    private float throttle_return_timer;
    public ThrottleSlider ThrottleSliderScript;
    public RectTransform ThrottleHandle;
    public RectTransform TouchActionList;
    public GameObject ThrottleTurtle, ThrottleRabbit, HeaderTurtle, HeaderRabbit;

    //labels presented when buttons are available
    public GameObject labelEnterVehicle,
    labelConnectImplement,
    labelFoldImplement,
    labelRaiseImplement,
    labelActivateImplement,
    labelTowRope,
    labelFillPlanter,
    labelChangeSeed,
    labelAttachTrailer,
    labelMarkers,
    labelAuger,
    labelHireWorker,
    labelLoaderGrapple,
    labelAttachSecondHitch,
    labelGardenHose,
    labelChainsaw,
    labelRefillFuel,
    labelLoadLivestock,
    lebelDealershipPanel,
    labelFillFertilizer,
    labelAttachDetachObject,
    labelAttachDetachObjectRear;

    public RectTransform ControlList;
    public RectTransform MessagePanel;
    public RectTransform MessagePanelTextRect;
    public Text MessagePanelText;

    //menu screens for header
    public GameObject Header,
    VehicleHeaderPanel,
    VehicleHeaderPanelTouchMenu,
    VehicleHeaderPanelTouchActionMenu,
    PlayerHeaderPanel,
    PlayerHeaderPanelTouchMenu,
    PlayerHeaderPanelTouchHome;

    public Sprite corn_icon,
    wheat_icon,
    soybeans_icon,
    barley_icon,
    haysilage_icon,
    default_storage_icon;

    public RectTransform HeaderTouchActionList;
    public RectTransform HeaderTouchActionArrow;


    public Image header_weather_icon_1,
    header_weather_icon_2,
    header_storage_icon;

    public Text header_fuel_text,
    header_speed_text,
    header_money_text,
    header_storage_text,
    header_moisture_text,
    header_clock_text,
    header_day_text;

    //touch actions
    public RectTransform TouchActionListParent;
    public RectTransform TouchActionListBG;
    public Transform TouchActionListBottom;
    private bool ShowActionListBottom = true;

    public GameObject MenuPanel,
    LivestockMenuPanel,
    LivestockLoadPanel,
    menu_animal_row_container, menu_animal_row;

    public Text LivestockMoneyText,
    menu_animal_area_feed_text,
    menu_animal_row_header_text,
    menu_animal_row_age_text,
    menu_animal_row_health_text,
    menu_animal_row_value_text,
    menu_animal_row_hunger_text;

    public Image menu_animal_pic_icon,
    menu_animal_value_icon;
    public Sprite pig_sprite,
    dairy_cow_sprite,
    angus_sprite,
    hereford_sprite,
    weight_sprite,
    milk_sprite;
    /// <summary>
    /// Selection and sort state for the animal menu; they are declared here and not read in Update.
    /// </summary>
    private int menu_animals_area_selection;
    private int menu_animals_sort;
    private List<GameObject> menu_animals_rows = new List<GameObject>();

    public GameObject loading_menu_animal_row_container, loading_menu_animal_row, loading_menu_animal_loadbutton;
    public Text loading_menu_animal_row_header_text,
    loading_menu_animal_row_age_text,
    loading_menu_animal_row_health_text,
    loading_menu_animal_row_value_text,
    loading_menu_animal_capacity;
    public Image loading_menu_animal_pic_icon,
    loading_menu_animal_value_icon;
    /// <summary>
    /// Area code for the load menu, written by Update: 0 or 1 at the HBC trigger, 5, 6 or 7 at the
    /// BC trigger, otherwise the area passed to LoadTriggerStay.
    /// </summary>
    private int loading_menu_animals_area_selection;
    private int loading_menu_animals_sort;
    /// <summary>
    /// Trailer reported by LoadTriggerStay; Update reads it once and resets it to null, so it lasts
    /// a single frame.
    /// </summary>
    private TrailerController load_trigger_TC;
    private int load_trigger_area;
    private bool loading_animals = true;

    //map
    public Image map_quadrant_image;
    public Texture2D map_texture;
    public Sprite[] quadrant_sprites;
    /// <summary>
    /// One Color32 per pixel of a 512 by 512 map image, 262,144 entries, allocated up front.
    /// </summary>
    private Color32[] map_colors = new Color32[512 * 512];
    public RectTransform player, selected_equipment_icon, map_vehicles_root, map_implements_root;
    private int player_quadrant, selected_equipment_quadrant, map_quadrant, map_field_type;
    private float map_update_timer = 0f;

    //steering settings
    public int steeringMethod = 2; // 0 = touchdrag, 1 = tilt, 2 = slider

    //menu buttons
    public GameObject MenuFields, MenuEquipment, MenuAnimals, MenuMarket, MenuWeather;
    //map buttons
    public GameObject MapButtonLeft, MapButtonRight, MapButtonUp, MapButtonDown;
    public GameObject MapLabelQ0, MapLabelQ1, MapLabelQ2, MapLabelQ3;
    //map legends
    public GameObject CropGrowthLegend, CropTypeLegend, CropFertilizedLegend, CropMoistureLegend;

    //map equipment view
    private int MapEquipmentViewType = 0; // 0: storage, 1: moisture, 2: fuel, 3: hours, 4: health 
    private int MapEquipmentSelectedIndex;
    public Image MapEquipmentIcon, MapEquipmentStorageIcon;
    public GameObject MapEquipmentPanel, MapEquipmentDriveButton, MapEquipmentFuelLabel;
    public Text MapEquipmentName, MapEquipmentStorage, MapEquipmentMoisture, MapEquipmentFuel, MapEquipmentHours, MapEquipmentHealth, MapEquipmentSellPrice;


    public GameObject settings_panel;

    //cloud
    public GameObject cloud_panel, cloud_status_label, cloud_restore_button, cloud_backup_button;

    //global settings
    public int cropSpeed,
    animalSpeed,
    qualityLevel,
    resolutionLevel;
    public float daySpeed;

    public Toggle toggle_lowGFX,
    toggle_mediumGFX,
    toggle_highGFX,
    toggle_lowRES,
    toggle_mediumRES,
    toggle_highRES;
    public Slider slider_daySpeed,
    slider_cropSpeed,
    slider_animal_Speed,
    slider_touchSensitivity;
    public Toggle toggle_tiltSteering,
    toggle_SliderSteering,
    toggle_EasyMud;
    public Text SettingsVersionText,
    SettingsDeviceIDText;

    //MARKET STUFF
    public GameObject MenuMarketPanel;
    public WMG_Series corn_series, soybeans_series, wheat_series, barley_series, feed_series, beef_series, pigs_series, milk_series;
    public Text MarketGrainPlatformStorage, MarketGrainPlatformMoisture;

    //SEASONS
    public GameObject SeasonsPanel;

    //WEATHER
    public GameObject WeatherPanel;
    public Sprite weather_sunny, weather_cloudy, weather_foggy, weather_raining, weather_storm, weather_snow, weather_blizzard;
    public Text weather_day1_text, weather_day2_text, weather_day3_text, moisture_condition_text;
    public Image weather_day1_sprite1, weather_day1_sprite2, weather_day2_sprite1,
    weather_day2_sprite2, weather_day3_sprite1, weather_day3_sprite2;

    //HIRED WORKERS
    public GameObject ServicesPanel, CD_Hired;

    //dealership purchase panel
    public GameObject DealershipPanel;

    public GameObject[] dealershipSelections;

    //customization
    public Button dealershipPurchaseButton;
    public GameObject customizationContainer,
    customizationPurchased,
    customizationColor,
    customizationWheels,
    customizationLoader,
    customizationTruck,
    customizationTrailer,
    customizationTracks;
    public Image[] customizationColorToggles;
    public Toggle customizationWheelSingleToggle,
    customizationWheelNarrowToggle,
    customizationWheelDualToggle,
    customizationLoaderToggle,
    customizationTruckBoxToggle,
    customizationTrailerToggle,
    customizationTracksToggle;
    public Text EquipmentName,
    customizationWheelsMoney,
    customizationLoaderMoney,
    customizationTruckMoney,
    customizationTrailerMoney,
    customizationTracksMoney,
    customizationOptionsMoney,
    basecostMoney,
    totalcostMoney,
    current_money;

    private GameObject dealershipEquipmentSpawned;
    private EquipmentOptions equipmentOptions;

    public GameObject purchaseEquipmentPackButton;

    //DLC
    public GameObject DLCPanel;

    public GameObject EquipmentPanelUnlockAll,
    EquipmentPanel1,
  EquipmentPanel2, EquipmentPanel3, EquipmentPanel4, EquipmentPanel5, EquipmentPanel6, EquipmentPanel7, EquipmentPanel8, EquipmentPanel9, EquipmentPanel10,
  EquipmentPanel11, EquipmentPanel12, EquipmentPanel13, EquipmentPanel14, DLCALL_Purchased,
  DLC1_Purchased, DLC2_Purchased, DLC3_Purchased, DLC4_Purchased, DLC5_Purchased, DLC6_Purchased, DLC7_Purchased,
  DLC8_Purchased, DLC9_Purchased, DLC10_Purchased, DLC11_Purchased, DLC12_Purchased, DLC13_Purchased, DLC14_Purchased,

  buttonRestorePurchases,
  buttonDLCALL,
  buttonDLC1, buttonDLC2, buttonDLC3, buttonDLC4, buttonDLC5, buttonDLC6, buttonDLC7, buttonDLC8, buttonDLC9, buttonDLC10,
  buttonDLC11, buttonDLC12, buttonDLC13, buttonDLC14;


    //hunting
    public GameObject HuntingPurchasePanel;

    //multiplayer
    public GameObject MultiplayerMatchDLCPanel;
    public Text MultiplayerMatchDLCPanelText;

    //field + building purchase
    public GameObject PurchaseFieldBuildingButton;
    public Text PurchaseFieldBuildingButtonText;
    /// <summary>
    /// Set to -1 at the start of each Update when not driving and then to the nearest qualifying
    /// field or building, so neither carries over from an earlier frame.
    /// </summary>
    private int PurchaseFieldIndex, PurchaseBuildingIndex;

    //HELP
    public GameObject HelpPanel,
  HelpFarming,
  HelpAnimals,
  HelpLogging,
  HelpMarket,
  HelpEquipment,
  HelpOther;

    //tutorial
    public GameObject[] TutorialPanels;

    public GameObject ScopeImage, StandPanel, PullingSledPanel;
    public Text PullingSledWeight, PullingSledDistance;

    public GameObject StartMenuPanel, SM_Main, SM_Host, SM_Join, SM_UnlockMP;
    public Text SM_Status, SMHostID;
    public InputField HostGameNameInput, JoinGameNameInput, JoinGameIDInput;

    void Start()
    {
        // Throws if no object with the LevelController tag exists or it lacks that component.
        LC = GameObject.FindGameObjectWithTag("LevelController").GetComponent<LevelController>();

        //check aspect ratio for iphone x and other fancy phones
        if (((float)Screen.width / Screen.height) < 1.4f) //check for taller-than-16:9 ratio
        {
            is_fourthree = true;
            // On a narrow screen the steering panel is 800 high and as wide as the aspect allows,
            // e.g. 2048x1536 gives 1.333 and a width of about 1067; a 1920x1080 screen gives 1.78
            // and skips this block.
            MobileSteeringControls.GetComponent<RectTransform>().sizeDelta = new Vector2(((float)Screen.width / Screen.height * 800f), 800);
            LookTouchpad.GetComponent<RectTransform>().sizeDelta = new Vector2(555, 300);
            Header.GetComponent<RectTransform>().anchoredPosition -= new Vector2(80, 0);
        }
        // Called on every screen, so the action list is placed for both the narrow and the wide
        // layout.
        UpdateActionListPosition(is_fourthree);

        //clone map icons
        GameObject vehicle_icon = map_vehicles_root.GetChild(0).gameObject;
        // Child 0 of each root is the template; 99 copies named "1" to "99" are added after it, so
        // icons can be addressed by index later.
        GameObject implement_icon = map_implements_root.GetChild(0).gameObject;
        for (int i = 1; i < 100; i++)
        {
            // SetParent with false keeps the template's local layout instead of its world
            // position.
            GameObject clone = Instantiate(vehicle_icon);
            clone.transform.SetParent(map_vehicles_root, false);
            clone.name = i.ToString();
            clone = Instantiate(implement_icon);
            clone.transform.SetParent(map_implements_root, false);
            clone.name = i.ToString();
        }

        // Builds the animal menu rows once, before any settings are applied.
        GenerateMenuAnimalRows();

        //apply settings
        SetDaySpeed(slider_daySpeed.value);
        // Settings are applied from the sliders' current values, so whatever the sliders hold at
        // start becomes the active speed.
        SetCropSpeed(slider_cropSpeed.value);
        SetAnimalSpeed(slider_animal_Speed.value);
        SetupSteeringToggles(steeringMethod);
        // Shows the application version beside the multiplayer version held by LC.MC.
        SettingsVersionText.text = "Game Version:  " + Application.version + "\nMultiplayer Version:  " + LC.MC.multiplayer_version;

        if (PlayerPrefs.HasKey("device_id")) // show the device ID
        {
            SMHostID.text = PlayerPrefs.GetString("device_id");
            SettingsDeviceIDText.text = "Device ID:  " + PlayerPrefs.GetString("device_id");
        }
        if (PlayerPrefs.HasKey("PlayerName"))
        {
            HostGameNameInput.text = PlayerPrefs.GetString("PlayerName");
            JoinGameNameInput.text = PlayerPrefs.GetString("PlayerName");
        }
    }

    void Update()
    {
        //messages, oldest first, each shown for its time
        foreach (string id in message_array_messages.Keys)
        {
            // New ids are appended at the end, so earlier messages stay first and are shown first.
            if (!message_order.Contains(id))
            {
                message_order.Add(id);
            }
        }
        // The panel is visible only while a message is queued.
        MessagePanel.gameObject.SetActive(message_order.Count > 0);
        if (message_order.Count > 0)
        {
            // Only the head message is displayed and timed; the rest wait, e.g. two messages of 3
            // seconds show one after the other for about 6 seconds in total.
            MessagePanelText.text = message_array_messages[message_order[0]];
            message_array_times[message_order[0]] -= Time.deltaTime;
            // When its time runs out the message leaves both dictionaries and the queue together,
            // so the next one shows in the following frame.
            if (message_array_times[message_order[0]] <= 0f)
            {
                message_array_messages.Remove(message_order[0]);
                message_array_times.Remove(message_order[0]);
                message_order.RemoveAt(0);
            }
        }

        // Messages still run before this return, but header and buttons stay frozen while the game
        // loads or the tractor choice is open.
        if (!LC.game_loaded || choose_tractor_panel.activeSelf)
        {
            return;
        }

        // Every implement below is null when not driving, so each later condition can test for
        // null without checking driving again.
        VehicleController vehicle = LC.is_driving ? LC.current_vehicle : null;
        bool driving = vehicle != null;
        ImplementController implement = driving ? vehicle.connected_implement : null;
        // The loader's implement is read only when a loader is attached; otherwise LoaderControls
        // is not touched.
        ImplementController loader_implement = driving && vehicle.loader_attached ? vehicle.LoaderControls.connected_implement : null;
        ImplementController fh_implement = driving ? vehicle.fh_connected_implement : null;

        //header
        PlayerHeaderPanel.SetActive(!driving);
        VehicleHeaderPanel.SetActive(driving);
        // FormatNumber formats the money figure after the dollar sign.
        header_money_text.text = "$" + FormatNumber(LC.PlayerMoney);
        header_clock_text.text = LC.weather.hourCounter.ToString("00") + ":" + LC.weather.minuteCounter.ToString("00");
        // monthCounter is 1-based, so month 3 reads MonthNames[2]; its first three letters are
        // joined to the day, e.g. MonthNames[2] and day 14 give those letters and " 14".
        header_day_text.text = LC.weather.MonthNames[LC.weather.monthCounter - 1].Substring(0, 3) + " " + LC.weather.dayCounter;
        // Only row 0 of the returned grid is read; its first two entries become the two header
        // icons.
        int[,] weather_today = LC.weather.UWF.GetWeatherThree();
        header_weather_icon_1.sprite = GetWeatherSprite(weather_today[0, 0]);
        header_weather_icon_2.sprite = GetWeatherSprite(weather_today[0, 1]);
        if (driving)
        {
            // Percent of the tank, e.g. 30 of 120 gives "25%".
            header_fuel_text.text = ((100f * vehicle.fuel_level) / vehicle.max_fuel_level).ToString("0") + "%";
            // Speed magnitude is scaled by 2.237 for the MPH label, so a velMag of 10 or -10 shows
            // "22 MPH".
            header_speed_text.text = (Mathf.Abs(vehicle.VP.velMag) * 2.237f).ToString("0") + " MPH";
            int storage = 0, max_storage = 0;
            float moisture = 0f;
            FieldController.CropType crop = FieldController.CropType.none;
            // The vehicle's own storage wins; a connected implement's storage is shown only when
            // the vehicle has none.
            if (vehicle.max_storage > 0)
            {
                storage = vehicle.storage;
                max_storage = vehicle.max_storage;
                moisture = vehicle.moisture_level;
                crop = vehicle.crop_type;
            }
            else if (implement != null && implement.max_storage > 0)
            {
                storage = implement.storage;
                max_storage = implement.max_storage;
                moisture = implement.moisture_level;
                crop = implement.crop_type;
            }
            // Blank when neither has storage; 450 of 1000 shows "45%", and rounding turns 44.6
            // into "45".
            header_storage_text.text = max_storage > 0 ? ((100f * storage) / max_storage).ToString("0") + "%" : string.Empty;
            // Moisture at or below 0.1 leaves the label blank.
            header_moisture_text.text = moisture > 0.1f ? moisture.ToString("0") + "%" : string.Empty;
            // An empty bin keeps the default icon whatever crop type it last held.
            header_storage_icon.sprite = storage > 0 ? GetStorageSprite(crop) : default_storage_icon;
        }

        //buttons on foot
        ShowButton(buttonEnterVehicle, labelEnterVehicle, !driving && LC.nearby_vehicle != null);
        // The tow rope button ignores driving, so it shows on foot or in a vehicle whenever LC
        // offers to connect or disconnect.
        ShowButton(buttonTowRope, labelTowRope, LC.show_connect_rope || LC.show_disconnect_rope);
        ShowButton(buttonGardenHose, labelGardenHose, !driving && LC.show_hydrants);
        ShowButton(buttonChainsaw, labelChainsaw, !driving && LC.near_tree);
        ShowButton(buttonDealershipPanel, lebelDealershipPanel, LC.DLC.showDealershipButton);
        buttonEnterStand.SetActive(!driving && LC.next_to_stand);
        buttonHarvestDeer.SetActive(!driving && LC.next_to_deer);

        //buttons while driving
        ShowButton(buttonConnectImplement, labelConnectImplement, driving && vehicle.nearby_implement != null);
        // Disconnect has no label and appears if any of the rear, front or loader slots holds an
        // implement.
        buttonDisconnectImplement.SetActive(implement != null || fh_implement != null || loader_implement != null);
        ShowButton(buttonRaiseLower, labelRaiseImplement, driving && (vehicle.show_raise || (implement != null && implement.show_raise)));
        ShowButton(buttonFoldUnfold, labelFoldImplement, driving && (vehicle.show_fold || (implement != null && implement.show_fold)));
        ShowButton(buttonActivate, labelActivateImplement, driving && (vehicle.show_activate || (implement != null && implement.show_activate) || (loader_implement != null && loader_implement.show_activate) || (fh_implement != null && fh_implement.show_activate)));
        // The indicator lights when any of the three implements is active, even if the activate
        // button itself is hidden.
        buttonActivateIndicator.gameObject.SetActive((implement != null && implement.is_active) || (loader_implement != null && loader_implement.is_active) || (fh_implement != null && fh_implement.is_active));
        ShowButton(buttonMarkers, labelMarkers, implement != null && implement.show_planter_marker);
        ShowButton(buttonAuger, labelAuger, driving && vehicle.show_auger_fold);
        ShowButton(buttonLoaderGrapple, labelLoaderGrapple, (implement != null && implement.show_loader_grapple) || (loader_implement != null && loader_implement.show_loader_grapple));
        ShowButton(buttonHireWorker, labelHireWorker, driving && vehicle.show_hire_worker);
        ShowButton(buttonConnectSecondHitch, labelAttachSecondHitch, implement != null && implement.nearby_trailer != null);
        buttonDisconnectSecondHitch.SetActive(implement != null && implement.connected_trailer != null);
        ShowButton(buttonAttachTrailer, labelAttachTrailer, driving && (vehicle.show_trailer_attach || vehicle.is_attached_trailer));
        ShowButton(buttonFillPlanter, labelFillPlanter, driving && (LC.show_fill_planter || (implement != null && implement.show_planter_fill)));
        ShowButton(buttonChangeSeed, labelChangeSeed, driving && (LC.show_fill_planter || (implement != null && implement.show_planter_fill)));
        ShowButton(buttonFillFertilizer, labelFillFertilizer, driving && LC.show_fill_fertilizer);
        ShowButton(buttonRefillFuel, labelRefillFuel, driving && LC.show_fuel);
        ShowButton(buttonAttachDetachObject, labelAttachDetachObject, (implement != null && implement.show_attach_object) || (loader_implement != null && loader_implement.show_attach_object));
        // Shows that something is attached to the rear or loader implement, counted through
        // attached_PVs.
        buttonAttachedIndicator.gameObject.SetActive((implement != null && implement.attached_PVs.Count > 0) || (loader_implement != null && loader_implement.attached_PVs.Count > 0));
        ShowButton(buttonAttachDetachObjectRear, labelAttachDetachObjectRear, (implement != null && implement.show_attach_object_rear) || (loader_implement != null && loader_implement.show_attach_object_rear));
        // GPS appears only for a driven vehicle whose FC is set.
        buttonGPS.SetActive(driving && vehicle.FC != null);
        StandPanel.SetActive(!driving && LC.in_deer_stand);

        //pulling sled: its weights and the distance pulled, in feet
        bool sled = implement != null && implement.equipment_type == ImplementController.EquipmentType.pulling_sled;
        // Panel shows only for the rear implement whose equipment type is pulling_sled.
        PullingSledPanel.SetActive(sled);
        if (sled)
        {
            PullingSledWeight.text = implement.pull_weight_level.ToString();
            // Distance is multiplied by 3.2808 for the feet label, e.g. 10 becomes "33 ft".
            PullingSledDistance.text = (implement.sled_pull_distance * 3.2808f).ToString("0") + " ft";
        }

        //livestock trailer standing in a pen's load trigger
        bool show_load = false;
        // Only a rear implement with a TC can offer livestock loading.
        if (implement != null && implement.TC != null)
        {
            // HBC is checked first, then BC, then the trailer reported by LoadTriggerStay, so the
            // first match sets the area.
            if (LC.HBC.TC == implement.TC)
            {
                show_load = true;
                loading_menu_animals_area_selection = LC.HBC.show_load_trigger0 ? 0 : 1;
            }
            else if (LC.BC.TC == implement.TC)
            {
                show_load = true;
                // BC picks 5 for trigger 0, 6 for trigger 1, and 7 otherwise.
                loading_menu_animals_area_selection = LC.BC.show_load_trigger0 ? 5 : (LC.BC.show_load_trigger1 ? 6 : 7);
            }
            else if (load_trigger_TC == implement.TC)
            {
                show_load = true;
                loading_menu_animals_area_selection = load_trigger_area;
            }
        }
        // Cleared every frame, so LoadTriggerStay has to report the trailer again before each
        // Update to keep the button.
        load_trigger_TC = null;
        ShowButton(buttonLoadLivestock, labelLoadLivestock, show_load);

        //purchase marker of a field or building
        PurchaseFieldIndex = -1;
        // Fields and buildings are searched only on foot; when driving both stay -1 and the button
        // hides.
        PurchaseBuildingIndex = -1;
        float purchase_price = 0f;
        if (!driving)
        {
            // Null fields and fields without a purchase marker are skipped; if several are within
            // 3 units the last one in the array wins.
            for (int i = 0; i < LC.FieldControllers.Length; i++)
            {
                if (LC.FieldControllers[i] != null && !LC.FieldControllers[i].is_purchased && LC.FieldControllers[i].purchase_transform != null && Vector3.Distance(LC.Player.transform.position, LC.FieldControllers[i].purchase_transform.position) < 3f)
                {
                    PurchaseFieldIndex = i;
                    purchase_price = LC.FieldControllers[i].purchase_price;
                }
            }
            // Buildings are tried in the order DFC, HBC, FLC with indexes 0, 1, 2; a building
            // price replaces a field's price when both are in range.
            if (!LC.DFC.is_purchased && Vector3.Distance(LC.Player.transform.position, LC.DFC.purchase_transform.position) < 3f)
            {
                PurchaseBuildingIndex = 0;
                purchase_price = LC.DFC.purchase_price;
            }
            else if (!LC.HBC.is_purchased && Vector3.Distance(LC.Player.transform.position, LC.HBC.purchase_transform.position) < 3f)
            {
                PurchaseBuildingIndex = 1;
                purchase_price = LC.HBC.purchase_price;
            }
            else if (!LC.FLC.is_purchased && Vector3.Distance(LC.Player.transform.position, LC.FLC.purchase_transform.position) < 3f)
            {
                PurchaseBuildingIndex = 2;
                purchase_price = LC.FLC.purchase_price;
            }
        }
        // Both a field and a building index may be set at once; the button only needs one of them.
        PurchaseFieldBuildingButton.SetActive(PurchaseFieldIndex >= 0 || PurchaseBuildingIndex >= 0);
        // N0 adds group separators, e.g. 25000 gives "Purchase $25,000"; the text is still written
        // as $0 while the button is hidden.
        PurchaseFieldBuildingButtonText.text = "Purchase $" + purchase_price.ToString("N0");
    }

    //a livestock trailer in the load trigger of the dairy, a feedlot or the dealer, this frame
    public void LoadTriggerStay(TrailerController TC, int area)
    {
        // Overwrites any trailer reported earlier in the same frame, so with several calls the
        // last one is used by Update.
        load_trigger_TC = TC;
        load_trigger_area = area;
    }

    void ShowButton(GameObject button, GameObject label, bool show)
    {
        // Button and label always share the same visibility.
        button.SetActive(show);
        label.SetActive(show);
    }

    Sprite GetStorageSprite(FieldController.CropType crop)
    {
        // Maps a crop type to its header icon; corn, wheat, soybeans and barley each have their
        // own sprite.
        if (crop == FieldController.CropType.corn)
        {
            return corn_icon;
        }
        else if (crop == FieldController.CropType.wheat)
        {
            return wheat_icon;
        }
        else if (crop == FieldController.CropType.soybeans)
        {
            return soybeans_icon;
        }
        else if (crop == FieldController.CropType.barley)
        {
            return barley_icon;
        }
        else if (crop == FieldController.CropType.silage || crop == FieldController.CropType.hay)
        {
            // Silage and hay share one icon.
            return haysilage_icon;
        }
        // none and any other crop type fall back to the default icon.
        return default_storage_icon;
    }
}
