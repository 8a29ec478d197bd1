using UnityEngine;

public class Steering_Wheel : MonoBehaviour {

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		
		// Spins the wheel about its local up axis at 3 degrees per second.
		transform.Rotate (Vector3.up, Time.deltaTime * 3f, Space.Self);
	}
}
