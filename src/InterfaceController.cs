using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.CrossPlatformInput;
using UnityEngine.SocialPlatforms;
using System.Collections.Generic;
using Stores;

public partial class InterfaceController : MonoBehaviour
{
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

    public Dictionary<string, string> message_array_messages = new Dictionary<string, string>();
    public Dictionary<string, float> message_array_times = new Dictionary<string, float>();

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
    private int loading_menu_animals_area_selection;
    private int loading_menu_animals_sort;
    private bool loading_animals = true;

    //map
    public Image map_quadrant_image;
    public Texture2D map_texture;
    public Sprite[] quadrant_sprites;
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
        LC = GameObject.FindGameObjectWithTag("LevelController").GetComponent<LevelController>();

        //check aspect ratio for iphone x and other fancy phones
        if (((float)Screen.width / (float)Screen.height) < 1.4f) //check for taller-than-16:9 ratio
        {
            is_fourthree = true;
            MobileSteeringControls.GetComponent<RectTransform>().sizeDelta = new Vector2(((float)Screen.width / (float)Screen.height * 800f), 800);
            LookTouchpad.GetComponent<RectTransform>().sizeDelta = new Vector2(555, 300);
            Header.GetComponent<RectTransform>().anchoredPosition -= new Vector2(80, 0);
        }
        UpdateActionListPosition(is_fourthree);

        //clone map icons
        GameObject vehicle_icon = map_vehicles_root.GetChild(0).gameObject;
        GameObject implement_icon = map_implements_root.GetChild(0).gameObject;
        for (int i = 1; i < 100; i++)
        {
            GameObject clone = Instantiate(vehicle_icon);
            clone.transform.SetParent(map_vehicles_root, false);
            clone.name = i.ToString();
            clone = Instantiate(implement_icon);
            clone.transform.SetParent(map_implements_root, false);
            clone.name = i.ToString();
        }

        GenerateMenuAnimalRows();

        //apply settings
        SetDaySpeed(slider_daySpeed.value);
        SetCropSpeed(slider_cropSpeed.value);
        SetAnimalSpeed(slider_animal_Speed.value);
        SetupSteeringToggles(steeringMethod);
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
}
