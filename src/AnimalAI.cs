/*
 * Moves one animal between waypoints, idling at each. The waypoint comes from the first set
 * controller among dairy farm, feed lot and barn. The 30 to 60 second idle timer only runs once
 * the animal is within one horizontal unit of the waypoint. CowBlend eases toward 0.5 while
 * walking and toward a random 0 or 1 while idling.
 */
using UnityEngine;

public class AnimalAI : MonoBehaviour
{
	public Animator			animator;
	public float 			walk_speed;
	private float 			future_task;

	public int				barn_number;

	public Vector2			current_waypoint;
	public float			task_timer;
	public float			raycast_timer;

	public DairyFarmController DFC;
	public FeedLotController FLC;
	public BarnController BC;

	void Start()
	{
		// A negative timer makes the first Update fetch a waypoint at once.
		task_timer = -1;
		// A random start offset staggers the terrain raycasts of different animals.
		raycast_timer = Random.Range(0.0f, 1.0f);
	}
	
	// Update is called once per frame
	void Update()
	{
		if (DFC == null && FLC == null && BC == null)
		{
			return;
		}
		
		if (task_timer < 0)
		{
			if (DFC != null || FLC != null || BC != null)
			{
				StartNewTask();
				// The integer Range excludes its upper bound, so this picks 0 or 1 evenly.
				if (Random.Range(0, 2) == 0)
				{
					future_task = 0.0f;
				}
				else
				{
					future_task = 1.0f;
				}
			}
		}
		else
		{
			//Walk towards the waypoint
			if (Vector3.Distance(transform.position, new Vector3(current_waypoint.x, transform.position.y, current_waypoint.y)) > 1.0f)
			{
				//Turn towards the waypoint
				transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.LookRotation(new Vector3(current_waypoint.x, transform.position.y, current_waypoint.y) - transform.position), Time.deltaTime);
				
				//Move towards the waypoint
				transform.Translate(Vector3.forward * walk_speed * Time.deltaTime, Space.Self);
				animator.SetFloat("CowBlend", Mathf.Lerp(animator.GetFloat("CowBlend"), 0.5f, 2.0f * Time.deltaTime));
				raycast_timer +=Time.deltaTime;

				//Also raycast the cows, so they don't go through terrain - but doing it every few seconds becaues it is taxing otherwise
				if (raycast_timer > 5 || (BC != null && barn_number == 1 && raycast_timer > 0.1f))
				{
					raycast_timer = 0.0f;
					RaycastHit hit;
					// Casting from 20 units up over 30 units reaches 10 units below the animal,
					// hitting the terrain layer only.
					if (Physics.Raycast(transform.position + Vector3.up * 20.0f, -Vector3.up, out hit, 30, 1 << LayerMask.NameToLayer("terrain"))) 
		            {
						transform.position = new Vector3(transform.position.x, hit.point.y, transform.position.z);
					}
				}
			}
			else
			{
				//Decrease the time spent waiting
				task_timer -= Time.deltaTime;
				animator.SetFloat("CowBlend", Mathf.Lerp(animator.GetFloat("CowBlend"), future_task, 2.0f * Time.deltaTime));
			}
		}
	}
	
	public void StartNewTask()
	{

		if (DFC != null)
		{
			current_waypoint = DFC.GetNewWaypoint(new Vector2(transform.position.x, transform.position.z));
		}
		else if (FLC != null)
		{
			current_waypoint = FLC.GetNewWaypoint(barn_number);
		}
		else if (BC != null)
		{
			current_waypoint = BC.GetNewWaypoint(barn_number);
		}

		task_timer = Random.Range(30.0f, 60.0f);
	}
}
