// Stand-in for Randomation Vehicle Physics' VehicleWaypoint: a point of a chain that FollowAI drives along (reach within radius, go at speed as a throttle share, then on to nextPoint).
using UnityEngine;

public class VehicleWaypoint : MonoBehaviour
{
	public float radius = 10f;
	public float speed = 1f;
	public VehicleWaypoint nextPoint;
}
