/*
 * Controls one snow implement (blade, box, bucket or blower) attached to a vehicle and moves snow
 * height values between cells of the field grids held by LC.FieldControllers. Update resets the UI
 * flags, then works out raised and is_active for the equipment type and animates it. At most once
 * per 0.1 s it calls PlowSnowPush, PlowSnowFill or PlowSnowDump, which edit channel 3 of
 * growth_data and add the moved amount to snow_pushback. snow_pushback then slows the vehicle
 * through a force and decays when nothing is moved. Action1 and Action2 change the local spring
 * copies jsVert/jsHori and write them to the hinge joints. In multiplayer the owner sends these
 * values by RPC, and other clients apply them in Update.
 */
using UnityEngine;

public class SnowPlowController : ImplementController {
    /// <summary>
    /// Update and the Action methods branch on this value. The box type has no branch of its own,
    /// so only the shared force code applies to it.
    /// </summary>
    public enum SnowEquipmentType { blade, box, bucket, blower };
    public SnowEquipmentType snow_equipment_type;
    public HingeJoint hjBladeVert;
    public HingeJoint hjBladeHori;
    /// <summary>
    /// Local copies of the joint springs. JointSpring is a struct, so a change only takes effect
    /// once the copy is assigned back to the joint's spring property.
    /// </summary>
    JointSpring jsVert;
    JointSpring jsHori;
    public bool folded;
    public bool unfolded;
    public bool raised;
    public bool lowered;
    /// <summary>
    /// Grows every frame while connected. Snow is only moved after it passes 0.1 s, and it is reset
    /// to zero only after such an update.
    /// </summary>
    float equipment_timer;
    /// <summary>
    /// Adds up the snow moved in each update and decays toward zero when idle. It scales the
    /// resistance force on the vehicle and the blower's particle rate.
    /// </summary>
    public float snow_pushback;
    public float snow_resistance;
    public Transform[] triggers;
    /// <summary>
    /// Indexed in parallel with triggers. Pushed snow from trigger i lands here, and when the ext
    /// slot is usable this slot gets two thirds of it.
    /// </summary>
    public Transform[] snow_output_location;
    /// <summary>
    /// Receives the remaining third of pushed snow from trigger i.
    /// </summary>
    public Transform[] snow_output_location_ext;
    /// <summary>
    /// Entry 0 or 1 is shown by scale, depending on connected_vehicle.blade_version.
    /// </summary>
    public Transform[] blade_versions;
    public Transform truck_plow_top_bar;
    public Transform triggers_root;
    public Transform blower_propeller;
    public Transform blower_auger_1;
    public Transform blower_auger_2;
    /// <summary>
    /// bf_/be_ pairs are the full and empty local pose of the bucket's snow mesh. It is
    /// interpolated between them by storage / max_storage.
    /// </summary>
    public Vector3 bf_pos;
    public Vector3 bf_scale;
    public Vector3 be_pos;
    public Vector3 be_scale;
    public Transform b_texture;
    public ParticleSystem PS;
    /// <summary>
    /// Reassigned for each trigger inside the snow routines. F1 is the cell being scraped, and F2
    /// and F3 are the grids that receive pushed snow.
    /// </summary>
    public FieldController F1;
    public FieldController F2;
    public FieldController F3;

    private float snow_height;
    private float height_above_ground;

    /// <summary>
    /// If a joint is unassigned, its spring copy stays at default values.
    /// </summary>
    protected override void Start() {
        base.Start();
        if (hjBladeVert != null) {
            jsVert = hjBladeVert.spring;
        }
        if (hjBladeHori != null) {
            jsHori = hjBladeHori.spring;
        }
    }

    protected override void Update() {
        base.Update();

        if (LC.playing_multiplayer) {
            if (PV.isSceneView) {
                return;
            }
            mpSyncImplementDataTimer += Time.deltaTime;
            // The owner sends state at least every 10 s, and every 1 s while the connected vehicle
            // is driven locally or over the network.
            if ((mpSyncImplementDataTimer > 10f) || (mpSyncImplementDataTimer > 1f && is_connected && (connected_vehicle.is_driving || connected_vehicle.is_mp_driven))) {
                if (PV.isMine) {
                    mpSyncImplementDataTimer = 0;
                    // Spring targets are sent as ints. The values set by the Action methods (0,
                    // ±20, ±90) are whole numbers, so nothing is lost for them.
                    PV.RPC("SyncImplementData", PhotonTargets.Others,
                        is_active, dirt_level, age,
                        (int)jsVert.targetPosition, (int)jsHori.targetPosition);
                }
            }
            // On non-owners the joints follow the targets received in SyncImplementData. The joint
            // is rewritten only when its target differs.
            if (!PV.isMine) {
                // Adjust Blade spring constants, just in case the player changed his.
                if (hjBladeVert != null) {
                    if (hjBladeVert.spring.targetPosition != jsVert.targetPosition) {
                        hjBladeVert.spring = jsVert;
                    }
                }
                if (hjBladeHori != null) {
                    if (hjBladeHori.spring.targetPosition != jsHori.targetPosition) {
                        hjBladeHori.spring = jsHori;
                    }
                }

                if (snow_equipment_type == SnowEquipmentType.blade) {
                    for (int i = 0; i < triggers.Length; i++) {
                        // Keeps the blade triggers turned to the same yaw as the blade.
                        triggers[i].localRotation = Quaternion.Euler(0, jsHori.targetPosition, 0);
                    }
                }
            }
        }
        // Cleared every frame so that only the branch matching the equipment type turns the UI
        // options back on.
        show_fold = false;
        show_raise = false;
        show_activate = false;
        is_hireable = false;
        if (is_connected) {
            // Hireable only while inside the field's waypoint extents widened by 20 units on each
            // side, in x and z.
            if (FC != null)
                if (FC.WaypointTop != null && FC.WaypointLeft != null)
                    if (transform.position.x > FC.WaypointBottom.GetChild(0).position.x - 20f)
                        if (transform.position.x < FC.WaypointBottom.GetChild(FC.WaypointBottom.childCount - 1).position.x + 20f)
                            if (transform.position.z > FC.WaypointLeft.GetChild(0).position.z - 20f)
                                if (transform.position.z < FC.WaypointLeft.GetChild(FC.WaypointLeft.childCount - 1).position.z + 20f)
                                    is_hireable = true;

            if (snow_equipment_type == SnowEquipmentType.blade && hjBladeVert != null) {
                if (blade_versions != null && blade_versions.Length > 1) {
                    if (connected_vehicle.blade_version == 0) {
                        if (blade_versions[0] != null)
                            blade_versions[0].localScale = Vector3.one;
                        if (blade_versions[1] != null)
                            blade_versions[1].localScale = Vector3.zero;
                    } else if (connected_vehicle.blade_version == 1) {
                        if (blade_versions[0] != null)
                            blade_versions[0].localScale = Vector3.zero;
                        if (blade_versions[1] != null)
                            blade_versions[1].localScale = Vector3.one;
                    }
                }

                if (truck_plow_top_bar != null) {
                    truck_plow_top_bar.localRotation = Quaternion.Euler(jsVert.targetPosition, 0, 0);
                }

                show_raise = true;
                show_fold = true;
                // Action2 toggles the target between 0 and -20, so -20 counts as raised.
                raised = (jsVert.targetPosition < -10f);
                if (LC.playing_multiplayer) {
                    if (PV.isMine) {
                        // Active only while lowered and moving forward faster than 0.01 in the
                        // implement's local frame. In multiplayer only the owner decides this, and
                        // others receive it by RPC.
                        is_active = ((!raised) && transform.InverseTransformDirection(attachment_rb.velocity).z > 0.01f); // so that it doesnt show the smoke ring if standing still.
                    }
                } else {
                    is_active = ((!raised) && transform.InverseTransformDirection(attachment_rb.velocity).z > 0.01f);
                }
                if (triggers_root != null) {
                    // Cancels the implement's pitch so the triggers stay level with the ground.
                    triggers_root.localRotation = Quaternion.Euler(transform.localRotation.eulerAngles.x * -1.0f, 0, 0);
                }
            }
            if (snow_equipment_type == SnowEquipmentType.blower && hjBladeHori != null) {
                show_fold = true;
                show_activate = true;
                // The blower counts as lowered only when hydraulic A is extended and its progress
                // is within 0.05 of 1.
                raised = !(connected_vehicle.HydraulicA.go_out == true && Mathf.Abs(1f - (connected_vehicle.HydraulicA.progress[0])) < 0.05f);

                if (is_active) {
                    // Spins the parts at 720 degrees per second while active.
                    blower_propeller.Rotate(Vector3.forward, -720 * Time.deltaTime);
                    blower_auger_1.Rotate(Vector3.forward, 720 * Time.deltaTime);
                    blower_auger_2.Rotate(Vector3.forward, 720 * Time.deltaTime);

                    // Particle output follows the current pushback, capped at 500.
                    PS.emissionRate = Mathf.Clamp(snow_pushback, 0f, 500f);
                } else {
                    PS.emissionRate = 0f;
                }
            }
            if (snow_equipment_type == SnowEquipmentType.bucket) {
                if (LC.playing_multiplayer) {
                    if (PV.isMine) {
                        is_active = ((transform.InverseTransformDirection(attachment_rb.velocity).z) > 0.01f); // so that it doesnt show the smoke ring if standing still.
                    }
                } else {
                    is_active = ((transform.InverseTransformDirection(attachment_rb.velocity).z) > 0.01f);
                }
                triggers_root.localRotation = Quaternion.Euler(transform.localRotation.eulerAngles.x * -1.0f, 0, 0);
                if (b_texture) {
                    if (storage < 1) {
                        b_texture.gameObject.SetActive(false);
                    } else {
                        b_texture.gameObject.SetActive(true);
                    }
                    // Example: storage 30 with max_storage 120 places the snow mesh a quarter of
                    // the way from its empty pose to its full pose.
                    b_texture.localPosition = Vector3.Lerp(be_pos, bf_pos, (float)storage / max_storage);

                    b_texture.localScale = Vector3.Lerp(be_scale, bf_scale, (float)storage / max_storage);
                }
            }
            equipment_timer += Time.deltaTime; // prevent multiple updates in one frame. This number effects the loss of snow as well.
            if (is_connected && is_active) {
                if (equipment_timer > 0.1f) { // prevent multiple updates in one frame. This number effects the loss of snow as well.
                    if (snow_equipment_type == SnowEquipmentType.blade) {
                        if (LC.playing_multiplayer) {
                            // In multiplayer the grid edit runs on the master client or on the
                            // owner. Cells marked for sync are handled by FieldController.
                            if (PhotonNetwork.isMasterClient || PV.isMine) {
                                PlowSnowPush();
                            }
                        } else {
                            PlowSnowPush();
                        }
                    }
                    if (snow_equipment_type == SnowEquipmentType.blower && !raised) {
                        // Unlike the blade, the blower only clears snow while reversing, with
                        // local z velocity below -0.01.
                        if ((transform.InverseTransformDirection(attachment_rb.velocity).z) < -0.01f) {
                            if (LC.playing_multiplayer) {
                                if (PhotonNetwork.isMasterClient || PV.isMine) {
                                    PlowSnowPush();
                                }
                            } else {
                                PlowSnowPush();
                            }
                        }
                    }
                    if (snow_equipment_type == SnowEquipmentType.bucket) {
                        // Bucket priority: fill while the loader is low and the bucket angle is
                        // between the fill and dump thresholds. Otherwise dump if the bucket is
                        // tipped past the dump angle and holds snow. Otherwise push while the
                        // loader is low. A full bucket can only dump or push.
                        if (storage < max_storage) { // DIG! PUSH! MOVE!
                            if (Mathf.Abs(connected_vehicle.LoaderControls.loader_angle) < connected_vehicle.LoaderControls.loader_angle_move_snow
                                && Mathf.Abs(connected_vehicle.LoaderControls.bucket_angle) < connected_vehicle.LoaderControls.bucket_angle_dump_snow
                                && Mathf.Abs(connected_vehicle.LoaderControls.bucket_angle) > connected_vehicle.LoaderControls.bucket_angle_fill_snow) {
                                if (LC.playing_multiplayer) {
                                    if (PhotonNetwork.isMasterClient || PV.isMine) {
                                        PlowSnowFill();
                                    }
                                } else {
                                    PlowSnowFill();
                                }
                            } else if (storage > 0 && Mathf.Abs(connected_vehicle.LoaderControls.bucket_angle) > connected_vehicle.LoaderControls.bucket_angle_dump_snow) { // DUMP!
                                if (LC.playing_multiplayer) {
                                    if (PhotonNetwork.isMasterClient || PV.isMine) {
                                        PlowSnowDump();
                                    }
                                } else {
                                    PlowSnowDump();
                                }
                            } else if (Mathf.Abs(connected_vehicle.LoaderControls.loader_angle) < connected_vehicle.LoaderControls.loader_angle_move_snow) { // just PUSH
                                if (LC.playing_multiplayer) {
                                    if (PhotonNetwork.isMasterClient || PV.isMine) {
                                        PlowSnowPush();
                                    }
                                } else {
                                    PlowSnowPush();
                                }
                            }
                        } else {
                            if (storage > 0 && Mathf.Abs(connected_vehicle.LoaderControls.bucket_angle) > connected_vehicle.LoaderControls.bucket_angle_dump_snow) { // DUMP!
                                if (LC.playing_multiplayer) {
                                    if (PhotonNetwork.isMasterClient || PV.isMine) {
                                        PlowSnowDump();
                                    }
                                } else {
                                    PlowSnowDump();
                                }
                            } else if (Mathf.Abs(connected_vehicle.LoaderControls.loader_angle) < connected_vehicle.LoaderControls.loader_angle_move_snow) { // just PUSH
                                if (LC.playing_multiplayer) {
                                    if (PhotonNetwork.isMasterClient || PV.isMine) {
                                        PlowSnowPush();
                                    }
                                } else {
                                    PlowSnowPush();
                                }
                            }
                        }
                    }
                    equipment_timer = 0f;
                }
            } else {
                // Decays pushback at about five times frame time when not working.
                snow_pushback = Mathf.Lerp(snow_pushback, 0f, Time.deltaTime * 5f);
            }
            if (is_connected) {
                // Moving forward, the resistance force acts against the implement's forward
                // direction. A blade angled more than 5 degrees gets a tenth of it, for example
                // pushback 100 and resistance 2 give 20 instead of 200. A reversing blower is
                // pushed along its forward direction instead, and its pushback decays.
                if (connected_vehicle.VP.localVelocity.z >= 0 && snow_equipment_type != SnowEquipmentType.blower) {
                    if (snow_equipment_type == SnowEquipmentType.blade && hjBladeHori != null) {
                        if (jsHori.targetPosition > 5 || jsHori.targetPosition < -5) {
                            connected_vehicle.VP.rb.AddForce(transform.forward * snow_pushback * snow_resistance * (-0.1f));
                        } else {
                            connected_vehicle.VP.rb.AddForce(transform.forward * snow_pushback * snow_resistance * (-1.0f));
                        }
                    } else {
                        connected_vehicle.VP.rb.AddForce(transform.forward * snow_pushback * snow_resistance * (-1.0f));
                    }
                } else if (connected_vehicle.VP.localVelocity.z <= 0 && snow_equipment_type == SnowEquipmentType.blower) {
                    connected_vehicle.VP.rb.AddForce(transform.forward * snow_pushback * snow_resistance * (1.0f));
                    snow_pushback = Mathf.Lerp(snow_pushback, 0f, Time.deltaTime);
                } else {
                    snow_pushback = Mathf.Lerp(snow_pushback, 0f, Time.deltaTime * 5f);
                }
            }
        }
    }
    /// <summary>
    /// Trigger positions map into a 4x4 set of 256-unit field tiles covering 0..1024 in x and z,
    /// with index 4*floor(x/256)+floor(z/256). Example: x 300, z 700 gives 4*1+2 = 6. A null tile
    /// or an output point outside 0..1024 returns at once, skipping the remaining triggers and the
    /// dirt increase.
    /// </summary>
    public void PlowSnowPush() {
        for (int i = 0; i < triggers.Length; i++) {
            F1 = LC.FieldControllers[4 * Mathf.FloorToInt(Mathf.Round(triggers[i].position.x) / 1024f * 4f) + Mathf.FloorToInt(Mathf.Round(triggers[i].position.z) / 1024f * 4f)];
            if (F1 == null) {
                return;
            }
            int x = Mathf.RoundToInt(triggers[i].position.x - F1.map_offset.x);
            int y = Mathf.RoundToInt(triggers[i].position.z - F1.map_offset.y);
            // Local cell coordinates must lie in 0..255 of the tile found above.
            if (x >= 0 && x <= 255 && y >= 0 && y <= 255) {
                // F2
                if (snow_output_location[i].position.x > 0 && snow_output_location[i].position.x < 1024f && snow_output_location[i].position.z > 0 && snow_output_location[i].position.z < 1024f) {
                    F2 = LC.FieldControllers[4 * Mathf.FloorToInt(Mathf.Round(snow_output_location[i].position.x) / 1024f * 4f) + Mathf.FloorToInt(Mathf.Round(snow_output_location[i].position.z) / 1024f * 4f)];
                } else {
                    return;
                }
                int x2 = Mathf.RoundToInt(snow_output_location[i].position.x - F2.map_offset.x);
                int y2 = Mathf.RoundToInt(snow_output_location[i].position.z - F2.map_offset.y);

                // F3
                if (snow_output_location_ext[i].position.x > 0 && snow_output_location_ext[i].position.x < 1024f && snow_output_location_ext[i].position.z > 0 && snow_output_location_ext[i].position.z < 1024f) {
                    F3 = LC.FieldControllers[4 * Mathf.FloorToInt(Mathf.Round(snow_output_location_ext[i].position.x) / 1024f * 4f) + Mathf.FloorToInt(Mathf.Round(snow_output_location_ext[i].position.z) / 1024f * 4f)];
                } else {
                    return;
                }
                int x3 = Mathf.RoundToInt(snow_output_location_ext[i].position.x - F3.map_offset.x);
                int y3 = Mathf.RoundToInt(snow_output_location_ext[i].position.z - F3.map_offset.y);

                // Snow height has a floor of 40. Only the part above it moves, and the source cell
                // is left at exactly 40.
                if (x2 >= 0 && x2 <= 255 && y2 >= 0 && y2 <= 255 && F1.growth_data[x, y, 3] > 40) {
                    ushort snow_moved = (ushort)(F1.growth_data[x, y, 3] - 40);
                    // Example: a source cell at 100 moves 60. If more than 15 moves and the ext
                    // cell is in range, the main output gets 40 and ext gets 20. Otherwise the
                    // main output gets all 60. Receivers are clamped to 40..240, so anything above
                    // 240 is dropped.
                    if (snow_moved > 15 && x3 >= 0 && x3 <= 255 && y3 >= 0 && y3 <= 255) {
                        // Add to receiver.
                        F2.growth_data[x2, y2, 3] = (ushort)Mathf.Clamp(F2.growth_data[x2, y2, 3] + (snow_moved * (2f / 3f)), 40, 240);
                        F3.growth_data[x3, y3, 3] = (ushort)Mathf.Clamp(F3.growth_data[x3, y3, 3] + (snow_moved * (1f / 3f)), 40, 240);
                    } else {
                        F2.growth_data[x2, y2, 3] = (ushort)Mathf.Clamp((F2.growth_data[x2, y2, 3] + snow_moved), 40, 240);
                    }

                    // Remove from sender.
                    F1.growth_data[x, y, 3] -= snow_moved;

                    // Transfer pushback
                    snow_pushback += snow_moved;

                    F1.mark_mp_sync_arr[x, y] = true;
                    F2.mark_mp_sync_arr[x2, y2] = true;
                    F3.mark_mp_sync_arr[x3, y3] = true;
                    F1.mark_mp_sync = true;
                    F2.mark_mp_sync = true;
                    F3.mark_mp_sync = true;
                }
            }
        }
        // Using the implement adds dirt to it and, more slowly, to the vehicle.
        dirt_level += 0.015f * Time.deltaTime;
        connected_vehicle.dirt_level += 0.004f * Time.deltaTime;
    }

    /// <summary>
    /// Scrapes each trigger cell down to 40 and adds the removed amount to storage. Storage is
    /// clamped to max_storage, so snow beyond capacity is removed from the ground but not stored.
    /// </summary>
    public void PlowSnowFill() {
        for (int i = 0; i < triggers.Length; i++) {
            F1 = LC.FieldControllers[4 * Mathf.FloorToInt(Mathf.Round(triggers[i].position.x) / 1024f * 4f) + Mathf.FloorToInt(Mathf.Round(triggers[i].position.z) / 1024f * 4f)];
            if (F1 == null) {
                return;
            }
            int x = Mathf.RoundToInt(triggers[i].position.x - F1.map_offset.x);
            int y = Mathf.RoundToInt(triggers[i].position.z - F1.map_offset.y);
            if (x >= 0 && x <= 255 && y >= 0 && y <= 255 && F1.growth_data[x, y, 3] > 40) {
                ushort snow_moved = (ushort)(F1.growth_data[x, y, 3] - 40);

                // Remove from sender.
                F1.growth_data[x, y, 3] -= snow_moved;

                // Transfer pushback
                snow_pushback += snow_moved;

                F1.mark_mp_sync_arr[x, y] = true;
                F1.mark_mp_sync = true;
                storage = Mathf.RoundToInt(Mathf.Clamp((storage + snow_moved), 0, max_storage));
            }
        }
        dirt_level += 0.015f * Time.deltaTime;
        connected_vehicle.dirt_level += 0.004f * Time.deltaTime;
    }

    /// <summary>
    /// Each trigger cell gets the smaller of its room up to 240 and ceil(storage /
    /// triggers.Length), taken from the storage that is left. Example: storage 10 and 4 triggers
    /// with room drop 3, 2, 2 and 1, leaving 2 for the next update.
    /// </summary>
    public void PlowSnowDump() {
        for (int i = 0; i < triggers.Length; i++) {
            F1 = LC.FieldControllers[4 * Mathf.FloorToInt(Mathf.Round(triggers[i].position.x) / 1024f * 4f) + Mathf.FloorToInt(Mathf.Round(triggers[i].position.z) / 1024f * 4f)];
            if (F1 == null) {
                return;
            }
            int x = Mathf.RoundToInt(triggers[i].position.x - F1.map_offset.x);
            int y = Mathf.RoundToInt(triggers[i].position.z - F1.map_offset.y);
            if (x >= 0 && x <= 255 && y >= 0 && y <= 255 && F1.growth_data[x, y, 3] < 240) {
                ushort snow_moved = (ushort)Mathf.Min(240 - F1.growth_data[x, y, 3], Mathf.CeilToInt(storage / (float)triggers.Length));
                F1.growth_data[x, y, 3] += snow_moved;
                // Transfer pushback
                snow_pushback += snow_moved;
                F1.mark_mp_sync_arr[x, y] = true;
                F1.mark_mp_sync = true;
                storage = Mathf.RoundToInt(Mathf.Clamp((storage - snow_moved), 0, max_storage));
            }
        }
        dirt_level += 0.015f * Time.deltaTime;
        connected_vehicle.dirt_level += 0.004f * Time.deltaTime;
    }

    /// <summary>
    /// Uses the joint's current target, not jsHori, to cycle the angle. Near 0 it goes to +20, from
    /// positive to -20, and from negative back to 0. The blower uses the same cycle with ±90.
    /// </summary>
    public override void Action1() {	// fold
        if (snow_equipment_type == SnowEquipmentType.blade) {
            if (hjBladeHori.spring.targetPosition <= -1f) {
                jsHori.targetPosition = 0f;
            } else if (hjBladeHori.spring.targetPosition >= 1f) {
                jsHori.targetPosition = -20f;
            } else {
                jsHori.targetPosition = 20f;
            }
            hjBladeHori.spring = jsHori;
            for (int i = 0; i < triggers.Length; i++) {
                triggers[i].localRotation = Quaternion.Euler(0, jsHori.targetPosition, 0);
            }
        }
        if (snow_equipment_type == SnowEquipmentType.blower) {
            if (hjBladeHori.spring.targetPosition <= -1f) {
                jsHori.targetPosition = 0f;
            } else if (hjBladeHori.spring.targetPosition >= 1f) {
                jsHori.targetPosition = -90f;
            } else {
                jsHori.targetPosition = 90f;
            }
            hjBladeHori.spring = jsHori;
        }
    }
    /// <summary>
    /// Toggles the blade between lowered (0) and raised (-20).
    /// </summary>
    public override void Action2() {	// raise
        if (snow_equipment_type == SnowEquipmentType.blade) {
            if (hjBladeVert.spring.targetPosition <= -1f) {
                jsVert.targetPosition = 0f;
            } else {
                jsVert.targetPosition = -20f;
            }
            hjBladeVert.spring = jsVert;
        }
    }
    /// <summary>
    /// Only the blower is switched by hand. The other types set is_active from motion in Update.
    /// </summary>
    public override void Action3() {	// activate
        if (snow_equipment_type == SnowEquipmentType.blower) {
            is_active = !is_active;
        }
    }
    public override void Action4() { }	// unused

    /// <summary>
    /// Rounds up to the next quarter, for example 1.1 becomes 1.25 and 2.0 stays 2.0.
    /// </summary>
    float RoundQuarter(float number) {
        return Mathf.Ceil(number * 4.0f) / 4.0f;
    }

    /// <summary>
    /// Runs on receiving clients. It only updates the spring copies, and Update's non-owner branch
    /// copies them onto the joints.
    /// </summary>
    [PunRPC]
    void SyncImplementData(bool mp_is_active, float mp_dirt_level, float mp_age, int mp_spring_vert, int mp_spring_hori) {
        is_active = mp_is_active;
        dirt_level = mp_dirt_level;
        age = mp_age;
        jsVert.targetPosition = mp_spring_vert;
        jsHori.targetPosition = mp_spring_hori;
    }
}
