/*
 * Moves grain, feed, silage, hay, straw, milk and logs between objects while two trigger colliders
 * overlap. An unloading trigger's OnTriggerStay finds the GrainTriggers it touches and picks a
 * source from the controller references that are set. It then offers a chunk to that trigger's
 * ReceiveGrain. When the chunk is accepted, it takes the amount from the source, and most branches
 * set PS_timer to 1. ReceiveGrain picks a destination the same way, by which controller reference
 * is set, and returns whether it took the amount. Update counts PS_timer and auger_out_timer down,
 * so the particles, grain doors, spinning augers and VC.auger_out stay on only while contacts keep
 * refreshing them.
 */
using UnityEngine;

public class GrainTriggers : MonoBehaviour {

	
	/// <summary>
	/// Found by tag in Start and used later for the current vehicle, the bale and log tracking
	/// lists and money, so Start must run before any trigger contact.
	/// </summary>
	private LevelController LC;
	public VehicleController VC;
	public ImplementController IC;
	public TrailerController TC;
	
	public bool unloads_grain;										//enable this bool if the trigger belongs to grain augers
	public bool is_combine_detect_trailer_trigger;					//enable this bool if the trigger belongs to the combine's auger detection radius triggers
	public bool requires_pto;										//if the attached implement requires a pto to operate
	public bool is_mixer_wagon;										//if the implement is a mixer wagon
	public bool is_silo;											//if it belongs to a silo
	public bool is_feedbin;											//if it belongs to a feedbin
	public bool is_feedmound;										//if it belongs to the feed mound
	public bool is_feedwagon;										//if it belongs to a feed wagon
	public bool is_haybale;											//if it belongs to a hay bale
	public bool is_strawbale;										//if it belongs to a straw bale
	public bool is_milk;											//if it belongs to a milk auger
	public bool is_sawmill;											//if it belongs to the sawmill
	public bool is_log;												//if it belongs to a log
	public bool is_hay_sale;										//if it belongs to a hay/straw sell trigger
	/// <summary>
	/// Euler Z angle in degrees; doors are always lerped back to 0 when closing.
	/// </summary>
	public float grain_door_open_angle = 90f;						//defines the level of grain door opening for augers
	
	public ParticleSystem PS;										//particle system for an augering auger
	public GrainPlatform GP;										//grain platform component
	public DairyFarmController DFC;									//dairy farm component
	public HogBarnController HBC;									//hog barn component
	public FeedLotController FLC;									//feedlot component
	public BarnController BC;										//barn component
	public GrainElevator GE;										//grain elevator component
	public Transform grain_door;									//if the implement has a grain door
	public Transform[] augers;										//for feed wagons and such
	public AugerLineup AL;											//augerlineup component
	
	/// <summary>
	/// Picks the HBC barn (0 or 1) or BC feeder (0 to 2) in ReceiveGrain and is passed to
	/// FLC.AddToFeedMound; any other value makes the HBC and BC branches refuse.
	/// </summary>
	[HideInInspector]
	public int barn_number;											//shows the barn number for barn feedbins
	
	/// <summary>
	/// Set to 1 on each successful transfer and reduced in Update, so unloading effects continue
	/// for about one second after the last accepted chunk.
	/// </summary>
	private float PS_timer;											//timer for particle system
	/// <summary>
	/// Set to 3 whenever any GrainTriggers is inside the combine's detection trigger, so
	/// VC.auger_out stays true for about three seconds after contact ends.
	/// </summary>
	private float auger_out_timer;									//timer for auger out State
	/// <summary>
	/// Read once from PS at Start; the target that the emission rate eases back up to after it was
	/// zeroed.
	/// </summary>
	private float max_emission;										//max pS emission rate
	
	private void Start () {
		// FindGameObjectWithTag returns null when no object has the tag, so GetComponent would
		// then throw.
		LC = GameObject.FindGameObjectWithTag ("LevelController").GetComponent<LevelController> ();
		if (PS) {
			max_emission = PS.emissionRate;
		}
		if (is_mixer_wagon) {
			// Mixer wagons read TC from the implement's GameObject, which replaces any inspector
			// value; IC must be assigned on mixer wagon triggers.
			TC = IC.GetComponent<TrailerController> ();
		}
		// Placing the trigger on the LoadingTriggers layer lets the physics layer settings decide
		// which colliders it can meet.
		gameObject.layer = LayerMask.NameToLayer ("LoadingTriggers");
	}
	
	private void Update () {
		
		//Unloading grain
		if (unloads_grain) {
				// Keeps going below zero with no harm, because it is only compared with 0.
				PS_timer -= Time.deltaTime;
			if (PS_timer > 0) {
				if (PS) {
					if (!PS.isPlaying) {
						PS.Play ();
					}
					// The lerp factor grows as the timer drains. At 0.98 the rate moves 2% toward
					// max per frame; at 0.5 it moves halfway.
					PS.emissionRate = Mathf.Lerp (PS.emissionRate, max_emission, Mathf.Clamp01 (1 - PS_timer));
				}
				if (grain_door != null) {
					// A factor of deltaTime*10 (about 0.17 at 60 frames per second) swings the
					// door toward the open angle a bit more each frame.
					grain_door.localRotation = Quaternion.Lerp (grain_door.localRotation, Quaternion.Euler (0, 0, grain_door_open_angle), Time.deltaTime * 10);
				}
				if (augers.Length > 0) {
					for (int x = 0; x < augers.Length; x++) {
						// 480 degrees per second around each auger's local X axis.
						augers [x].Rotate (Vector3.right, 480 * Time.deltaTime, Space.Self);
					}
				}
			} else {
				if (PS) {
					PS.Stop ();
					// Zeroing the rate makes the next unload ramp up from 0 in the branch above.
					PS.emissionRate = 0;
				}
				// Waits until every emitted particle is gone so the grain finishes falling before
				// the door shuts; with no PS it closes at once.
				if (grain_door != null && (!PS || PS.particleCount == 0)) {
					grain_door.localRotation = Quaternion.Lerp (grain_door.localRotation, Quaternion.Euler (0, 0, 0), Time.deltaTime * 10);
				}
			}
		}

		if (VC != null && is_combine_detect_trailer_trigger) {
			auger_out_timer -= Time.deltaTime;
			if (auger_out_timer > 0) {
				VC.auger_out = true;
			} else {
				VC.auger_out = false;
			}
		}

		// Feed wagon doors drift shut every frame at half the speed that ReceiveGrain nudges them
		// open, so they stay open only while chunks keep arriving.
		if (is_feedwagon && grain_door != null) {
			grain_door.localRotation = Quaternion.Lerp (grain_door.localRotation, Quaternion.Euler (0, 0, 0), Time.deltaTime * 5);
		}

	}
	
	/// <summary>
	/// Called once per physics step for each overlapping collider, with one chunk per call. At 50
	/// steps per second, 125-unit chunks move 6250 units per second.
	/// </summary>
	private void OnTriggerStay (Collider other) {

		if (is_combine_detect_trailer_trigger) {
			// Any GrainTriggers in range counts, not only trailers.
			GrainTriggers GT = other.gameObject.GetComponent<GrainTriggers> ();
			if (GT != null) {
				auger_out_timer = 3;
			}
		}

		if (unloads_grain) {
			// Receivers are GrainTriggers with unloads_grain off; from here the first matching
			// source wins, in the order VC, IC, GP, DFC, FLC, hay bale, straw bale, log, GE.
			GrainTriggers GT = other.gameObject.GetComponent<GrainTriggers> ();
			if (GT != null	&& GT.unloads_grain == false) {	//if what we're hovering over receives grain
				// A vehicle with empty storage falls through to the later source checks instead of
				// stopping here.
				if (VC != null	&& VC.storage > 0) {	//if this is a combine
					// An empty receiver reports none and accepts any crop; a receiver holding
					// another crop blocks the transfer.
					if (VC.crop_type != GT.GetCropType () && GT.GetCropType () != FieldController.CropType.none) {
						return;
					}
					// The chunk is the smaller of 125 and what is left: storage 80 offers 80.
					// Storage only drops if the receiver accepts.
					if (GT.ReceiveGrain (VC.crop_type, VC.moisture_level, Mathf.Clamp (125, 0, VC.storage))) {
						VC.storage -= Mathf.Clamp (125, 0, VC.storage);
						PS_timer = 1;
					}
				} else if (IC != null	&& IC.storage > 0	) {	//if this belongs to an implement
					if (IC.crop_type != GT.GetCropType () && GT.GetCropType () != FieldController.CropType.none) {	//if we're trying to unload grain into the wrong storage
						return;
					}
					if (is_mixer_wagon == true) {	//if this is a mixer wagon loaing trigger
						// Four ingredient fractions formatted to three decimals and sent as the
						// special instruction; the DFC and FLC branches of ReceiveGrain pass it on
						// to AddToFeedMound.
						string mixer_ratio = TC.mixer_hay.ToString ("0.000") + ":" + TC.mixer_straw.ToString ("0.000") + ":" + TC.mixer_feed.ToString ("0.000") + ":" + TC.mixer_silage.ToString ("0.000");
						// Each step takes 3 units for each ingredient present and 6 for silage:
						// hay plus silage gives 9.
						int amount = 0;
						if (TC.mixer_hay > 0) {
							amount += 3;
						}
						if (TC.mixer_straw > 0) {
							amount += 3;
						}
						if (TC.mixer_feed > 0) {
							amount += 3;
						}
						if (TC.mixer_silage > 0) {
							amount += 6;
						}
						// The wagon must also be active before anything is unloaded.
						if (IC.is_active && GT.ReceiveGrain(IC.crop_type, 0, Mathf.Clamp (amount, 0, IC.storage),mixer_ratio)) {
							IC.storage -= Mathf.Clamp (amount, 0, IC.storage);
							// Each ingredient fraction drops by its share of capacity: with
							// max_storage 3000, hay at 0.2 becomes 0.199.
							if (TC.mixer_hay > 0) {
								TC.mixer_hay = Mathf.Clamp01 (TC.mixer_hay - 3f / TC.max_storage);
							}
							if (TC.mixer_straw > 0) {
								TC.mixer_straw = Mathf.Clamp01 (TC.mixer_straw - 3f / TC.max_storage);
							}
							if (TC.mixer_feed > 0) {
								TC.mixer_feed = Mathf.Clamp01 (TC.mixer_feed - 3f / TC.max_storage);
							}
							if (TC.mixer_silage > 0) {
								TC.mixer_silage = Mathf.Clamp01 (TC.mixer_silage - 6f / TC.max_storage);
							}
							PS_timer = 1;
						}
					} else if (is_feedwagon == true) {
						// Feed wagons only unload into feed bins.
						if (GT.is_feedbin) {
							if (AL != null) {
								// Gives the AugerLineup the bin as its target, and unloading waits
								// until its distance is at most 1; with no AL nothing unloads.
								AL.bin_top = other.transform;
							}
							if (AL != null && AL.distance <= 1) {
								if (GT.ReceiveGrain (IC.crop_type, IC.moisture_level, Mathf.Clamp (125, 0, IC.storage))) {
									IC.storage -= Mathf.Clamp (125, 0, IC.storage);
									PS_timer = 1;
								}
							}
						}
					} else if (is_milk == true) {
						// Milk moves in chunks of 250 with no crop type and never starts the
						// particle timer.
						if (GT.ReceiveGrain (FieldController.CropType.none, 0, Mathf.Clamp (250, 0, IC.storage))) {
							IC.storage -= Mathf.Clamp (250, 0, IC.storage);
						}
					} else {	//for regular grain
						if (GT.ReceiveGrain (IC.crop_type, IC.moisture_level, Mathf.Clamp (125, 0, IC.storage))) {
							IC.storage -= Mathf.Clamp (125, 0, IC.storage);
							PS_timer = 1;
						}
					}
				} else if (GP != null) {//if this belongs to the grain platform
					//respect the crop types for certain vehicles
					if (GT.GetCropType () == FieldController.CropType.none) {
						if (GT.IC != null && GT.IC.connected_vehicle != null && LC.current_vehicle != null && GT.IC.connected_vehicle == LC.current_vehicle) {
							GP.UpdateButtons (GT);
						}
						// Covers an implement hitched through a trailer whose vehicle is the
						// current one.
						if (GT.IC != null && GT.IC.connected_trailer != null && LC.current_vehicle != null && GT.IC.connected_trailer.connected_vehicle != null && GT.IC.connected_trailer.connected_vehicle == LC.current_vehicle) {
							GP.UpdateButtons (GT);
						}
					} else if (GT.GetCropType () == FieldController.CropType.corn && GP.storage_corn > 0) {	//corn
						if (GT.ReceiveGrain (FieldController.CropType.corn, GP.moisture_corn, Mathf.Clamp (125, 0, GP.storage_corn))) {
							GP.storage_corn -= Mathf.Clamp (125, 0, GP.storage_corn);
							PS_timer = 1;
							return;
						}
					} else if (GT.GetCropType () == FieldController.CropType.wheat && GP.storage_wheat > 0) {	//wheat
						if (GT.ReceiveGrain (FieldController.CropType.wheat, GP.moisture_wheat, Mathf.Clamp (125, 0, GP.storage_wheat))) {
							GP.storage_wheat -= Mathf.Clamp (125, 0, GP.storage_wheat);
							PS_timer = 1;
							return;
						}
					} else if (GT.GetCropType () == FieldController.CropType.soybeans && GP.storage_soybeans > 0) {	//soybeans
						if (GT.ReceiveGrain (FieldController.CropType.soybeans, GP.moisture_soybeans, Mathf.Clamp (125, 0, GP.storage_soybeans))) {
							GP.storage_soybeans -= Mathf.Clamp (125, 0, GP.storage_soybeans);
							PS_timer = 1;
							return;
						}
					} else if (GT.GetCropType () == FieldController.CropType.barley && GP.storage_barley > 0) {	//barley
						if (GT.ReceiveGrain (FieldController.CropType.barley, GP.moisture_barley, Mathf.Clamp (125, 0, GP.storage_barley))) {
							GP.storage_barley -= Mathf.Clamp (125, 0, GP.storage_barley);
							PS_timer = 1;
						}
					} else if (GT.GetCropType () == FieldController.CropType.feed) {	//mixed feed
						// With both corn and soybeans stocked, the receiver is offered up to 125
						// based on corn, and each stock then loses up to 125.
						if (GP.storage_corn > 0 && GP.storage_soybeans > 0) {
							if (GT.ReceiveGrain (FieldController.CropType.feed, 0, Mathf.Clamp (125, 0, GP.storage_corn))) {
								GP.storage_corn -= Mathf.Clamp (125, 0, GP.storage_corn);
								GP.storage_soybeans -= Mathf.Clamp (125, 0, GP.storage_soybeans);
								PS_timer = 1;
							}
						} else if (GP.storage_corn > 0) {
							if (GT.ReceiveGrain (FieldController.CropType.feed, 0, Mathf.Clamp (250, 0, GP.storage_corn))) {
								GP.storage_corn -= Mathf.Clamp (500, 0, GP.storage_corn);
								PS_timer = 1;
							}
						} else if (GP.storage_soybeans > 0) {
							if (GT.ReceiveGrain (FieldController.CropType.feed, 0, Mathf.Clamp (250, 0, GP.storage_soybeans))) {
								GP.storage_soybeans -= Mathf.Clamp (500, 0, GP.storage_soybeans);
								PS_timer = 1;
							}
						}
					}
				} else if (DFC != null) {//if this belongs to the dairy farm controller
					if (is_silo) {
						if (GT.is_mixer_wagon && DFC.storage_silage > 0 && GT.ReceiveGrain (FieldController.CropType.silage, 0, Mathf.Clamp (125, 0, DFC.storage_silage), "dairy")) {
							DFC.storage_silage -= Mathf.Clamp (125, 0, DFC.storage_silage);
							PS_timer = 1;
						}
					} else if (is_feedbin) {
						if (GT.is_mixer_wagon && DFC.storage_feedbins > 0 && GT.ReceiveGrain (FieldController.CropType.feed, 0, Mathf.Clamp (125, 0, DFC.storage_feedbins), "dairy")) {
							DFC.storage_feedbins -= Mathf.Clamp (125, 0, DFC.storage_feedbins);
							PS_timer = 1;
						}
					} else if (is_milk && GT.is_milk && GT.ReceiveGrain (FieldController.CropType.none, 0, Mathf.Clamp (250, 0, (int)DFC.milk_storage))) {
						DFC.milk_storage -= Mathf.Clamp (250, 0, DFC.milk_storage);
					}
				} else if (FLC != null) {//if this belongs to the feedlot controller
					// Feedlot bins feed mixer wagons with the "feedlot" instruction.
					if (is_feedbin && FLC.storage_feedbins > 0 && GT.is_mixer_wagon && GT.ReceiveGrain (FieldController.CropType.feed, 0, Mathf.Clamp (125, 0, FLC.storage_feedbins), "feedlot")) {
						FLC.storage_feedbins -= Mathf.Clamp (125, 0, FLC.storage_feedbins);
						PS_timer = 1;
					}
				} else if (is_haybale) {
					if (GT.is_mixer_wagon && GT.ReceiveGrain (FieldController.CropType.hay, 0, 8000)) {
						// On acceptance the bale's root leaves whichever hay list holds it and is
						// destroyed over the Photon network.
						if (GT.IC.LC.RoundBalesHay.Contains (transform.root)) {
							GT.IC.LC.RoundBalesHay.Remove (transform.root);
						} else if (GT.IC.LC.SquareBalesHay.Contains (transform.root)) {
							GT.IC.LC.SquareBalesHay.Remove (transform.root);
						}
						PhotonNetwork.Destroy (transform.root.gameObject);
					}
					if (GT.BC != null && GT.ReceiveGrain (FieldController.CropType.hay, 0, 8000)) {
						if (GT.BC.LC.RoundBalesHay.Contains (transform.root)) {
							GT.BC.LC.RoundBalesHay.Remove (transform.root);
						} else if (GT.BC.LC.SquareBalesHay.Contains (transform.root)) {
							GT.BC.LC.SquareBalesHay.Remove (transform.root);
						}
						PhotonNetwork.Destroy (transform.root.gameObject);
					}
					// Selling needs no ReceiveGrain: the bale is untracked, 500 is paid and the
					// bale is destroyed.
					if (GT.is_hay_sale) {
						if (LC.RoundBalesHay.Contains (transform.root)) {
							LC.RoundBalesHay.Remove (transform.root);
						} else if (LC.SquareBalesHay.Contains (transform.root)) {
							LC.SquareBalesHay.Remove (transform.root);
						}
						LC.AddMoney (500);
						PhotonNetwork.Destroy (transform.root.gameObject);
					}
				} else if (is_strawbale) {
					if (GT.is_mixer_wagon && GT.ReceiveGrain (FieldController.CropType.straw_mound, 0, 8000)) {
						if (GT.IC.LC.RoundBalesStraw.Contains (transform.root)) {
							GT.IC.LC.RoundBalesStraw.Remove (transform.root);
						} else if (LC.SquareBalesStraw.Contains (transform.root)) {
							GT.IC.LC.SquareBalesStraw.Remove (transform.root);
						}
						PhotonNetwork.Destroy (transform.root.gameObject);
					}
					if (GT.BC != null && GT.ReceiveGrain (FieldController.CropType.straw_mound, 0, 8000)) {
						if (GT.BC.LC.RoundBalesStraw.Contains (transform.root)) {
							GT.BC.LC.RoundBalesStraw.Remove (transform.root);
						} else if (GT.BC.LC.SquareBalesStraw.Contains (transform.root)) {
							GT.BC.LC.SquareBalesStraw.Remove (transform.root);
						}
						PhotonNetwork.Destroy (transform.root.gameObject);
					}
					if (GT.is_hay_sale) {
						if (LC.RoundBalesStraw.Contains (transform.root)) {
							LC.RoundBalesStraw.Remove (transform.root);
						} else if (LC.SquareBalesStraw.Contains (transform.root)) {
							LC.SquareBalesStraw.Remove (transform.root);
						}
						// Straw bales sell for 250.
						LC.AddMoney (250);
						PhotonNetwork.Destroy (transform.root.gameObject);
					}
				} else if (is_log) {
					if (GT.is_sawmill) {
						// The log size comes from this trigger's GameObject name. Money is paid
						// only if the root is in the matching list, but the log is destroyed
						// either way.
						if (gameObject.name.Equals ("Small")) {
							if (LC.SmallLogs.Contains (transform.root)) {
								LC.SmallLogs.Remove (transform.root);
								LC.AddMoney(500);
							}
						} else if (gameObject.name.Equals ("Medium")) {
							if (LC.MediumLogs.Contains (transform.root)) {
								LC.MediumLogs.Remove (transform.root);
								LC.AddMoney(750);
							}
						} else if (gameObject.name.Equals ("Large")) {
							if (LC.LargeLogs.Contains (transform.root)) {
								LC.LargeLogs.Remove (transform.root);
								LC.AddMoney(1000);
							}
						}
						PhotonNetwork.Destroy (transform.root.gameObject);
					}
				} else if (GE != null && GT.is_feedwagon) {
					// The elevator sells 20 feed units to a feed wagon; if the wagon refuses them,
					// the returned amount is credited back through AddMoney.
					float return_amount = GE.PurchaseFeed(20);
					if (return_amount > 0) {
						if (!GT.ReceiveGrain (FieldController.CropType.feed, 0, 20)) {
							LC.AddMoney (return_amount);
						}
						else {
							PS_timer = 1;
						}
					}
				}
			}
		}
	}
	
	/// <summary>
	/// A null special instruction sends DFC and FLC feed to their bins rather than a feed mound.
	/// </summary>
	public bool ReceiveGrain (FieldController.CropType crop_type, float moisture , int amount) {
		return ReceiveGrain (crop_type, moisture, amount, null);
	}
	public bool ReceiveGrain (FieldController.CropType crop_type, float moisture , int amount, string special_instruction) {
		// Picks a destination by which references are set, checking DFC with IC, DFC, HBC, FLC,
		// BC, GP, VC, IC and GE in that order. The first branch that matches handles the call even
		// if it refuses, e.g. a DFC+IC silo offered feed returns false.
		if (DFC != null && IC != null && (!requires_pto || (requires_pto && IC.connected_vehicle != null))) {	//to make sure it's not an extra silo for a trailer without pto
			// Capacity is checked before adding, so storage can pass its maximum by up to one
			// chunk: 990 of 1000 plus 125 gives 1115.
			if (crop_type == FieldController.CropType.silage && DFC.storage_silage < DFC.max_storage_silo) {
				DFC.storage_silage += amount;
				return true;
			}
		} else if (DFC != null && crop_type == FieldController.CropType.feed) {
			if (special_instruction == null) {
				if (DFC.storage_feedbins < DFC.max_storage_feedbins) {
					DFC.storage_feedbins += amount;
					return true;
				}
			} else {
				// The mound is chosen through this trigger's GameObject name.
				return DFC.AddToFeedMound (gameObject.name, special_instruction, amount);
			}
		} else if (HBC != null && crop_type == FieldController.CropType.feed) {
			if (barn_number == 0 && HBC.feed_level_barn0 < HBC.max_feed_level) {
				HBC.feed_level_barn0 += amount;
				return true;
			} else if (barn_number == 1 && HBC.feed_level_barn1 < HBC.max_feed_level) {
				HBC.feed_level_barn1 += amount;
				return true;
			}
	
		} else if (FLC != null && crop_type == FieldController.CropType.feed) {
			if (special_instruction == null) {
				if (FLC.storage_feedbins < FLC.max_storage_feedbins) {
					FLC.storage_feedbins += amount;
					return true;
				}
			} else {
				return FLC.AddToFeedMound (gameObject.name, special_instruction, amount, barn_number);
			}
		} else if (BC != null && crop_type == FieldController.CropType.hay) {
			if (barn_number == 0 && BC.feed_level_feeder0 < BC.max_feed_level) {
				BC.feed_level_feeder0 += amount;
				return true;
			} else if (barn_number == 1 && BC.feed_level_feeder1 < BC.max_feed_level) {
				BC.feed_level_feeder1 += amount;
				return true;
			} else if (barn_number == 2 && BC.feed_level_feeder2 < BC.max_feed_level) {
				BC.feed_level_feeder2 += amount;
				return true;
			}	
		} else if (GP != null) {
			if (crop_type == FieldController.CropType.corn) {
				// Weighted moisture average: 1000 units at 15 plus 125 at 20 gives 17500 / 1125,
				// about 15.56. The grain platform has no capacity check.
				GP.moisture_corn = ((GP.moisture_corn * GP.storage_corn) + (moisture * amount)) / (GP.storage_corn + amount);
				GP.storage_corn += amount;
				return true;
			} else if (crop_type == FieldController.CropType.wheat) {
				GP.moisture_wheat = ((GP.moisture_wheat * GP.storage_wheat) + (moisture * amount)) / (GP.storage_wheat + amount);
				GP.storage_wheat += amount;
				return true;
			} else if (crop_type == FieldController.CropType.soybeans) {
				GP.moisture_soybeans = ((GP.moisture_soybeans * GP.storage_soybeans) + (moisture * amount)) / (GP.storage_soybeans + amount);
				GP.storage_soybeans += amount;
				return true;
			} else if (crop_type == FieldController.CropType.barley) {
				GP.moisture_barley = ((GP.moisture_barley * GP.storage_barley) + (moisture * amount)) / (GP.storage_barley + amount);
				GP.storage_barley += amount;
				return true;
			}
		} else if (VC != null) {
			if (VC.storage < VC.max_storage) {
				// An empty vehicle takes on the incoming crop type; a different crop is refused.
				if (VC.crop_type == FieldController.CropType.none) {
					VC.crop_type = crop_type;
				} else if (VC.crop_type != crop_type) {	//if we're replacing a a different type of crop
					return false;
				}
				VC.moisture_level = ((VC.moisture_level * VC.storage) + (moisture * amount)) / (VC.storage + amount);
				VC.storage += amount;
				return true;
			}
		} else if (IC != null) {
			if (IC.storage < IC.max_storage) {
				if (is_mixer_wagon) {
					// Feedlot mix caps silage at one third and feed at two thirds of capacity;
					// silage needs hay and straw fractions below 1. Each unit adds amount /
					// max_storage, e.g. 125 of 6000 adds about 0.021.
					if (string.Equals (special_instruction, "feedlot")) {	//if it's from the feedlot, the ratio is 1:2
						if (crop_type == FieldController.CropType.silage && TC.mixer_hay < 1 && TC.mixer_straw < 1 && TC.mixer_silage < 0.333333333f) {
							IC.storage += amount;
							TC.mixer_silage = Mathf.Clamp (TC.mixer_silage + ((float)amount / TC.max_storage), 0, 0.333333333f);
							return true;
						} else if (crop_type == FieldController.CropType.feed && TC.mixer_feed < 0.6666666666f) {
							IC.storage += amount;
							TC.mixer_feed = Mathf.Clamp (TC.mixer_feed + ((float)amount / TC.max_storage), 0, 0.6666666666f);
							return true;
						}
					} else if (string.Equals (special_instruction, "dairy")) {	//if it's from the dairy, the ratio is 2:1
						if (crop_type == FieldController.CropType.silage && TC.mixer_hay < 1 && TC.mixer_straw < 1 && TC.mixer_silage < 0.6666666666f) {
							IC.storage += amount;
							TC.mixer_silage = Mathf.Clamp (TC.mixer_silage + ((float)amount / TC.max_storage), 0, 0.6666666666f);
							return true;
						} else if (crop_type == FieldController.CropType.feed && TC.mixer_feed < 0.333333333f) {
							IC.storage += amount;
							TC.mixer_feed = Mathf.Clamp (TC.mixer_feed + ((float)amount / TC.max_storage), 0, 0.333333333f);
							return true;
						}
					}

					// Reached with no instruction, or when an instructed branch refused; hay and
					// straw are each capped at one third.
					if (crop_type == FieldController.CropType.hay && TC.mixer_hay < 0.333333333f) {
						IC.storage += amount;
						TC.mixer_hay = Mathf.Clamp (TC.mixer_hay + ((float)amount / TC.max_storage), 0, 0.333333333f);
						return true;
					} else if (crop_type == FieldController.CropType.straw_mound && TC.mixer_straw < 0.333333333f) {
						IC.storage += amount;
						TC.mixer_straw = Mathf.Clamp (TC.mixer_straw + ((float)amount / TC.max_storage), 0, 0.333333333f);
						return true;
					} else {
						return false;
					}
				} else if (is_milk) {
					// Milk storage takes any amount while below max, with no crop or moisture
					// tracking.
					IC.storage += amount;
				} else {
					if (IC.crop_type == FieldController.CropType.none) {
						IC.crop_type = crop_type;
					} else if (IC.crop_type != crop_type) {	//if we're replacing a a different type of crop
						return false;
					}
					IC.moisture_level = ((IC.moisture_level * IC.storage) + (moisture * amount)) / (IC.storage + amount);
					IC.storage += amount;
					// Each accepted chunk swings the feed wagon door one step open, working
					// against the closing in Update.
					if (is_feedwagon && grain_door != null) {
						grain_door.localRotation = Quaternion.Lerp (grain_door.localRotation, Quaternion.Euler (0, 0, grain_door_open_angle), Time.deltaTime * 10);
					}
				}
				return true;
			}
		} else if (GE != null) {
			// The elevator buys everything offered with no capacity limit and always accepts.
			if (is_milk) {
				GE.SellMilk (amount);
			} else {
				GE.SellGrain (crop_type, moisture, amount);
			}
			return true;
		}
	
		return false;
	}

	/// <summary>
	/// Vehicles take precedence over implements; stationary receivers report none, which lets them
	/// pass the crop-mismatch checks in OnTriggerStay.
	/// </summary>
	public FieldController.CropType GetCropType () {
		if (VC != null) {
			return VC.crop_type;
		} else if (IC != null) {
			return IC.crop_type;
		}
		return FieldController.CropType.none;
	}
}
