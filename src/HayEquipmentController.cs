/*
 * Drives hay and forage implements hitched to a vehicle, such as mowers, tedders, rakes, round and
 * square balers, forage harvesters, grapples and bale spears. Update runs every frame and does
 * several jobs in turn: in multiplayer it syncs state, then it recomputes which actions the UI may
 * offer, runs field work on a 0.05 s timer, animates parts, ejects bales, aims the forage chute
 * and tracks fold and raise state from the hydraulics. Action1 to Action4 toggle fields such as
 * fold, raise, is_active and the target angle held in JS. Update turns those fields into joint and
 * hydraulic commands. The work methods (Mow, Ted, Rake, Bale, Forage) call FC.FieldAction with
 * trigger colliders and change storage, crop_type and dirt levels. The spear attaches bales with
 * runtime FixedJoints, and the two PunRPC methods copy this state to other clients.
 */
using System.Collections.Generic;
using UnityEngine;

public class HayEquipmentController : ImplementController {

    /// <summary>
    /// Selects which branches of Update and the Action methods apply. Several types also need
    /// optional joints or hydraulics to be assigned before those branches do anything.
    /// </summary>
    public enum HayEquipmentType { mower, tedder, rake, baler, spear, loader_grapple, pull_forage_harvester, square_baler, wheel_loader_grapple, forage_harvester_header };
    public HayEquipmentType     hay_equipment_type;
    public Collider[]           triggers;
    public Transform[]          rake_output_locations;
    public Transform[]          hay_wheels;
    public Transform[]          rake_arms;
    public HydraulicController  hcWings;
    public HydraulicController  baler_hatch;
    public HydraulicController  hcWheels;
    /// <summary>
    /// folded and unfolded come from hcWings (and, for the mower, from its hinge target). Both are
    /// false while the wings are still moving.
    /// </summary>
    public bool                 folded;
    public bool                 unfolded;
    /// <summary>
    /// raised and lowered are derived each frame from hcWheels or the vehicle's HydraulicA. They
    /// are true only once the cylinder is within 0.05 of full travel.
    /// </summary>
    public bool                 raised;
    public bool                 lowered;
    /// <summary>
    /// The arm, grapple and mower hinge pairs all share the single JS spring value. Whichever joint
    /// Start finds first sets its initial copy.
    /// </summary>
    public HingeJoint           arm_HJ;
    public HingeJoint           grapple_HJa;
    public HingeJoint           grapple_HJb;
    public HingeJoint           mowerHJa;
    public HingeJoint           mowerHJb;
    /// <summary>
    /// The side swing angle in degrees. The arm target becomes +arm_max_angle or -arm_max_angle, or
    /// 0 when centred.
    /// </summary>
    public float                arm_max_angle;
    /// <summary>
    /// JointSpring is a struct, so this is a copy. Changing JS has no effect on a joint until it is
    /// assigned back through the joint's spring property.
    /// </summary>
    JointSpring                 JS;
    /// <summary>
    /// Records which side the arm last swung to, so the next swing from centre in Action1 goes to
    /// the opposite side.
    /// </summary>
    bool                        arm_moved_left;
    public GameObject           round_bale_ref_hay;
    public GameObject           round_bale_ref_straw;
    /// <summary>
    /// Holds the bale being formed or ejected. It is used for round bales and square bales alike,
    /// and it is null when none is in progress.
    /// </summary>
    public GameObject           round_bale_created;
    /// <summary>
    /// Set once the round baler hatch is fully open. While it is set, torque rolls the bale out and
    /// the hatch is kept from closing.
    /// </summary>
    bool                        waitforbale;
    /// <summary>
    /// Accumulates frame time so that field work runs at most once every 0.05 s rather than every
    /// frame.
    /// </summary>
    float                       equipment_timer;

    public bool         is_hay_pickup;
    public Transform    FH_chute;
    public Transform    FH_chute_tip;
    public ParticleSystem FH_PS;
    /// <summary>
    /// Set to 1 when Mow cuts or Forage yields, then counted down each frame. The particle system
    /// plays while it is positive, so the effect lasts about a second after the last cut.
    /// </summary>
    float FH_PS_timer;
    /// <summary>
    /// Three ground-probe points for the forage header. Update reads indices 0, 1 and 2.
    /// </summary>
    public Transform[] base_position;
    /// <summary>
    /// Local end point of the square bale's travel. The bale slides from the reference bale
    /// position to here as storage fills.
    /// </summary>
    Vector3 sq_bale_exit_pos = new Vector3(0, 1.546f, -3.2f);
    /// <summary>
    /// A box whose local x/z extent and size define the area in which bales can be speared. Its
    /// size.y sets the vertical tolerance.
    /// </summary>
    public BoxCollider spear_bale_bounds;
    /// <summary>
    /// attached_objects and attachment_FJs are filled in step, one entry per speared bale,
    /// alongside the inherited attached_PVs list.
    /// </summary>
    public List<GameObject> attached_objects = new List<GameObject>();
    public List<FixedJoint> attachment_FJs = new List<FixedJoint>();

    /// <summary>
    /// Copies the spring from the first joint present, checked in this order: arm, grapple, then
    /// mower.
    /// </summary>
    protected override void Start() {
        base.Start();
        if (arm_HJ != null) {
            JS = arm_HJ.spring;
        } else if (grapple_HJa != null) {
            JS = grapple_HJa.spring;
            // In multiplayer the grapple copy gets five times the spring and twice the damper.
            // This only reaches the joints when JS is next assigned back, by an Action call or by
            // the non-owner sync below.
            if (LC.playing_multiplayer) {
                JS.spring = JS.spring * 5;
                JS.damper = JS.damper * 2;
            }
        } else if (mowerHJa != null) {
            JS = mowerHJa.spring;
        }
    }

    /// <summary>
    /// One frame of implement logic. Multiplayer sync comes first, and everything after it works
    /// only on this client's copy of the state.
    /// </summary>
    protected override void Update() {
        base.Update();

        if (LC.playing_multiplayer) {
            // Scene-owned objects skip the whole update, including the local UI and work logic
            // below.
            if (PV.isSceneView) {
                return;
            }

            mpSyncImplementDataTimer += Time.deltaTime;
            // Sync runs every 10 s, or every 1 s while attached to a vehicle that is being driven.
            // Only the owner sends and resets the timer.
            if (mpSyncImplementDataTimer > 10 || ((mpSyncImplementDataTimer > 1) && is_connected && (connected_vehicle.is_driving || connected_vehicle.is_mp_driven))) {
                if (PV.isMine) {
                    mpSyncImplementDataTimer = 0;
                    // The joint target is sent as an int, so a fractional angle is truncated. For
                    // example, 32.7 arrives as 32.
                    PV.RPC("SyncImplementData", PhotonTargets.Others, is_active, (byte)crop_type, storage, dirt_level, age, fold, raise, (int)JS.targetPosition);
                }
            }

            // On non-owners, JS holds the target received by SyncImplementData. This block pushes
            // it into the joints and rebuilds the local flags that Action1 and the UI depend on.
            if (!PV.isMine) {
                if (arm_HJ != null) {
                    // Targets of 2 or more count as swung left and targets of -2 or less as swung
                    // right. Targets in between leave the flag unchanged.
                    if (JS.targetPosition >= 2) {
                        arm_moved_left = true;
                    } else if (JS.targetPosition <= -2) {
                        arm_moved_left = false;
                    }

                    // The spring is written only when the target differs, so the joint is not
                    // reassigned every frame.
                    if (arm_HJ.spring.targetPosition != JS.targetPosition) {
                        arm_HJ.spring = JS;
                    }
                }
                if (grapple_HJa != null) {
                    if (grapple_HJa.spring.targetPosition != JS.targetPosition) {
                        grapple_HJa.spring = JS;
                    }
                    if (grapple_HJb != null) {
                        if (grapple_HJb.spring.targetPosition != JS.targetPosition) {
                            grapple_HJb.spring = JS;
                        }
                    }
                }
                if(mowerHJa!=null && hay_equipment_type == HayEquipmentType.mower) {
                    // The mower's folded angle is 87 and its working angle is 0 (see Action1), so
                    // any target of 1 or more is treated as folded.
                    if (JS.targetPosition >= 1) {
                        unfolded = false;
                    } else {
                        unfolded = true;
                    }
                    if (mowerHJa.spring.targetPosition != JS.targetPosition) {
                        mowerHJa.spring = JS;
                    }
                    if (mowerHJb != null) {
                        if (mowerHJb.spring.targetPosition != JS.targetPosition) {
                            mowerHJb.spring = JS;
                        }
                    }
                }
            }
        }

        // All UI and hire flags are cleared every frame. They are set again below only while
        // connected, so a detached implement shows no actions.
        show_fold = false;
        show_raise = false;
        show_activate = false;
        show_loader_grapple = false;
        show_attach_object = false;
        show_attach_object_rear = false;
        is_hireable = false;

        if (is_connected) {

            // Hireable only if the implement has a working width and lies within the field
            // waypoint extents plus a 20-unit margin. This assumes the WaypointBottom children run
            // in ascending x and the WaypointLeft children in ascending z. For example, bottom
            // children from x=0 to x=100 allow x between -20 and 120.
            if (working_width > 0 && FC!=null && FC.WaypointTop!=null && FC.WaypointLeft!=null && this.transform.position.x > FC.WaypointBottom.GetChild(0).position.x - 20 &&
                this.transform.position.x < FC.WaypointBottom.GetChild(FC.WaypointBottom.childCount - 1).position.x + 20 && this.transform.position.z > FC.WaypointLeft.GetChild(0).position.z - 20 &&
                this.transform.position.z < FC.WaypointLeft.GetChild(FC.WaypointLeft.childCount - 1).position.z + 20) {
                is_hireable = true;
            }

            if (hcWings != null || arm_HJ != null || mowerHJa!=null) {
                show_fold = true;
            }
            // Loader grapples get their own grapple control (Action4). Any other grapple is opened
            // and closed through the fold action (Action1).
            if (grapple_HJa != null) {
                if (hay_equipment_type== HayEquipmentType.loader_grapple || hay_equipment_type == HayEquipmentType.wheel_loader_grapple) {
                    show_loader_grapple = true;
                }  else {
                    show_fold = true;
                }
            }

            // With nothing on the spear, attaching is offered only if some bale lies inside the
            // spear bounds. Once something is attached, the action is always offered so it can be
            // used to detach.
            if (hay_equipment_type == HayEquipmentType.spear && spear_bale_bounds!=null) {
                if (attached_objects.Count == 0) {
                    // The corners of the bounds rectangle in this transform's local x/z. _c10 and
                    // _c21 are two perpendicular edges of that rectangle.
                    Vector2 _c0 = new Vector2(spear_bale_bounds.transform.localPosition.x - spear_bale_bounds.size.x / 2, spear_bale_bounds.transform.localPosition.z - spear_bale_bounds.size.z / 2);
                    Vector2 _c1 = new Vector2(spear_bale_bounds.transform.localPosition.x - spear_bale_bounds.size.x / 2, spear_bale_bounds.transform.localPosition.z + spear_bale_bounds.size.z / 2);
                    Vector2 _c2 = new Vector2(spear_bale_bounds.transform.localPosition.x + spear_bale_bounds.size.x / 2, spear_bale_bounds.transform.localPosition.z + spear_bale_bounds.size.z / 2);
                    Vector2 _c3 = new Vector2(spear_bale_bounds.transform.localPosition.x + spear_bale_bounds.size.x / 2, spear_bale_bounds.transform.localPosition.z - spear_bale_bounds.size.z / 2);
                    Vector2 _c10 = _c1 - _c0;
                    Vector2 _c21 = _c2 - _c1;
                    Vector2 _loc0 = Vector2.zero;
                    Vector2 _loc1 = Vector2.zero;
                    Vector2 _loc;
                    for (int i = 0; i < LC.RoundBalesHay.Count; i++) {
                        // A point is inside when its projection onto each edge lies between 0 and
                        // the edge's squared length. For example, with local centre (0,2) and size
                        // x=2, z=1, the corners give _c10=(0,1) and _c21=(2,0). Point (0.5,2)
                        // gives dot products 0.5 (within 0..1) and 3 (within 0..4), so it is
                        // inside.
                        _loc = new Vector2(this.transform.InverseTransformPoint(LC.RoundBalesHay[i].position).x, this.transform.InverseTransformPoint(LC.RoundBalesHay[i].position).z);
                        _loc0 = _loc - _c0;
                        _loc1 = _loc - _c1;
                        // The height check uses world y and requires the bale to be within half
                        // the box height of the bounds' centre.
                        if (Mathf.Abs(LC.RoundBalesHay[i].transform.position.y - spear_bale_bounds.transform.position.y) < spear_bale_bounds.size.y / 2 && 0 <= Vector2.Dot(_c10, _loc0) && Vector2.Dot(_c10, _loc0) <= Vector2.Dot(_c10, _c10) && 0 <= Vector2.Dot(_c21, _loc1) && Vector2.Dot(_c21, _loc1) <= Vector2.Dot(_c21, _c21)) {
                            // A threept_3 hitch exposes the rear attach action, which Action4
                            // handles. Other hitches expose the front attach action, which Action3
                            // handles.
                            if (hitch_type == HitchType.threept_3) {
                                show_attach_object_rear = true;
                            } else {
                                show_attach_object = true;
                            }
                            // One bale found in a list is enough to show the action, so the scan
                            // of that list stops. The other lists are still scanned, but they can
                            // only set the same flags again.
                            break;
                        }
                    }
                    for (int i = 0; i < LC.RoundBalesStraw.Count; i++) {
                        _loc = new Vector2(this.transform.InverseTransformPoint(LC.RoundBalesStraw[i].position).x, this.transform.InverseTransformPoint(LC.RoundBalesStraw[i].position).z);
                        _loc0 = _loc - _c0;
                        _loc1 = _loc - _c1;
                        if (Mathf.Abs(LC.RoundBalesStraw[i].transform.position.y - spear_bale_bounds.transform.position.y) < spear_bale_bounds.size.y / 2 && 0 <= Vector2.Dot(_c10, _loc0) && Vector2.Dot(_c10, _loc0) <= Vector2.Dot(_c10, _c10) && 0 <= Vector2.Dot(_c21, _loc1) && Vector2.Dot(_c21, _loc1) <= Vector2.Dot(_c21, _c21)) {
                            if (hitch_type == HitchType.threept_3) {
                                show_attach_object_rear = true;
                            } else {
                                show_attach_object = true;
                            }
                            break;
                        }
                    }
                    for (int i = 0; i < LC.SquareBalesHay.Count; i++) {
                        _loc = new Vector2(this.transform.InverseTransformPoint(LC.SquareBalesHay[i].position).x, this.transform.InverseTransformPoint(LC.SquareBalesHay[i].position).z);
                        _loc0 = _loc - _c0;
                        _loc1 = _loc - _c1;
                        if (Mathf.Abs(LC.SquareBalesHay[i].transform.position.y - spear_bale_bounds.transform.position.y) < spear_bale_bounds.size.y / 2 && 0 <= Vector2.Dot(_c10, _loc0) && Vector2.Dot(_c10, _loc0) <= Vector2.Dot(_c10, _c10) && 0 <= Vector2.Dot(_c21, _loc1) && Vector2.Dot(_c21, _loc1) <= Vector2.Dot(_c21, _c21)) {
                            if (hitch_type == HitchType.threept_3) {
                                show_attach_object_rear = true;
                            } else {
                                show_attach_object = true;
                            }
                            break;
                        }
                    }
                    for (int i = 0; i < LC.SquareBalesStraw.Count; i++) {
                        _loc = new Vector2(this.transform.InverseTransformPoint(LC.SquareBalesStraw[i].position).x, this.transform.InverseTransformPoint(LC.SquareBalesStraw[i].position).z);
                        _loc0 = _loc - _c0;
                        _loc1 = _loc - _c1;
                        if (Mathf.Abs(LC.SquareBalesStraw[i].transform.position.y - spear_bale_bounds.transform.position.y) < spear_bale_bounds.size.y / 2 && 0 <= Vector2.Dot(_c10, _loc0) && Vector2.Dot(_c10, _loc0) <= Vector2.Dot(_c10, _c10) && 0 <= Vector2.Dot(_c21, _loc1) && Vector2.Dot(_c21, _loc1) <= Vector2.Dot(_c21, _c21)) {
                            if (hitch_type == HitchType.threept_3) {
                                show_attach_object_rear = true;
                            } else {
                                show_attach_object = true;
                            }
                            break;
                        }
                    }
                } else if (hitch_type == HitchType.threept_3) {
                    show_attach_object_rear = true;
                } else {
                    show_attach_object = true;
                }
            }

            // Spears never show activate. Cutting and baling types need their hinge unfolded, if
            // they have one. Winged implements need their wings fully unfolded.
            if (hay_equipment_type != HayEquipmentType.spear) {
                if (hay_equipment_type == HayEquipmentType.mower || hay_equipment_type == HayEquipmentType.baler || hay_equipment_type == HayEquipmentType.square_baler || hay_equipment_type == HayEquipmentType.pull_forage_harvester || hay_equipment_type == HayEquipmentType.forage_harvester_header) { 
                    if (mowerHJa != null) {
                        if (unfolded) {
                            show_activate = true;
                        }
                    } else {
                        show_activate = true;
                    }
                } else if (hcWings != null && unfolded) {
                    show_activate = true;
                }
            }

            // While hitched, the LOD is forced to level 0, the implement's own brake is released
            // and the jack is raised. The disconnected branch below reverses all three.
            if (LODG) {
                LODG.ForceLOD(0);
            }
            if (VP != null) {
                VP.SetEbrake(0);
            }
            if (jack != null) {
                jack.localPosition = new Vector3(jack.localPosition.x, jack_up, jack.localPosition.z);
            }
            if (hay_equipment_type == HayEquipmentType.pull_forage_harvester) {
                arm_moved_left = true;
            }

            equipment_timer += Time.deltaTime;
            // Field work runs only while active and at most every 0.05 s. The timer is reset after
            // each pass, whether or not any work method was called.
            if (is_active && equipment_timer > 0.05f) {
                if (hay_equipment_type == HayEquipmentType.mower) {
                    if (mowerHJa != null) {
                        if (unfolded) {
                            Mow();
                        }
                    } else if (hitch_type == HitchType.header) {
                        if (connected_vehicle.feeder_spring.targetPosition > -2) {
                            Mow();
                        }
                    } else {
                        Mow();
                    }
                    // For a hired worker, the arm swings to the side chosen by the dominant
                    // horizontal axis of the implement's heading. The 0.05 dead zone leaves the
                    // target unchanged near the diagonals. For example, forward (0,0,1) gives
                    // vectorSideways 1, so the target is -arm_max_angle.
                    if (connected_vehicle.hired_worker && arm_HJ != null) {
                        float vectorForward = Vector3.Dot(Vector3.right, transform.forward);
                        float vectorSideways = Vector3.Dot(Vector3.forward, transform.forward);
                        if (Mathf.Abs(vectorSideways) > Mathf.Abs(vectorForward)) {
                            if (vectorSideways > 0.05f) {
                                JS.targetPosition = arm_max_angle * -1;
                            } else if (vectorSideways < -0.05f) {
                                JS.targetPosition = arm_max_angle;
                            }
                        } else {
                            if (vectorForward > 0.05f) {
                                JS.targetPosition = arm_max_angle;
                            } else if (vectorForward < -0.05f) {
                                JS.targetPosition = arm_max_angle * -1;
                            }
                        }

                        if (arm_HJ.spring.targetPosition != JS.targetPosition) {
                            arm_HJ.spring = JS;
                        }
                    }
                } else if (hay_equipment_type == HayEquipmentType.tedder) {
                    Ted();
                } else if (hay_equipment_type == HayEquipmentType.rake) {
                    Rake();
                } else if ((hay_equipment_type == HayEquipmentType.baler || hay_equipment_type == HayEquipmentType.square_baler) &&  storage < max_storage) {
                    if (!connected_vehicle.VP.reversing && !connected_vehicle.VP.highrange) {
                        Bale();
                    }
                } else if (hay_equipment_type == HayEquipmentType.pull_forage_harvester || (hay_equipment_type == HayEquipmentType.forage_harvester_header && connected_vehicle.feeder_spring.targetPosition < -0.01f)) {
                    if (!connected_vehicle.VP.reversing && !connected_vehicle.VP.highrange && forage_wagon != null && forage_wagon.storage < forage_wagon.max_storage) {
                        Forage();
                    }
                }
                equipment_timer = 0;
            }
            // This section runs every frame, unlike the timed work above. It handles animation,
            // effects and bale handling.
            if (is_active) {
                if (hay_equipment_type == HayEquipmentType.mower && FH_PS!=null) {
                    FH_PS_timer -= Time.deltaTime;
                    if (FH_PS_timer > 0 && !FH_PS.isPlaying) {
                        FH_PS.Play();
                    } else if (FH_PS_timer <= 0) {
                        FH_PS.Stop();
                    }
                }
                if (hay_equipment_type == HayEquipmentType.tedder) {
                    for (int i = 0; i < hay_wheels.Length; i++) {
                        // Even-indexed wheels turn at +720 deg/s and odd-indexed wheels at -720
                        // deg/s, so neighbouring rotors counter-rotate.
                        hay_wheels[i].Rotate(Vector3.up, (i % 2 == 0 ? 1 : -1) * 720 * Time.deltaTime, Space.World);
                    }
                }
                if (hay_equipment_type == HayEquipmentType.rake) {
                    for (int i = 0; i < hay_wheels.Length; i++) {
                        // Rake wheel speed scales with VP.velMag at 45 degrees per unit per
                        // second, so the wheels stop when the implement stops.
                        hay_wheels[i].Rotate(Vector3.forward, VP.velMag * 45 * Time.deltaTime, Space.World);
                    }
                }
                if (hay_equipment_type == HayEquipmentType.baler) {
                    for (int i = 0; i < hay_wheels.Length; i++) {
                        hay_wheels[i].Rotate(Vector3.left, 600 * Time.deltaTime, Space.World);
                    }
                    // Round bale ejection proceeds in steps. A local copy of the reference bale is
                    // spawned and unparented, and the hatch opens. Once the hatch is open the bale
                    // is rolled out. When it is more than 3 units from the implement, storage is
                    // reduced and the local copy is replaced by a networked bale.
                    if (storage >= max_storage) {
                        if (round_bale_created == null) {
                            if (crop_type == FieldController.CropType.hay_mound_dry) {
                                // The copy is taken from the hay reference only when the crop is
                                // hay_mound_dry. Any other crop type produces straw.
                                round_bale_created = Instantiate(round_bale_ref_hay, round_bale_ref_hay.transform.position, round_bale_ref_hay.transform.rotation);
                            } else {
                                round_bale_created = Instantiate(round_bale_ref_straw, round_bale_ref_straw.transform.position, round_bale_ref_straw.transform.rotation);
                            }
                            round_bale_created.SetActive(true);
                            round_bale_created.transform.parent = null;
                        }
                        baler_hatch.go_in = false;
                        baler_hatch.go_out = true;
                        // The hatch counts as open when its progress is within 0.05 of 1.
                        if (!waitforbale && Mathf.Abs(1 - baler_hatch.progress[0]) < 0.05f) {
                            waitforbale = true;
                        }
                        if (waitforbale) {
                            // The torque falls off linearly with distance and is zero at 3 units.
                            // For example, at 1 unit the factor is 5 * (3 - 1) = 10 along the back
                            // axis.
                            round_bale_created.GetComponent<Rigidbody>().AddRelativeTorque(Vector3.back * 5 * (3 - Vector3.Distance(round_bale_created.transform.position, transform.position)));
                        }
                        if (Vector3.Distance(round_bale_created.transform.position, transform.position) > 3) {
                            waitforbale = false;
                            // Subtracting max_storage, rather than zeroing storage, keeps any
                            // overflow collected in the same work pass.
                            storage -= max_storage;
                            // Only the master client spawns the networked bale and adds it to the
                            // LC list the spear scans. Every client destroys its local copy.
                            if (PhotonNetwork.isMasterClient) {
                                if (crop_type == FieldController.CropType.hay_mound_dry) {
                                    GameObject go = PhotonNetwork.Instantiate("FUSA_Round_Bale_Hay", round_bale_created.transform.position, round_bale_created.transform.rotation, 0);
                                    LC.RoundBalesHay.Add(go.transform);
                                }  else {
                                    GameObject go = PhotonNetwork.Instantiate("FUSA_Round_Bale_Straw", round_bale_created.transform.position, round_bale_created.transform.rotation, 0);
                                    LC.RoundBalesStraw.Add(go.transform);
                                }
                            }
                            Destroy(round_bale_created);
                            round_bale_created = null;
                        }
                    } else if (!waitforbale) {
                        baler_hatch.go_in = true;
                        baler_hatch.go_out = false;
                    }
                }
                if (hay_equipment_type == HayEquipmentType.square_baler) {
                    for (int i = 0; i < hay_wheels.Length; i++) {
                        hay_wheels[i].Rotate(Vector3.left, 600 * Time.deltaTime, Space.World);
                    }
                    // A square bale is created as soon as storage is positive and is parented to
                    // the implement. From then on its local position tracks fill level. For
                    // example, storage 50 of max 100 places it halfway to sq_bale_exit_pos.
                    if (storage > 0) {
                        if (round_bale_created == null) {
                            if (crop_type == FieldController.CropType.hay_mound_dry) {
                                round_bale_ref_hay.SetActive(true);
                                round_bale_ref_straw.SetActive(false);
                                round_bale_created = Instantiate(round_bale_ref_hay, round_bale_ref_hay.transform.position, round_bale_ref_hay.transform.rotation);
                            } else {
                                round_bale_ref_hay.SetActive(false);
                                round_bale_ref_straw.SetActive(true);
                                round_bale_created = Instantiate(round_bale_ref_straw, round_bale_ref_straw.transform.position, round_bale_ref_straw.transform.rotation);
                            }
                            round_bale_created.SetActive(true);
                            round_bale_created.transform.SetParent(this.transform,true);
                        } else {
                            // The interpolation starts from the hay reference's local position for
                            // both crop types.
                            round_bale_created.transform.localPosition = Vector3.Lerp(round_bale_ref_hay.transform.localPosition, sq_bale_exit_pos, (float)storage / max_storage);
                            if (storage >= max_storage) {
                                // Unlike the round baler, the square baler also spawns the
                                // networked bale when not in multiplayer. Storage then resets to
                                // 0, discarding any overflow.
                                if (!LC.playing_multiplayer || PhotonNetwork.isMasterClient) {
                                    if (crop_type == FieldController.CropType.hay_mound_dry) {
                                        GameObject go = PhotonNetwork.Instantiate("FUSA_Square_Bale_Hay", round_bale_created.transform.position, round_bale_created.transform.rotation, 0);
                                        LC.SquareBalesHay.Add(go.transform);
                                    }  else {
                                        GameObject go = PhotonNetwork.Instantiate("FUSA_Square_Bale_Straw", round_bale_created.transform.position, round_bale_created.transform.rotation, 0);
                                        LC.SquareBalesStraw.Add(go.transform);
                                    }
                                }
                                Destroy(round_bale_created);
                                round_bale_created = null;
                                storage = 0;
                            }
                        }
                    } else {
                        // With nothing stored, both reference bales are hidden.
                        round_bale_ref_hay.SetActive(false);
                        round_bale_ref_straw.SetActive(false);
                    }
                }
                if (hay_equipment_type == HayEquipmentType.pull_forage_harvester || hay_equipment_type == HayEquipmentType.forage_harvester_header) {
                    if (hay_wheels.Length > 0) {
                        for (int i = 0; i < hay_wheels.Length; i++) {
                            if (hay_equipment_type == HayEquipmentType.pull_forage_harvester) {
                                hay_wheels[i].Rotate(Vector3.left, 600 * Time.deltaTime, Space.World);
                            } else {
                                hay_wheels[i].Rotate(Vector3.right, 600 * Time.deltaTime, Space.World);
                            }
                        }
                    }
                    if (hay_equipment_type == HayEquipmentType.forage_harvester_header) {
                        // The header has no particle system of its own. Each frame it uses the
                        // connected vehicle's fh_PS.
                        FH_PS = connected_vehicle.fh_PS;

                        RaycastHit b1, b2, b3;
                        // Three downward rays of 4 units, each starting 1 unit above a probe point
                        // and using layer mask 256. Height correction happens only when all three
                        // rays hit.
                        if (Physics.Raycast(base_position[0].position + Vector3.up, Vector3.down, out b1, 4, 256) &&
                            Physics.Raycast(base_position[1].position + Vector3.up, Vector3.down, out b2, 4, 256) &&
                            Physics.Raycast(base_position[2].position + Vector3.up, Vector3.down, out b3, 4, 256)) {
                            // If any probe is within 0.05 of the ground, the header is adjusted
                            // with 2. Otherwise, if any probe is more than 0.1 above the ground,
                            // it is adjusted with -1. Clearances between these limits leave it
                            // unchanged. The low case is checked first, so it wins when both
                            // apply.
                            if (base_position[0].position.y - b1.point.y < 0.05f || base_position[1].position.y - b2.point.y < 0.05f || base_position[2].position.y - b3.point.y < 0.05f) {
                                connected_vehicle.AdjustForageHeader(2);
                            } else if (base_position[0].position.y - b1.point.y > 0.1f || base_position[1].position.y - b2.point.y > 0.1f || base_position[2].position.y - b3.point.y > 0.1f) {
                                connected_vehicle.AdjustForageHeader(-1);
                            }
                        }
                    }
                    // Picks the nearest implement with silage crop and room left within 13 units
                    // of the vehicle. The target must also be more than 40 degrees off this
                    // implement's forward. Each match lowers wagonDistance, so later candidates
                    // must be closer still.
                    float wagonDistance = 13;
                    forage_wagon = null;
                    for (int i = 0; i < LC.Implements.Count; i++) {
                        if (LC.Implements[i].crop_type == FieldController.CropType.silage && LC.Implements[i].storage <= LC.Implements[i].max_storage && Vector3.Distance(connected_vehicle.transform.position, LC.Implements[i].transform.position) < wagonDistance && Vector3.Angle(LC.Implements[i].transform.position - connected_vehicle.transform.position, transform.forward) > 40) {
                            forage_wagon = LC.Implements[i];
                            wagonDistance = Vector3.Distance(forage_wagon.transform.position, connected_vehicle.transform.position);
                        }
                    }
                    if (forage_wagon != null) {
                        if (hay_equipment_type == HayEquipmentType.forage_harvester_header) {
                            // Spreader 0 yaws toward the wagon, clamped to between 70 and 290
                            // degrees. Spreader 1 pitches by -2 degrees per unit of distance,
                            // capped at -26. For example, a wagon 8 units away gives -16. Spreader
                            // 2 aims straight at the target but keeps only its pitch.
                            connected_vehicle.combine_spreaders[0].LookAt(new Vector3(forage_wagon.forage_wagon_target.position.x, connected_vehicle.combine_spreaders[0].position.y, forage_wagon.forage_wagon_target.position.z));
                            connected_vehicle.combine_spreaders[0].localEulerAngles = new Vector3(connected_vehicle.combine_spreaders[0].localEulerAngles.x, Mathf.Clamp(connected_vehicle.combine_spreaders[0].localEulerAngles.y, 70, 290), connected_vehicle.combine_spreaders[0].localEulerAngles.z);
                            connected_vehicle.combine_spreaders[1].localEulerAngles = new Vector3(Mathf.Clamp(wagonDistance * -2, -26, 0), 0, 0);
                            connected_vehicle.combine_spreaders[2].LookAt(forage_wagon.forage_wagon_target.position);
                            connected_vehicle.combine_spreaders[2].localEulerAngles = new Vector3(connected_vehicle.combine_spreaders[2].localEulerAngles.x,0,0);
                        } else {
                            FH_chute.LookAt(new Vector3(forage_wagon.forage_wagon_target.position.x, FH_chute.position.y, forage_wagon.forage_wagon_target.position.z));
                            FH_chute_tip.LookAt(forage_wagon.forage_wagon_target.position);
                            FH_chute_tip.localEulerAngles = new Vector3(FH_chute_tip.localEulerAngles.x, 0, 0);
                        }
                    } else if (hay_equipment_type == HayEquipmentType.forage_harvester_header) {
                        // With no wagon in range, the spreaders return toward their rest pose at
                        // 10 degrees per second.
                        connected_vehicle.combine_spreaders[0].localRotation = Quaternion.RotateTowards(connected_vehicle.combine_spreaders[0].localRotation, Quaternion.Euler(0, 180, 0), Time.deltaTime * 10);
                        connected_vehicle.combine_spreaders[1].localRotation = Quaternion.RotateTowards(connected_vehicle.combine_spreaders[1].localRotation, Quaternion.identity, Time.deltaTime * 10);
                        connected_vehicle.combine_spreaders[2].localRotation = Quaternion.RotateTowards(connected_vehicle.combine_spreaders[2].localRotation, Quaternion.Euler(60.556f, 0, 0), Time.deltaTime * 10);
                    }

                    if (FH_PS != null) {
                        FH_PS_timer -= Time.deltaTime;

                        if (forage_wagon != null) {
                            if (hay_equipment_type == HayEquipmentType.forage_harvester_header) {
                                // Particle lifetime is distance divided by 5, so the stream
                                // reaches the wagon at 5 units per second. For example, a 10-unit
                                // gap gives a 2 s lifetime.
                                FH_PS.startLifetime = Vector3.Distance(connected_vehicle.combine_spreaders[2].position, forage_wagon.forage_wagon_target.position) / 5;
                            } else {
                                FH_PS.startLifetime = Vector3.Distance(FH_chute_tip.position, forage_wagon.forage_wagon_target.position) / 5;
                            }
                        }

                        if (FH_PS_timer > 0 && !FH_PS.isPlaying) {
                            FH_PS.Play();
                        } else if (FH_PS_timer <= 0) {
                            FH_PS.Stop();
                        }
                    }
                }
            } else {
                if (FH_PS != null) {
                    FH_PS.Stop();
                }
                if (hay_equipment_type == HayEquipmentType.forage_harvester_header) {
                    connected_vehicle.combine_spreaders[0].localRotation = Quaternion.RotateTowards(connected_vehicle.combine_spreaders[0].localRotation, Quaternion.Euler(0, 180, 0), Time.deltaTime * 10);
                    connected_vehicle.combine_spreaders[1].localRotation = Quaternion.RotateTowards(connected_vehicle.combine_spreaders[1].localRotation, Quaternion.identity, Time.deltaTime * 10);
                    connected_vehicle.combine_spreaders[2].localRotation = Quaternion.RotateTowards(connected_vehicle.combine_spreaders[2].localRotation, Quaternion.Euler(60.556f, 0, 0), Time.deltaTime * 10);
                }
            }

            // Wings follow fold every frame. folded and unfolded become true only once travel is
            // within 0.05 of complete, and both stay false while moving, which blocks activation
            // and raising.
            if (hcWings) {
                if (fold) {
                    hcWings.go_in = true;
                    hcWings.go_out = false;
                } else {
                    hcWings.go_in = false;
                    hcWings.go_out = true;
                }
                folded = (hcWings.go_in && Mathf.Abs(1 - hcWings.progress[0]) < 0.05f) ? true : false;
                unfolded = (hcWings.go_out && Mathf.Abs(1 - hcWings.progress[0]) < 0.05f) ? true : false;
            }

            // The two rake arms slide between local x of ±1.5 (out) and 0 (in) with hydraulic
            // progress. They use fixed z and depend on rake_arms having at least two entries.
            if (hcWings && rake_arms.Length>0) {
                if (hcWings.go_in) {
                    rake_arms[0].localPosition = Vector3.Lerp(new Vector3(-1.5f, 0, -1.15259f), new Vector3(0, 0, -1.15259f), hcWings.progress[0]);
                    rake_arms[1].localPosition = Vector3.Lerp(new Vector3(1.5f, 0, -1.15259f), new Vector3(0, 0, -1.15259f), hcWings.progress[0]);
                } else if (hcWings.go_out) {
                    rake_arms[0].localPosition = Vector3.Lerp(new Vector3(0, 0, -1.15259f), new Vector3(-1.5f, 0, -1.15259f), hcWings.progress[0]);
                    rake_arms[1].localPosition = Vector3.Lerp(new Vector3(0, 0, -1.15259f), new Vector3(1.5f, 0, -1.15259f), hcWings.progress[0]);
                }
            }

            if (hcWheels) {
                show_raise = true;
                // hcWheels are driven out only when raise is set and the wings are unfolded.
                // Otherwise they go in, so folding the wings also retracts them.
                if (raise && unfolded) {
                    hcWheels.go_in = false;
                    hcWheels.go_out = true;
                } else {
                    hcWheels.go_in = true;
                    hcWheels.go_out = false;
                }
                raised = (hcWheels.go_in && Mathf.Abs(1 - hcWheels.progress[0]) < 0.05f) ? true : false;
                lowered = (hcWheels.go_out && Mathf.Abs(1 - hcWheels.progress[0]) < 0.05f) ? true : false;
            } else if (threept_top!=null) {
                raised = (connected_vehicle.HydraulicA.go_out && Mathf.Abs(1 - connected_vehicle.HydraulicA.progress[0]) < 0.05f) ? true : false;
                lowered = (connected_vehicle.HydraulicA.go_in && Mathf.Abs(1 - connected_vehicle.HydraulicA.progress[0]) < 0.05f) ? true : false;
            }
        } else {
            if (LODG) {
                // ForceLOD(-1) returns the LOD group to automatic level selection.
                LODG.ForceLOD(-1);
            }
            if (VP != null) {
                VP.SetEbrake(1);
            }
            if (jack != null) {
                jack.localPosition = new Vector3(jack.localPosition.x, jack_down, jack.localPosition.z);
            }
            if (FH_PS!=null) {
                FH_PS.Stop();
            }
        }

        // Only the master client may be hired in multiplayer. This overrides the field-extent
        // check above.
        if(LC.playing_multiplayer && !PhotonNetwork.isMasterClient) {
            is_hireable = false;
        }

        // If any attached bale's PhotonView has become null, for example because it was destroyed,
        // everything is detached and the change is broadcast.
        if (hay_equipment_type == HayEquipmentType.spear && attached_PVs.Count>0) {
            for (int i = 0; i < attached_PVs.Count; i++) {
                if (attached_PVs[i] == null) {
                    AttachDetachObjectsToSpear(1,false);
                }
            }
        }
    }

    /// <summary>
    /// Applies the mower cut to each trigger. An x result of 1 from FieldAction counts as a cut.
    /// Swathers pass rake_output_locations[0] as the output point, while other vehicles use the
    /// plain mow action.
    /// </summary>
    public void Mow() {

        bool cut = false;
        if (FC == null) {
            return;
        }
        if (connected_vehicle.VT == VehicleController.VehicleType.swather) {
            foreach (Collider trigger in triggers) {
                if (FC.FieldAction(FieldController.ActionType.swather, crop_type, trigger, rake_output_locations[0].position).x == 1) {
                    cut = true;
                }
            }
        } else {
            foreach (Collider trigger in triggers) {
                if (FC.FieldAction(FieldController.ActionType.mow, crop_type, trigger).x == 1) {
                    cut = true;
                }
            }
        }

        // Dirt grows by 0.0033 per second on both the implement and the vehicle. The amount is
        // scaled by the frame time of the call that does the work.
        dirt_level += 0.0033f * Time.deltaTime;
        connected_vehicle.dirt_level += 0.0033f * Time.deltaTime;

        // A cut sets the audio pitch and restarts the particle timer that Update counts down.
        if (audio != null && cut) {
            audio.pitch = 0.9f;
            FH_PS_timer = 1;
        }
    }

    /// <summary>
    /// Teds under every trigger. The FieldAction result is not used, so dirt accrues even when
    /// nothing was tedded.
    /// </summary>
    public void Ted() {
        if (FC == null) {
            return;
        }
        foreach (Collider trigger in triggers) {
            FC.FieldAction(FieldController.ActionType.ted, crop_type, trigger);
        }
        dirt_level += 0.0033f * Time.deltaTime;
        connected_vehicle.dirt_level += 0.0033f * Time.deltaTime;
    }

    /// <summary>
    /// Each trigger i sends its output to rake_output_locations[i], so that array must be at least
    /// as long as triggers.
    /// </summary>
    public void Rake() {
        if (FC == null) {
            return;
        }
        for (int i = 0; i < triggers.Length; i++) {
            FC.FieldAction(FieldController.ActionType.rake, crop_type, triggers[i],rake_output_locations[i].position);
        }
        dirt_level += 0.0033f * Time.deltaTime;
        connected_vehicle.dirt_level += 0.0033f * Time.deltaTime;
    }

    /// <summary>
    /// Sums the integer part of each trigger's x result into storage. The sign of y switches
    /// crop_type to hay (positive) or straw (negative), and a later trigger overrides an earlier
    /// one. Dirt accrues only when something was baled.
    /// </summary>
    public void Bale() {
        if (FC == null) {
            return;
        }
        Vector2 baleOut = Vector2.zero;
        int baleTotal = 0;
        foreach (Collider trigger in triggers) {
            baleOut = FC.FieldAction(FieldController.ActionType.bale, crop_type, trigger);
            baleTotal += (int)baleOut.x;
            if (baleOut.y>0) {
                crop_type = FieldController.CropType.hay_mound_dry;
            }else if (baleOut.y < 0) {
                crop_type = FieldController.CropType.straw_mound;
            }
        }
        if (baleTotal > 0) {
            storage += baleTotal;
            dirt_level += 0.0033f * Time.deltaTime;
            connected_vehicle.dirt_level += 0.0033f * Time.deltaTime;
        }
    }

    /// <summary>
    /// Only corn and hay crops yield forage, and any other crop_type adds nothing. The amount goes
    /// straight into the wagon, which becomes silage, so Update must have found forage_wagon before
    /// calling this.
    /// </summary>
    public void Forage() {
        if (FC == null) {
            return;
        }
        int forage_amount = 0;
        for (int i = 0; i < triggers.Length; i++) {
            if (crop_type== FieldController.CropType.corn) {
                forage_amount += (int)FC.FieldAction(FieldController.ActionType.forage_corn, crop_type, triggers[i]).x;
            } else if (crop_type == FieldController.CropType.hay) {
                forage_amount += (int)FC.FieldAction(FieldController.ActionType.forage_hay, crop_type, triggers[i]).x;
            }
        }
        if (forage_amount > 0) {
            FH_PS_timer = 1;
            forage_wagon.storage += forage_amount;
            forage_wagon.crop_type = FieldController.CropType.silage;
            dirt_level += 0.0033f * Time.deltaTime;
            connected_vehicle.dirt_level += 0.0033f * Time.deltaTime;
            if (forage_wagon) {
                forage_wagon.dirt_level += 0.0033f * Time.deltaTime;
            }
        }
    }

    /// <summary>
    /// Fold toggle. It flips fold for winged implements and toggles the target of each joint
    /// present. All joints share JS, and each is assigned afterwards because JS is a copy.
    /// </summary>
    public override void Action1() {
        if (hcWings != null) {
            fold = !fold;
        }
        if (arm_HJ != null) {
            // From centre (between -2 and 2), the arm swings away from its last side and the flag
            // flips. For example, if the last swing was left, the target becomes -arm_max_angle.
            // From either side, the arm returns to 0.
            if (JS.targetPosition < 2 && JS.targetPosition > -2) {
                if (arm_moved_left) {
                    JS.targetPosition = arm_max_angle * -1;
                    arm_moved_left = false;
                } else {
                    JS.targetPosition = arm_max_angle;
                    arm_moved_left = true;
                }
            } else {
                JS.targetPosition = 0;
            }

            arm_HJ.spring = JS;
        }
        if (grapple_HJa != null && (hay_equipment_type != HayEquipmentType.loader_grapple && hay_equipment_type != HayEquipmentType.wheel_loader_grapple)) {
            // A non-loader grapple alternates between 0 and 55 degrees, based on the joint's
            // current target.
            if (grapple_HJa.spring.targetPosition >= 1) {
                JS.targetPosition = 0;
            } else {
                JS.targetPosition = 55;
            }

            grapple_HJa.spring = JS;
            if (grapple_HJb != null) {
                grapple_HJb.spring = JS;
            }
        }
        if (mowerHJa != null && hay_equipment_type==HayEquipmentType.mower) {
            // Mower hinges alternate between 0 (unfolded, work allowed) and 87 (folded). unfolded
            // is set immediately rather than waiting for the joint to move.
            if (mowerHJa.spring.targetPosition >= 1) {
                JS.targetPosition = 0;
                unfolded = true;
            } else {
                JS.targetPosition = 87;
                unfolded = false;
            }

            mowerHJa.spring = JS;
            if (mowerHJb != null) {
                mowerHJb.spring = JS;
            }
        }

    }

    /// <summary>
    /// Raising can be toggled only while unfolded. Update also lowers the wheels again whenever
    /// unfolded becomes false.
    /// </summary>
    public override void Action2() {
        if (unfolded) {
            raise = !raise;
        }
    }

    /// <summary>
    /// Winged implements can be switched on or off only when fully unfolded. Others toggle freely.
    /// </summary>
    public override void Action3() {
        if (hcWings != null) {
            if (unfolded) {
                is_active = !is_active;
            }
        } else {
            is_active = !is_active;
        }
        // Front-hitched spears use this action to attach or detach. Because detach is 0, the call
        // attaches when the spear is empty and detaches otherwise.
        if(hay_equipment_type == HayEquipmentType.spear && hitch_type != HitchType.threept_3) {
            AttachDetachObjectsToSpear(0, false);
        }
    }

    public override void Action4() {
        // A front loader grapple alternates between 0 and 70 degrees. A wheel loader grapple
        // alternates between 0 and -90, testing for targets of -1 or below.
        if (grapple_HJa != null && hay_equipment_type == HayEquipmentType.loader_grapple) {
            if (grapple_HJa.spring.targetPosition >= 1) {
                JS.targetPosition = 0;
            } else {
                JS.targetPosition = 70;
            }

            grapple_HJa.spring = JS;
            if (grapple_HJb != null) {
                grapple_HJb.spring = JS;
            }
        }
        if (grapple_HJa != null && hay_equipment_type == HayEquipmentType.wheel_loader_grapple) {
            if (grapple_HJa.spring.targetPosition <= -1) {
                JS.targetPosition = 0;
            } else {
                JS.targetPosition = -90;
            }

            grapple_HJa.spring = JS;
            if (grapple_HJb != null) {
                grapple_HJb.spring = JS;
            }
        }
        // Rear three-point spears use this action for attaching, with the same toggle behaviour as
        // Action3.
        if (hay_equipment_type == HayEquipmentType.spear && hitch_type == HitchType.threept_3) {
            AttachDetachObjectsToSpear(0, false);
        }
    }

    /// <summary>
    /// For each grapple joint present, turns connected-anchor auto-configuration off, sets the
    /// anchor to one and then to zero, and turns auto-configuration back on. Both joints end with
    /// anchor zero and auto-configuration enabled.
    /// </summary>
    public void FixGrappleScale() {
        if (grapple_HJa != null) {
            grapple_HJa.autoConfigureConnectedAnchor = false;
            grapple_HJa.anchor = Vector3.one;
            grapple_HJa.anchor = Vector3.zero;
            grapple_HJa.autoConfigureConnectedAnchor = true;
        }

        if (grapple_HJb != null) {
            grapple_HJb.autoConfigureConnectedAnchor = false;
            grapple_HJb.anchor = Vector3.one;
            grapple_HJb.anchor = Vector3.zero;
            grapple_HJb.autoConfigureConnectedAnchor = true;
        }
    }

    /// <summary>
    /// With detach 0 and nothing attached, every bale inside the spear bounds is joined to this
    /// object with a new FixedJoint, using the same rectangle test as Update. Unlike that test, it
    /// does not stop at the first match. Any other call, including detach 0 while loaded, destroys
    /// all joints and clears the three lists.
    /// </summary>
    public void AttachDetachObjectsToSpear(int detach, bool is_rpc) {
        if (detach == 0 && attached_PVs.Count == 0) {
            Vector2 _c0 = new Vector2(spear_bale_bounds.transform.localPosition.x - spear_bale_bounds.size.x / 2, spear_bale_bounds.transform.localPosition.z - spear_bale_bounds.size.z / 2);
            Vector2 _c1 = new Vector2(spear_bale_bounds.transform.localPosition.x - spear_bale_bounds.size.x / 2, spear_bale_bounds.transform.localPosition.z + spear_bale_bounds.size.z / 2);
            Vector2 _c2 = new Vector2(spear_bale_bounds.transform.localPosition.x + spear_bale_bounds.size.x / 2, spear_bale_bounds.transform.localPosition.z + spear_bale_bounds.size.z / 2);
            Vector2 _c3 = new Vector2(spear_bale_bounds.transform.localPosition.x + spear_bale_bounds.size.x / 2, spear_bale_bounds.transform.localPosition.z - spear_bale_bounds.size.z / 2);
            Vector2 _c10 = _c1 - _c0;
            Vector2 _c21 = _c2 - _c1;
            Vector2 _loc0 = Vector2.zero;
            Vector2 _loc1 = Vector2.zero;
            Vector2 _loc;
            for (int i = 0; i < LC.RoundBalesHay.Count; i++) {
                _loc = new Vector2(this.transform.InverseTransformPoint(LC.RoundBalesHay[i].position).x, this.transform.InverseTransformPoint(LC.RoundBalesHay[i].position).z);
                _loc0 = _loc - _c0;
                _loc1 = _loc - _c1;
                if (Mathf.Abs(LC.RoundBalesHay[i].transform.position.y - spear_bale_bounds.transform.position.y) < spear_bale_bounds.size.y / 2 && 0 <= Vector2.Dot(_c10, _loc0) && Vector2.Dot(_c10, _loc0) <= Vector2.Dot(_c10, _c10) && 0 <= Vector2.Dot(_c21, _loc1) && Vector2.Dot(_c21, _loc1) <= Vector2.Dot(_c21, _c21)) {
                    attached_objects.Add(LC.RoundBalesHay[i].gameObject);
                    // The joint is added to this implement and connected to the bale's Rigidbody.
                    // The object, joint and view lists grow together, so index i refers to the
                    // same bale in each.
                    attachment_FJs.Add(this.gameObject.AddComponent<FixedJoint>());
                    attachment_FJs[attachment_FJs.Count - 1].connectedBody = LC.RoundBalesHay[i].GetComponent<Rigidbody>();
                    attached_PVs.Add(LC.RoundBalesHay[i].GetComponent<PhotonView>());
                }
            }
            for (int i = 0; i < LC.RoundBalesStraw.Count; i++) {
                _loc = new Vector2(this.transform.InverseTransformPoint(LC.RoundBalesStraw[i].position).x, this.transform.InverseTransformPoint(LC.RoundBalesStraw[i].position).z);
                _loc0 = _loc - _c0;
                _loc1 = _loc - _c1;
                if (Mathf.Abs(LC.RoundBalesStraw[i].transform.position.y - spear_bale_bounds.transform.position.y) < spear_bale_bounds.size.y / 2 && 0 <= Vector2.Dot(_c10, _loc0) && Vector2.Dot(_c10, _loc0) <= Vector2.Dot(_c10, _c10) && 0 <= Vector2.Dot(_c21, _loc1) && Vector2.Dot(_c21, _loc1) <= Vector2.Dot(_c21, _c21)) {
                    attached_objects.Add(LC.RoundBalesStraw[i].gameObject);
                    attachment_FJs.Add(this.gameObject.AddComponent<FixedJoint>());
                    attachment_FJs[attachment_FJs.Count - 1].connectedBody = LC.RoundBalesStraw[i].GetComponent<Rigidbody>();
                    attached_PVs.Add(LC.RoundBalesStraw[i].GetComponent<PhotonView>());
                }
            }
            for (int i = 0; i < LC.SquareBalesHay.Count; i++) {
                _loc = new Vector2(this.transform.InverseTransformPoint(LC.SquareBalesHay[i].position).x, this.transform.InverseTransformPoint(LC.SquareBalesHay[i].position).z);
                _loc0 = _loc - _c0;
                _loc1 = _loc - _c1;
                if (Mathf.Abs(LC.SquareBalesHay[i].transform.position.y - spear_bale_bounds.transform.position.y) < spear_bale_bounds.size.y / 2 && 0 <= Vector2.Dot(_c10, _loc0) && Vector2.Dot(_c10, _loc0) <= Vector2.Dot(_c10, _c10) && 0 <= Vector2.Dot(_c21, _loc1) && Vector2.Dot(_c21, _loc1) <= Vector2.Dot(_c21, _c21)) {
                    attached_objects.Add(LC.SquareBalesHay[i].gameObject);
                    attachment_FJs.Add(this.gameObject.AddComponent<FixedJoint>());
                    attachment_FJs[attachment_FJs.Count - 1].connectedBody = LC.SquareBalesHay[i].GetComponent<Rigidbody>();
                    attached_PVs.Add(LC.SquareBalesHay[i].GetComponent<PhotonView>());
                }
            }
            for (int i = 0; i < LC.SquareBalesStraw.Count; i++) {
                _loc = new Vector2(this.transform.InverseTransformPoint(LC.SquareBalesStraw[i].position).x, this.transform.InverseTransformPoint(LC.SquareBalesStraw[i].position).z);
                _loc0 = _loc - _c0;
                _loc1 = _loc - _c1;
                if (Mathf.Abs(LC.SquareBalesStraw[i].transform.position.y - spear_bale_bounds.transform.position.y) < spear_bale_bounds.size.y / 2 && 0 <= Vector2.Dot(_c10, _loc0) && Vector2.Dot(_c10, _loc0) <= Vector2.Dot(_c10, _c10) && 0 <= Vector2.Dot(_c21, _loc1) && Vector2.Dot(_c21, _loc1) <= Vector2.Dot(_c21, _c21)) {
                    attached_objects.Add(LC.SquareBalesStraw[i].gameObject);
                    attachment_FJs.Add(this.gameObject.AddComponent<FixedJoint>());
                    attachment_FJs[attachment_FJs.Count - 1].connectedBody = LC.SquareBalesStraw[i].GetComponent<Rigidbody>();
                    attached_PVs.Add(LC.SquareBalesStraw[i].GetComponent<PhotonView>());
                }
            }
            // Local calls broadcast the result so other clients repeat the scan. Calls that arrive
            // by RPC pass is_rpc true so they are not sent back out. Nothing is sent if no bale
            // was found.
            if (LC.playing_multiplayer && !is_rpc && attached_PVs.Count > 0) {
                PV.RPC("SyncAttachObjectsSpear", PhotonTargets.Others, 0);
            }
        } else {
            // Detaching an empty spear does nothing and sends no RPC.
            if (attached_PVs.Count == 0 && attachment_FJs.Count == 0) {
                return;
            }
            if (attachment_FJs.Count > 0) {
                for (int i = 0; i < attachment_FJs.Count; i++) {
                    Destroy(attachment_FJs[i]);
                }
            }
            attachment_FJs.Clear();
            attached_objects.Clear();
            attached_PVs.Clear();
            if (LC.playing_multiplayer && !is_rpc) {
                PV.RPC("SyncAttachObjectsSpear", PhotonTargets.Others, 1);
            }
        }
    }

    /// <summary>
    /// Applies the owner's periodic state. JS only receives the new target here, and the non-owner
    /// branch of Update writes it into the joints on the next frame.
    /// </summary>
    [PunRPC]
    void SyncImplementData(bool mp_is_active, byte mp_crop_type, int mp_storage, float mp_dirt_level, float mp_age, bool mpFold, bool mpRaise, int spring) {
        is_active = mp_is_active;
        crop_type = (FieldController.CropType)mp_crop_type;
        // The master client keeps its own storage. A round baler's storage is never overwritten,
        // so its local bale-ejection countdown is left alone.
        if (!PhotonNetwork.isMasterClient&&hay_equipment_type!=HayEquipmentType.baler) {
            storage = mp_storage;
        }
        dirt_level = mp_dirt_level;
        age = mp_age;
        fold = mpFold;
        raise = mpRaise;
        JS.targetPosition = spring;
    }

    /// <summary>
    /// Receives a remote attach (0) or detach (1) and repeats it locally, with is_rpc set so it
    /// does not broadcast again.
    /// </summary>
    [PunRPC]
    void SyncAttachObjectsSpear(int detach) {
        AttachDetachObjectsToSpear(detach, true);
    }
}
