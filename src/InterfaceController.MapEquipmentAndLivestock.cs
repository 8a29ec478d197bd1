/*
 * Fills the map's equipment info panel and the livestock management panel of the partial
 * InterfaceController. MapEquipmentViewType picks vehicles (0) or implements (1) from LC, and
 * MapEquipmentSelectedIndex is clamped into that list's range before each use.
 * GenerateMapEquipmentSelection writes the labels, then calls EquipmentQuadrant so that
 * selected_equipment_quadrant decides whether the highlight marker shows on the current map
 * quadrant. Tow-home and ResetEquipmentHome detach a machine from workers, implements, trailers
 * and ropes, then teleport it to the first free slot FindHomeLotSpace returns.
 * GenerateMenuAnimalRows destroys the old rows, builds a sorted animal list for the chosen area,
 * and clones the row template once per animal after writing that animal's values.
 */
using UnityEngine;
using System.Linq;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections.Generic;

public partial class InterfaceController : MonoBehaviour
{
    public void GenerateMapEquipmentSelection()
    {
        // View type 0 shows vehicles and 1 shows implements; any other value leaves the panel as
        // it was.
        if (MapEquipmentViewType == 0)
        {
            // With no vehicles, every label is blanked and the method returns before LC.Vehicles
            // is indexed.
            if (LC.Vehicles.Count <= 0)
            {
                MapEquipmentIcon.sprite = null;
                MapEquipmentDriveButton.SetActive(false);
                MapEquipmentName.text = "No Vehicles";
                MapEquipmentHours.text = string.Empty;
                MapEquipmentHealth.text = string.Empty;
                MapEquipmentSellPrice.text = string.Empty;
                MapEquipmentMoisture.text = string.Empty;
                MapEquipmentStorage.text = string.Empty;
                MapEquipmentFuelLabel.SetActive(false);
                MapEquipmentStorageIcon.sprite = default_storage_icon;
                return;
            }
            MapEquipmentDriveButton.SetActive(true);
            // Clamping keeps the index valid after the list shrinks: index 5 with 3 vehicles
            // becomes 2. The clamped value is stored back, so later calls use it too.
            MapEquipmentSelectedIndex = Mathf.Clamp(MapEquipmentSelectedIndex, 0, LC.Vehicles.Count - 1);
            var selected_vehicle = LC.Vehicles[MapEquipmentSelectedIndex];
            MapEquipmentName.text = selected_vehicle.EO.EquipmentName;
            if (selected_vehicle.EO.sprite != null)
            {
                MapEquipmentIcon.sprite = selected_vehicle.EO.sprite;
            }
            else
            {
                MapEquipmentIcon.sprite = null;
            }
            MapEquipmentFuelLabel.SetActive(true);
            // Fuel as a whole percentage: 30 of 120 gives "25%".
            MapEquipmentFuel.text = (((100f * selected_vehicle.fuel_level) / selected_vehicle.max_fuel_level).ToString("0") + "%");
            // Moisture is shown as the raw value with a percent sign, not multiplied by 100. At
            // 0.1 or below the label stays empty.
            if (selected_vehicle.moisture_level > 0.1f)
            {
                MapEquipmentMoisture.text = selected_vehicle.moisture_level.ToString("0") + "%";
            }
            else
            {
                MapEquipmentMoisture.text = string.Empty;
            }
            // Storage is shown only when there is capacity, which also keeps zero out of the
            // divisor: 1500 of 6000 gives "25%".
            if (selected_vehicle.max_storage > 0)
            {
                MapEquipmentStorage.text = (((100f * selected_vehicle.storage) / selected_vehicle.max_storage).ToString("0") + "%");
            }
            else
            {
                MapEquipmentStorage.text = string.Empty;
            }
            // Age is kept in seconds and shown in hours with one decimal: 5400 gives "1.5h".
            MapEquipmentHours.text = ((selected_vehicle.age / 3600f).ToString("0.0") + "h");
            // Health here is a 0 to 1 fraction: 0.87 gives "87%".
            MapEquipmentHealth.text = ((100f * selected_vehicle.health).ToString("0") + "%");
            // "N0" adds group separators and drops decimals, following the current culture.
            MapEquipmentSellPrice.text = "$" + VehicleSellPrice(selected_vehicle).ToString("N0");
            // The crop icon is picked only while something is stored. Silage and hay share one
            // icon, and any other crop falls back to the default icon.
            if (selected_vehicle.storage > 0)
            {
                if (selected_vehicle.crop_type == FieldController.CropType.corn)
                {
                    MapEquipmentStorageIcon.sprite = corn_icon;
                }
                else if (selected_vehicle.crop_type == FieldController.CropType.wheat)
                {
                    MapEquipmentStorageIcon.sprite = wheat_icon;
                }
                else if (selected_vehicle.crop_type == FieldController.CropType.soybeans)
                {
                    MapEquipmentStorageIcon.sprite = soybeans_icon;
                }
                else if (selected_vehicle.crop_type == FieldController.CropType.barley)
                {
                    MapEquipmentStorageIcon.sprite = barley_icon;
                }
                else if (selected_vehicle.crop_type == FieldController.CropType.silage || selected_vehicle.crop_type == FieldController.CropType.hay)
                {
                    MapEquipmentStorageIcon.sprite = haysilage_icon;
                }
                else
                {
                    MapEquipmentStorageIcon.sprite = default_storage_icon;
                }
            }
            else
            {
                MapEquipmentStorageIcon.sprite = default_storage_icon;
            }
            // Called for its side effect of setting selected_equipment_quadrant. The returned
            // position is not used here.
            EquipmentQuadrant();
            // The marker copies the position of the map icon with the same index. This relies on
            // map_vehicles_root having its children in the same order as LC.Vehicles.
            if (map_quadrant == selected_equipment_quadrant)
            {
                selected_equipment_icon.gameObject.SetActive(true);
                selected_equipment_icon.anchoredPosition = map_vehicles_root.GetChild(MapEquipmentSelectedIndex).GetComponent<RectTransform>().anchoredPosition;
            }
            else
            {
                selected_equipment_icon.gameObject.SetActive(false);
            }
        }
        else if (MapEquipmentViewType == 1)
        {
            // Implements cannot be driven and have no fuel, so these are hidden before the empty
            // check and stay hidden in both paths.
            MapEquipmentDriveButton.SetActive(false);
            MapEquipmentFuelLabel.SetActive(false);
            if (LC.Implements.Count <= 0)
            {
                MapEquipmentIcon.sprite = null;
                MapEquipmentName.text = "No Implements";
                MapEquipmentHours.text = string.Empty;
                MapEquipmentHealth.text = string.Empty;
                MapEquipmentSellPrice.text = string.Empty;
                MapEquipmentMoisture.text = string.Empty;
                MapEquipmentStorage.text = string.Empty;
                MapEquipmentStorageIcon.sprite = default_storage_icon;
                return;
            }
            // Same clamp as for vehicles, but against LC.Implements, since one index is shared by
            // both views.
            MapEquipmentSelectedIndex = Mathf.Clamp(MapEquipmentSelectedIndex, 0, LC.Implements.Count - 1);
            var selected_implement = LC.Implements[MapEquipmentSelectedIndex];
            MapEquipmentName.text = selected_implement.EO.EquipmentName;
            if (selected_implement.EO.sprite != null)
            {
                MapEquipmentIcon.sprite = selected_implement.EO.sprite;
            }
            else
            {
                MapEquipmentIcon.sprite = null;
            }
            if (selected_implement.moisture_level > 0.1f)
            {
                MapEquipmentMoisture.text = selected_implement.moisture_level.ToString("0") + "%";
            }
            else
            {
                MapEquipmentMoisture.text = string.Empty;
            }
            if (selected_implement.max_storage > 0)
            {
                MapEquipmentStorage.text = (((100f * selected_implement.storage) / selected_implement.max_storage).ToString("0") + "%");
            }
            else
            {
                MapEquipmentStorage.text = string.Empty;
            }
            MapEquipmentHours.text = ((selected_implement.age / 3600f).ToString("0.0") + "h");
            MapEquipmentHealth.text = ((100f * selected_implement.health).ToString("0") + "%");
            // Price comes from ImplementSellPrice instead of VehicleSellPrice. Otherwise the
            // labels follow the vehicle branch.
            MapEquipmentSellPrice.text = "$" + ImplementSellPrice(selected_implement).ToString("N0");
            if (selected_implement.storage > 0)
            {
                if (selected_implement.crop_type == FieldController.CropType.corn)
                {
                    MapEquipmentStorageIcon.sprite = corn_icon;
                }
                else if (selected_implement.crop_type == FieldController.CropType.wheat)
                {
                    MapEquipmentStorageIcon.sprite = wheat_icon;
                }
                else if (selected_implement.crop_type == FieldController.CropType.soybeans)
                {
                    MapEquipmentStorageIcon.sprite = soybeans_icon;
                }
                else if (selected_implement.crop_type == FieldController.CropType.barley)
                {
                    MapEquipmentStorageIcon.sprite = barley_icon;
                }
                else if (selected_implement.crop_type == FieldController.CropType.silage || selected_implement.crop_type == FieldController.CropType.hay)
                {
                    MapEquipmentStorageIcon.sprite = haysilage_icon;
                }
                else
                {
                    MapEquipmentStorageIcon.sprite = default_storage_icon;
                }
            }
            else
            {
                MapEquipmentStorageIcon.sprite = default_storage_icon;
            }
            EquipmentQuadrant();
            // Same marker rule as for vehicles, with map_implements_root's children expected in
            // LC.Implements order.
            if (map_quadrant == selected_equipment_quadrant)
            {
                selected_equipment_icon.gameObject.SetActive(true);
                selected_equipment_icon.anchoredPosition = map_implements_root.GetChild(MapEquipmentSelectedIndex).GetComponent<RectTransform>().anchoredPosition;
            }
            else
            {
                selected_equipment_icon.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Splits the world into four 512 by 512 quadrants on x and z and stores which one holds the
    /// selected machine. It returns the position local to that quadrant, shifted by 6 on both axes.
    /// The Vector2 result converts to a Vector3 with x, z in the first two slots and 0 last.
    /// Example: a machine at (700, 10, 300) gives quadrant 1 and returns (182, 294, 0).
    /// </summary>
    public Vector3 EquipmentQuadrant()
    {
        var map_pos = Vector3.zero;
        if (MapEquipmentViewType == 0)
        {
            // An empty list returns zero without touching selected_equipment_quadrant, so it keeps
            // its last value.
            if (LC.Vehicles.Count <= 0)
            {
                return Vector3.zero;
            }
            MapEquipmentSelectedIndex = Mathf.Clamp(MapEquipmentSelectedIndex, 0, LC.Vehicles.Count - 1);
            map_pos = LC.Vehicles[MapEquipmentSelectedIndex].transform.position;
        }
        else if (MapEquipmentViewType == 1)
        {
            if (LC.Implements.Count <= 0)
            {
                return Vector3.zero;
            }
            MapEquipmentSelectedIndex = Mathf.Clamp(MapEquipmentSelectedIndex, 0, LC.Implements.Count - 1);
            map_pos = LC.Implements[MapEquipmentSelectedIndex].transform.position;
        }
        // Each comparison is strict, so a coordinate of exactly 512 matches no branch.
        // selected_equipment_quadrant then keeps its old value and no offset is subtracted. A view
        // type other than 0 or 1 leaves map_pos at zero, giving quadrant 0.
        if (map_pos.x < 512f && map_pos.z < 512f)
        {
            selected_equipment_quadrant = 0;
        }
        else if(map_pos.x > 512f && map_pos.z < 512f)
        {
            selected_equipment_quadrant = 1;
            map_pos -= new Vector3(512f, 0f, 0f);
        }
        else if(map_pos.x < 512f && map_pos.z > 512f)
        {
            selected_equipment_quadrant = 2;
            map_pos -= new Vector3(0f, 0f, 512f);
        }
        else if(map_pos.x > 512f && map_pos.z > 512f)
        {
            selected_equipment_quadrant = 3;
            map_pos -= new Vector3(512f, 0f, 512f);
        }
        return new Vector2(map_pos.x - 6f, map_pos.z - 6f);
    }

    /// <summary>
    /// Moves the selected machine to a free home lot for a fee of 250. In multiplayer only the
    /// master client may do this.
    /// </summary>
    public void ButtonEquipmentTowHome()
    {
        if (LC.playing_multiplayer && !PhotonNetwork.isMasterClient)
        {
            return;
        }
        // The free lot is found before any money is taken, so a full lot costs nothing.
        var spawn_location = FindHomeLotSpace();
        if (spawn_location == null)
        {
            return;
        }
        if (MapEquipmentViewType == 0 && LC.Vehicles.Count == 0)
        {
            return;
        }
        if (MapEquipmentViewType == 1 && LC.Implements.Count == 0)
        {
            return;
        }
        // Everything below runs only when SubtractMoney returns true.
        if (LC.SubtractMoney(250f))
        {
            if (MapEquipmentViewType == 0)
            {
                MapEquipmentSelectedIndex = Mathf.Clamp(MapEquipmentSelectedIndex, 0, LC.Vehicles.Count - 1);
                var selectedVehicle = LC.Vehicles[MapEquipmentSelectedIndex];
                // The hired worker is dismissed first, then implements, trailer and tow rope are
                // released, so nothing stays linked to the vehicle across the teleport.
                if (selectedVehicle.hired_worker)
                {
                    selectedVehicle.DismissWorker();
                }
                selectedVehicle.DisconnectImplement(false);
                selectedVehicle.DisconnectImplement(false);
                if (selectedVehicle.is_attached_trailer)
                {
                    selectedVehicle.AttachDetachToTrailer();
                }
                if (selectedVehicle.is_towed)
                {
                    LC.DisconnectRope();
                }
                // Wheels are enabled before the move so that WheelsTeleport acts on active wheels.
                selectedVehicle.VP.EnableWheels();
                var vehicle_rb = selectedVehicle.GetComponent<Rigidbody>();
                // Velocities are cleared both before and after the move, so the machine arrives at
                // rest.
                vehicle_rb.velocity = Vector3.zero;
                vehicle_rb.angularVelocity = Vector3.zero;
                // The lot point is raised by the equipment's vertical_offset so the body is placed
                // above the slot.
                selectedVehicle.transform.position = spawn_location.position + Vector3.up * selectedVehicle.EO.vertical_offset;
                selectedVehicle.transform.rotation = spawn_location.rotation;
                // VP.norm is moved to the new position before WheelsTeleport, together with the
                // vehicle.
                selectedVehicle.VP.norm.transform.position = selectedVehicle.transform.position;
                vehicle_rb.velocity = Vector3.zero;
                vehicle_rb.angularVelocity = Vector3.zero;
                selectedVehicle.VP.WheelsTeleport();
            }
            else if (MapEquipmentViewType == 1)
            {
                MapEquipmentSelectedIndex = Mathf.Clamp(MapEquipmentSelectedIndex, 0, LC.Implements.Count - 1);
                var selectedImplement = LC.Implements[MapEquipmentSelectedIndex];
                // Implements whose EquipmentTag is null or shorter than two characters are not
                // moved. The 250 already charged is refunded with AddMoney.
                if (selectedImplement.EO.EquipmentTag == null || (selectedImplement.EO.EquipmentTag != null && selectedImplement.EO.EquipmentTag.Length < 2))
                {
                    LC.AddMoney(250f);
                    return;
                }
                // A connected tractor has its worker dismissed and the implement released before
                // the implement moves.
                if (selectedImplement.connected_vehicle != null)
                {
                    if (selectedImplement.connected_vehicle.hired_worker)
                    {
                        selectedImplement.connected_vehicle.DismissWorker();
                    }
                    selectedImplement.connected_vehicle.DisconnectImplement(false);
                }
                // A second implement also breaks its link to the trailer it is attached to, and
                // then drops its own trailer link.
                if (selectedImplement.is_second_implement && selectedImplement.connected_trailer != null)
                {
                    selectedImplement.connected_trailer.DisconnectTrailer();
                }
                selectedImplement.DisconnectTrailer();
                var implement_rb = selectedImplement.GetComponent<Rigidbody>();
                implement_rb.velocity = Vector3.zero;
                implement_rb.angularVelocity = Vector3.zero;
                selectedImplement.transform.position = spawn_location.position + Vector3.up * selectedImplement.EO.vertical_offset;
                selectedImplement.transform.rotation = spawn_location.rotation;
                implement_rb.velocity = Vector3.zero;
                implement_rb.angularVelocity = Vector3.zero;
                // Implements may lack VP, so the wheel steps run only when it exists.
                if (selectedImplement.VP != null)
                {
                    selectedImplement.VP.EnableWheels();
                    selectedImplement.VP.norm.transform.position = selectedImplement.transform.position;
                    selectedImplement.VP.WheelsTeleport();
                }
            }
            // The map switches to the quadrant where the machine now sits, so the marker shows it
            // at its new place.
            EquipmentQuadrant();
            map_quadrant = selected_equipment_quadrant;
        }
    }

    /// <summary>
    /// Does the same relocation as the tow button but charges nothing and skips the master-client
    /// check. If both arguments are set, only vc is moved.
    /// </summary>
    public void ResetEquipmentHome(VehicleController vc, ImplementController ic)
    {
        // With no free lot, neither argument is changed.
        var spawn_location = FindHomeLotSpace();
        if (spawn_location == null)
        {
            return;
        }
        if (vc != null)
        {
            if (vc.hired_worker)
            {
                vc.DismissWorker();
            }
            vc.DisconnectImplement(false);
            vc.DisconnectImplement(false);
            if (vc.is_attached_trailer)
            {
                vc.AttachDetachToTrailer();
            }
            if (vc.is_towed)
            {
                LC.DisconnectRope();
            }
            vc.VP.EnableWheels();
            var vehicle_rb = vc.GetComponent<Rigidbody>();
            vehicle_rb.velocity = Vector3.zero;
            vehicle_rb.angularVelocity = Vector3.zero;
            vc.transform.position = spawn_location.position + Vector3.up * vc.EO.vertical_offset;
            vc.transform.rotation = spawn_location.rotation;
            vc.VP.norm.transform.position = vc.transform.position;
            vehicle_rb.velocity = Vector3.zero;
            vehicle_rb.angularVelocity = Vector3.zero;
            vc.VP.WheelsTeleport();
        }
        else if (ic != null)
        {
            // Same EquipmentTag rule as the tow button. Here it simply returns, since nothing was
            // charged.
            if (ic.EO.EquipmentTag == null || (ic.EO.EquipmentTag != null && ic.EO.EquipmentTag.Length < 2))
            {
                return;
            }
            if (ic.connected_vehicle != null)
            {
                if (ic.connected_vehicle.hired_worker)
                {
                    ic.connected_vehicle.DismissWorker();
                }
                ic.connected_vehicle.DisconnectImplement(false);
            }
            if (ic.is_second_implement && ic.connected_trailer != null)
            {
                ic.connected_trailer.DisconnectTrailer();
            }
            ic.DisconnectTrailer();
            var implement_rb = ic.GetComponent<Rigidbody>();
            implement_rb.velocity = Vector3.zero;
            implement_rb.angularVelocity = Vector3.zero;
            ic.transform.position = spawn_location.position + Vector3.up * ic.EO.vertical_offset;
            ic.transform.rotation = spawn_location.rotation;
            implement_rb.velocity = Vector3.zero;
            implement_rb.angularVelocity = Vector3.zero;
            if (ic.VP != null)
            {
                ic.VP.EnableWheels();
                ic.VP.norm.transform.position = ic.transform.position;
                ic.VP.WheelsTeleport();
            }
        }
    }

    /// <summary>
    /// Returns the first slot in LC.homeLotSpaces whose box overlaps no collider on the default
    /// raycast layers, or null when every slot is taken. The box has half extents 5, 1, 5 and is
    /// centred 1.5 above the slot, so it spans 0.5 to 2.5 up and 10 by 10 across. The list order
    /// sets which slot is preferred.
    /// </summary>
    public Transform FindHomeLotSpace()
    {
        foreach (Transform lot_space in LC.homeLotSpaces)
        {
            if (!Physics.CheckBox(lot_space.position + Vector3.up * 1.5f, new Vector3(5f, 1f, 5f), Quaternion.identity))
            {
                return lot_space;
            }
        }
        return null;
    }
    /// <summary>
    /// Unlike the other methods, this does not clamp. It forwards the index to LC.MapDriveVehicle
    /// only when it already falls within LC.Vehicles.
    /// </summary>
    public void MapDriveVehicle()
    {
        if (LC.Vehicles.Count <= 0)
        {
            return;
        }
        if (MapEquipmentSelectedIndex >= 0 && MapEquipmentSelectedIndex < LC.Vehicles.Count)
        {
            LC.MapDriveVehicle(MapEquipmentSelectedIndex);
        }
    }

    /// <summary>
    /// Flips ShowHeaderTouchActions and leaves any visual update to whatever reads that flag.
    /// </summary>
    public void ToggleHeaderTouchActions()
    {
        ShowHeaderTouchActions = !ShowHeaderTouchActions;
    }
    /// <summary>
    /// Flips ShowActionListBottom in the same way.
    /// </summary>
    public void ToggleBottomTouchActions()
    {
        ShowActionListBottom = !ShowActionListBottom;
    }

    //Animals mgmt panel
    public void GenerateMenuAnimalRows()
    {
        //Clear first
        for (int i = 0; i < menu_animals_rows.Count; ++i)
        {
            // Rows from the previous build are destroyed before new ones are made, so each rebuild
            // replaces the list rather than adding to it.
            Destroy(menu_animals_rows[i]);
        }
        // The list is emptied too, so it holds no references to destroyed rows.
        menu_animals_rows.Clear();
        LivestockMoneyText.gameObject.SetActive(false);

        //Get list of animals
        var animal_list = new List<Animal>();

        //Animal Area Group
        if (menu_animals_area_selection == 0)
        {
            menu_animal_pic_icon.sprite = pig_sprite;
            // Both barn feeds are percentages of the same max_feed_level, worked out in double.
            // Manure is shown as a raw value in gallons.
            menu_animal_area_feed_text.text = "Barn 1 Feed: " + ((100d * LC.HBC.feed_level_barn0 / LC.HBC.max_feed_level).ToString("0") + "% | Barn 2 Feed: ") + ((100d * LC.HBC.feed_level_barn1 / LC.HBC.max_feed_level).ToString("0") + "% | Manure: ") + LC.HBC.manure_level.ToString("0") + " Gal.";

        }
        else if (menu_animals_area_selection == 1)
        {
            menu_animal_pic_icon.sprite = dairy_cow_sprite;
            // Barn feed is measured against the full capacity of all mounds: 1500 across 3 mounds
            // of 1000 gives "50%". Milk is milk_storage divided by 57.14 and labelled in gallons.
            menu_animal_area_feed_text.text = "Barn Feed: " + ((100f * LC.DFC.current_total_feed / (LC.DFC.max_feed_per_mound * LC.DFC.feed_mounds_storage.Length)).ToString("0") + "% | Silo: ")
                + ((100f * LC.DFC.storage_silage / LC.DFC.max_storage_silo).ToString("0") + "% | Feed Bins: ") + ((100f * LC.DFC.storage_feedbins / LC.DFC.max_storage_feedbins).ToString("0") + "% | Milk: ")
                + ((LC.DFC.milk_storage / 57.14f).ToString("0")) + " Gal.";
        }
        else if (menu_animals_area_selection == 2)
        {
            // Each lot's feed is measured against its own mound array, so the two lots can have
            // different mound counts.
            menu_animal_area_feed_text.text = "Lot 1 Feed: " + ((100f * LC.FLC.current_total_feed1 / (LC.FLC.max_feed_per_mound * LC.FLC.feed_mounds_storage1.Length)).ToString("0") + "% | Lot 2 Feed: ")
                + ((100f * LC.FLC.current_total_feed2 / (LC.FLC.max_feed_per_mound * LC.FLC.feed_mounds_storage2.Length)).ToString("0") + "% | Feed Bins: ") + ((100f * LC.FLC.storage_feedbins / LC.FLC.max_storage_feedbins).ToString("0") + "% | Manure: ")
                + (LC.FLC.manure_level.ToString("0")) + " Gal.";
        }
        else if (menu_animals_area_selection == 3)
        {
            // Each pasture's grass is divided by its own fixed capacity (15000, 7000, 21600),
            // while all feeders share max_feed_level. Areas 2 and 3 set no picture here; beef
            // animals get theirs per row below.
            menu_animal_area_feed_text.text = "P1 Grass: " + ((100f * LC.BC.pasture1_grass_amount / 15000f).ToString("0") + "% | P1 Feeder: ")
                + ((100f * LC.BC.feed_level_feeder0 / LC.BC.max_feed_level).ToString("0") + "% | P2 Grass: ") + ((100f * LC.BC.pasture2_grass_amount / 7000f).ToString("0") + "% | P2 Feeder: ")
                + ((100f * LC.BC.feed_level_feeder1 / LC.BC.max_feed_level).ToString("0") + "% | P3 Grass: ") + ((100f * LC.BC.pasture3_grass_amount / 21600f).ToString("0") + "% | P3 Feeder: ")
                + ((100f * LC.BC.feed_level_feeder2 / LC.BC.max_feed_level).ToString("0") + "%");
        }


        //Animal Sorting Group
        if (menu_animals_sort == 0)
        {
            // Sort 0 puts the oldest first, 1 the least healthy first, 2 the highest production
            // first, and 3 the hungriest first. Only hog lists are cut to 100 rows; cattle lists
            // are not capped.
            if (menu_animals_area_selection == 0)
            {
                animal_list = (LC.HBC.hogs.OrderByDescending(o => o.age).Take(100)).ToList();
            }
            else if (menu_animals_area_selection == 1)
            {
                animal_list = LC.DFC.dairy_cows.OrderByDescending(o => o.age).ToList();
            }
            else if (menu_animals_area_selection == 2)
            {
                animal_list = LC.FLC.feedlot_cows.OrderByDescending(o => o.age).ToList();
            }
            else if (menu_animals_area_selection == 3)
            {
                animal_list = LC.BC.cows.OrderByDescending(o => o.age).ToList();
            }
        }
        else if (menu_animals_sort == 1)
        {
            if (menu_animals_area_selection == 0)
            {
                animal_list = (LC.HBC.hogs.OrderBy(o => o.health).Take(100)).ToList();
            }
            else if (menu_animals_area_selection == 1)
            {
                animal_list = LC.DFC.dairy_cows.OrderBy(o => o.health).ToList();
            }
            else if (menu_animals_area_selection == 2)
            {
                animal_list = LC.FLC.feedlot_cows.OrderBy(o => o.health).ToList();
            }
            else if (menu_animals_area_selection == 3)
            {
                animal_list = LC.BC.cows.OrderBy(o => o.health).ToList();
            }
        }
        else if (menu_animals_sort == 2)
        {
            if (menu_animals_area_selection == 0)
            {
                animal_list = (LC.HBC.hogs.OrderByDescending(o => o.production).Take(100)).ToList();
            }
            else if (menu_animals_area_selection == 1)
            {
                animal_list = LC.DFC.dairy_cows.OrderByDescending(o => o.production).ToList();
            }
            else if (menu_animals_area_selection == 2)
            {
                animal_list = LC.FLC.feedlot_cows.OrderByDescending(o => o.production).ToList();
            }
            else if (menu_animals_area_selection == 3)
            {
                animal_list = LC.BC.cows.OrderByDescending(o => o.production).ToList();
            }
        }
        else if (menu_animals_sort == 3)
        {
            if (menu_animals_area_selection == 0)
            {
                animal_list = (LC.HBC.hogs.OrderByDescending(o => o.hunger).Take(100)).ToList();
            }
            else if (menu_animals_area_selection == 1)
            {
                animal_list = LC.DFC.dairy_cows.OrderByDescending(o => o.hunger).ToList();
            }
            else if (menu_animals_area_selection == 2)
            {
                animal_list = LC.FLC.feedlot_cows.OrderByDescending(o => o.hunger).ToList();
            }
            else if (menu_animals_area_selection == 3)
            {
                animal_list = LC.BC.cows.OrderByDescending(o => o.hunger).ToList();
            }
        }

        // With no animals the area summary stays updated but no rows are built.
        if (animal_list.Count == 0)
        {
            return;
        }

        //Show Animals
        for (int i = 0; i < animal_list.Count; ++i)
        {
            //Display
            menu_animal_row_header_text.text = "ID: " + animal_list[i].animal_id;
            int age_year;
            // Beef breeds get a breed picture, a weight icon, a sex tag and a location tag. Cows
            // and heifers also show pregnancy and calf age.
            if (animal_list[i].animal_type == Animal.AnimalType.beef_cow_angus || animal_list[i].animal_type == Animal.AnimalType.beef_cow_hereford)
            {
                if (animal_list[i].animal_type == Animal.AnimalType.beef_cow_angus)
                {
                    menu_animal_pic_icon.sprite = angus_sprite;
                }
                else
                {
                    menu_animal_pic_icon.sprite = hereford_sprite;
                }
                menu_animal_value_icon.sprite = weight_sprite;
                if (animal_list[i].animal_sex == Animal.AnimalSex.bull)
                {
                    menu_animal_row_header_text.text += " [Bull]";
                }
                else if (animal_list[i].animal_sex == Animal.AnimalSex.cow)
                {
                    menu_animal_row_header_text.text += " [Cow]";
                    //Pregnancy
                    if (animal_list[i].pregnancy > 0.01f)
                    {
                        // Timers are in seconds, with 86400 counted as one year, so multiplying by
                        // 12 and dividing by 86400 gives whole months: 43200 gives "6/9 Mo.".
                        menu_animal_row_header_text.text += " [Pregnant (" + Mathf.FloorToInt((animal_list[i].pregnancy * 12f) / 86400f).ToString("0") + "/9 Mo.)]";
                    }
                    //Calf Age
                    if (animal_list[i].child_age > 0.01f)
                    {
                        menu_animal_row_header_text.text += " [Calf (" + Mathf.FloorToInt((animal_list[i].child_age * 12f) / 86400f).ToString("0")
                            + " Mo.)]";
                    }
                }
                else if (animal_list[i].animal_sex == Animal.AnimalSex.heifer)
                {
                    menu_animal_row_header_text.text += " [Heifer]";
                    //Pregnancy
                    if (animal_list[i].pregnancy > 0.01f)
                    {
                        menu_animal_row_header_text.text += " [Pregnant (" + Mathf.FloorToInt((animal_list[i].pregnancy * 12f) / 86400f).ToString("0") + "/9 Mo.)]";
                    }
                    //Calf Age
                    if (animal_list[i].child_age > 0.01f)
                    {
                        menu_animal_row_header_text.text += " [Calf (" + Mathf.FloorToInt((animal_list[i].child_age * 12f) / 86400f).ToString("0")
                            + " Mo.)]";
                    }
                }
                else if (animal_list[i].animal_sex == Animal.AnimalSex.steer)
                {
                    menu_animal_row_header_text.text += " [Steer]";
                }
                //Barn or pasture number
                if (menu_animals_area_selection == 2) //feedlot
                {
                    // barn_number counts from zero and is shown from one. In the feedlot it reads
                    // as a barn, elsewhere as a pasture.
                    menu_animal_row_header_text.text += " [Barn" + (animal_list[i].barn_number + 1) + "]";
                }
                else
                {
                    menu_animal_row_header_text.text += " [Pasture" + (animal_list[i].barn_number + 1) + "]";
                }
            }
            else if (animal_list[i].animal_type == Animal.AnimalType.dairy_cow)
            {
                menu_animal_value_icon.sprite = milk_sprite;
            }
            else if (animal_list[i].animal_type == Animal.AnimalType.pig)
            {
                // Pigs get only a barn tag. Dairy cows get neither a sex nor a location tag.
                menu_animal_row_header_text.text += " [Barn" + (animal_list[i].barn_number + 1) + "]";
                menu_animal_value_icon.sprite = weight_sprite;
            }
            // Years and the leftover months share the 86400-second year: an age of 100000 gives 1
            // year and 13 - 12 = 1 month, so "1 Y 1 M".
            age_year = Mathf.FloorToInt(animal_list[i].age / 86400f);
            int age_month = Mathf.FloorToInt((animal_list[i].age * 12f) / 86400f) - age_year * 12;
            // Cleared first because the field is reused. Under 7200 seconds both parts are zero
            // and the text stays empty, and with zero years the months text starts with a space.
            menu_animal_row_age_text.text = string.Empty;
            if (age_year > 0)
            {
                menu_animal_row_age_text.text = "" + age_year + " Y";
            }
            if (age_month > 0)
            {
                menu_animal_row_age_text.text += " " + age_month + " M";
            }
            menu_animal_row_health_text.text = animal_list[i].health.ToString("0") + "%";
            // Dairy production is shown as a percentage and all other production in pounds.
            if (animal_list[i].animal_type != Animal.AnimalType.dairy_cow)
            {
                menu_animal_row_value_text.text = animal_list[i].production.ToString("0") + " lb";
            }
            else
            {
                menu_animal_row_value_text.text = animal_list[i].production.ToString("0") + "%";
            }
            menu_animal_row_hunger_text.text = animal_list[i].hunger.ToString("0") + "%";
            // Health under 80 and hunger over 80 turn red. Black is set in the other case, so a
            // red colour from the previous animal does not carry over.
            if (animal_list[i].health < 80f)
            {
                menu_animal_row_health_text.color = Color.red;
            }
            else
            {
                menu_animal_row_health_text.color = Color.black;
            }
            if (animal_list[i].hunger > 80f)
            {
                menu_animal_row_hunger_text.color = Color.red;
            }
            else
            {
                menu_animal_row_hunger_text.color = Color.black;
            }
            // The clone copies the fields as just written. SetParent with false keeps its local
            // layout values under the container, and it is activated explicitly before being
            // tracked for the next clear.
            var row = Instantiate(menu_animal_row);
            row.transform.SetParent(menu_animal_row_container.transform, false);
            row.SetActive(true);
            menu_animals_rows.Add(row);
        }
    }

    /// <summary>
    /// Stores the chosen area and rebuilds at once, keeping the current sort.
    /// </summary>
    public void MenuPanelAnimalsArea(int i)
    {
        menu_animals_area_selection = i;
        GenerateMenuAnimalRows();
    }

    /// <summary>
    /// Stores the sort mode (0 to 3, as above) and rebuilds at once for the current area.
    /// </summary>
    public void MenuPanelAnimalsSort(int i)
    {
        menu_animals_sort = i;
        GenerateMenuAnimalRows();
    }

    /// <summary>
    /// Stores the loading menu's own sort mode, kept apart from menu_animals_sort, and rebuilds
    /// through GenerateMenuAnimalRowsLoadUnload.
    /// </summary>
    public void LoadingMenuPanelAnimalsSort(int i)
    {
        loading_menu_animals_sort = i;
        GenerateMenuAnimalRowsLoadUnload();
    }
}
