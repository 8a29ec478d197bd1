/*
 * Connects the on-screen touch controls to the player and vehicle controller `LC`, and draws the
 * quadrant map in the pause menu. Throttle and steering sliders feed values into
 * `CrossPlatformInputManager` axes. Action buttons pass each press on to the current vehicle and
 * whatever it has connected: a three-point implement, a trailer behind that implement, a loader
 * implement and an `fh_connected_implement`. The world is treated as four 512-unit quadrants in a
 * 2×2 layout: index bit 0 selects the x half and bit 1 selects the z half. `UpdateMap` shows one
 * quadrant, using the shared `map_quadrant` that the arrow buttons, `ToggleMenu` and the equipment
 * selection all set. It repaints a 512×512 field texture, one pixel per world unit, and places
 * vehicle and implement icons in world units.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;
using UnityStandardAssets.CrossPlatformInput;

    public partial class InterfaceController : MonoBehaviour
    {

    /// <summary>
    /// Returns a compact label such as "8.12K" or "3.4M". The comma placed just before the decimal
    /// point in each custom format divides by 1000 once per comma. Subtracting half of the last
    /// shown digit stops the format's rounding from pushing the value up into the next bracket. For
    /// example, 9999 becomes 9994, which shows as "9.99K" rather than "10K". Values below 1000 are
    /// rounded to whole numbers.
    /// </summary>
    string FormatNumber(float n) {
    // under 1K show the number as is
    if (n < 1000f) return n.ToString("0");
    // between 1K to under 10K show with 2 decimals (e.g. 8.02K, 8.12K)
    if ( n < 10000f) return string.Format("{0:#,.##}K", (n-5f));
    // between 10K to under 100K show with 1 decimal only
    if (n < 100000f) return string.Format("{0:#,.#}K", (n-50f));
    // between 100K to under 1M show in K without any decimal
    if (n < 1000000f) return string.Format("{0:#,.}K", (n-500f));
    // The two commas scale by one million. For example, 2,345,678 minus 5000 is 2,340,678, which
    // shows as "2.34M".
    if (n < 10000000f) return string.Format("{0:#,,.##}M", (n-5000f));
    if (n < 100000000f) return string.Format("{0:#,,.#}M", (n-50000f));
    if (n < 1000000000f) return string.Format("{0:#,,.}M", (n-500000f));
    // Anything from one thousand million up uses three commas and a "B" suffix with up to two
    // decimals. There is no upper bracket beyond this.
    return string.Format("{0:#,,,.##}B", (n-5000000f));
    }

        /// <summary>
        /// Turns one throttle slider (0 to 1) into two separate axes. The middle band of the slider
        /// gives neither throttle nor brake, and the two ends map to full throttle and full brake.
        /// </summary>
        public void UpdateThrottle(float value)
        {
            // Throttle starts at a slider value of 0.35, where 0 × 1.55 = 0. It rises linearly and
            // reaches 1 at about 0.995, because 0.645 × 1.55 ≈ 1.0. The buttons use 0.35 as the
            // reset position for this reason.
            CrossPlatformInputManager.SetAxis("Throttle", Mathf.Clamp01((value - 0.35f) * 1.55f));
            // Brake is 0 from 0.25 upward and grows below that. At 0.1 it is (1 − 0.9/0.75) × −3 =
            // 0.6. At 0 it is (1 − 1.333) × −3 = 1. At the 0.35 rest value the result is −0.4,
            // which is clamped to 0.
            CrossPlatformInputManager.SetAxis("Brake", Mathf.Clamp01((1f - (1f - value) / 0.75f) * -3f));
            // Each slider change resets this shared timer back to zero.
            throttle_return_timer = 0f;
        }
        /// <summary>
        /// Centres the slider on zero. A value of 0 gives −1 (full left), 0.5 gives 0, and 1 gives
        /// +1 (full right).
        /// </summary>
        public void UpdateSteering(float value)
        {
            CrossPlatformInputManager.SetAxis("Steering", (value - 0.5f) * 2f);
        }

        /// <summary>
        /// Moves the action-button list out of the way of the steering slider when the slider is
        /// visible. The list goes further left for non-4:3 layouts and further up for 4:3. When the
        /// slider is hidden, the list sits in the corner at (−15, 15).
        /// </summary>
        public void UpdateActionListPosition(bool is_fourthree)
        {
            if (SteeringSlider.gameObject.activeSelf)
            {
                if (!is_fourthree)
                {
                    TouchActionListParent.anchoredPosition = new Vector2(-400, 15);
                    
                }
                else
                {
                    TouchActionListParent.anchoredPosition = new Vector2(-15, 130);

                }
            }
            else
            {
                TouchActionListParent.anchoredPosition = new Vector2(-15, 15);
            }
        }



        /// <summary>
        /// Entering is only allowed on foot and with a vehicle nearby. The enter button is hidden
        /// at once instead of waiting for a proximity check to hide it.
        /// </summary>
        public void ButtonEnterVehicle()
        {
            if (!LC.is_driving && LC.nearby_vehicle != null)
            {
                LC.EnterVehicleFoot();
                buttonEnterVehicle.SetActive(false);
            }
        }

        public void ButtonExitVehicle()
        {
            if (LC.is_driving)
            {
                LC.ExitVehicleFoot();
                // Slider positions are reset to their neutral values: 0.35 gives no throttle and
                // no brake, and 0.5 gives straight steering. This keeps the next vehicle from
                // starting with the previous vehicle's inputs still held.
                ThrottleSlider.value = 0.35f;
                SteeringSlider.value = 0.5f;
            }
        }

        public void ButtonChangeCamera()
        {
            if (LC.is_driving && LC.current_vehicle != null)
            {
                LC.current_vehicle.ChangeCamera();
            }
        }

        /// <summary>
        /// After switching vehicles, the sliders are reset to neutral for the same reason as when
        /// exiting.
        /// </summary>
        public void ButtonChangeVehicle()
        {
            if (LC.is_driving && LC.current_vehicle != null)
            {
                LC.SwitchVehicle();
                ThrottleSlider.value = 0.35f;
                SteeringSlider.value = 0.5f;
            }
        }

        /// <summary>
        /// This reads `LC.current_vehicle` without a driving check, so the button should only be
        /// reachable while a vehicle is current. It connects only when the main hitch is free and
        /// an implement is in range.
        /// </summary>
        public void ButtonConnectImplement()
        {
            if (LC.current_vehicle.connected_implement == null && LC.current_vehicle.nearby_implement != null)
            {
                LC.current_vehicle.ConnectImplement(LC.current_vehicle.nearby_implement, false);
            }
        }

        /// <summary>
        /// Disconnecting is attempted if any of three attachments is present: the main implement,
        /// the `fh_connected_implement`, or an implement on an attached loader.
        /// `DisconnectImplement` decides which one to release.
        /// </summary>
        public void ButtonDisconnectImplement()
        {
            if (LC.current_vehicle.connected_implement != null || LC.current_vehicle.fh_connected_implement != null || (LC.current_vehicle.loader_attached == true && LC.current_vehicle.LoaderControls.connected_implement != null))
            {
                LC.current_vehicle.DisconnectImplement(false);
            }
        }
        /// <summary>
        /// The second implement is a trailer hitched behind the main implement. Both connecting and
        /// disconnecting require the main implement to be present first.
        /// </summary>
        public void ButtonConnectSecondImplement()
        {
            if (LC.current_vehicle.connected_implement != null && LC.current_vehicle.connected_implement.nearby_trailer != null)
            {
                LC.current_vehicle.connected_implement.ConnectTrailer();
            }
        }

        public void ButtonDisconnectSecondImplement()
        {
            if (LC.current_vehicle.connected_implement != null && LC.current_vehicle.connected_implement.connected_trailer != null)
            {
                LC.current_vehicle.connected_implement.DisconnectTrailer();
            }
        }

        /// <summary>
        /// A single rope button either connects or disconnects. Connecting is checked first, so if
        /// both flags were set, only the connect action would run.
        /// </summary>
        public void ButtonTowRope()
        {
            if (LC.show_connect_rope)
            {
                LC.ConnectRope();
            }
            else if (LC.show_disconnect_rope)
            {
                LC.DisconnectRope();
            }
        }

        /// <summary>
        /// The buttons below, which are named after their purpose, are aliases for the generic
        /// action slots. Change seed, raise/lower and fill planter share slots 2 and 3. Which
        /// action actually happens depends on the vehicle, the implement and the
        /// `LC.show_fill_planter` state.
        /// </summary>
        public void ButtonChangeSeed()
        {
            ButtonAction2();
        }

        public void ButtonFillPlanter()
        {
            ButtonAction3();
        }

        public void ButtonAttachTrailer()
        {
            if (LC.current_vehicle != null)
            {
                LC.current_vehicle.AttachDetachToTrailer();
            }
        }

        public void ButtonRaiseLower()
        {
            ButtonAction2();
        }

        public void ButtonFoldUnfold()
        {
            ButtonAction1();
        }

        public void ButtonActivate()
        {
            ButtonAction3();
        }

        public void ButtonMarkers()
        {
            ButtonAction4();
        }

        public void ButtonAuger()
        {
            ButtonAction4();
        }

        public void ButtonHireWorker()
        {
            ButtonDpadDown();
        }

        public void ButtonGPS()
        {
            LC.CreateGPSLine();
        }

        public void ButtonAttachDetachObject()
        {
            ButtonAction3();
        }

        public void ButtonAttachDetachObjectRear()
        {
            ButtonAction4();
        }

        /// <summary>
        /// Opens the livestock load/unload panel and rebuilds its rows each time, so the list
        /// reflects the current animals.
        /// </summary>
        public void ButtonLoadLivestock()
        {
            LivestockLoadPanel.SetActive(true);
            GenerateMenuAnimalRowsLoadUnload();
        }

        /// <summary>
        /// Sends the press to the vehicle first and then to the main implement, so both get to
        /// react. The on-screen steering controls are hidden whenever the press happens while
        /// driving.
        /// </summary>
        public void ButtonAction1()
        {
            if (LC.is_driving)
            {
                LC.current_vehicle.Action1();
                MobileSteeringControls.SetActive(false);
            }
            if (LC.is_driving && LC.current_vehicle.connected_implement != null)
            {
                LC.current_vehicle.connected_implement.Action1();
            }
        }

        /// <summary>
        /// When the player is next to a seed/fertilizer point, the press goes only to that point,
        /// and the early return stops the vehicle and implement from acting as well. Otherwise the
        /// press goes to the vehicle and then the main implement.
        /// </summary>
        public void ButtonAction2()
        {
            if (LC.show_fill_planter)
            {
                LC.nearest_seed_fert.Action2();
                return;
            }

            if (LC.is_driving)
            {
                LC.current_vehicle.Action2();
            }
            if (LC.is_driving && LC.current_vehicle.connected_implement != null)
            {
                LC.current_vehicle.connected_implement.Action2();
            }
        }

        /// <summary>
        /// Uses the same fill-planter shortcut as slot 2. When driving, slot 3 goes further and
        /// reaches up to four receivers in order: the vehicle, the main implement, the loader's
        /// implement, and the `fh_connected_implement`.
        /// </summary>
        public void ButtonAction3()
        {
            if (LC.show_fill_planter)
            {
                LC.nearest_seed_fert.Action3();
                return;
            }

            if (LC.is_driving)
            {
                LC.current_vehicle.Action3();
            }
            if (LC.is_driving && LC.current_vehicle.connected_implement != null)
            {
                LC.current_vehicle.connected_implement.Action3();
            }
            // The loader implement is only reached when a loader is attached, because
            // `LoaderControls` is read only after the `loader_attached` check.
            if (LC.is_driving && LC.current_vehicle.loader_attached == true && LC.current_vehicle.LoaderControls.connected_implement != null)
            {
                LC.current_vehicle.LoaderControls.connected_implement.Action3();
            }
            if (LC.is_driving && LC.current_vehicle.fh_connected_implement != null)
            {
                LC.current_vehicle.fh_connected_implement.Action3();
            }
        }

        /// <summary>
        /// Slot 4 reaches the vehicle, the main implement and the loader implement, but not the
        /// `fh_connected_implement`. There is no fill-planter shortcut in this slot.
        /// </summary>
        public void ButtonAction4()
        {
            if (LC.is_driving)
            {
                LC.current_vehicle.Action4();
            }
            if (LC.is_driving && LC.current_vehicle.connected_implement != null)
            {
                LC.current_vehicle.connected_implement.Action4();
            }
            if (LC.is_driving && LC.current_vehicle.loader_attached == true && LC.current_vehicle.LoaderControls.connected_implement != null)
            {
                LC.current_vehicle.LoaderControls.connected_implement.Action4();
            }
        }


        public void ButtonDpadDown()
        {
            if (LC.is_driving)
            {
                LC.current_vehicle.ActionDpadDown();
            }
        }

        public void ButtonFillCorn()
        {
            LC.grain_platform.FillCorn();
        }

        public void ButtonFillWheat()
        {
            LC.grain_platform.FillWheat();
        }

        public void ButtonFillSoybeans()
        {
            LC.grain_platform.FillSoybeans();
        }

        public void ButtonFillBarley()
        {
            LC.grain_platform.FillBarley();
        }

        public void ButtonFillFeed()
        {
            LC.grain_platform.FillFeed();
        }

        /// <summary>
        /// The hose can only be toggled while hydrants are shown. Each press flips the active state
        /// of the hose object.
        /// </summary>
        public void ButtonGardenHose()
        {
            if (LC.show_hydrants == true)
            {
                if (LC.gardenhose.activeSelf == false)
                {
                    LC.gardenhose.SetActive(true);
                }
                else
                {
                    LC.gardenhose.SetActive(false);
                }
            }
        }

        /// <summary>
        /// This only sets a flag; other code that reads `use_chainsaw` does the cutting. It has no
        /// effect unless a tree is near.
        /// </summary>
        public void ButtonChainsaw()
        {
            if (LC.near_tree)
            {
                LC.use_chainsaw = true;
            }
        }

        /// <summary>
        /// The cost is 10 per missing unit of fuel. For example, with a maximum of 100 and a level
        /// of 40, the cost is 10 × 60 = 600. Refuelling requires the fuel prompt, driving and a
        /// current vehicle.
        /// </summary>
        public void ButtonRefillFuel()
        {
            if (LC.show_fuel && LC.is_driving && LC.current_vehicle != null)
            {
                // A non-master multiplayer client does not deduct money locally. It sends the cost
                // to the master client and fills the tank straight away.
                if (LC.playing_multiplayer && !PhotonNetwork.isMasterClient)
                {
                    // The cost is worked out before the tank is filled, because afterwards max −
                    // level would be 0.
                    LC.MC.photonView.RPC("ClientPurchaseFuelFertSeed", PhotonTargets.MasterClient, (10f * (LC.current_vehicle.max_fuel_level - LC.current_vehicle.fuel_level)));
                    LC.current_vehicle.fuel_level = LC.current_vehicle.max_fuel_level;
                }
                else
                {
                    // In single player, or on the master client, the tank fills only if
                    // `SubtractMoney` reports success. If the player cannot afford it, nothing
                    // changes.
                    if(LC.SubtractMoney(10f * (LC.current_vehicle.max_fuel_level - LC.current_vehicle.fuel_level)) == true)
                    LC.current_vehicle.fuel_level = LC.current_vehicle.max_fuel_level;
                }
                
            }
        }

        /// <summary>
        /// The price is 0.333 per missing unit of storage. For example, refilling 3000 units from
        /// empty costs 999. An anhydrous trailer behind the implement is filled in place of the
        /// implement itself. Only one of the two is ever filled per press.
        /// </summary>
        public void ButtonRefillFert()
        {
            if (LC.show_fill_fertilizer && LC.is_driving && LC.current_vehicle != null && LC.current_vehicle.connected_implement != null)
            {
                // On a non-master client, the local deduction must succeed before the cost is sent
                // to the master client and storage is filled.
                if (LC.playing_multiplayer && !PhotonNetwork.isMasterClient)
                {
                    // Trailer priority: the trailer is filled only when it is of type
                    // `anhydrous_trailer`. Any other trailer, or no trailer, falls through to
                    // filling the implement.
                    if (LC.current_vehicle.connected_implement.connected_trailer != null && LC.current_vehicle.connected_implement.connected_trailer.equipment_type == ImplementController.EquipmentType.anhydrous_trailer)
                    {
                        if (LC.SubtractMoney(0.333f * (LC.current_vehicle.connected_implement.connected_trailer.max_storage - LC.current_vehicle.connected_implement.connected_trailer.storage)) == true)
                        {
                            LC.MC.photonView.RPC("ClientPurchaseFuelFertSeed", PhotonTargets.MasterClient, (0.333f * (LC.current_vehicle.connected_implement.connected_trailer.max_storage - LC.current_vehicle.connected_implement.connected_trailer.storage)));
                            LC.current_vehicle.connected_implement.connected_trailer.storage = LC.current_vehicle.connected_implement.connected_trailer.max_storage;
                        }
                    }
                    else
                    {
                        if(LC.SubtractMoney(0.333f * (LC.current_vehicle.connected_implement.max_storage - LC.current_vehicle.connected_implement.storage))==true)
                        {
                       
                        LC.MC.photonView.RPC("ClientPurchaseFuelFertSeed", PhotonTargets.MasterClient, (0.333f * (LC.current_vehicle.connected_implement.max_storage - LC.current_vehicle.connected_implement.storage)));
                        LC.current_vehicle.connected_implement.storage = LC.current_vehicle.connected_implement.max_storage;
                        }
                    }
                }
                else
                {
                    // This is the single-player or master path, with the same trailer priority and
                    // without the RPC.
                    if (LC.current_vehicle.connected_implement.connected_trailer != null && LC.current_vehicle.connected_implement.connected_trailer.equipment_type == ImplementController.EquipmentType.anhydrous_trailer)
                    {
                        if(LC.SubtractMoney(0.333f * (LC.current_vehicle.connected_implement.connected_trailer.max_storage - LC.current_vehicle.connected_implement.connected_trailer.storage))==true)
                        LC.current_vehicle.connected_implement.connected_trailer.storage = LC.current_vehicle.connected_implement.connected_trailer.max_storage;
                    }
                    else
                    {
                        if(LC.SubtractMoney(0.333f * (LC.current_vehicle.connected_implement.max_storage - LC.current_vehicle.connected_implement.storage))==true)
                        LC.current_vehicle.connected_implement.storage = LC.current_vehicle.connected_implement.max_storage;
                    }
                }
            }
        }







        /// <summary>
        /// Each call flips high/low range. Exactly one icon pair, rabbit or turtle, is left visible
        /// in both the throttle and the header displays.
        /// </summary>
        public void ToggleRange()
        {
            LC.highrange = !LC.highrange;

            if (LC.highrange == true)
            {
                ThrottleRabbit.SetActive(true);
                HeaderRabbit.SetActive(true);
                ThrottleTurtle.SetActive(false);
                HeaderTurtle.SetActive(false);
            }
            else
            {
                ThrottleRabbit.SetActive(false);
                HeaderRabbit.SetActive(false);
                ThrottleTurtle.SetActive(true);
                HeaderTurtle.SetActive(true);
            }
        }

        /// <summary>
        /// Places the player at fixed world coordinates facing the default direction. This moves
        /// `LC.Player` only, even if the player is driving.
        /// </summary>
        public void TeleportHome()
        {
            LC.Player.transform.position = new Vector3(296.761f, 26f, 331.376f);
            LC.Player.transform.rotation = Quaternion.identity;
        }

        public void ButtonShootDeer()
        {
            LC.ShootDeer();
        }

        public void ButtonGunZoom()
        {
            LC.ZoomGun();
        }

        public void ButtonEnterStand()
        {
            LC.EnterStand();
        }

        public void ButtonExitStand()
        {
            LC.ExitStand();
        }

        public void ButtonHarvestDeer()
        {
            LC.HarvestDeer();
        }

        /// <summary>
        /// The sled weight buttons do nothing unless an implement is on the main hitch.
        /// `LC.current_vehicle` must be set.
        /// </summary>
        public void ButtonIncreaseSledWeight()
        {
            if (LC.current_vehicle.connected_implement != null)
            {
                LC.current_vehicle.connected_implement.IncreaseSledWeight();
            }
        }

        public void ButtonDecreaseSledWeight()
        {
            if (LC.current_vehicle.connected_implement != null)
            {
                LC.current_vehicle.connected_implement.DecreaseSledWeight();
            }
        }





        /// <summary>
        /// Redraws the quadrant shown by `map_quadrant`. The `fields` argument repaints the field
        /// texture and the `equipment` argument repositions the vehicle and implement icons, so a
        /// caller can refresh one layer without the other. The player marker, labels and arrow
        /// buttons are always updated.
        /// </summary>
        public void UpdateMap(bool fields, bool equipment)
        {
            // Nothing is drawn while the map image is hidden. This skips the 512×512 pixel loop
            // when the menu is closed or on a non-map tab.
            if (!map_quadrant_image.gameObject.activeInHierarchy)
            {
                return;
            }

            // `PlayerQuadrant` also stores the player's quadrant in `player_quadrant`, which the
            // next line compares against.
            Vector2 player_pos_adjusted = PlayerQuadrant();

            if (player_quadrant == map_quadrant)
            {
                player.gameObject.SetActive(true);
                // `PlayerQuadrant` has already subtracted 6. Adding 4 gives a net shift of −2 from
                // the local position within the quadrant.
                player.anchoredPosition = new Vector2(player_pos_adjusted.x + 4f, player_pos_adjusted.y + 4f);
                // World yaw turns clockwise seen from above, while UI z rotation turns
                // counterclockwise. Negating the yaw makes the arrow point the way the player
                // faces.
                player.transform.rotation = Quaternion.Euler(0f, 0f, LC.Player.transform.rotation.eulerAngles.y * -1f);
            }
            else
            {
                player.gameObject.SetActive(false);
            }

            // In each quadrant case, only the arrow buttons pointing to an adjacent quadrant in
            // the 2×2 grid are shown. For example, quadrant 0 (lower-left) shows only Right and
            // Up.
            map_quadrant_image.sprite = quadrant_sprites[map_quadrant];
            if (map_quadrant == 0)
            {
                MapLabelQ0.SetActive(true);
                MapLabelQ1.SetActive(false);
                MapLabelQ2.SetActive(false);
                MapLabelQ3.SetActive(false);
                MapButtonLeft.SetActive(false);
                MapButtonRight.SetActive(true);
                MapButtonUp.SetActive(true);
                MapButtonDown.SetActive(false);
            }
            else if (map_quadrant == 1)
            {
                MapLabelQ0.SetActive(false);
                MapLabelQ1.SetActive(true);
                MapLabelQ2.SetActive(false);
                MapLabelQ3.SetActive(false);
                MapButtonLeft.SetActive(true);
                MapButtonRight.SetActive(false);
                MapButtonUp.SetActive(true);
                MapButtonDown.SetActive(false);
            }
            else if (map_quadrant == 2)
            {
                MapLabelQ0.SetActive(false);
                MapLabelQ1.SetActive(false);
                MapLabelQ2.SetActive(true);
                MapLabelQ3.SetActive(false);
                MapButtonLeft.SetActive(false);
                MapButtonRight.SetActive(true);
                MapButtonUp.SetActive(false);
                MapButtonDown.SetActive(true);
            }
            else if (map_quadrant == 3)
            {
                MapLabelQ0.SetActive(false);
                MapLabelQ1.SetActive(false);
                MapLabelQ2.SetActive(false);
                MapLabelQ3.SetActive(true);
                MapButtonLeft.SetActive(true);
                MapButtonRight.SetActive(false);
                MapButtonUp.SetActive(false);
                MapButtonDown.SetActive(true);
            }



           // The field layer is repainted only on the fields tab and when the caller asked for it.
           // Resetting `map_update_timer` delays the next timed refresh.
           if (MenuFields.activeSelf && fields)
            {
                map_update_timer = 0f;

                int field_index = 0;
                Vector2 field_pos_adjusted = Vector2.zero;
                Color32 straw_color = new Color32(168, 144, 112, 255);

                // All legends are hidden first. Each one is re-shown only when at least one pixel
                // is drawn in its mode, so a quadrant with no matching pixels shows no legend.
                if(CropGrowthLegend.activeSelf)
                {
                    CropGrowthLegend.SetActive(false);
                }
                
                if(CropTypeLegend.activeSelf)
                {
                    CropTypeLegend.SetActive(false);
                }

                if (CropFertilizedLegend.activeSelf)
                {
                    CropFertilizedLegend.SetActive(false);
                }

                if (CropMoistureLegend.activeSelf)
                {
                    CropMoistureLegend.SetActive(false);
                }



                // `y` runs over rows and `x` over columns of the 512×512 texture. Each pixel is
                // one world unit in the selected quadrant.
                for (int y = 0; y < 512; y++)
                {
                    for (int x = 0; x < 512; x++)
                    {
                        // The world is split into 16 fields in a 4×4 grid of 256 units each,
                        // indexed as 4 × (worldX / 256) + worldY / 256. For example, quadrant 3
                        // with x = 300 and y = 10 gives world (812, 522), which is index 4 × 3 + 2
                        // = 14. This is used here only to test whether the field exists.
                        field_index = 4 * ((x + 512 * (map_quadrant % 2)) / 256) + (y + 512 * (map_quadrant / 2)) / 256;
                        if (LC.FieldControllers[field_index] != null)
                        {
                            // Each branch maps the four 256-pixel blocks of its quadrant to
                            // fields. The result matches the formula above: for example, quadrant
                            // 3 with x ≥ 256 and y < 256 gives 14. World coordinates are then made
                            // relative to the field's `map_offset` to index its arrays.
                            if (map_quadrant == 0)
                            {
                                if (x < 256 && y < 256) { field_index = 0; }
                                else if (x >= 256 && y < 256) { field_index = 4; }
                                else if (x < 256 && y >= 256) { field_index = 1; }
                                else if (x >= 256 && y >= 256) { field_index = 5; }
                                field_pos_adjusted = new Vector2(x, y) - LC.FieldControllers[field_index].map_offset;
                            }
                            else if (map_quadrant == 1)
                            {
                                if (x < 256 && y < 256) { field_index = 8; }
                                else if (x >= 256 && y < 256) { field_index = 12; }
                                else if (x < 256 && y >= 256) { field_index = 9; }
                                else if (x >= 256 && y >= 256) { field_index = 13; }
                                field_pos_adjusted = new Vector2(x + 512, y) - LC.FieldControllers[field_index].map_offset;
                            }
                            else if (map_quadrant == 2)
                            {
                                if (x < 256 && y < 256) { field_index = 2; }
                                else if (x >= 256 && y < 256) { field_index = 6; }
                                else if (x < 256 && y >= 256) { field_index = 3; }
                                else if (x >= 256 && y >= 256) { field_index = 7; }
                                field_pos_adjusted = new Vector2(x, y + 512) - LC.FieldControllers[field_index].map_offset;
                            }
                            else if (map_quadrant == 3)
                            {
                                if (x < 256 && y < 256) { field_index = 10; }
                                else if (x >= 256 && y < 256) { field_index = 14; }
                                else if (x < 256 && y >= 256) { field_index = 11; }
                                else if (x >= 256 && y >= 256) { field_index = 15; }
                                field_pos_adjusted = new Vector2(x + 512, y + 512) - LC.FieldControllers[field_index].map_offset;
                            }

                            // Only cells whose `growth_data` channel 6 equals 2 are coloured by
                            // the selected mode. All other cells inside an existing field are
                            // drawn transparent.
                            if (LC.FieldControllers[field_index].growth_data[(int)field_pos_adjusted.x, (int)field_pos_adjusted.y, 6] == 2)
                            {
                               if(map_field_type == 0) // crop growth
                                {

                                    if(CropGrowthLegend.activeSelf == false)
                                    {
                                        CropGrowthLegend.SetActive(true);
                                    }

                                    // In growth mode, values above 1000 are drawn straw-coloured.
                                    // Values up to 1000 fade from clear to green. For example, 500
                                    // gives green at half strength.
                                    if (LC.FieldControllers[field_index].growth_data[(int)field_pos_adjusted.x, (int)field_pos_adjusted.y, 2] > 1000)
                                    {
                                        map_colors[(x + (y * 512))] = straw_color;
                                    }
                                    else
                                    {
                                        // The `map_colors` index is x + 512 × y, the row-major
                                        // layout that `SetPixels32` expects for a 512-wide
                                        // texture.
                                        map_colors[(x + (y * 512))] = Color32.Lerp(Color.clear, Color.green, LC.FieldControllers[field_index].growth_data[(int)field_pos_adjusted.x, (int)field_pos_adjusted.y, 2] / 1000f);
                                    }
                                }
                                else if(map_field_type == 1) // crop type
                                {

                                    if(CropTypeLegend.activeSelf == false)
                                    {
                                        CropTypeLegend.SetActive(true);
                                    }

                                    if (LC.FieldControllers[field_index].foliage_type[(int)field_pos_adjusted.x, (int)field_pos_adjusted.y] == FieldController.CropType.corn)
                                    {
                                        map_colors[(x + (y * 512))] = Color.yellow;
                                    }
                                    else if (LC.FieldControllers[field_index].foliage_type[(int)field_pos_adjusted.x, (int)field_pos_adjusted.y] == FieldController.CropType.wheat)
                                    {
                                        map_colors[(x + (y * 512))] = straw_color;
                                    }
                                    else if (LC.FieldControllers[field_index].foliage_type[(int)field_pos_adjusted.x, (int)field_pos_adjusted.y] == FieldController.CropType.barley)
                                    {
                                        map_colors[(x + (y * 512))] = Color.red;
                                    }
                                    else if (LC.FieldControllers[field_index].foliage_type[(int)field_pos_adjusted.x, (int)field_pos_adjusted.y] == FieldController.CropType.soybeans)
                                    {
                                        map_colors[(x + (y * 512))] = Color.blue;
                                    }
                                    else if (LC.FieldControllers[field_index].foliage_type[(int)field_pos_adjusted.x, (int)field_pos_adjusted.y] == FieldController.CropType.hay)
                                    {
                                        map_colors[(x + (y * 512))] = Color.green;
                                    }
                                    else
                                    {
                                        map_colors[(x + (y * 512))] = Color.clear;
                                    }
                                }
                                else if(map_field_type == 2) // fertilized
                                {

                                    if(CropFertilizedLegend.activeSelf == false)
                                    {
                                        CropFertilizedLegend.SetActive(true);
                                    }

                                    // The fertilizer level in channel 4 is clamped to the range
                                    // 0–10 and scaled. For example, 5 gives half-strength red, and
                                    // anything from 10 up gives full red.
                                    map_colors[(x + (y * 512))] = Color32.Lerp(Color.clear, Color.red, Mathf.Clamp(LC.FieldControllers[field_index].growth_data[(int)field_pos_adjusted.x, (int)field_pos_adjusted.y, 4],0,10) / 10f);
                                }
                                else if(map_field_type == 3) // moisture
                                {

                                    if(CropMoistureLegend.activeSelf == false)
                                    {
                                        CropMoistureLegend.SetActive(true);
                                    }

                                    // Moisture in channel 3 is mapped so that 15 gives clear and
                                    // 40 gives full blue. For example, 27.5 gives half-strength
                                    // blue. `Color32.Lerp` clamps values outside that range.
                                    map_colors[(x + (y * 512))] =  Color32.Lerp(Color.clear, Color.blue, (LC.FieldControllers[field_index].growth_data[(int)field_pos_adjusted.x, (int)field_pos_adjusted.y, 3]-15f)/25f);
                                }
                            }
                            else
                            {
                                map_colors[(x + (y * 512))] = Color.clear;
                            }
                        }
                        else
                        {
                            // Areas with no field controller are painted solid black, unlike the
                            // transparent non-crop cells inside a field.
                            map_colors[(x + (y * 512))] = Color.black;
                        }
                    }
                }
                // The whole colour buffer is written in one call. `Apply` then uploads it so the
                // change becomes visible.
                map_texture.SetPixels32(map_colors);
                map_texture.Apply();
            }
           




            // `tile_pos` is the upper (max x, max z) world corner of the quadrant, and `map_pos`
            // is its lower corner, used as the icon origin. For example, quadrant 1 covers x from
            // 512 to 1024 and z from 0 to 512.
            if (MenuEquipment.activeSelf && equipment)
            {
                Vector2 tile_pos = Vector2.zero;
                Vector2 map_pos = Vector2.zero;
                if (map_quadrant == 0)
                {
                    tile_pos = new Vector2(512f, 512f);
                }
                else if (map_quadrant == 1)
                {
                    tile_pos = new Vector2(1024f, 512f);
                    map_pos = new Vector2(512f, 0f);
                }
                else if (map_quadrant == 2)
                {
                    tile_pos = new Vector2(512f, 1024f);
                    map_pos = new Vector2(0f, 512f);
                }
                else if (map_quadrant == 3)
                {
                    tile_pos = new Vector2(1024f, 1024f);
                    map_pos = new Vector2(512f, 512f);
                }


                // Icon children are paired with `LC.Vehicles` by index. Children beyond the list
                // length are hidden. Each icon is hidden first and re-shown only if its vehicle
                // lies strictly inside the quadrant, so icons for other quadrants disappear.
                for (int i = 0; i < map_vehicles_root.childCount; i++)
                {
                    if(i >= LC.Vehicles.Count) { map_vehicles_root.GetChild(i).gameObject.SetActive(false); continue; }

                    map_vehicles_root.GetChild(i).gameObject.SetActive(false);
                    if (LC.Vehicles[i].transform.position.x < tile_pos.x)
                    {
                        if(LC.Vehicles[i].transform.position.z < tile_pos.y)
                        {
                            if (LC.Vehicles[i].transform.position.x > tile_pos.x - 512f)
                            {
                                if (LC.Vehicles[i].transform.position.z > tile_pos.y - 512f)
                                {
                                    map_vehicles_root.GetChild(i).gameObject.SetActive(true);
                                    // The icon position is the world x/z minus the quadrant
                                    // origin, shifted by −6 units on both axes. For example, a
                                    // vehicle at (700, 100) in quadrant 1 is placed at (182, 94).
                                    map_vehicles_root.GetChild(i).GetComponent<RectTransform>().anchoredPosition = new Vector2(-6f + LC.Vehicles[i].transform.position.x - map_pos.x, -6f + LC.Vehicles[i].transform.position.z - map_pos.y);
                                }
                            }
                        }
                    } 
                }

                // Implements use the same index pairing, bounds test and placement as vehicles,
                // with their own icon root.
                for (int i = 0; i < map_implements_root.childCount; i++)
                {
                    if (i >= LC.Implements.Count) { map_implements_root.GetChild(i).gameObject.SetActive(false); continue; }

                    map_implements_root.GetChild(i).gameObject.SetActive(false);
                    if (LC.Implements[i].transform.position.x < tile_pos.x)
                    {
                        if (LC.Implements[i].transform.position.z < tile_pos.y)
                        {
                            if (LC.Implements[i].transform.position.x > tile_pos.x - 512f)
                            {
                                if (LC.Implements[i].transform.position.z > tile_pos.y - 512f)
                                {
                                    map_implements_root.GetChild(i).gameObject.SetActive(true);
                                    map_implements_root.GetChild(i).GetComponent<RectTransform>().anchoredPosition = new Vector2(-6f + LC.Implements[i].transform.position.x - map_pos.x, -6f + LC.Implements[i].transform.position.z - map_pos.y);
                                }
                            }
                        }
                    }
                }
            }
        }



        /// <summary>
        /// Uses the vehicle's position when driving and the on-foot position otherwise. The
        /// quadrant is stored in `player_quadrant`, and the method returns the position local to
        /// that quadrant minus 6 on each axis, as a `Vector2` widened to `Vector3`. A position with
        /// x or z exactly 512 matches no branch, so `player_quadrant` keeps its previous value and
        /// the position is not shifted.
        /// </summary>
        public Vector3 PlayerQuadrant()
        {
            Vector3 player_pos = new Vector3();
            if (LC.is_driving == false)
            {
                player_pos = LC.Player.transform.position;
            }
            else
            {
                player_pos = LC.current_vehicle.transform.position;
            }

            if (player_pos.x < 512 && player_pos.z < 512)
            {
                player_quadrant = 0;
            }
            else if (player_pos.x > 512 && player_pos.z < 512)
            {
                player_quadrant = 1;
                player_pos = player_pos - new Vector3(512, 0, 0);
            }
            else if (player_pos.x < 512 && player_pos.z > 512)
            {
                player_quadrant = 2;
                player_pos = player_pos - new Vector3(0, 0, 512);
            }
            else if (player_pos.x > 512 && player_pos.z > 512)
            {
                player_quadrant = 3;
                player_pos = player_pos - new Vector3(512, 0, 512);
            }

            return new Vector2(player_pos.x - 6f, player_pos.z - 6f);
        }



        /// <summary>
        /// Each call toggles the menu. On opening, it first refreshes `player_quadrant` so the map
        /// starts on the quadrant the player is in. The return value of `PlayerQuadrant` is not
        /// needed here.
        /// </summary>
        public void ToggleMenu()
        {
            MenuPanel.SetActive(!MenuPanel.activeSelf);

            if(MenuPanel.activeSelf)
            {
                // set default map quadrant to players quadrant

                PlayerQuadrant();
                map_quadrant = player_quadrant;
            }
        }


        /// <summary>
        /// The quadrants form a 2×2 grid. Right and left move between 0↔1 and 2↔3, and up and down
        /// add or subtract 2. Each guard rejects moves off the grid edge, and every move redraws
        /// both map layers.
        /// </summary>
        public void ButtonMapRight()
        {
            if(map_quadrant == 0 || map_quadrant == 2)
            {
                map_quadrant++;
                UpdateMap(true,true);
            }
        }

        public void ButtonMapLeft()
        {
            if (map_quadrant == 1 || map_quadrant == 3)
            {
                map_quadrant--;
                UpdateMap(true, true);
            }
        }

        public void ButtonMapUp()
        {
            if (map_quadrant == 0 || map_quadrant == 1)
            {
                map_quadrant += 2;
                UpdateMap(true, true);
            }
        }

        public void ButtonMapDown()
        {
            if (map_quadrant == 2 || map_quadrant == 3)
            {
                map_quadrant -= 2;
                UpdateMap(true, true);
            }
        }

        /// <summary>
        /// Hides every menu panel first, then shows only the one for `menu_item`: 0 fields, 1
        /// equipment, 2 livestock, 3 market, 4 weather, 5 help, 6 settings, 7 seasons, 8 services.
        /// Any other value leaves all panels hidden.
        /// </summary>
        public void ButtonMenuItem(int menu_item)
        {

            map_quadrant_image.gameObject.SetActive(false);

            MenuFields.gameObject.SetActive(false);

            MapEquipmentPanel.SetActive(false);
            MenuEquipment.gameObject.SetActive(false);
            selected_equipment_icon.gameObject.SetActive(false);
            LivestockMenuPanel.SetActive(false);

            settings_panel.SetActive(false);

            WeatherPanel.SetActive(false);
            SeasonsPanel.SetActive(false);
            ServicesPanel.SetActive(false);
            MenuMarketPanel.SetActive(false);
            HelpPanel.SetActive(false);
        
            if(menu_item == 0) // fields
            {
                MenuFields.gameObject.SetActive(true);
                map_quadrant_image.gameObject.SetActive(true);
                // The fields tab centres the map at x = 0. The equipment tab moves it to x = 256
                // to make room for the equipment panel.
                map_quadrant_image.rectTransform.localPosition = new Vector3(0f, map_quadrant_image.rectTransform.localPosition.y, 0f);
            }
            else if(menu_item == 1) // equipment
            {
                MapEquipmentPanel.SetActive(true);
                MenuEquipment.gameObject.SetActive(true);
                map_quadrant_image.gameObject.SetActive(true);
                map_quadrant_image.rectTransform.localPosition = new Vector3(256f, map_quadrant_image.rectTransform.localPosition.y, 0f);

                selected_equipment_icon.gameObject.SetActive(true);
                // `EquipmentQuadrant` sets `selected_equipment_quadrant`, so the map opens on the
                // quadrant of the selected vehicle or implement.
                EquipmentQuadrant();
                map_quadrant = selected_equipment_quadrant;
            }
            else if (menu_item == 2) // livestock
            {
                LivestockMenuPanel.SetActive(true);
            }
            else if(menu_item == 3) // market
            {
                MenuMarketPanel.SetActive(true);
                UpdateMarketPanel();
            }
            else if (menu_item == 4) // weather
            {
                WeatherPanel.SetActive(true);
                SetupWeatherPanel();
            }
            else if (menu_item == 5) // help
            {
                HelpPanel.SetActive(true);
            }
            else if (menu_item == 6) // settings
            {
                settings_panel.SetActive(true);
            }
            else if (menu_item == 7) // seasons
            {
                SeasonsPanel.SetActive(true);
            }
            else if (menu_item == 8) // services
            {
                ServicesPanel.SetActive(true);
            }
        }

        /// <summary>
        /// Changing the colouring mode repaints only the field texture, because icon positions are
        /// unaffected.
        /// </summary>
        public void ButtonMapFieldType(int type)
        {
            map_field_type = type;
            UpdateMap(true,false);
        }


        /// <summary>
        /// The view type selects which list is browsed: 0 for `LC.Vehicles`, 1 for `LC.Implements`.
        /// The selection restarts at the first entry, and the map jumps to that item's quadrant.
        /// </summary>
        public void ButtonMapEquipmentViewType(int i)
        {
            MapEquipmentViewType = i;
            MapEquipmentSelectedIndex = 0;
            EquipmentQuadrant();
            map_quadrant = selected_equipment_quadrant;
        }

        /// <summary>
        /// Steps the selection by `i` (for example +1 or −1) and wraps around the active list. With
        /// 5 items, stepping past index 4 gives 0, and stepping below 0 gives 4.
        /// </summary>
        public void ButtonMapEquipmentNext(int i)
        {
            MapEquipmentSelectedIndex+=i;
        
            if(MapEquipmentViewType == 0)
            {
                if(MapEquipmentSelectedIndex > LC.Vehicles.Count-1)
                {
                    MapEquipmentSelectedIndex = 0;
                }
                if(MapEquipmentSelectedIndex < 0)
                {
                    MapEquipmentSelectedIndex = LC.Vehicles.Count-1;
                }
            }
            if (MapEquipmentViewType == 1)
            {
                if (MapEquipmentSelectedIndex > LC.Implements.Count-1)
                {
                    MapEquipmentSelectedIndex = 0;
                }
                if (MapEquipmentSelectedIndex < 0)
                {
                    MapEquipmentSelectedIndex = LC.Implements.Count-1;
                }
            }

            // The quadrant is updated from the new selection before the selection panel is
            // rebuilt.
            EquipmentQuadrant();
            map_quadrant = selected_equipment_quadrant;


            // Any exception from rebuilding the selection panel is swallowed. The index and
            // quadrant chosen above stay in effect.
            try
            {
                GenerateMapEquipmentSelection();
            }
            catch
            {
                return;
            }
        }













    }
