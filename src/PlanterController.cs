/*
 * A seeding implement. Each frame it clears its UI flags and sets them again while hitched. When
 * it is switched on and lowered, it calls Plant at most every 0.1 s. Plant adds up what
 * FieldAction reports for each trigger and takes that amount from storage. In multiplayer, the
 * owner sends its state through SyncImplementData every 10 s, or every second while the towing
 * vehicle is driven.
 */
using UnityEngine;

public class PlanterController : ImplementController {

	public Collider[] triggers;
	public Transform[] markers;
	public bool is_drill;				// drill sows barley, soybeans, wheat and hay; planter sows corn and soybeans
	/// <summary>
	/// Starts off and is toggled by Action4; Plant draws the markers only while it is true.
	/// </summary>
	private bool use_markers = false;
	/// <summary>
	/// Counts up the whole time the planter is hitched, so the first step after switching on can
	/// come at once.
	/// </summary>
	private float equipment_timer = 0f;

	// Update is called once per frame
	protected override void Update () {
		
		base.Update();
		
		if (LC.playing_multiplayer) 
		{
			// Don't use if the view is the scene loading view
			if (PV.isSceneView) return;
			
			mpSyncImplementDataTimer += Time.deltaTime;
			// Where PV.isMine is false the timer is never reset, so this test stays true every
			// frame but nothing is sent.
			if (mpSyncImplementDataTimer > 10f || (mpSyncImplementDataTimer > 1f && is_connected && (connected_vehicle.is_driving || connected_vehicle.is_mp_driven)))
			{
				if (PV.isMine)
				{
					mpSyncImplementDataTimer = 0;
					// The argument order matches SyncImplementData's parameters; crop_type travels
					// as a byte and is cast back there.
					PV.RPC("SyncImplementData", PhotonTargets.Others, is_active, (byte)crop_type, storage, dirt_level, age, raise);
				}
			}
		}
		
		// Cleared every frame and set again only while hitched, so an unhitched planter shows no
		// buttons.
		show_raise = false;
		show_activate = false;
		show_planter_marker = false;
		is_hireable = false;
		
		// If the implement is connected to the vehicle
		if (is_connected && connected_vehicle != null)
		{
			if (FC != null && FC.WaypointTop != null && FC.WaypointLeft != null)
			{
				// Hireable within 20 units past the first and last WaypointBottom children on x
				// and the WaypointLeft children on z: children at x 0 and 100 allow x from -20 to
				// 120.
				if (transform.position.x > FC.WaypointBottom.GetChild(0).position.x - 20 && transform.position.x < FC.WaypointBottom.GetChild(FC.WaypointBottom.childCount-1).position.x + 20 &&
				    transform.position.z > FC.WaypointLeft.GetChild(0).position.z - 20 && transform.position.z < FC.WaypointLeft.GetChild(FC.WaypointLeft.childCount-1).position.z + 20)
				{
					is_hireable = true;
				}
			}
			
			// Three point planters are lowered by the tractor's hitch, pulled ones by their own (raise)
			bool lowered = raise;
			if (hitch_type == HitchType.threept_2 || hitch_type == HitchType.threept_3)
			{
				// Needs the hitch extending (go_out) and past 90% of its travel; raise plays no
				// part here.
				lowered = connected_vehicle.HydraulicA != null && connected_vehicle.HydraulicA.go_out && connected_vehicle.HydraulicA.progress[0] > 0.9f;
			}
			else
			{
				show_raise = true;
			}
			show_activate = true;
			show_planter_marker = markers.Length > 0;
			
			equipment_timer += Time.deltaTime;
			if (is_active && lowered && equipment_timer > 0.1f)
			{
				// Other multiplayer clients skip Plant and receive storage through
				// SyncImplementData.
				if (!LC.playing_multiplayer || PhotonNetwork.isMasterClient || PV.isMine)
				{
					Plant();
				}
				// Reset even when Plant was skipped.
				equipment_timer = 0;
			}
		}
		
		// Do not allow other player to hire equipment
		if (LC.playing_multiplayer)
		{
			// Overrides the waypoint test for every non-master client.
			if (!PhotonNetwork.isMasterClient) is_hireable = false;
		}
	}
	
	public void Plant()
	{
		if (FC == null || storage <= 0 || crop_type == FieldController.CropType.none) return;
		int planted = 0;
		for (int i=0; i < triggers.Length; i++)
		{
			planted += (int)FC.FieldAction(FieldController.ActionType.plant, crop_type, triggers[i]).x;
		}
		
		if (use_markers)
		{
			for (int i=0; i < markers.Length; i++)
			{
				FC.Marker(markers[i]);
			}
		}
		
		if (planted > 0)
		{
			// Floored at zero: storage 5 with 8 planted leaves 0.
			storage = Mathf.Max(storage - planted, 0);
			// Scaled by this frame's deltaTime even though steps come every 0.1 s, so at 50 fps
			// each step adds about 0.000066.
			dirt_level += 0.0033f*Time.deltaTime;
			connected_vehicle.dirt_level += 0.0033f*Time.deltaTime;
		}
	}
	
	public override void Action2 ()
	{
		raise = !raise;
	}
	
	public override void Action3 ()
	{
		is_active = !is_active;
	}
	
	public override void Action4 ()
	{
		use_markers = !use_markers;
	}
	
	// ----- Sync MULTIPLAYER EQUIPMENT DATA ----- //
	[PunRPC]
	void SyncImplementData(bool mp_is_active, byte mp_crop_type, int mp_storage, float mp_dirt_level, float mp_age, bool mp_raise)
	{
		is_active = mp_is_active;
		crop_type = (FieldController.CropType)mp_crop_type;
		storage = mp_storage;
		dirt_level = mp_dirt_level;
		age = mp_age;
		raise = mp_raise;
	}

}
