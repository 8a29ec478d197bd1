using UnityEngine;
using System.Collections.Generic;

public class TrailerController : ImplementController 
{
	public HydraulicController HydraulicA; // hydraulic cylinder to extend/contract
	public HingeJoint HJa; // alternately, hinge joint instead of cylinder
	public float HJa_maxangle; // max angle of hinge joint
	private JointSpring JSa; // hinge joint's spring
	public bool is_seedtender; // used to give seeds to planter
	public bool is_mixer_wagon; // used to mix silage and give it to feed store
	public bool is_header_trailer; // used to hold headers for storage
	public bool is_pulling_sled; // pulling sled whose drag increases as it is pulled
	public bool can_haul_bales; // allows bales, logs and machines to be secured to the trailer
	public FixedJoint TrailerHeaderJoint; // connection to header
	private ImplementController nearby_planter; // used by seedtender to find planter to fill
	private ImplementController attached_header; // used for header trailer
	public Transform mixer_auger; // used by mixer wagon
	public Transform header_trailer_alignment; // used by header trailer
	public List<Animal> animals = new List<Animal>(); // animals currently loaded
	public float mixer_hay; // how much hay was loaded into silage feedstock
	public float mixer_straw; // how much straw was loaded into silage feedstock
	public float mixer_feed; // how much feed was loaded into silage feedstock
	public float mixer_silage; // how much silage was loaded into silage feedstock
	public GameObject trailer_seedfert;
	public List<GameObject> attached_objects = new List<GameObject>(); // list of objects attached to trailer (by joints)
	public List<Joint> attachment_FJs = new List<Joint>(); // list of joints associated with hauling objects
	public Transform sled_weight_box; // moves towards fixed object ahead while pulling
	public Transform sled_chain; // used for visual part only
	public float sled_max_drag; // used for physics
	public float start_mass; // set before dragging
	public float mass_to_add; // set before dragging
	public float wheelie_amount; // lifts front of tractor as sled encounters immovable object
	private Vector3 pull_start_pos; // set before dragging
	public Transform[] sled_weights;
	public BoxCollider trailer_object_bounds; // used to check object attachment behaviors

	protected override void Start() 
	{
		base.Start ();
		if(HJa != null)
		{
			// JointSpring is a struct, so JSa is a copy. Changes to it reach the hinge only when
			// the whole struct is assigned back through HJa.spring.
			JSa = HJa.spring;
		}
	}

	protected override void Update() 
	{
		// base implement update
		base.Update ();

		// sync implement data over the network
		if ( LC.playing_multiplayer && !PV.isSceneView ) 
		{
			mpSyncImplementDataTimer += Time.deltaTime;
			// The owner sends at least every 10 s. While the connected vehicle is being driven,
			// locally or over the network, it sends every second.
			if ( mpSyncImplementDataTimer > 10 || ( mpSyncImplementDataTimer > 1 && is_connected && ( connected_vehicle.is_driving || connected_vehicle.is_mp_driven ) ) ) 
			{
				if ( PV.isMine )
				{
					mpSyncImplementDataTimer = 0;
					// Sends JSa.targetPosition even when HJa is null. JSa is then a default
					// struct, so 0 goes out. A missing HydraulicA is sent as false.
					PV.RPC ( "SyncImplementData" , PhotonTargets.Others , is_active , ( byte ) crop_type , storage , moisture_level , dirt_level , age , HydraulicA != null && HydraulicA.go_in , JSa.targetPosition );
				}
			}
			if ( PV.isMine ) {}
			else
			{
				if(HJa != null)
				{
					// Non-owners receive the target into JSa through SyncImplementData. It is
					// pushed into the hinge here, and only when it differs, so the spring is not
					// reassigned every frame.
					if(HJa.spring.targetPosition != JSa.targetPosition)
					{
						HJa.spring = JSa;
					}
				}
			}
		}

		// make this trailer appear as attachment option
		show_fold = false;
		show_activate = false;
		show_attach_object = false;
		if ( HydraulicA != null || HJa != null )
		{
			if ( !is_mixer_wagon ) { show_fold = true; }
		}
		if ( is_mixer_wagon && connected_vehicle != null )
		{
			show_activate = true;
		}
		if(LC.is_driving && LC.current_vehicle == connected_vehicle)
		{
			// Dirt grows 0.0033 per second for every 5 units of speed. For example, velMag 10 adds
			// 0.0066 per second. It only grows while the local player drives this trailer's
			// vehicle.
			dirt_level += 0.0033f*Time.deltaTime*Mathf.Abs(LC.current_vehicle.VP.velMag/5.0f);
		}
		if(is_pulling_sled && connected_vehicle != null)
		{
			show_activate = true;
		}
		// if this trailer is a seedtender and the hydraulic cylinder is fully extended - check if there's a nearby planter
		show_planter_fill = false;
		nearby_planter = null;
		// A seedtender needs HydraulicA assigned. It looks for a planter only while extending and
		// past 90% travel. A seedfert looks regardless of the cylinder.
		if ( ( is_seedtender && HydraulicA.go_out && HydraulicA.progress[0] > 0.9f ) || is_seedfert )
		{
			if(LC.is_driving)
			{
				if(LC.current_vehicle == connected_vehicle || is_seedfert)
				{
					foreach ( ImplementController imp in LC.Implements )
					{
						// Takes the first planter within 10 units. A seedfert also requires that
						// planter to be connected to a vehicle.
						if ( imp.equipment_type == EquipmentType.planter && Vector3.Distance ( imp.transform.position , transform.position ) < 10 )
						{
							// if it is, show the button to refill it
							if ( is_seedtender || ( is_seedfert && imp.is_connected ) )
							{
								show_planter_fill = true;
								nearby_planter = imp;
								// The trailer adopts the planter's current seed, so Action2 cycles
								// from what the planter already holds.
								crop_type = imp.crop_type;
								break;
							}
						}
					}
				}
			}
		}
		// if this is a mixer wagon let the mixer_auger spin
		if ( is_mixer_wagon )
		{
			// A mixer wagon needs HydraulicA assigned. The cylinder is driven out while mixing and
			// in otherwise, which is why the fold button is hidden for mixers.
			if ( connected_vehicle != null && is_active && mixer_auger != null )
			{
				// 360 degrees per second is one auger turn per second, independent of frame rate.
				mixer_auger.Rotate ( Vector3.up , 360 * Time.deltaTime , Space.Self );
				HydraulicA.go_in = false;
				HydraulicA.go_out = true;
			}
			else
			{
				HydraulicA.go_in = true;
				HydraulicA.go_out = false;
			}
		}
		if ( is_header_trailer )
		{
			if(attached_header == null)
			{
				// Matches any harvester-type implement that is not connected and is within 2 units
				// of the alignment point.
				for ( int i = 0; i < LC.Implements.Count; i++ )
				{
					if ( LC.Implements[i].equipment_type == EquipmentType.harvester && !LC.Implements[i].is_connected && 
					    Vector3.Distance ( LC.Implements[i].transform.position , header_trailer_alignment.position ) < 2 )
					{
						AttachDetachHeaderToTrailer ( LC.Implements[i] );
					}
				}
			}
			else
			{
				// Attachment is a toggle, so calling it with the held header releases it. That
				// happens once a vehicle connects to the header or it moves more than 10 units
				// from the alignment point.
				if ( attached_header.is_connected || Vector3.Distance ( header_trailer_alignment.position , attached_header.transform.position ) > 10 )
				{
					AttachDetachHeaderToTrailer ( attached_header );
				}
			}
		}
		if ( is_pulling_sled )
		{
			if ( connected_vehicle != null )
			{
				// keep the chain pointing/facing the connected vehicle's hitch point(s)
				for ( int i = 0; i < connected_vehicle.hitch_types.Length; i++ )
				{
					if ( connected_vehicle.hitch_types[i] == HitchType.sled_hitch )
					{
						sled_chain.LookAt ( connected_vehicle.hitches[i] );
					}
				}
				// if the connected vehicle is still active
				if( connected_vehicle != null && is_active )
				{
					// calculate the distance travelled since towing has started
					sled_pull_distance = Vector3.Distance ( transform.position , pull_start_pos );
					// move the sled_weight_box local position from 0,1.446,-4.59 to 0,1.446,2.14 over 300 feet (linearly for now)
					sled_weight_box.localPosition = Vector3.Lerp ( new Vector3 ( 0 , 1.446f , -4.59f ) , new Vector3 ( 0 , 1.446f , 2.14f ) , Mathf.Clamp01 ( sled_pull_distance / ( 100 * 0.9144f ) ) );
					// calculate the max_drag
					sled_max_drag = Mathf.Clamp ( start_mass + sled_pull_distance / 60 * ( mass_to_add * pull_weight_level ) , 0 , start_mass + mass_to_add * pull_weight_level );
					// Past 290 ft (about 88.4 m) drag keeps rising with no cap, by mass_to_add/4
					// for each further 25 ft. For example, at 340 ft the extra is
					// (50/25)*mass_to_add/4 = mass_to_add/2.
					if ( ( sled_pull_distance * 3.2808f ) >= 290 ) sled_max_drag += ( ( sled_pull_distance * 3.2808f - 290 ) / 25 * mass_to_add / 4 );
					// get wheelie amount -- only works with rear-wheel drive for now
					if(transform.InverseTransformDirection( attachment_rb.velocity ).z > 0.05f)
					{
						// wheels[0] within 0.3 of the chain height ramps the wheelie up; otherwise
						// it decays toward 0.
						if ( Mathf.Abs( connected_vehicle.VP.wheels[0].transform.position.y - sled_chain.transform.position.y ) < 0.3f )
						{
							wheelie_amount = Mathf.MoveTowards( wheelie_amount, 1.0f, 0.3f * Time.deltaTime);
						}
						else
						{
							wheelie_amount = Mathf.MoveTowards( wheelie_amount, 0.0f, 0.3f * Time.deltaTime);
						}
					}
				}
			}
		}
		// check for objects on top of bounds to register their ability to be hauled
		if(is_connected && connected_vehicle != null && can_haul_bales)
		{
			// With nothing held, the button appears only if some object lies within the bounds.
			// With objects held it always appears, so they can be released.
			if(attached_objects.Count == 0)
			{
				// find corners of box
				Vector2 _c0 = new Vector2(trailer_object_bounds.transform.localPosition.x - trailer_object_bounds.size.x/2, trailer_object_bounds.transform.localPosition.z - trailer_object_bounds.size.z/2);
				Vector2 _c1 = new Vector2(trailer_object_bounds.transform.localPosition.x - trailer_object_bounds.size.x/2, trailer_object_bounds.transform.localPosition.z + trailer_object_bounds.size.z/2);
				Vector2 _c2 = new Vector2(trailer_object_bounds.transform.localPosition.x + trailer_object_bounds.size.x/2, trailer_object_bounds.transform.localPosition.z + trailer_object_bounds.size.z/2);
				// bottom and left vectors
				Vector2 _c10 = _c1-_c0;
				Vector2 _c21 = _c2-_c1;
				// used for projection between objs and bounds
				Vector2 _loc0 = Vector2.zero;
				Vector2 _loc1 = Vector2.zero;
				for(int i = 0; i < LC.RoundBalesHay.Count; i++)
				{
					// find local position of obj in bounds
					Vector2 _loc = new Vector2(transform.InverseTransformPoint(LC.RoundBalesHay[i].position).x , transform.InverseTransformPoint(LC.RoundBalesHay[i].position).z);
					// _loc0 is measured from _c0 for the z edge and _loc1 from _c1 for the x edge.
					// Each must share its edge's start corner, or the projection test shifts.
					_loc0 = _loc-_c0;
					_loc1 = _loc-_c1;
					// if the local position is within the plane of the box and what height mazimum
					if(Mathf.Abs(LC.RoundBalesHay[i].position.y-trailer_object_bounds.transform.position.y) < trailer_object_bounds.size.y/2 && 0 <= Vector2.Dot( _c10 , _loc0 ) && Vector2.Dot( _c10 , _loc0 ) <= Vector2.Dot( _c10 , _c10 ) && 0 <= Vector2.Dot( _c21 , _loc1 ) && Vector2.Dot( _c21 , _loc1 ) <= Vector2.Dot( _c21 , _c21 ))
					{
						// if so show attach 
						show_attach_object = true;
						break;
					}
				}
				for(int i = 0; i < LC.RoundBalesStraw.Count; i++)
				{
					// find local position of obj in bounds
					Vector2 _loc = new Vector2(transform.InverseTransformPoint(LC.RoundBalesStraw[i].position).x , transform.InverseTransformPoint(LC.RoundBalesStraw[i].position).z);
					_loc0 = _loc-_c0;
					_loc1 = _loc-_c1;
					// if the local position is within the plane of the box and what height mazimum
					if(Mathf.Abs(LC.RoundBalesStraw[i].position.y-trailer_object_bounds.transform.position.y) < trailer_object_bounds.size.y/2 && 0 <= Vector2.Dot( _c10 , _loc0 ) && Vector2.Dot( _c10 , _loc0 ) <= Vector2.Dot( _c10 , _c10 ) && 0 <= Vector2.Dot( _c21 , _loc1 ) && Vector2.Dot( _c21 , _loc1 ) <= Vector2.Dot( _c21 , _c21 ))
					{
						// if so show attach 
						show_attach_object = true;
						break;
					}
				}
				for(int i = 0; i < LC.SquareBalesHay.Count; i++)
				{
					// find local position of obj in bounds
					Vector2 _loc = new Vector2(transform.InverseTransformPoint(LC.SquareBalesHay[i].position).x , transform.InverseTransformPoint(LC.SquareBalesHay[i].position).z);
					_loc0 = _loc-_c0;
					_loc1 = _loc-_c1;
					// if the local position is within the plane of the box and what height mazimum
					if(Mathf.Abs(LC.SquareBalesHay[i].position.y-trailer_object_bounds.transform.position.y) < trailer_object_bounds.size.y/2 && 0 <= Vector2.Dot( _c10 , _loc0 ) && Vector2.Dot( _c10 , _loc0 ) <= Vector2.Dot( _c10 , _c10 ) && 0 <= Vector2.Dot( _c21 , _loc1 ) && Vector2.Dot( _c21 , _loc1 ) <= Vector2.Dot( _c21 , _c21 ))
					{
						// if so show attach 
						show_attach_object = true;
						break;
					}
				}
				for(int i = 0; i < LC.SquareBalesStraw.Count; i++)
				{
					// find local position of obj in bounds
					Vector2 _loc = new Vector2(transform.InverseTransformPoint(LC.SquareBalesStraw[i].position).x , transform.InverseTransformPoint(LC.SquareBalesStraw[i].position).z);
					_loc0 = _loc-_c0;
					_loc1 = _loc-_c1;
					// if the local position is within the plane of the box and what height mazimum
					if(Mathf.Abs(LC.SquareBalesStraw[i].position.y-trailer_object_bounds.transform.position.y) < trailer_object_bounds.size.y/2 && 0 <= Vector2.Dot( _c10 , _loc0 ) && Vector2.Dot( _c10 , _loc0 ) <= Vector2.Dot( _c10 , _c10 ) && 0 <= Vector2.Dot( _c21 , _loc1 ) && Vector2.Dot( _c21 , _loc1 ) <= Vector2.Dot( _c21 , _c21 ))
					{
						// if so show attach 
						show_attach_object = true;
						break;
					}
				}
				for(int i = 0; i < LC.SmallLogs.Count; i++)
				{
					// find local position of obj in bounds
					Vector2 _loc = new Vector2(transform.InverseTransformPoint(LC.SmallLogs[i].position).x , transform.InverseTransformPoint(LC.SmallLogs[i].position).z);
					_loc0 = _loc-_c0;
					_loc1 = _loc-_c1;
					// if the local position is within the plane of the box and what height mazimum
					if(Mathf.Abs(LC.SmallLogs[i].position.y-trailer_object_bounds.transform.position.y) < trailer_object_bounds.size.y/2 && 0 <= Vector2.Dot( _c10 , _loc0 ) && Vector2.Dot( _c10 , _loc0 ) <= Vector2.Dot( _c10 , _c10 ) && 0 <= Vector2.Dot( _c21 , _loc1 ) && Vector2.Dot( _c21 , _loc1 ) <= Vector2.Dot( _c21 , _c21 ))
					{
						// if so show attach 
						show_attach_object = true;
						break;
					}
				}
				for(int i = 0; i < LC.MediumLogs.Count; i++)
				{
					// find local position of obj in bounds
					Vector2 _loc = new Vector2(transform.InverseTransformPoint(LC.MediumLogs[i].position).x , transform.InverseTransformPoint(LC.MediumLogs[i].position).z);
					_loc0 = _loc-_c0;
					_loc1 = _loc-_c1;
					// if the local position is within the plane of the box and what height mazimum
					if(Mathf.Abs(LC.MediumLogs[i].position.y-trailer_object_bounds.transform.position.y) < trailer_object_bounds.size.y/2 && 0 <= Vector2.Dot( _c10 , _loc0 ) && Vector2.Dot( _c10 , _loc0 ) <= Vector2.Dot( _c10 , _c10 ) && 0 <= Vector2.Dot( _c21 , _loc1 ) && Vector2.Dot( _c21 , _loc1 ) <= Vector2.Dot( _c21 , _c21 ))
					{
						// if so show attach 
						show_attach_object = true;
						break;
					}
				}
				for(int i = 0; i < LC.LargeLogs.Count; i++)
				{
					// find local position of obj in bounds
					Vector2 _loc = new Vector2(transform.InverseTransformPoint(LC.LargeLogs[i].position).x , transform.InverseTransformPoint(LC.LargeLogs[i].position).z);
					_loc0 = _loc-_c0;
					_loc1 = _loc-_c1;
					// if the local position is within the plane of the box and what height mazimum
					if(Mathf.Abs(LC.LargeLogs[i].position.y-trailer_object_bounds.transform.position.y) < trailer_object_bounds.size.y/2 && 0 <= Vector2.Dot( _c10 , _loc0 ) && Vector2.Dot( _c10 , _loc0 ) <= Vector2.Dot( _c10 , _c10 ) && 0 <= Vector2.Dot( _c21 , _loc1 ) && Vector2.Dot( _c21 , _loc1 ) <= Vector2.Dot( _c21 , _c21 ))
					{
						// if so show attach 
						show_attach_object = true;
						break;
					}
				}
				for(int i = 0; i < LC.Vehicles.Count; i++)
				{
					// find local position of obj in bounds
					Vector2 _loc = new Vector2(transform.InverseTransformPoint(LC.Vehicles[i].transform.position).x , transform.InverseTransformPoint(LC.Vehicles[i].transform.position).z);
					_loc0 = _loc-_c0;
					_loc1 = _loc-_c1;
					// if the local position is within the plane of the box and what height mazimum
					if(Mathf.Abs(LC.Vehicles[i].transform.position.y-trailer_object_bounds.transform.position.y) < trailer_object_bounds.size.y/2 && 0 <= Vector2.Dot( _c10 , _loc0 ) && Vector2.Dot( _c10 , _loc0 ) <= Vector2.Dot( _c10 , _c10 ) && 0 <= Vector2.Dot( _c21 , _loc1 ) && Vector2.Dot( _c21 , _loc1 ) <= Vector2.Dot( _c21 , _c21 ))
					{
						// if so show attach 
						show_attach_object = true;
						break;
					}
				}
				for(int i = 0; i < LC.Implements.Count; i++)
				{
					// find local position of obj in bounds
					Vector2 _loc = new Vector2(transform.InverseTransformPoint(LC.Implements[i].transform.position).x , transform.InverseTransformPoint(LC.Implements[i].transform.position).z);
					_loc0 = _loc-_c0;
					_loc1 = _loc-_c1;
					// if the local position is within the plane of the box and what height mazimum
					if(Mathf.Abs(LC.Implements[i].transform.position.y-trailer_object_bounds.transform.position.y) < trailer_object_bounds.size.y/2 && 0 <= Vector2.Dot( _c10 , _loc0 ) && Vector2.Dot( _c10 , _loc0 ) <= Vector2.Dot( _c10 , _c10 ) && 0 <= Vector2.Dot( _c21 , _loc1 ) && Vector2.Dot( _c21 , _loc1 ) <= Vector2.Dot( _c21 , _c21 ))
					{
						// if so show attach 
						show_attach_object = true;
						break;
					}
				}
			}
			else
			{
				show_attach_object = true;
			}
		}
		// validate attached PVs are not null in association with can_haul_bales true
		if ( can_haul_bales && attached_PVs.Count > 0 )
		{
			for ( int i = 0; i < attached_PVs.Count; i++ )
			{
				// A destroyed attached object compares equal to null. One such entry releases
				// everything and broadcasts the detach.
				if ( attached_PVs [ i ] == null ) AttachDetachObjectsToTrailer ( 1 , false );
			}
		}
	}

	private void FixedUpdate() 
	{
		if(is_pulling_sled && connected_vehicle != null && is_active)
		{
			if(transform.InverseTransformDirection( attachment_rb.velocity ).z > 0.05f)
			{
				// Drag of sled_max_drag opposes the trailer's forward axis, only while moving
				// forward.
				attachment_rb.AddForce(transform.forward * sled_max_drag * -1, ForceMode.Force);
				// Torque about local left scales with wheels[2] RPM and wheelie_power. Forces go
				// in FixedUpdate so they are applied once per physics step.
				connected_vehicle.VP.rb.AddRelativeTorque ( wheelie_amount * Vector3.left * connected_vehicle.VP.wheels[2].currentRPM * connected_vehicle.wheelie_power , ForceMode.Force );
			}
		}
	}
	
	private void LateUpdate() 
	{
		// if there is no seed loaded on the planter and they started out with crop - reset crop
		if(storage <= 0 && crop_type > 0 && crop_type != FieldController.CropType.silage && crop_type != FieldController.CropType.feed && !is_seedtender && !is_seedfert)
		{
			crop_type = FieldController.CropType.none;
			moisture_level = 0;
		}
	}

	public override void Action1()
	{
		if ( HydraulicA != null )
		{
			if( HydraulicA.go_in )
			{
				HydraulicA.go_in = false;
				HydraulicA.go_out = true;
			}
			else
			{
				HydraulicA.go_in = true;
				HydraulicA.go_out = false;
			}
		}
		if(HJa != null)
		{
			// A target of -1 or lower counts as folded and returns to 0. Anything else goes to
			// HJa_maxangle. The toggle only alternates if HJa_maxangle is -1 or lower.
			if(HJa.spring.targetPosition <= -1)
			{
				JSa.targetPosition = 0f;
			}
			else
			{
				JSa.targetPosition = HJa_maxangle;
			}
			HJa.spring = JSa;
		}
	}

	public override void Action2 ()
	{
		// check for seedtender or seedfert properties
		if ( is_seedtender || is_seedfert )
		{
			if ( show_planter_fill && nearby_planter != null )
			{
				// if planter is a drill - cycle through barley, soybeans, wheat and hay
				bool _is_drill = nearby_planter.gameObject.GetComponent<PlanterController> ().is_drill;
				if ( _is_drill )
				{
					// Drill cycle is barley, soybeans, wheat, hay, then back to barley. An
					// unsupported type is first set to wheat and then advanced to hay in the same
					// press.
					if ( crop_type != FieldController.CropType.barley &&
						crop_type != FieldController.CropType.wheat &&
						crop_type != FieldController.CropType.hay &&
						crop_type != FieldController.CropType.soybeans )
					{
						crop_type = FieldController.CropType.wheat;
					}
					if ( crop_type == FieldController.CropType.barley )
					{
						crop_type = FieldController.CropType.soybeans;
						nearby_planter.crop_type = FieldController.CropType.soybeans;
					}
					else if ( crop_type == FieldController.CropType.soybeans )
					{
						crop_type = FieldController.CropType.wheat;
						nearby_planter.crop_type = FieldController.CropType.wheat;
					}
					else if ( crop_type == FieldController.CropType.wheat )
					{
						crop_type = FieldController.CropType.hay;
						nearby_planter.crop_type = FieldController.CropType.hay;
					}
					else if ( crop_type == FieldController.CropType.hay )
					{
						crop_type = FieldController.CropType.barley;
						nearby_planter.crop_type = FieldController.CropType.barley;
					}
				}
				else
				{
					// Row planter cycle is corn and soybeans. An unsupported type becomes corn and
					// is advanced to soybeans in the same press.
					if ( crop_type != FieldController.CropType.corn && crop_type != FieldController.CropType.soybeans )
					{
						crop_type = FieldController.CropType.corn;
					}
					if ( crop_type == FieldController.CropType.corn )
					{
						crop_type = FieldController.CropType.soybeans;
						nearby_planter.crop_type = FieldController.CropType.soybeans;
					}
					else if ( crop_type == FieldController.CropType.soybeans )
					{
						crop_type = FieldController.CropType.corn;
						nearby_planter.crop_type = FieldController.CropType.corn;
					}
				}
			}
		}
	}

	public override void Action3 ()
	{
		// check for seedtender or seedfert properties
		if ( ( is_seedtender || is_seedfert ) )
		{
			// Refilling needs room in the planter; a full planter is left untouched.
			if ( show_planter_fill && nearby_planter != null && nearby_planter.storage < nearby_planter.max_storage )
			{
				// make sure the crop type suits the planter
				bool _is_drill = nearby_planter.gameObject.GetComponent<PlanterController> ().is_drill;
				if ( _is_drill )
				{
					if ( crop_type != FieldController.CropType.barley &&
					    crop_type != FieldController.CropType.wheat &&
					    crop_type != FieldController.CropType.hay && 
					    crop_type != FieldController.CropType.soybeans )
					{
						crop_type = FieldController.CropType.wheat;
					}
				}
				else
				{
					if ( crop_type != FieldController.CropType.corn &&
					    crop_type != FieldController.CropType.soybeans )
					{
						crop_type = FieldController.CropType.corn;
						nearby_planter.crop_type = FieldController.CropType.corn;
					}
				}
				// The planter always ends with the trailer's crop, including the drill case where
				// only the trailer was corrected.
				nearby_planter.crop_type = crop_type;
				// if seedtender purchase seeds - and subtract from player
				if ( LC.playing_multiplayer && !PhotonNetwork.isMasterClient )
				{
					// On a non-master client the master is asked to charge 0.333 per missing unit.
					// Storage is filled locally right away.
					LC.MC.photonView.RPC ( "ClientPurchaseFuelFertSeed" , PhotonTargets.MasterClient , 0.333f *  ( nearby_planter.max_storage - nearby_planter.storage ) );
					nearby_planter.storage = nearby_planter.max_storage;
				}
				else
				{
					// Cost is 0.333 per missing unit. For example, max 1000 and storage 400 costs
					// 0.333*600 = 199.8.
					if(LC.SubtractMoney( 0.333f * ( nearby_planter.max_storage - nearby_planter.storage ) ))
					{
						nearby_planter.storage = nearby_planter.max_storage;
					}
					else
					{
						int storage_before = nearby_planter.storage;
						// With too little money only the affordable whole units are added. For
						// example, 50 money gives (int)(50/0.333) = 150 units, charged 49.95. The
						// clamp keeps storage within 0 to max_storage.
						nearby_planter.storage = Mathf.Clamp( (int)( nearby_planter.storage + LC.PlayerMoney / 0.333f ) , 0, nearby_planter.max_storage );
						LC.SubtractMoney( 0.333f * ( nearby_planter.storage - storage_before ) );
					}
				}
			}
		}
		if ( is_mixer_wagon )
		{
			is_active = !is_active;
		}
		if(is_pulling_sled)
		{
			// Every toggle, on or off, resets the weight box, distance and start point. The next
			// pull is measured from here.
			sled_weight_box.localPosition = new Vector3 ( 0 , 1.446f , -4.59f );
			sled_pull_distance = 0;
			pull_start_pos = transform.position;
			drag_active_increase = 0;
			attachment_rb.drag = 0;
			is_active = !is_active;
		}
		if(can_haul_bales)
		{
			// With objects held this detaches, otherwise it attaches whatever lies within the
			// bounds.
			AttachDetachObjectsToTrailer ( 0 , false );
		}
	}

	public void LoadAnimal ( Animal animal )
	{
		// Animals past max_animals are ignored without notice.
		if ( animals.Count < max_animals )
		{
			animals.Add ( animal );
		}
	}

	public override void IncreaseSledWeight()
	{
		pull_weight_level++;
		// Level stays within 1 to 5. sled_weights needs at least 5 entries, and the first
		// pull_weight_level of them are shown.
		pull_weight_level = Mathf.Clamp(pull_weight_level,1,5);
		
		for(int i = 0; i < 5; i++)
		{
			if(i < pull_weight_level)
			{
				sled_weights[i].localScale = Vector3.one;
			}
			else
			{
				sled_weights[i].localScale = Vector3.zero;
			}
		}
	}
	
	public override void DecreaseSledWeight()
	{
		pull_weight_level--;
		pull_weight_level = Mathf.Clamp(pull_weight_level,1,5);
		
		for(int i = 0; i < 5; i++)
		{
			if(i < pull_weight_level)
			{
				sled_weights[i].localScale = Vector3.one;
			}
			else
			{
				sled_weights[i].localScale = Vector3.zero;
			}
		}
	}

	public void AttachDetachHeaderToTrailer ( ImplementController header )
	{
		// header trailers - attach/detach headers for storage
		if ( TrailerHeaderJoint == null )
		{
			// The header is snapped to the alignment pose before connectedBody is set. The fixed
			// joint locks the relative pose present at connection, so reversing the order would
			// lock wherever the header happened to be.
			TrailerHeaderJoint = gameObject.AddComponent<FixedJoint> ();
			header.gameObject.transform.position = header_trailer_alignment.position;
			header.gameObject.transform.rotation = header_trailer_alignment.rotation;
			TrailerHeaderJoint.connectedBody = header.attachment_rb;
			attached_header = header;
		}
		else
		{
			// The field is not cleared. The next attach relies on Unity's destroyed-object null
			// comparison, which only turns true after Destroy takes effect at the end of the
			// frame.
			Destroy ( TrailerHeaderJoint );
			attached_header = null;
		}
	}
	
	public void AttachDetachObjectsToTrailer ( int detach , bool is_rpc )
	{
		// attach objects to trailer
		if(detach == 0 && attached_PVs.Count == 0)
		{
			// find corners of box
			Vector2 _c0 = new Vector2(trailer_object_bounds.transform.localPosition.x - trailer_object_bounds.size.x/2, trailer_object_bounds.transform.localPosition.z - trailer_object_bounds.size.z/2);
			Vector2 _c1 = new Vector2(trailer_object_bounds.transform.localPosition.x - trailer_object_bounds.size.x/2, trailer_object_bounds.transform.localPosition.z + trailer_object_bounds.size.z/2);
			Vector2 _c2 = new Vector2(trailer_object_bounds.transform.localPosition.x + trailer_object_bounds.size.x/2, trailer_object_bounds.transform.localPosition.z + trailer_object_bounds.size.z/2);
			// bottom and left vectors
			Vector2 _c10 = _c1-_c0;
			Vector2 _c21 = _c2-_c1;
			// used for projection between objs and bounds
			Vector2 _loc0 = Vector2.zero;
			Vector2 _loc1 = Vector2.zero;
			for(int i = 0; i < LC.RoundBalesHay.Count; i++)
			{
				// find local position of obj in bounds
				Vector2 _loc = new Vector2(transform.InverseTransformPoint(LC.RoundBalesHay[i].position).x , transform.InverseTransformPoint(LC.RoundBalesHay[i].position).z);
				_loc0 = _loc-_c0;
				_loc1 = _loc-_c1;
				// if the local position is within the plane of the box and what height mazimum
				if(Mathf.Abs(LC.RoundBalesHay[i].position.y-trailer_object_bounds.transform.position.y) < trailer_object_bounds.size.y/2 && 0 <= Vector2.Dot( _c10 , _loc0 ) && Vector2.Dot( _c10 , _loc0 ) <= Vector2.Dot( _c10 , _c10 ) && 0 <= Vector2.Dot( _c21 , _loc1 ) && Vector2.Dot( _c21 , _loc1 ) <= Vector2.Dot( _c21 , _c21 ))
				{
					// if so add the game object to the master list
					attached_objects.Add ( LC.RoundBalesHay [ i ].gameObject );
					// add a fixed joint to the trailer for its rigidbody
					attachment_FJs.Add ( gameObject.AddComponent<FixedJoint> () );
					attachment_FJs [ attachment_FJs.Count - 1 ].connectedBody = LC.RoundBalesHay [ i ].GetComponent<Rigidbody> ();
					// add photonviews to list
					attached_PVs.Add ( LC.RoundBalesHay [ i ].GetComponent<PhotonView> () );
				}
			}
			for(int i = 0; i < LC.RoundBalesStraw.Count; i++)
			{
				// find local position of obj in bounds
				Vector2 _loc = new Vector2(transform.InverseTransformPoint(LC.RoundBalesStraw[i].position).x , transform.InverseTransformPoint(LC.RoundBalesStraw[i].position).z);
				_loc0 = _loc-_c0;
				_loc1 = _loc-_c1;
				// if the local position is within the plane of the box and what height mazimum
				if(Mathf.Abs(LC.RoundBalesStraw[i].position.y-trailer_object_bounds.transform.position.y) < trailer_object_bounds.size.y/2 && 0 <= Vector2.Dot( _c10 , _loc0 ) && Vector2.Dot( _c10 , _loc0 ) <= Vector2.Dot( _c10 , _c10 ) && 0 <= Vector2.Dot( _c21 , _loc1 ) && Vector2.Dot( _c21 , _loc1 ) <= Vector2.Dot( _c21 , _c21 ))
				{
					// if so add the game object to the master list
					attached_objects.Add ( LC.RoundBalesStraw [ i ].gameObject );
					// add a fixed joint to the trailer for its rigidbody
					attachment_FJs.Add ( gameObject.AddComponent<FixedJoint> () );
					attachment_FJs [ attachment_FJs.Count - 1 ].connectedBody = LC.RoundBalesStraw [ i ].GetComponent<Rigidbody> ();
					// add photonviews to list
					attached_PVs.Add ( LC.RoundBalesStraw [ i ].GetComponent<PhotonView> () );
				}
			}
			for(int i = 0; i < LC.SquareBalesHay.Count; i++)
			{
				// find local position of obj in bounds
				Vector2 _loc = new Vector2(transform.InverseTransformPoint(LC.SquareBalesHay[i].position).x , transform.InverseTransformPoint(LC.SquareBalesHay[i].position).z);
				_loc0 = _loc-_c0;
				_loc1 = _loc-_c1;
				// if the local position is within the plane of the box and what height mazimum
				if(Mathf.Abs(LC.SquareBalesHay[i].position.y-trailer_object_bounds.transform.position.y) < trailer_object_bounds.size.y/2 && 0 <= Vector2.Dot( _c10 , _loc0 ) && Vector2.Dot( _c10 , _loc0 ) <= Vector2.Dot( _c10 , _c10 ) && 0 <= Vector2.Dot( _c21 , _loc1 ) && Vector2.Dot( _c21 , _loc1 ) <= Vector2.Dot( _c21 , _c21 ))
				{
					// if so add the game object to the master list
					attached_objects.Add ( LC.SquareBalesHay [ i ].gameObject );
					// add a spring joint to the trailer for its rigidbody
					SpringJoint _spring = gameObject.AddComponent<SpringJoint> ();
					attachment_FJs.Add ( _spring );
					_spring.anchor = transform.InverseTransformPoint(LC.SquareBalesHay [ i ].transform.position);
					_spring.maxDistance = 0.025f;
					_spring.spring = 2000f;
					_spring.damper = 1f;
					_spring.enableCollision = true;
					_spring.connectedBody = LC.SquareBalesHay [ i ].GetComponent<Rigidbody> ();
					// add photonviews to list
					attached_PVs.Add ( LC.SquareBalesHay [ i ].GetComponent<PhotonView> () );
				}
			}
			for(int i = 0; i < LC.SquareBalesStraw.Count; i++)
			{
				// find local position of obj in bounds
				Vector2 _loc = new Vector2(transform.InverseTransformPoint(LC.SquareBalesStraw[i].position).x , transform.InverseTransformPoint(LC.SquareBalesStraw[i].position).z);
				_loc0 = _loc-_c0;
				_loc1 = _loc-_c1;
				// if the local position is within the plane of the box and what height mazimum
				if(Mathf.Abs(LC.SquareBalesStraw[i].position.y-trailer_object_bounds.transform.position.y) < trailer_object_bounds.size.y/2 && 0 <= Vector2.Dot( _c10 , _loc0 ) && Vector2.Dot( _c10 , _loc0 ) <= Vector2.Dot( _c10 , _c10 ) && 0 <= Vector2.Dot( _c21 , _loc1 ) && Vector2.Dot( _c21 , _loc1 ) <= Vector2.Dot( _c21 , _c21 ))
				{
					// if so add the game object to the master list
					attached_objects.Add ( LC.SquareBalesStraw [ i ].gameObject );
					// add a spring joint to the trailer for its rigidbody
					SpringJoint _spring = gameObject.AddComponent<SpringJoint> ();
					attachment_FJs.Add ( _spring );
					_spring.anchor = transform.InverseTransformPoint(LC.SquareBalesStraw [ i ].transform.position);
					_spring.maxDistance = 0.025f;
					_spring.spring = 2000f;
					_spring.damper = 1f;
					_spring.enableCollision = true;
					_spring.connectedBody = LC.SquareBalesStraw [ i ].GetComponent<Rigidbody> ();
					// add photonviews to list
					attached_PVs.Add ( LC.SquareBalesStraw [ i ].GetComponent<PhotonView> () );
				}
			}
			for(int i = 0; i < LC.SmallLogs.Count; i++)
			{
				// find local position of obj in bounds
				Vector2 _loc = new Vector2(transform.InverseTransformPoint(LC.SmallLogs[i].position).x , transform.InverseTransformPoint(LC.SmallLogs[i].position).z);
				_loc0 = _loc-_c0;
				_loc1 = _loc-_c1;
				// if the local position is within the plane of the box and what height mazimum
				if(Mathf.Abs(LC.SmallLogs[i].position.y-trailer_object_bounds.transform.position.y) < trailer_object_bounds.size.y/2 && 0 <= Vector2.Dot( _c10 , _loc0 ) && Vector2.Dot( _c10 , _loc0 ) <= Vector2.Dot( _c10 , _c10 ) && 0 <= Vector2.Dot( _c21 , _loc1 ) && Vector2.Dot( _c21 , _loc1 ) <= Vector2.Dot( _c21 , _c21 ))
				{
					// if so add the game object to the master list
					attached_objects.Add ( LC.SmallLogs [ i ].gameObject );
					// add a fixed joint to the trailer for its rigidbody
					attachment_FJs.Add ( gameObject.AddComponent<FixedJoint> () );
					attachment_FJs [ attachment_FJs.Count - 1 ].connectedBody = LC.SmallLogs [ i ].GetComponent<Rigidbody> ();
					// add photonviews to list
					attached_PVs.Add ( LC.SmallLogs [ i ].GetComponent<PhotonView> () );
				}
			}
			for(int i = 0; i < LC.MediumLogs.Count; i++)
			{
				// find local position of obj in bounds
				Vector2 _loc = new Vector2(transform.InverseTransformPoint(LC.MediumLogs[i].position).x , transform.InverseTransformPoint(LC.MediumLogs[i].position).z);
				_loc0 = _loc-_c0;
				_loc1 = _loc-_c1;
				// if the local position is within the plane of the box and what height mazimum
				if(Mathf.Abs(LC.MediumLogs[i].position.y-trailer_object_bounds.transform.position.y) < trailer_object_bounds.size.y/2 && 0 <= Vector2.Dot( _c10 , _loc0 ) && Vector2.Dot( _c10 , _loc0 ) <= Vector2.Dot( _c10 , _c10 ) && 0 <= Vector2.Dot( _c21 , _loc1 ) && Vector2.Dot( _c21 , _loc1 ) <= Vector2.Dot( _c21 , _c21 ))
				{
					// if so add the game object to the master list
					attached_objects.Add ( LC.MediumLogs [ i ].gameObject );
					// add a fixed joint to the trailer for its rigidbody
					attachment_FJs.Add ( gameObject.AddComponent<FixedJoint> () );
					attachment_FJs [ attachment_FJs.Count - 1 ].connectedBody = LC.MediumLogs [ i ].GetComponent<Rigidbody> ();
					// add photonviews to list
					attached_PVs.Add ( LC.MediumLogs [ i ].GetComponent<PhotonView> () );
				}
			}
			for(int i = 0; i < LC.LargeLogs.Count; i++)
			{
				// find local position of obj in bounds
				Vector2 _loc = new Vector2(transform.InverseTransformPoint(LC.LargeLogs[i].position).x , transform.InverseTransformPoint(LC.LargeLogs[i].position).z);
				_loc0 = _loc-_c0;
				_loc1 = _loc-_c1;
				// if the local position is within the plane of the box and what height mazimum
				if(Mathf.Abs(LC.LargeLogs[i].position.y-trailer_object_bounds.transform.position.y) < trailer_object_bounds.size.y/2 && 0 <= Vector2.Dot( _c10 , _loc0 ) && Vector2.Dot( _c10 , _loc0 ) <= Vector2.Dot( _c10 , _c10 ) && 0 <= Vector2.Dot( _c21 , _loc1 ) && Vector2.Dot( _c21 , _loc1 ) <= Vector2.Dot( _c21 , _c21 ))
				{
					// if so add the game object to the master list
					attached_objects.Add ( LC.LargeLogs [ i ].gameObject );
					// add a fixed joint to the trailer for its rigidbody
					attachment_FJs.Add ( gameObject.AddComponent<FixedJoint> () );
					attachment_FJs [ attachment_FJs.Count - 1 ].connectedBody = LC.LargeLogs [ i ].GetComponent<Rigidbody> ();
					// add photonviews to list
					attached_PVs.Add ( LC.LargeLogs [ i ].GetComponent<PhotonView> () );
				}
			}
			for(int i = 0; i < LC.Vehicles.Count; i++)
			{
				// find local position of obj in bounds
				Vector2 _loc = new Vector2(transform.InverseTransformPoint(LC.Vehicles[i].transform.position).x , transform.InverseTransformPoint(LC.Vehicles[i].transform.position).z);
				_loc0 = _loc-_c0;
				_loc1 = _loc-_c1;
				// if the local position is within the plane of the box and what height mazimum
				if(Mathf.Abs(LC.Vehicles[i].transform.position.y-trailer_object_bounds.transform.position.y) < trailer_object_bounds.size.y/2 && 0 <= Vector2.Dot( _c10 , _loc0 ) && Vector2.Dot( _c10 , _loc0 ) <= Vector2.Dot( _c10 , _c10 ) && 0 <= Vector2.Dot( _c21 , _loc1 ) && Vector2.Dot( _c21 , _loc1 ) <= Vector2.Dot( _c21 , _c21 ))
				{
					// if so add the game object to the master list
					attached_objects.Add ( LC.Vehicles [ i ].gameObject );
					// add a spring joint to the trailer for its rigidbody
					SpringJoint _spring = gameObject.AddComponent<SpringJoint> ();
					attachment_FJs.Add ( _spring );
					_spring.maxDistance = 0.025f;
					_spring.spring = 2000f;
					_spring.damper = 1f;
					_spring.connectedBody = LC.Vehicles [ i ].GetComponent<Rigidbody> ();
					// add photonviews to list
					attached_PVs.Add ( LC.Vehicles [ i ].GetComponent<PhotonView> () );
					// mark vehicle
					LC.Vehicles [ i ].is_attached_trailer = true;
				}
			}
			for(int i = 0; i < LC.Implements.Count; i++)
			{
				// find local position of obj in bounds
				Vector2 _loc = new Vector2(transform.InverseTransformPoint(LC.Implements[i].transform.position).x , transform.InverseTransformPoint(LC.Implements[i].transform.position).z);
				_loc0 = _loc-_c0;
				_loc1 = _loc-_c1;
				// if the local position is within the plane of the box and what height mazimum
				if(Mathf.Abs(LC.Implements[i].transform.position.y-trailer_object_bounds.transform.position.y) < trailer_object_bounds.size.y/2 && 0 <= Vector2.Dot( _c10 , _loc0 ) && Vector2.Dot( _c10 , _loc0 ) <= Vector2.Dot( _c10 , _c10 ) && 0 <= Vector2.Dot( _c21 , _loc1 ) && Vector2.Dot( _c21 , _loc1 ) <= Vector2.Dot( _c21 , _c21 ))
				{
					// if so add the game object to the master list
					attached_objects.Add ( LC.Implements [ i ].gameObject );
					// add a spring joint to the trailer for its rigidbody
					SpringJoint _spring = gameObject.AddComponent<SpringJoint> ();
					attachment_FJs.Add ( _spring );
					_spring.anchor = transform.InverseTransformPoint(LC.Implements [ i ].transform.position);
					_spring.maxDistance = 0.025f;
					_spring.spring = 2000f;
					_spring.damper = 1f;
					_spring.enableCollision = true;
					_spring.connectedBody = LC.Implements [ i ].GetComponent<Rigidbody> ();
					// add photonviews to list
					attached_PVs.Add ( LC.Implements [ i ].GetComponent<PhotonView> () );
					// mark implement
					LC.Implements [ i ].is_attached_trailer = true;
				}
			}
			// Only the initiating side broadcasts. Receivers run the same bounds test on their own
			// positions, and is_rpc stops an echo back.
			if(LC.playing_multiplayer && !is_rpc && attached_PVs.Count > 0)
			{
				PV.RPC ( "SyncAttachObjectsTrailer" , PhotonTargets.Others , 0 );
			}
		}
		else
		{
			// Nothing held means nothing to destroy or broadcast.
			if(attached_PVs.Count == 0 && attachment_FJs.Count == 0)
			{
					return;
			}
			// detach and destroy joints associated with bundles
			if(attachment_FJs.Count > 0)
			{
				for(int i = 0; i < attachment_FJs.Count; i++)
				{
					Destroy ( attachment_FJs [ i ] );
				}
			}
			// Cleared after the Destroy calls. Destroy is deferred, so the list entries stay valid
			// while the loop runs.
			attachment_FJs.Clear ();
			// reset marks for vehicle objects
			for ( int i = 0; i < LC.Vehicles.Count; i++ )
			{
				// Only objects held by this trailer lose their mark. Objects on other trailers
				// keep theirs.
				if(LC.Vehicles[i].is_attached_trailer && attached_objects.Contains( LC.Vehicles [ i ].gameObject ))
				{
					LC.Vehicles[i].is_attached_trailer = false;
				}
			}
			// reset marks for implement objects
			for ( int i = 0; i < LC.Implements.Count; i++ )
			{
				if(LC.Implements[i].is_attached_trailer && attached_objects.Contains( LC.Implements [ i ].gameObject ))
				{
					LC.Implements[i].is_attached_trailer = false;
				}
			}
			// clear lists
			attached_objects.Clear ();
			attached_PVs.Clear ();
			if(LC.playing_multiplayer && !is_rpc)
			{
				PV.RPC ( "SyncAttachObjectsTrailer" , PhotonTargets.Others , 1 );
			}
		}
	}

	[PunRPC]
	void SyncImplementData ( bool mp_is_active , byte mp_crop_type , int mp_storage , float mp_moisture_level , float mp_dirt_level , float mp_age , bool mpHydraulic , float mpSpringtarget )
	{
		is_active = mp_is_active;
		crop_type = ( FieldController.CropType ) mp_crop_type;
		// The master client never takes storage from this message; it keeps its own value.
		if ( !PhotonNetwork.isMasterClient ) 
		{
			storage = mp_storage;
		}
		moisture_level = mp_moisture_level;
		dirt_level = mp_dirt_level;
		age = mp_age;
		if ( HydraulicA != null ) 
		{
			// true means retracting; go_out is always set to the opposite.
			HydraulicA.go_in = mpHydraulic;
			HydraulicA.go_out = !mpHydraulic;
		}
		if ( HJa != null ) 
		{
			// Only the struct copy is set here. Update pushes it into the hinge on non-owners.
			JSa.targetPosition = mpSpringtarget;
		}
	}

	[PunRPC]
	void SyncReceiveGrain ( int amount , float moisture )
	{
		// Grain is added, but moisture is replaced with the sender's value rather than blended.
		storage += amount;
		moisture_level = moisture;
	}
	
	[PunRPC]
	void SyncAttachObjectsTrailer ( int detach )
	{
		AttachDetachObjectsToTrailer ( detach , true );
	}
}
