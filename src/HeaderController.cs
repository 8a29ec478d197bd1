/*
 * Runs a harvester header attached to a vehicle: each frame it decides whether the header may be
 * hired, cuts crop through its trigger colliders on a short timer, spins its moving parts and asks
 * the vehicle to raise or lower it to follow the ground. Harvest asks the field controller for the
 * yield under each trigger, settles the vehicle's crop type and blended moisture, then adds the
 * whole batch to the vehicle's storage. In multiplayer the owning client pushes active state, dirt
 * and age to the others through SyncImplementData.
 */
using UnityEngine;

public class HeaderController : ImplementController
{
	/// <summary>
	/// Last wheat yield returned by the field; set only in the wheat branch of Harvest.
	/// </summary>
	public Vector2 harvest_debug;
	public bool is_corn_header;
	public Collider[] triggers;
	/// <summary>
	/// Time since the last Harvest attempt, reset to zero after each one so harvesting runs at most
	/// once every 0.05 s.
	/// </summary>
	private float equipment_timer;
	public Transform auger;
	public Transform tine_wheel;
	public Transform[] tines;
	/// <summary>
	/// Three ground-sensing points used for header height; Update reads indexes 0 to 2.
	/// </summary>
	public Transform[] base_position;
	private void Start()
	{
		base.Start();
	}
	protected override void Update()
	{
		base.Update();
		if (LC.playing_multiplayer)
		{
			if (PV.isSceneView)
			{
				return;
			}
			// Sends every 10 s at most while idle, or every 1 s once the header is connected and
			// its vehicle is driven locally or remotely; only the owning view sends and resets the
			// timer.
			mpSyncImplementDataTimer += Time.deltaTime;
			if (mpSyncImplementDataTimer > 10f || (mpSyncImplementDataTimer > 1f && is_connected && (connected_vehicle.is_driving || connected_vehicle.is_mp_driven)))
			{
				if (PV.isMine)
				{
					mpSyncImplementDataTimer = 0f;
					PV.RPC("SyncImplementData", PhotonTargets.Others, is_active, dirt_level, age);
				}
			}
		}
		// These flags are cleared every frame and set again below, so they hold only while the
		// header stays connected.
		show_fold = false;
		show_raise = false;
		show_activate = false;
		is_hireable = false;
		if (is_connected && connected_vehicle != null)
		{
			// Hireable only when the header lies inside the field's waypoint bounds widened by 20
			// units on each side, using the first and last child of the bottom and left waypoint
			// rows.
			if (FC != null && FC.is_purchased && FC.WaypointTop != null && FC.WaypointLeft != null && transform.position.x > FC.WaypointBottom.GetChild(0).position.x - 20f && transform.position.x < FC.WaypointBottom.GetChild(FC.WaypointBottom.childCount - 1).position.x + 20f && transform.position.z > FC.WaypointLeft.GetChild(0).position.z - 20f && transform.position.z < FC.WaypointLeft.GetChild(FC.WaypointLeft.childCount - 1).position.z + 20f)
			{
				is_hireable = true;
			}
			show_activate = true;
			equipment_timer += Time.deltaTime;
			// Cutting needs the header active, the vehicle going forward in low range, storage not
			// yet full and the feeder spring target below -4.
			if (is_active && equipment_timer > 0.05f && !connected_vehicle.VP.reversing && !connected_vehicle.VP.highrange && connected_vehicle.storage < connected_vehicle.max_storage && connected_vehicle.feeder_spring.targetPosition < -4f)
			{
				if (LC.playing_multiplayer)
				{
					// Only the master client or the owner harvests, so one machine changes field
					// and storage.
					if (PhotonNetwork.isMasterClient || PV.isMine)
					{
						Harvest();
					}
				}
				else
				{
					Harvest();
				}
				equipment_timer = 0f;
			}
			if (is_active)
			{
				// The auger turns at 480 degrees per second and the tine wheel at 180; the tines
				// turn -180 so they stay level against the wheel.
				auger.Rotate(Vector3.right, 480f * Time.deltaTime, Space.Self);
				if (tine_wheel != null)
				{
					tine_wheel.Rotate(Vector3.right, 180f * Time.deltaTime, Space.Self);
					foreach (Transform tine in tines)
					{
						tine.Rotate(Vector3.right, -180f * Time.deltaTime, Space.Self);
					}
				}
			}
			// Each ray starts 1 unit above a sensing point and looks 4 units down; if any ray
			// misses, the height is left alone.
			if (Physics.Raycast(base_position[0].position + Vector3.up, Vector3.down, out var hitInfo, 4f, 256) && Physics.Raycast(base_position[1].position + Vector3.up, Vector3.down, out var hitInfo2, 4f, 256) && Physics.Raycast(base_position[2].position + Vector3.up, Vector3.down, out var hitInfo3, 4f, 256))
			{
				// Any point within 0.05 of the hit surface calls AdjustHeader(2); otherwise any
				// point over 0.1 above it calls AdjustHeader(-1); gaps between 0.05 and 0.1 cause
				// no call, giving a dead band.
				if (base_position[0].position.y - hitInfo.point.y < 0.05f || base_position[1].position.y - hitInfo2.point.y < 0.05f || base_position[2].position.y - hitInfo3.point.y < 0.05f)
				{
					connected_vehicle.AdjustHeader(2);
				}
				else if (base_position[0].position.y - hitInfo.point.y > 0.1f || base_position[1].position.y - hitInfo2.point.y > 0.1f || base_position[2].position.y - hitInfo3.point.y > 0.1f)
				{
					connected_vehicle.AdjustHeader(-1);
				}
			}
		}
		else
		{
			is_active = false;
		}
		// Non-master clients never offer hiring, whatever the bounds check found.
		if (LC.playing_multiplayer && !PhotonNetwork.isMasterClient)
		{
			is_hireable = false;
		}
	}
	/// <summary>
	/// Storage is raised only after the loop, so every trigger's moisture weighting uses the
	/// storage from before this call.
	/// </summary>
	public void Harvest()
	{
		if (FC == null)
		{
			return;
		}
		Vector2 harvest = Vector2.zero;
		int harvested = 0;
		foreach (Collider trigger in triggers)
		{
			// A corn header harvests only when the vehicle is empty or already holds corn; it
			// never reaches the grain branches below.
			if (is_corn_header)
			{
				if (connected_vehicle.crop_type == FieldController.CropType.none || connected_vehicle.crop_type == FieldController.CropType.corn)
				{
					harvest = FC.FieldAction(FieldController.ActionType.harvest_corn, FieldController.CropType.corn, trigger, connected_vehicle.straw_output.transform.position);
					if (!(harvest.x >= 1f))
					{
						continue;
					}
					connected_vehicle.crop_type = FieldController.CropType.corn;
					// Weighted average of stored and incoming moisture: storage 100 at 20 plus 50
					// units at global 15 gives (2000 + 750) / 150 = 18.33.
					connected_vehicle.moisture_level = (connected_vehicle.moisture_level * connected_vehicle.storage + LC.globalCropMoisture * harvest.x) / (connected_vehicle.storage + harvest.x);
					// Yield is truncated to whole units, so 2.7 adds 2.
					harvested += (int)harvest.x;
					continue;
				}
			}
			if (is_corn_header)
			{
				continue;
			}
			// With an empty vehicle the combined wheat/soybean/barley action runs, and harvest.y
			// picks the crop: 90–180 wheat, 190–280 soybeans, 290 and up barley; for example y =
			// 200 gives soybeans. Other y values leave the crop type unset and moisture untouched,
			// though the yield is still counted.
			if (connected_vehicle.crop_type == FieldController.CropType.none)
			{
				harvest = FC.FieldAction(FieldController.ActionType.harvest_wsb, FieldController.CropType.none, trigger, connected_vehicle.straw_output.transform.position);
				if (harvest.x < 1f)
				{
					continue;
				}
				if (harvest.y >= 90f && harvest.y <= 180f)
				{
					connected_vehicle.crop_type = FieldController.CropType.wheat;
					connected_vehicle.moisture_level = (connected_vehicle.moisture_level * connected_vehicle.storage + LC.globalCropMoisture * harvest.x) / (connected_vehicle.storage + harvest.x);
				}
				else if (harvest.y >= 190f && harvest.y <= 280f)
				{
					connected_vehicle.crop_type = FieldController.CropType.soybeans;
					connected_vehicle.moisture_level = (connected_vehicle.moisture_level * connected_vehicle.storage + LC.globalCropMoisture * harvest.x) / (connected_vehicle.storage + harvest.x);
				}
				else if (harvest.y >= 290f)
				{
					connected_vehicle.crop_type = FieldController.CropType.barley;
					connected_vehicle.moisture_level = (connected_vehicle.moisture_level * connected_vehicle.storage + LC.globalCropMoisture * harvest.x) / (connected_vehicle.storage + harvest.x);
				}
				harvested += (int)harvest.x;
			}
			else if (connected_vehicle.crop_type == FieldController.CropType.wheat)
			{
				harvest = FC.FieldAction(FieldController.ActionType.harvest_wheat, FieldController.CropType.wheat, trigger, connected_vehicle.straw_output.transform.position);
				if (!(harvest.x < 1f))
				{
					harvest_debug = harvest;
					connected_vehicle.moisture_level = (connected_vehicle.moisture_level * connected_vehicle.storage + LC.globalCropMoisture * harvest.x) / (connected_vehicle.storage + harvest.x);
					harvested += (int)harvest.x;
				}
			}
			else if (connected_vehicle.crop_type == FieldController.CropType.soybeans)
			{
				harvest = FC.FieldAction(FieldController.ActionType.harvest_soybeans, FieldController.CropType.soybeans, trigger, connected_vehicle.straw_output.transform.position);
				if (!(harvest.x < 1f))
				{
					connected_vehicle.moisture_level = (connected_vehicle.moisture_level * connected_vehicle.storage + LC.globalCropMoisture * harvest.x) / (connected_vehicle.storage + harvest.x);
					harvested += (int)harvest.x;
				}
			}
			else
			{
				// Corn in the vehicle with a grain header harvests nothing.
				if (connected_vehicle.crop_type != FieldController.CropType.barley)
				{
					continue;
				}
				harvest = FC.FieldAction(FieldController.ActionType.harvest_barley, FieldController.CropType.barley, trigger, connected_vehicle.straw_output.transform.position);
				if (!(harvest.x < 1f))
				{
					connected_vehicle.moisture_level = (connected_vehicle.moisture_level * connected_vehicle.storage + LC.globalCropMoisture * harvest.x) / (connected_vehicle.storage + harvest.x);
					harvested += (int)harvest.x;
				}
			}
		}
		// Dirt builds up on header and vehicle only on frames that actually harvest something.
		if (harvested > 0)
		{
			connected_vehicle.storage += harvested;
			dirt_level += 0.0033f * Time.deltaTime;
			connected_vehicle.dirt_level += 0.0033f * Time.deltaTime;
			connected_vehicle.particle_timer = 1f;
		}
	}
	public override void Action1()
	{
	}
	public override void Action2()
	{
	}
	/// <summary>
	/// Toggling does nothing while no vehicle is attached; Update also forces the header off once
	/// it is disconnected.
	/// </summary>
	public override void Action3()
	{
		if (connected_vehicle != null)
		{
			is_active = !is_active;
		}
	}
	public override void Action4()
	{
	}
	[PunRPC]
	private void SyncImplementData(bool mp_is_active, float mp_dirt_level, float mp_age)
	{
		is_active = mp_is_active;
		dirt_level = mp_dirt_level;
		age = mp_age;
	}
}
