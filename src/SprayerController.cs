/*
 * Runs a sprayer-style implement each frame. It works out whether the implement can be hired and
 * folds or unfolds it through hinge-joint springs or a hydraulic controller. While it is active
 * and has supply, it sprays the field and keeps the particle effects in step. Spray asks the field
 * controller for a spray action at each trigger collider and takes the returned amounts from
 * storage, or from the anhydrous trailer when that mode is set. Action1 and Action3 flip fold and
 * is_active, and Update clears is_active again whenever the fold, joint or trailer state rules it
 * out. In multiplayer the owning view pushes active state, storage, dirt, age and fold to the
 * other clients through SyncImplementData.
 */
using UnityEngine;

public class SprayerController : ImplementController {

	public Collider[] triggers;
	/// <summary>
	/// Adds up frame time so spraying runs at most once every 0.1 s; it resets only after a spray
	/// actually happens.
	/// </summary>
	private float equipment_timer = 0f;
	public HydraulicController HydraulicA;
	public Transform[] beaters;
	public Transform[] toolbar_discs;
	public ParticleSystem[] PS;
	
	public HingeJoint HJA;
	public HingeJoint HJB;
	public HingeJoint HJC;
	public HingeJoint HJD;
	/// <summary>
	/// Working copies of the HJA and HJC springs. JointSpring is a struct, so Update changes these
	/// copies and assigns them back to the joints.
	/// </summary>
	private JointSpring JS;
	private JointSpring JS2;
	public ConfigurableJoint sprayer_frame;
	
	public bool use_vehicle_storage = false;
	public bool use_anhydrous_trailer = false;

	// Use this for initialization
	protected override void Start () {
		base.Start();
		
		if ((HJA != null))
		{
			JS = HJA.spring;
		}
		
		if ((HJC != null))
		{
			JS2 = HJC.spring;
		}
		
		// Storage is read from the vehicle here and written back at the end of every Update, so
		// the implement and the vehicle share one level.
		if (use_vehicle_storage)
		{
			storage = connected_vehicle.storage;
		}
	}
	
	// Update is called once per frame
	protected override void Update () {
		
		base.Update();
		
		if (LC.playing_multiplayer) 
		{	
			
			// Don't use if the view is the scene loading view
			if (PV.isSceneView) return;
		
			mpSyncImplementDataTimer += Time.deltaTime;
			// Sends every 10 s when idle, or every 1 s while the connected vehicle is driven
			// locally or remotely. Only the owner sends and resets the timer.
			if (mpSyncImplementDataTimer > 10f || (mpSyncImplementDataTimer > 1f && is_connected && (connected_vehicle.is_driving || connected_vehicle.is_mp_driven)))
			{
				if (PV.isMine)
				{
					mpSyncImplementDataTimer = 0;
					PV.RPC("SyncImplementData", PhotonTargets.Others, is_active, storage, dirt_level, age, fold);	
				}
			}
		
		}
		
		// These flags are cleared every frame and set again only in the connected branch, so a
		// detached implement offers no actions.
		show_fold = false;
		show_raise = false;
		show_activate = false;
		
		is_hireable = false;
		
		// If the implement is connected to the vehicle
		if (is_connected && connected_vehicle != null)
		{
			if (FC != null && FC.WaypointTop != null && FC.WaypointLeft != null)
			{
				// Hireable only within 20 units of the field span, taken from the first and last
				// children of WaypointBottom (x) and WaypointLeft (z). For example, children at x
				// 0 and 100 allow x between -20 and 120.
				if (transform.position.x > FC.WaypointBottom.GetChild(0).position.x - 20)
				{
					if (transform.position.x < FC.WaypointBottom.GetChild(FC.WaypointBottom.childCount-1).position.x + 20)
					{
						if (transform.position.z > FC.WaypointLeft.GetChild(0).position.z - 20)
						{
							if (transform.position.z < FC.WaypointLeft.GetChild(FC.WaypointLeft.childCount-1).position.z + 20)
							{
								is_hireable = true;
							}
						}
					}
				}
			}

			
			if ((HJA != null) || (HydraulicA != null))
			{
				show_fold = true;
			}
			
			if ((HJA != null))
			{
				// A hinge target of 40 or less forces is_active off, and folding sets the target
				// to 0.
				if (HJA.spring.targetPosition <= 40)
				{
					is_active = false;
				}
			}
			
			if (fold && HydraulicA != null)
			{
				is_active = false;
			}
			
			if (use_anhydrous_trailer && connected_trailer == null)
			{
				is_active = false;
			}
			
			if (use_anhydrous_trailer && connected_trailer != null && connected_trailer.equipment_type != ImplementController.EquipmentType.anhydrous_trailer)
			{
				is_active = false;
			}
			
			// Once the HJA target reaches 80, the frame anchor moves toward y 1.4 at 0.5 units/s;
			// otherwise it moves back toward y 1.8 at 1 unit/s.
			if ((sprayer_frame != null) && (HJA != null))
			{
				if (HJA.spring.targetPosition >= 80f)
				{
					sprayer_frame.connectedAnchor = Vector3.MoveTowards(sprayer_frame.connectedAnchor, new Vector3(0,1.4f,-1.5f), Time.deltaTime*0.5f);
				}
				else
				{
					sprayer_frame.connectedAnchor = Vector3.MoveTowards(sprayer_frame.connectedAnchor, new Vector3(0,1.8f,-1.5f), Time.deltaTime);
				}
			}
			
			equipment_timer += Time.deltaTime;
			bool sprayed = false;
			if (is_active && equipment_timer > 0.1f)
			{
				// Supply comes from the trailer in anhydrous mode, otherwise from own storage. A
				// missing trailer has already cleared is_active above, so this branch never reads
				// a null trailer.
				if ((use_anhydrous_trailer && connected_trailer.storage > 0) || storage > 0)
				{
					if (LC.playing_multiplayer)
					{
						// Only the master client or the owner changes the field and storage; other
						// clients receive the resulting state through SyncImplementData.
						if (PhotonNetwork.isMasterClient || PV.isMine)
						{
							Spray();
							// PS[0] stands in for the whole set, and all systems start together
							// when it is stopped.
							if (PS != null && PS.Length >= 1 && PS[0].isStopped)
							{
								for (int i=0; i < PS.Length; i++)
								{
									PS[i].Play();
								}
							}
						}
					}
					else
					{
						Spray();
						if (PS != null && PS.Length >= 1 && PS[0].isStopped)
						{
							for (int i=0; i < PS.Length; i++)
							{
								PS[i].Play();
							}
						}
					}
					equipment_timer = 0;
					sprayed = true;
				}
			}
			// Particles stop only when inactive or out of supply. A frame skipped only because of
			// the 0.1 s timer leaves them running.
			if (!sprayed && (!is_active || (storage <= 0 && !(use_anhydrous_trailer && connected_trailer.storage > 0))))
			{
				if (PS != null && PS.Length >= 1 && !PS[0].isStopped)
				{
					for (int i=0; i < PS.Length; i++)
					{
						PS[i].Stop();
					}
				}
			}
			
			// Rotate the beaters if active
	      if (is_active && beaters.Length > 0)
	      {
	         foreach(Transform t in beaters) 
	         {
	      	  // 720 degrees per second, or two full turns per second, about the local Y axis.
	      	  t.Rotate(0, 720f * Time.deltaTime, 0, Space.Self);
	         }
	      }
			
			// show_activate ends up true in every case except when HJA exists and its target is
			// below 80.
			if ((HJA != null))
			{
				if (HJA.spring.targetPosition >= 80f)
				{
					show_activate = true;
				}
			}
			else if ((HydraulicA != null) && (HydraulicA.progress[0] > 0.9f) && HydraulicA.go_out)
			{
				show_activate = true;
			}
			else
			{
				show_activate = true;
			}
			
			if (HydraulicA != null)
			{
				if (fold)
				{
					HydraulicA.go_in = true;
					HydraulicA.go_out = false;
				}
				else
				{
					HydraulicA.go_in = false;
					HydraulicA.go_out = true;
				}
			}
			
			// Folding sets 0 for both springs. Unfolding sets 90 for HJA and HJB and 179.8 for HJC
			// and HJD. Each joint is reassigned only when its target differs.
			if ((HJA != null))
			{
				if (fold)
				{
					JS.targetPosition = 0;
					if ((HJC != null))
					{
						JS2.targetPosition = 0;
					}
				}
				else
				{
					JS.targetPosition = 90;
					if ((HJC != null))
					{
						JS2.targetPosition = 179.8f;
					}
				}
				
				if (HJA.spring.targetPosition != JS.targetPosition)
				{
					HJA.spring = JS;
				}
				
				if ((HJB != null))
				{
					if (HJB.spring.targetPosition != JS.targetPosition)
					{
						HJB.spring = JS;
					}
				}
				
				if ((HJC != null))
				{
					if (HJC.spring.targetPosition != JS2.targetPosition)
					{
						HJC.spring = JS2;
					}
				}
				
				if ((HJD != null))
				{
					if (HJD.spring.targetPosition != JS2.targetPosition)
					{
						HJD.spring = JS2;
					}
				}
				
			}
			
			if (use_vehicle_storage)
			{
				rb.isKinematic = connected_vehicle.VP.rb.isKinematic;
			}
			
			if (toolbar_discs.Length > 0)
			{
				for (int i = 0; i < toolbar_discs.Length; i++)
	      		{
					// Degrees turned this frame are three times the local forward speed. At 2 m/s
					// that is 6 degrees per frame.
					toolbar_discs[i].Rotate(Vector3.right, transform.InverseTransformDirection(rb.velocity).z * 3f, Space.Self);
				}
			}
		}
		else
		{
			is_active = false;
			
			if (PS != null && PS.Length >= 1 && !PS[0].isStopped)
			{
				for (int i=0; i < PS.Length; i++)
				{
					PS[i].Stop();
				}
			}
		}
		
		if (use_vehicle_storage)
		{
			connected_vehicle.storage = storage;
		}
		
		// Do not allow other player to hire equipment
		if (LC.playing_multiplayer)
		{
			// Only the master client may hire, whatever the position check found.
			if (!PhotonNetwork.isMasterClient) is_hireable = false;
		}
	}

	public void Spray()
	{
		if (FC == null) return;
		int storage_change = 0;
		for (int i=0; i < triggers.Length; i++)
		{
			// The x of each FieldAction result is truncated and subtracted. For example, 2.7 and
			// 1.2 give -2 and -1, a change of -3.
			storage_change -= (int)FC.FieldAction(FieldController.ActionType.spray, crop_type, triggers[i]).x;
		}

		// Dirt builds up at 0.005 per second on both implement and vehicle, but only when
		// something was used.
		if (storage_change < 0)
		{
			if (use_anhydrous_trailer && connected_trailer != null)
			{
				connected_trailer.storage += storage_change;
			}
			else
			{
				storage += storage_change;
			}
			
			dirt_level += 0.005f*Time.deltaTime;
			connected_vehicle.dirt_level += 0.005f*Time.deltaTime;
		}

	}
	
	public override void Action1 ()
	{
		fold = !fold;
	}
	
	/// <summary>
	/// is_active flips in either branch; Update turns it back off if the fold, joint or trailer
	/// state does not allow it.
	/// </summary>
	public override void Action3 ()
	{
		if ((HJA != null) && HJA.spring.targetPosition >= 80f)
		{
			is_active = !is_active;
		}
		else
		{
			is_active = !is_active;
		}

	}
	
	// ----- Sync MULTIPLAYER EQUIPMENT DATA ----- //
	[PunRPC]
	void SyncImplementData(bool mp_is_active, int mp_storage, float mp_dirt_level, float mp_age, bool mpFold)
	{
		// Replaces local state with the owner's values as a whole.
		is_active = mp_is_active;
		storage = mp_storage;
		dirt_level = mp_dirt_level;
		age = mp_age;
		fold = mpFold;
	}

}
