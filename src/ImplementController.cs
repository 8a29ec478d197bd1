/*
 * Drives a towable or mounted piece of farm equipment in a Unity scene, shared over Photon. Awake
 * caches sibling components and materials, and Start fills in an ID and records the baseline audio
 * volume, rigidbody mass and drag. Update then runs every frame and branches on is_connected and
 * is_active: it sets the LOD, parking brake, jack, mass, lights, dirt, sound, the grain fill mesh
 * and whether the wheels simulate. While connected it also looks for a free trailer near
 * wagon_hitch, which ConnectTrailer then joins with a ConfigurableJoint and DisconnectTrailer
 * releases. LC.Implements is the shared registry that the trailer search walks;
 * OnPhotonInstantiate adds to it and OnDestroy removes from it.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class ImplementController : MonoBehaviour {
	/// <summary>
	/// Start fills this only when it is null or empty, so a preset value is kept.
	/// </summary>
	public string UID;
	
	public LevelController LC;
	public EquipmentOptions EO;
	protected LODGroup LODG;
	public DynamicOC DOC;
	public VehicleParent VP;
	public PhotonView PV;
	
	//How much weight this sled implement should take when pulling a vehicle or not.
	public int pull_weight_level = 1;

	public bool is_active;
	public bool is_hireable;
	
	public float working_width;								//How much of the field this implement should work when going in a straight line. Used for getting average moisture if there's no field being driven on.

	public FieldController FC;

	//Type of implement this equipment is.
	public enum EquipmentType {
		cultivator,
		planter,
		harvester,
		mower,
		trailer,
		fert_spreader,
		pulling_sled,
		log_grapple,
		anhydrous_trailer,
	}
	public EquipmentType equipment_type;

	//Type of hitch this implement uses.
	public enum HitchType {
		tongue,
		threept_2,
		threept_3,
		header,
		semi,
		gooseneck,
		skidsteer,
		tractor_loader,
		harvester_hitch,
		belly_hitch,
		sled_hitch,
		snow_plow_large_hitch,
		snow_plow_small_hitch,
		snow_plow_truck_hitch,
		wheel_loader,
		forage_harvester
	}
	public HitchType hitch_type;

	//Top link transform of this implement, if it uses one.
	public Transform threept_top;

	//CropType this harvester/trailer is allowed to collect from.
	public FieldController.CropType crop_type;

	//Connection
	public VehicleController connected_vehicle;
	public TrailerController TC;
	public bool is_connected;
	public Transform hitch;

	//Jack
	public Transform jack;
	public float jack_up;
	public float jack_down;
	SpringJoint jack_joint;
	BoxCollider jack_col;
	
	//Audio
	public AudioSource audio;
	public Rigidbody rb;
	public Rigidbody attachment_rb;
	
	
	//Wheels
	public WheelRotationMatching WRM_wheels;
	public WheelRotationMatching WRM_other;
	
	//Animation types
	public bool show_fold;
	public bool show_raise;
	public bool show_activate;
	public bool show_planter_fill;				// manages playback of fill anim
	public bool show_planter_marker;			// manages playback of marker anim
	public bool show_loader_grapple;			// manages playback of loader grapple anims
	public bool show_second_hitch;				// manages playback of second hitch anims
	public bool show_attach_object;				// manages playback of third hitch anims
	public bool show_attach_object_rear;		// manages playback of fourth hitch anims
	
	//Animation bools
	public bool fold;
	public bool raise;
	
	//Animations
	public Animation track_animation;
	public TrackAnimator track_animator;

	//Values
	public float age;
	public float health;
	public int storage;
	public int max_storage;
	public int max_animals;
	public float moisture_level;
	public float dirt_level;
	/// <summary>
	/// Drag used while connected and active; it replaces the Rigidbody drag rather than adding to
	/// it, and starting_drag is restored otherwise.
	/// </summary>
	public float drag_active_increase;
	/// <summary>
	/// Extra mass added at full storage, scaled linearly by storage / max_storage in Update.
	/// </summary>
	public float mass_storage_increase;
	public float sled_pull_distance = 0;

	//Storage Texture
	public Transform grain_texture;
	public Vector3 grain_max_pos;
	public Vector3 grain_max_scale;
	/// <summary>
	/// Empty-state pose of the fill mesh, captured from its scene transform in Start; the public
	/// max values give the full pose.
	/// </summary>
	Vector3 grain_min_pos;
	Vector3 grain_min_scale;

	//Wagon Hitch
	public Transform wagon_hitch;
	public ImplementController connected_trailer;
	/// <summary>
	/// Recomputed each frame in Update while connected, and read by ConnectTrailer.
	/// </summary>
	public ImplementController nearby_trailer;
	/// <summary>
	/// Created by ConnectTrailer and destroyed by DisconnectTrailer.
	/// </summary>
	ConfigurableJoint CJ;

	//Extended camera distance for specific implements.
	public float camera_extension_distance;

	//Instance
	public bool is_second_implement;
	public bool is_seedfert;
	public bool no_crop_destruction;
	public bool is_attached_trailer;

	//Forage Wagon
	public Transform forage_wagon_target;
	public ImplementController forage_wagon;

	//Appearance
	public Renderer body_smr;
	public Renderer body_lod;
	public Renderer wheels_smr;
	public Renderer wheels_smr_lod;
	public Renderer tracks_smr;
	public Renderer tracks_smr_lod;
	public Material body_mat;
	public Material body_lod_mat;
	public Material wheels_mat;
	public Material wheels_lod_mat;
	public int body_index;
	public bool has_lights;

	//Multiplayer
	public float mpSyncImplementDataTimer;		// hitch/storage amount/attachments would need to sync before joining if unlucky
	public List<PhotonView> attached_PVs = new List<PhotonView>();  // useful for joint_with_rigidbody parts

	//Catch to set materials early
	void Awake(){
		if(body_smr){
			// body_index picks which of the renderer's material slots is the body, so dirt and
			// light values are written to that slot only.
			body_mat = body_smr.materials[body_index];
		}
		if(body_lod){
			body_lod_mat = body_lod.materials[body_index];
		}
		if(wheels_smr){
			wheels_mat = wheels_smr.material;
		}
		if(wheels_smr_lod){
			wheels_lod_mat = wheels_smr_lod.material;
		}

		// Needs a scene object tagged LevelController; if none exists the GetComponent call
		// throws.
		LC = GameObject.FindGameObjectWithTag ("LevelController").GetComponent<LevelController> ();
		LODG = this.gameObject.GetComponent<LODGroup> ();
		DOC = this.gameObject.GetComponent<DynamicOC> ();
		VP = this.gameObject.GetComponent<VehicleParent> ();
		if(VP){
			VP.LC = LC;
		}
		EO = this.gameObject.GetComponent<EquipmentOptions> ();
		TC = this.gameObject.GetComponent<TrailerController> ();
		mpSyncImplementDataTimer = UnityEngine.Random.Range (0f, 10f); // want to spread out sync requests after joining
	}

	// Use this for initialization
	protected virtual void Start () {
		if(UID == null || UID.Length == 0) {
			// The "N" format gives 32 hex digits with no hyphens, so the ID is the first 8 of them
			// in upper case.
			UID = Guid.NewGuid().ToString("N").Substring(0,8).ToUpper();
		}

		PV = this.gameObject.GetComponent<PhotonView>();

		//Grain texture is always going to start at 0, anything else is a waste.
		if(grain_texture != null){
			grain_min_pos = grain_texture.localPosition;
			grain_min_scale = grain_texture.localScale;
		}

		if(audio != null){
			starting_volume = audio.volume;
		}

		rb = this.gameObject.GetComponent<Rigidbody> ();
		starting_mass = rb.mass;
		starting_drag = rb.drag;

		// If jack is unset, the GetComponent call throws and the empty catch leaves jack_col null;
		// later code checks jack_col before using it.
		try{
			jack_col = jack.GetComponent<BoxCollider>();
		} catch{
			
		}
	}
	
	/// <summary>
	/// Baselines taken in Start, which the Update branches return to when the equipment is idle or
	/// detached.
	/// </summary>
	float starting_volume;
	float starting_mass;
	float starting_drag;
	
	// Update is called once per frame
	protected virtual void Update () {
		// Equipment that leaves the 0 to 1024 square in x or z is sent home.
		if(transform.position.x > 1024f || transform.position.z > 1024f || transform.position.x < 0 || transform.position.z < 0){
			LC.IC.ResetEquipmentHome(null, this);
		}
		
		// Only on clients that neither own the view nor are master: beyond 200 units it is
		// teleport-only, within 30 units it is smooth, and in between it depends on
		// DOC.currently_showing when a DynamicOC exists.
		if(LC.playing_multiplayer && !PV.isMine && !PhotonNetwork.isMasterClient){
			
			//Setting PV.teleport_only if far away or player not viewing.
			float cam_dist = Vector3.Distance(this.transform.position, Camera.main.transform.position);
			if(cam_dist > 200f){
				PV.teleport_only = true;
			} else {
				bool currently_showing = true;
				if( DOC != null && cam_dist > 30f ) {
					currently_showing = DOC.currently_showing;
				}
				if(!currently_showing){
					PV.teleport_only = true;
				} else {
					PV.teleport_only = false;
				}
			}

		}

		//Only update these when attached.
		if(is_connected){
			// Maps the position to a 4x4 grid of 256-unit cells, x major. Example: x=300, z=600
			// gives floor(1.17)*4 + floor(2.34) = 4 + 2 = index 6.
			int field_index = Mathf.FloorToInt(transform.position.x / 1024f * 4) * 4 + Mathf.FloorToInt(transform.position.z / 1024f * 4);
			FC = LC.FieldControllers[ field_index ];

			//Destroy nearby wheel crops
			if(!no_crop_destruction && FC != null && VP != null && VP.wheels.Length > 0){
				for(int i = 0; i < VP.wheels.Length; i++){
					FC.WheelHarvest(VP.wheels[i], false);
				}
			}
			
			if(LODG){
				LODG.ForceLOD(0);
			}

			if(VP != null){
				VP.SetEbrake(0f);
			}


			//Retract jack if there is one
			if(jack != null){
				// The jack snaps up at once on connect, but it lowers gradually when detached.
				jack.localPosition = new Vector3(jack.localPosition.x, jack_up, jack.localPosition.z);

				if(jack_col != null){
					jack_col.enabled = false;
				}
			}

			// The 0.0001 keeps the divisor non-zero when max_storage is 0. Example: storage 50 of
			// 100 with mass_storage_increase 2000 adds about 1000 to starting_mass.
			rb.mass = starting_mass + ((storage / (max_storage+0.0001f)) * mass_storage_increase);

			//Lights
			if(body_mat != null){
				// Lights stay on only while the player drives the vehicle pulling this implement
				// and has_lights is set; otherwise they are written as 0.
				if(LC.is_driving && connected_vehicle == LC.current_vehicle){
					//On
					if(has_lights){
						body_mat.SetFloat("_Lights", 0.75f);
					}
				} else {
					body_mat.SetFloat("_Lights", 0f);
				}
			}
			
			
			if(wagon_hitch != null){
				// Cleared first so a trailer that moved away, or a search that is skipped, leaves
				// no stale candidate.
				nearby_trailer = null;
				if(connected_vehicle.is_driving && connected_trailer == null){
					foreach( ImplementController implement in LC.Implements){
						if(nearby_trailer == null) {
							if( implement.connected_vehicle == null ) {
								// && binds tighter than ||, so a harvester accepts only
								// tongue-hitched silage implements, a trailer accepts any tongue
								// hitch, and a fertilizer spreader accepts only tongue-hitched
								// anhydrous trailers.
								if( equipment_type == EquipmentType.harvester && implement.hitch_type == HitchType.tongue && implement.crop_type == FieldController.CropType.silage || (equipment_type == EquipmentType.trailer && implement.hitch_type == HitchType.tongue) || (equipment_type == EquipmentType.fert_spreader && implement.equipment_type == EquipmentType.anhydrous_trailer && implement.hitch_type == HitchType.tongue)){
									// The first free implement found within 0.9 units of the hitch
									// wins, because the outer check stops later matches.
									if(Vector3.Distance(wagon_hitch.position, implement.hitch.position) < 0.9f ) {
										nearby_trailer = implement;
									}
								}
							}
						}
					}
				}
			}

		} else {
			
			if(LODG){
				LODG.ForceLOD(-1);
			}
			
			if(VP != null){
				VP.SetEbrake(1f);
			}
			
			//Lower jack if there is one
			if(jack != null){
				// Lowers at 0.5 units per second toward jack_down.
				jack.localPosition = Vector3.MoveTowards(jack.localPosition, new Vector3(jack.localPosition.x, jack_down, jack.localPosition.z), 0.5f * Time.deltaTime);

				if(jack_col != null){
					jack_col.enabled = true;
				}
			}
			
			// Clearing this sends the active block below into its idle branch on the same frame.
			is_active = false;
		}
		
		//Dirt
		if(body_mat != null){
			dirt_level = Mathf.Clamp01(dirt_level);
			body_mat.SetFloat("_DirtCutoff", dirt_level);
			if(wheels_mat){
				wheels_mat.SetFloat("_DirtCutoff", dirt_level);
			}
		}
		
		
		//Only when attached and active.
		if(is_connected && is_active){
			// Age advances 32 units per real second while working.
			age += Time.deltaTime * 32f;
			
			rb.mass = starting_mass + ((storage / (max_storage+0.0001f)) * mass_storage_increase);
			rb.drag = drag_active_increase;

			if(audio != null){
				
				audio.pitch = Mathf.Lerp(audio.pitch, 1f, 0.25f * Time.deltaTime);
				audio.volume = Mathf.Lerp(audio.volume, starting_volume, 2f * Time.deltaTime);

				if(!audio.isPlaying){
					audio.Play();
				}
			}
		} else {

			rb.drag = starting_drag;

			//Turn off sound slowly.
			if(audio != null && audio.isPlaying){
				
				// Lerp only approaches 0.6 and never reaches it, so the 0.61 threshold below is
				// what finally stops playback.
				audio.pitch = Mathf.Lerp(audio.pitch, 0.6f, 2f * Time.deltaTime);
				audio.volume = Mathf.Lerp(audio.volume, 0f, 2f * Time.deltaTime);
				
				if(audio.pitch < 0.61f){
					audio.Stop();
				}
			}
		}
		
		//Grain storage texture.
		if(grain_texture != null){
			if(storage <= 0){
				grain_texture.gameObject.SetActive(false);
			} else {
				grain_texture.gameObject.SetActive(true);
			}
			
			// Vector3.Lerp clamps t to 0..1, so overfilled storage holds the max pose. Example: 25
			// of 100 places the mesh a quarter of the way from min to max.
			grain_texture.localScale = Vector3.Lerp(grain_min_scale, grain_max_scale, (float)storage / max_storage);
			grain_texture.localPosition = Vector3.Lerp(grain_min_pos, grain_max_pos, (float)storage / max_storage);
		}
		
		//Wheels
		if( VP != null ) {
		
			//Always enabled when driven by an employee.
			if( connected_vehicle != null && connected_vehicle.hired_worker ) {
				VP.EnableWheels();
			} else if( LC.is_driving && LC.current_vehicle != null ) {

				// Far-off equipment stops simulating its wheels, unless it is being towed or is an
				// attached trailer. The player's direct implement and second implements are kept.
				if(!is_second_implement && LC.current_vehicle.connected_implement != this && Vector3.Distance(this.transform.position, LC.current_vehicle.transform.position) > 10f){
					if( connected_vehicle != null ) {
						if( connected_vehicle.is_towed || is_attached_trailer ) {
							VP.EnableWheels();
						} else {
							VP.DisableWheels();
						}
					} else {
						if( is_attached_trailer ) {
							VP.EnableWheels();
						} else {
							VP.DisableWheels();
						}
					}
				} else if (PV.isMine && VP.EnableWheels()){
					ResetVehiclePhysics();
				}
			} else if( !LC.is_driving ) {

				if( !is_attached_trailer && Vector3.Distance(this.transform.position, LC.Player.transform.position) > 10f ) {
					VP.DisableWheels();
				} else {
					if( PhotonNetwork.isMasterClient && PV.isMine && VP.EnableWheels() ) {
						ResetVehiclePhysics();
					}
				}
			}
		} else {
			if(LC.playing_multiplayer){
				//Set to kinematic if being held, otherwise PhysicSyncView will mess with rb.
				if(PV.isMine){
					
					// The cast truncates toward zero, so any value from -5.99 to -5 (for example
					// -5.3) leaves the kinematic flag unchanged.
					if((int)sled_pull_distance != -5){
						rb.isKinematic = false;
					}
				} else {
					rb.isKinematic = true;
				}
			}
		}
	}

	
	
	//Set in the appropriate controller.
	public virtual void Action1(){
		
	}
	
	public virtual void Action2(){
		
	}
	
	public virtual void Action3(){
		
	}
	
	public virtual void Action4(){
		
	}
	
	
	
	
	
	/// <summary>
	/// Requires nearby_trailer, set by Update, and wagon_hitch. The trailer is shifted in x and z
	/// only, so its hitch lines up with wagon_hitch while its height is kept.
	/// </summary>
	public void ConnectTrailer(){
		
		Transform trailer_t = nearby_trailer.transform;
		trailer_t.position = trailer_t.position + new Vector3( wagon_hitch.position.x - nearby_trailer.hitch.position.x, 0, wagon_hitch.position.z - nearby_trailer.hitch.position.z);
		
		CJ = this.gameObject.AddComponent<ConfigurableJoint>();
		CJ.anchor = transform.InverseTransformPoint( wagon_hitch.position );
		CJ.autoConfigureConnectedAnchor = false;
		CJ.connectedAnchor = nearby_trailer.attachment_rb.transform.InverseTransformPoint( nearby_trailer.hitch.transform.position );
		CJ.connectedBody = nearby_trailer.attachment_rb;
		CJ.enableCollision = true;
		// The hitch point is fixed in position; the trailer can pitch and yaw about it, while roll
		// about Z is locked.
		CJ.xMotion = ConfigurableJointMotion.Locked;
		CJ.yMotion = ConfigurableJointMotion.Locked;
		CJ.zMotion = ConfigurableJointMotion.Locked;
		CJ.angularXMotion = ConfigurableJointMotion.Free;
		CJ.angularYMotion = ConfigurableJointMotion.Free;
		CJ.angularZMotion = ConfigurableJointMotion.Locked;
		SoftJointLimit lim;
		lim = new SoftJointLimit();
		lim.limit = 5;
		CJ.angularZLimit = lim;
		
		
		
		nearby_trailer.connected_vehicle = this.connected_vehicle;
		nearby_trailer.is_connected = true;
		connected_trailer = nearby_trailer;
		// Marking it as a second implement keeps Update from disabling its wheels when it is more
		// than 10 units from the player's vehicle.
		connected_trailer.is_second_implement = true;
	}
	
	/// <summary>
	/// Reverses ConnectTrailer and does nothing when no trailer is attached.
	/// </summary>
	public void DisconnectTrailer(){
		if(connected_trailer != null){
			
			if(CJ != null){
				Destroy(CJ);
			}
			
			connected_trailer.is_connected = false;
			connected_trailer.is_second_implement = false;
			connected_trailer.connected_vehicle = null;
			connected_trailer = null;
		}
	}
	
	
	
	public virtual void IncreaseSledWeight(){
	}

	public virtual void DecreaseSledWeight(){
	}

	public void ResetVehiclePhysics(){
		if(VP == null){
			return;
		}

		// Vehicles driven by a hired worker are left alone while connected.
		if(is_connected && connected_vehicle != null && connected_vehicle.hired_worker){
			//Error checking.
			return;
		}
		
		VP.EnableWheels();
		VP.rb.velocity = Vector3.zero;
		VP.rb.angularVelocity = Vector3.zero;
		// Moves VP.norm onto the implement before WheelsTeleport, and the velocities are zeroed
		// first so no leftover motion carries over.
		VP.norm.transform.position = this.transform.position;
		VP.WheelsTeleport();
	}
	
	public void OnPhotonInstantiate(PhotonMessageInfo info) {
		if( !PhotonNetwork.isMasterClient ) {
			Debug.Log("Spawned Implement");
			// The master client is skipped here; non-master clients register spawned implements so
			// the trailer search and the other LC.Implements users see them.
			LC.Implements.Add(this);
		}
	}
	
	void OnDestroy() {
		
		if(LC.Implements.Contains(this)){
			LC.Implements.Remove(this);
		}
		
	}

	[PunRPC]
	void SyncReceiveGrain( int amount, float moisture ) {
		storage += amount;
		moisture_level = moisture;
	}
}
