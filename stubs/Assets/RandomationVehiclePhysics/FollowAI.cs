// Stand-in for Randomation Vehicle Physics' FollowAI (with the game's hitch, use_power, is_towed, reverse, reached_end and pause): steers its VehicleParent along a VehicleWaypoint chain, or, when towed, is pulled after the target on a leash of followDistance from its hitch.
using UnityEngine;

public class FollowAI : MonoBehaviour
{
	public Transform target;
	public float followDistance;
	public Transform hitch;
	public bool use_power = true;
	public bool is_towed;
	public bool reverse;
	public bool reached_end;
	public bool pause;
	VehicleParent vp;

	void Awake() {
		vp = GetComponent<VehicleParent>();
	}

	void FixedUpdate() {
		if(target == null) return;
		if(is_towed) {
			Tow();
			return;
		}
		VehicleWaypoint point = target.GetComponent<VehicleWaypoint>();
		Vector3 to = target.position - transform.position;
		to.y = 0f;
		if(point != null && !reached_end && to.magnitude < point.radius) {
			if(point.nextPoint == null) {
				reached_end = true;
			} else {
				target = point.nextPoint.transform;
				point = point.nextPoint;
				to = target.position - transform.position;
				to.y = 0f;
			}
		}
		Vector3 forward = transform.forward;
		forward.y = 0f;
		vp.SetSteer(Vector3.SignedAngle(forward, to, Vector3.up) / vp.maxSteerAngle);
		bool go = use_power && !pause && !reached_end;
		vp.SetAccel(go ? (point != null ? point.speed : 1f) : 0f);
		vp.SetBrake(go ? 0f : 1f);
	}

	// pulled by the rope: the hitch is kept within followDistance of the target, the body swings behind it (or ahead of it when towed backwards)
	void Tow() {
		Vector3 pull = target.position - hitch.position;
		pull.y = 0f;
		float excess = pull.magnitude - followDistance;
		if(excess <= 0f) return;
		transform.position += pull.normalized * excess;
		Quaternion heading = Quaternion.LookRotation(reverse ? -pull : pull);
		transform.rotation = Quaternion.RotateTowards(transform.rotation, heading, excess * Mathf.Rad2Deg / vp.wheelBase);
	}
}
