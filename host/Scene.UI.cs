// Stand-in for the game's Unity scene (not in this repository): the host builds it in code.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.CrossPlatformInput;

namespace Host
{
	// The UI under the "UI" root, and the generic pass that gives every still-unset public engine-object
	// field of the scene's components a fresh object named after the field.
	public static partial class Scene
	{
		// parent: children (InterfaceController field names; a trailing * matches a prefix); first match wins
		const string Layout = @"
StartMenuPanel: SM_Main SM_Host SM_Join SM_UnlockMP SM_Status SMHostID loading_text_label
SM_Host: HostGameNameInput
SM_Join: JoinGameNameInput JoinGameIDInput
iap_panel: IAPMoneyLabel
Header: PlayerHeaderPanel VehicleHeaderPanel header_money_text header_clock_text header_day_text header_weather_icon_* HeaderTurtle HeaderRabbit HeaderTouchAction*
VehicleHeaderPanel: header_* VehicleHeaderPanelTouch*
PlayerHeaderPanel: PlayerHeaderPanelTouch*
TouchControls: MobileSteeringControls MobileWalkingControls LookTouchpad ControllerLabels TouchActionListParent
MobileSteeringControls: ThrottleSlider SteeringSlider tiltInput sliderSteering Throttle* vehicleTouchPad joystickLoader
MobileWalkingControls: joystickWalking playerTouchPad
TouchActionListParent: TouchActionListBG TouchActionList ControlList TouchActionListBottom
MessagePanel: MessagePanelText*
PurchaseFieldBuildingButton: PurchaseFieldBuildingButtonText
MultiplayerMatchDLCPanel: MultiplayerMatchDLCPanelText
PullingSledPanel: PullingSledWeight PullingSledDistance
StandPanel: ScopeImage
DLCPanel: EquipmentPanel* DLC* buttonRestorePurchases buttonDLC*
TouchActionList: button* label* lebel*
MenuPanel: Menu* map_quadrant_image MapButton* MapLabelQ* Crop*Legend MapEquipmentPanel LivestockMenuPanel settings_panel SeasonsPanel WeatherPanel ServicesPanel HelpPanel cloud_panel
map_quadrant_image: player selected_equipment_icon map_vehicles_root map_implements_root
MapEquipmentFuelLabel: MapEquipmentFuel
MapEquipmentPanel: MapEquipment*
LivestockMenuPanel: menu_animal_area_feed_text menu_animal_row_container
LivestockLoadPanel: LivestockMoneyText loading_menu_animal_capacity loading_menu_animal_row_container
settings_panel: toggle_* slider_* Settings*
MenuMarketPanel: MarketGrainPlatform*
WeatherPanel: weather_day* moisture_condition_text
ServicesPanel: CD_Hired
HelpPanel: Help*
cloud_panel: cloud_*
DealershipPanel: customizationContainer customizationPurchased EquipmentName basecostMoney totalcostMoney current_money dealershipPurchaseButton purchaseEquipmentPackButton
customizationContainer: customizationColor customizationWheels customizationLoader customizationTruck customizationTrailer customizationTracks customizationOptionsMoney
customizationWheels: customizationWheel*
customizationLoader: customizationLoader*
customizationTruck: customizationTruck*
customizationTrailer: customizationTrailer*
customizationTracks: customizationTracks*
";

		// GameObject fields start inactive except these; component fields start active except these
		static readonly HashSet<string> Shown = new HashSet<string>(("StartMenuPanel SM_Main loading_image Header PlayerHeaderPanel PlayerHeaderPanelTouchMenu " +
			"PlayerHeaderPanelTouchHome TouchControls MobileWalkingControls LookTouchpad joystickWalking sliderSteering ThrottleTurtle HeaderTurtle " +
			"menu_animal_row_container loading_menu_animal_row_container cloud_status_label cloud_restore_button cloud_backup_button " +
			"MapEquipmentDriveButton MapEquipmentFuelLabel VehicleHeaderPanelTouchMenu").Split(' '));
		/// <summary>
		/// Hidden is consulted only for names not recorded as GameObject fields (toggles, sliders,
		/// component holders and panels made only as parents), so MessagePanel is switched off here
		/// only when it was made in that way.
		/// </summary>
		static readonly HashSet<string> Hidden = new HashSet<string> { "MessagePanel" };

		// fields the scene leaves unset: the code sets them while playing, or tests them for null
		static readonly HashSet<string> Unset = new HashSet<string> { "LevelController.tp1", "LevelController.tp2", "MultiplayerController.PlayerCapsule",
			"GrainTriggers.PS", "GrainTriggers.grain_door", "AugerLineup.bin_top", "DeerStand.spawned_deer", "CropDuster.points", "UltimateRope.RopeStart",
			"FieldController.trans", "ImplementController.body_lod" };

		// game-assembly types the scene fills like engine ones (plain holders)
		static readonly HashSet<Type> Holders = new HashSet<Type> { typeof(TouchPad), typeof(ThrottleSlider), typeof(WMG_Axis_Graph) };

		/// <summary>
		/// One object per field name: fields of the same name on different components share it, and
		/// a later request adds its component to the existing object. Build clears it, and
		/// ButtonsAndStates walks it to set each object's start state.
		/// </summary>
		static readonly Dictionary<string, GameObject> madeUI = new Dictionary<string, GameObject>();
		/// <summary>
		/// True when the name was asked for as a GameObject, false when as a holder of a component.
		/// Names created only as someone's parent get no entry and count as false.
		/// </summary>
		static readonly Dictionary<string, bool> uiIsObject = new Dictionary<string, bool>();
		/// <summary>
		/// Parsed from Layout on first use and kept across Build calls, since Layout never changes.
		/// </summary>
		static List<KeyValuePair<string, Regex>> layout;

		static string ParentOf(string name)
		{
			// Only lines with a colon count: the text before it is the parent, and each word after
			// it becomes an anchored pattern in which * stands for any tail, e.g.
			// "header_weather_icon_*" becomes ^header_weather_icon_.*$.
			if (layout == null) {
				layout = new List<KeyValuePair<string, Regex>>();
				foreach (string line in Layout.Split('\n').Where(l => l.Contains(':'))) {
					string[] kv = line.Split(':');
					foreach (string c in kv[1].Split(' ', StringSplitOptions.RemoveEmptyEntries)) {
						layout.Add(new KeyValuePair<string, Regex>(kv[0].Trim(), new Regex("^" + Regex.Escape(c).Replace("\\*", ".*") + "$")));
					}
				}
			}
			// Pairs are tried in Layout's order, so "header_money_text", listed by name under
			// Header, goes there and not under VehicleHeaderPanel's "header_*".
			foreach (KeyValuePair<string, Regex> p in layout) {
				// A name matching its own line's pattern is skipped; returning itself would make
				// UIObj recurse forever, because the name is cached only after its parent exists.
				if (p.Key != name && p.Value.IsMatch(name)) {
					return p.Key;
				}
			}
			// No match: the object hangs directly under the UI root.
			return null;
		}

		// the UI object for a field name, under its panel
		static GameObject UIObj(string name)
		{
			GameObject g;
			if (madeUI.TryGetValue(name, out g)) {
				return g;
			}
			string parent = ParentOf(name);
			g = new GameObject(name);
			// The parent chain is built first. For example, MapEquipmentFuel goes under
			// MapEquipmentFuelLabel, which matches MapEquipment* and goes under MapEquipmentPanel,
			// which goes under MenuPanel, which goes under the UI root.
			g.transform.SetParent(parent != null ? UIObj(parent).transform : UI.transform, false);
			g.AddComponent<RectTransform>();
			madeUI[name] = g;
			return g;
		}

		/// <summary>
		/// Unlike UIObj, this is neither cached nor put in madeUI, so the start-state loop in
		/// ButtonsAndStates never touches it.
		/// </summary>
		static GameObject UIChild(GameObject parent, string name)
		{
			GameObject g = new GameObject(name);
			g.transform.SetParent(parent.transform, false);
			g.AddComponent<RectTransform>();
			return g;
		}

		static Button UIButton(GameObject parent, string name, Action click)
		{
			Button b = UIChild(parent, name).AddComponent<Button>();
			// The Action is wrapped in a lambda because onClick takes Unity's own delegate type.
			b.onClick.AddListener(() => click());
			return b;
		}

		// "labelEnterVehicle" -> "Enter Vehicle"
		static string Words(string name)
		{
			// Spaces replace underscores and go between a lower-case letter and an upper-case one:
			// "labelEnterVehicle" becomes "label Enter Vehicle", then the separate word "label" is
			// dropped.
			string s = Regex.Replace(name.Replace('_', ' '), "(?<=[a-z])(?=[A-Z])", " ");
			return Regex.Replace(s, "\\b([Ll]abel|lebel)\\b", "").Trim();
		}

		/// <summary>
		/// BuildUI runs before Fill, so every field set here is already non-null and Fill leaves it
		/// alone. Fill only completes what is still missing.
		/// </summary>
		static void BuildUI(InterfaceController IC)
		{
			IC.map_texture = new Texture2D(512, 512) { name = "map_texture" };
			IC.quadrant_sprites = Enumerable.Range(0, 4).Select(i => new Sprite { name = "quadrant" + i }).ToArray();
			UIChild(UIObj("map_vehicles_root"), "0");
			UIChild(UIObj("map_implements_root"), "0");
			// The tutorial panels and the dealership categories below are plain children outside
			// madeUI, so ButtonsAndStates switches them off explicitly at its end.
			IC.TutorialPanels = Enumerable.Range(0, 2).Select(i => UIChild(UI, "Tutorial" + i)).ToArray();
			IC.dealershipSelections = Enumerable.Range(0, 6).Select(i => UIChild(UIObj("DealershipPanel"), "Category" + i)).ToArray();
			// Each colour is a Toggle on "ColorN" with an Image on its own "SwatchN" child. The
			// array holds the Images, and DealershipToggles climbs to each Image's parent to find
			// its Toggle.
			IC.customizationColorToggles = Enumerable.Range(0, 4).Select(i => {
				GameObject t = UIChild(UIObj("customizationColor"), "Color" + i);
				t.AddComponent<Toggle>();
				return UIChild(t, "Swatch" + i).AddComponent<Image>();
			}).ToArray();
			// Each toggle is created, stored in its field and put into one ToggleGroup in a single
			// call, so at most one quality, resolution or steering choice is on.
			Group(UIObj("settings_panel"), "QualityGroup", IC.toggle_lowGFX = UIToggle("toggle_lowGFX"), IC.toggle_mediumGFX = UIToggle("toggle_mediumGFX"), IC.toggle_highGFX = UIToggle("toggle_highGFX"));
			Group(UIObj("settings_panel"), "ResolutionGroup", IC.toggle_lowRES = UIToggle("toggle_lowRES"), IC.toggle_mediumRES = UIToggle("toggle_mediumRES"), IC.toggle_highRES = UIToggle("toggle_highRES"));
			Group(UIObj("settings_panel"), "SteeringGroup", IC.toggle_tiltSteering = UIToggle("toggle_tiltSteering"), IC.toggle_SliderSteering = UIToggle("toggle_SliderSteering"));
			IC.slider_daySpeed = UISlider("slider_daySpeed", 1, 10, 1);
			IC.slider_cropSpeed = UISlider("slider_cropSpeed", 1, 3, 2);
			IC.slider_animal_Speed = UISlider("slider_animal_Speed", 1, 3, 2);
			IC.slider_touchSensitivity = UISlider("slider_touchSensitivity", 0.2f, 3, 1);
			// The arguments are min, max and start value: the throttle starts at 0.35 of its 0 to
			// 1 range.
			IC.ThrottleSlider = UISlider("ThrottleSlider", 0, 1, 0.35f);
			IC.SteeringSlider = UISlider("SteeringSlider", 0, 1, 0.5f);
			// The listeners are added after the start values are set, so setting those values
			// calls neither handler.
			IC.ThrottleSlider.onValueChanged.AddListener(IC.UpdateThrottle);
			IC.SteeringSlider.onValueChanged.AddListener(IC.UpdateSteering);

			// market graph: the series are the graph's children
			GameObject graph = UIChild(UIObj("MenuMarketPanel"), "MarketGraph");
			WMG_Axis_Graph g = graph.AddComponent<WMG_Axis_Graph>();
			foreach (string s in new[] { "corn_series", "soybeans_series", "wheat_series", "barley_series", "feed_series", "beef_series", "pigs_series", "milk_series" }) {
				WMG_Series series = UIChild(graph, s).AddComponent<WMG_Series>();
				series.theGraph = g;
				// Each series is stored by reflection, so InterfaceController must have a public
				// field named exactly like each string.
				typeof(InterfaceController).GetField(s).SetValue(IC, series);
			}

			// the row templates of the livestock lists are prefabs; their texts are filled before each copy
			GameObject row = new GameObject("menu_animal_row");
			IC.menu_animal_row = row;
			IC.menu_animal_row_header_text = RowText(row, "menu_animal_row_header_text");
			IC.menu_animal_row_age_text = RowText(row, "menu_animal_row_age_text");
			IC.menu_animal_row_health_text = RowText(row, "menu_animal_row_health_text");
			IC.menu_animal_row_value_text = RowText(row, "menu_animal_row_value_text");
			IC.menu_animal_row_hunger_text = RowText(row, "menu_animal_row_hunger_text");
			IC.menu_animal_pic_icon = UIChild(row, "menu_animal_pic_icon").AddComponent<Image>();
			IC.menu_animal_value_icon = UIChild(row, "menu_animal_value_icon").AddComponent<Image>();
			Engine.RegisterPrefab("UI/menu_animal_row", row);
			row = new GameObject("loading_menu_animal_row");
			IC.loading_menu_animal_row = row;
			IC.loading_menu_animal_row_header_text = RowText(row, "loading_menu_animal_row_header_text");
			IC.loading_menu_animal_row_age_text = RowText(row, "loading_menu_animal_row_age_text");
			IC.loading_menu_animal_row_health_text = RowText(row, "loading_menu_animal_row_health_text");
			IC.loading_menu_animal_row_value_text = RowText(row, "loading_menu_animal_row_value_text");
			IC.loading_menu_animal_pic_icon = UIChild(row, "loading_menu_animal_pic_icon").AddComponent<Image>();
			IC.loading_menu_animal_value_icon = UIChild(row, "loading_menu_animal_value_icon").AddComponent<Image>();
			// The load button is set here, so Fill will not replace it. It gets a Button and a
			// Text child called "Label".
			IC.loading_menu_animal_loadbutton = UIChild(row, "loading_menu_animal_loadbutton");
			IC.loading_menu_animal_loadbutton.AddComponent<Button>();
			RowText(IC.loading_menu_animal_loadbutton, "Label");
			Engine.RegisterPrefab("UI/loading_menu_animal_row", row);
		}

		static Text RowText(GameObject row, string name)
		{
			return UIChild(row, name).AddComponent<Text>();
		}

		static Toggle UIToggle(string name)
		{
			// The false mark makes the toggle start active unless its name is in Hidden.
			uiIsObject[name] = false;
			return UIObj(name).AddComponent<Toggle>();
		}

		static void Group(GameObject parent, string name, params Toggle[] toggles)
		{
			ToggleGroup group = UIChild(parent, name).AddComponent<ToggleGroup>();
			foreach (Toggle t in toggles) {
				t.group = group;
			}
		}

		static Slider UISlider(string name, float min, float max, float value)
		{
			uiIsObject[name] = false;
			// min and max are set before value because the Slider clamps value to its range, which
			// defaults to 0 to 1. Setting cropSpeed's 2 first would leave it at 1.
			Slider s = UIObj(name).AddComponent<Slider>();
			s.minValue = min;
			s.maxValue = max;
			s.value = value;
			return s;
		}

		// The generic pass: unset public engine-object fields get a fresh object named after the field
		// (under the UI root, or its panel); unset arrays become empty, as Unity serializes them.
		// The engine's own components keep their optional references unset.
		static void Fill(List<Component> components)
		{
			// The queue starts with every scene component. Components made for fields are queued
			// too, so their own public fields go through the same pass.
			Queue<Component> queue = new Queue<Component>(components);
			while (queue.Count > 0) {
				Component c = queue.Dequeue();
				foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance)) {
					Type t = f.FieldType;
					// Skipped: readonly and [NonSerialized] fields, fields declared in the engine
					// assembly, and those in Unset. Unset is keyed by the declaring type, so an
					// inherited field is listed under its base class's name.
					if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute)) || f.DeclaringType.Assembly == typeof(GameObject).Assembly || Unset.Contains(f.DeclaringType.Name + "." + f.Name)) {
						continue;
					}
					// Only one-dimensional null arrays become zero-length ones. Arrays the scene
					// already set, like the sixteen FieldControllers, stay as they are.
					if (t.IsArray && t.GetArrayRank() == 1 && f.GetValue(c) == null) {
						f.SetValue(c, Array.CreateInstance(t.GetElementType(), 0));
						continue;
					}
					// The cast makes the test use UnityEngine.Object's overloaded == instead of a
					// plain reference check.
					if (!typeof(UnityEngine.Object).IsAssignableFrom(t) || (UnityEngine.Object)f.GetValue(c) != null) {
						continue;
					}
					// Besides engine types, only the Holders types are made. A field typed as
					// another game component stays null unless the scene set it.
					if (t.Assembly != typeof(GameObject).Assembly && !Holders.Contains(t)) {
						continue;
					}
					UnityEngine.Object made = Make(f.Name, t);
					if (made != null) {
						f.SetValue(c, made);
					}
					// Components already in the starting list are not queued again. A newly made
					// one is, so its own fields get filled.
					if (made is Component && !components.Contains((Component)made)) {
						queue.Enqueue((Component)made);
					}
				}
			}
		}

		static UnityEngine.Object Make(string name, Type t)
		{
			// A GameObject request always marks the name true, even after a component request
			// marked it false. A "button…" name gets a Button; otherwise a name containing label
			// or lebel gets a Text showing Words(name).
			if (t == typeof(GameObject)) {
				uiIsObject[name] = true;
				GameObject g = UIObj(name);
				if (name.StartsWith("button") && g.GetComponent<Button>() == null) {
					g.AddComponent<Button>();
				} else if (Regex.IsMatch(name, "[Ll]abel|lebel") && g.GetComponent<Text>() == null) {
					g.AddComponent<Text>().text = Words(name);
				}
				return g;
			}
			if (typeof(Component).IsAssignableFrom(t)) {
				// A component request marks the name false only if nothing marked it before, so a
				// name once wanted as a GameObject keeps counting as one.
				if (!uiIsObject.ContainsKey(name)) {
					uiIsObject[name] = false;
				}
				GameObject g = UIObj(name);
				// A Transform field gets the object's own transform. Otherwise an existing
				// component of that type is reused, so same-named fields of one type share it.
				return t == typeof(Transform) ? g.transform : (g.GetComponent(t) ?? g.AddComponent(t));
			}
			if (t == typeof(Material)) {
				return Mat(name);
			}
			if (t == typeof(Texture2D) || t == typeof(Texture)) {
				return new Texture2D(2, 2) { name = name };
			}
			// Any other engine type with a parameterless constructor is instantiated and named
			// after the field. Without one, Make returns null and the field stays unset.
			if (t.GetConstructor(Type.EmptyTypes) != null) {
				UnityEngine.Object o = (UnityEngine.Object)Activator.CreateInstance(t);
				o.name = name;
				return o;
			}
			return null;
		}

		// toggles the scene wires to a handler, by the tap they stand for: "Type.Method" takes the toggle's value, "Type.Method arg" is the one turned on
		public static readonly Dictionary<string, Toggle> Toggles = new Dictionary<string, Toggle>();

		static void Wire(string tap, Toggle t, Action<bool> call)
		{
			// The lambda adapts Action<bool> to the toggle's event type. A later Wire with the
			// same tap replaces the map entry but keeps the earlier listener.
			t.onValueChanged.AddListener(b => call(b));
			Toggles[tap] = t;
		}

		// the dealership's option toggles call its Set handlers; the wheels and the colours are one group each
		static void DealershipToggles(InterfaceController IC)
		{
			// Only this method clears the map, and it runs before SettingsToggles, so both sets of
			// toggles end up in it.
			Toggles.Clear();
			Wire("InterfaceController.DealershipSetLoader", IC.customizationLoaderToggle, IC.DealershipSetLoader);
			Wire("InterfaceController.DealershipSetTruck", IC.customizationTruckBoxToggle, IC.DealershipSetTruck);
			Wire("InterfaceController.DealershipSetTrailer", IC.customizationTrailerToggle, IC.DealershipSetTrailer);
			Wire("InterfaceController.DealershipSetTracks", IC.customizationTracksToggle, IC.DealershipSetTracks);
			// Fill made these fields. The customizationWheel* pattern puts them under
			// customizationWheels, so they share that panel's group.
			Toggle[] wheels = { IC.customizationWheelSingleToggle, IC.customizationWheelNarrowToggle, IC.customizationWheelDualToggle };
			Toggle[] colors = IC.customizationColorToggles.Select(i => i.transform.parent.GetComponent<Toggle>()).ToArray();
			Group(IC.customizationWheels, "WheelsGroup", wheels);
			Group(IC.customizationColor, "ColorsGroup", colors);
			for (int i = 0; i < wheels.Length; i++) {
				// Each lambda captures its own copy of the index. Capturing i itself would give
				// every handler the loop's final value.
				int w = i;
				// The bool is ignored, so the handler runs with this toggle's index on every
				// change, whether the toggle turns off or on.
				Wire("InterfaceController.DealershipSetWheels " + w, wheels[w], b => IC.DealershipSetWheels(w));
			}
			for (int i = 0; i < colors.Length; i++) {
				int c = i;
				Wire("InterfaceController.DealershipSetColor " + c, colors[c], b => IC.DealershipSetColor(c));
			}
		}

		// the settings panel's toggles: one per quality, resolution and steering choice, and easy mud
		static void SettingsToggles(InterfaceController IC)
		{
			Toggle[][] groups = { new[] { IC.toggle_lowGFX, IC.toggle_mediumGFX, IC.toggle_highGFX }, new[] { IC.toggle_lowRES, IC.toggle_mediumRES, IC.toggle_highRES } };
			for (int i = 0; i < 3; i++) {
				int n = i;
				Wire("InterfaceController.SetGraphicsQuality " + n, groups[0][n], b => IC.SetGraphicsQuality(n));
				Wire("InterfaceController.SetResolution " + n, groups[1][n], b => IC.SetResolution(n));
			}
			// Steering method numbers 1 and 2 make up part of the tap keys.
			Wire("InterfaceController.SetSteeringMethod 1", IC.toggle_tiltSteering, b => IC.SetSteeringMethod(1));
			Wire("InterfaceController.SetSteeringMethod 2", IC.toggle_SliderSteering, b => IC.SetSteeringMethod(2));
			// Unlike the grouped toggles, easy mud passes its on/off value straight to the
			// handler. Fill made this toggle, and "toggle_*" puts it under settings_panel.
			Wire("InterfaceController.SetEasyMudToggle", IC.toggle_EasyMud, IC.SetEasyMudToggle);
		}

		// the start menu's and the tractor choice's buttons, and which UI objects show at the start
		static void ButtonsAndStates(InterfaceController IC)
		{
			// This runs after Fill, which created SM_Main, SM_Host and the other panels used here
			// as parents. The buttons are plain children, so they show only when their panel is
			// active.
			UIButton(IC.SM_Main, "Single Player", IC.LoadSPGame);
			UIButton(IC.SM_Main, "Host Game", () => IC.SMControl(1));
			UIButton(IC.SM_Main, "Join Game", () => IC.SMControl(2));
			UIButton(IC.SM_Main, "Quit", IC.CloseGame);
			UIButton(IC.SM_Host, "Host", IC.HostMPGame);
			UIButton(IC.SM_Host, "Back", () => IC.SMControl(0));
			UIButton(IC.SM_Join, "Join", IC.JoinMPGame);
			UIButton(IC.SM_Join, "Back", () => IC.SMControl(0));
			UIButton(IC.SM_UnlockMP, "Back", () => IC.SMControl(0));
			UIButton(IC.choose_tractor_panel, "IH 1086", () => IC.SelectStartingTractor(0));
			UIButton(IC.choose_tractor_panel, "JD 4455", () => IC.SelectStartingTractor(1));
			UIButton(IC.choose_tractor_panel, "Ford 8630", () => IC.SelectStartingTractor(2));
			DealershipToggles(IC);
			SettingsToggles(IC);
			// Objects made as GameObject fields start inactive unless listed in Shown, e.g.
			// SM_Host is off and SM_Main on. All other objects in madeUI start active unless
			// listed in Hidden. A missing entry reads as false.
			foreach (KeyValuePair<string, GameObject> kv in madeUI) {
				bool obj;
				uiIsObject.TryGetValue(kv.Key, out obj);
				kv.Value.SetActive(obj ? Shown.Contains(kv.Key) : !Hidden.Contains(kv.Key));
			}
			foreach (GameObject g in IC.TutorialPanels.Concat(IC.dealershipSelections)) {
				g.SetActive(false);
			}
		}
	}
}
