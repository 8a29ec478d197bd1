/*
 * Each frame, turns both suspension wheels' currentRPM into per-frame speeds and copies them into
 * the TrackAnimator for its clip mode.
 */
using UnityEngine;

public class TrackWheels : MonoBehaviour 
{
	public Suspension left_suspension;
	public Suspension right_suspension;
	public TrackAnimator ta;
	public float left_speed;
	public float right_speed;

	void Start () 
	{
	
	}

	void Update () 
	{
		left_speed = left_suspension.wheel.currentRPM * Time.deltaTime;
		right_speed = right_suspension.wheel.currentRPM * Time.deltaTime;
		
		ta.left_speed = left_speed;
		ta.right_speed = right_speed;
	}
}
