// Stand-in for Randomation Vehicle Physics' VehicleParent (with the game's LC, highrange and wheel switches): plain kinematic driving; in FixedUpdate the accel/brake/steer inputs set the Rigidbody's forward speed (engine running, high/low range) and turn the vehicle by a bicycle model; wheels turn with the speed.
using UnityEngine;

public class VehicleParent : MonoBehaviour
{
	public LevelController LC;
	public bool highrange;
	public float topSpeed = 11f;			// m/s at full throttle in high range
	public float lowRangeFactor = 0.4f;
	public float maxSteerAngle = 35f;
	public float wheelBase = 3f;

	[System.NonSerialized] public Rigidbody rb;
	[System.NonSerialized] public Transform norm;
	[System.NonSerialized] public Wheel[] wheels;
	[System.NonSerialized] public GasMotor engine;
	[System.NonSerialized] public float accelInput, brakeInput, steerInput, ebrakeInput;
	[System.NonSerialized] public float velMag;
	[System.NonSerialized] public Vector3 localVelocity;
	[System.NonSerialized] public bool reversing;
	bool wheels_enabled = true;

	void Awake() {
		rb = GetComponent<Rigidbody>();
		wheels = GetComponentsInChildren<Wheel>(true);
		engine = GetComponentInChildren<GasMotor>(true);
		norm = new GameObject("NormalOrientation").transform;
		norm.SetParent(transform, false);
	}

	public void SetAccel(float f) { accelInput = Mathf.Clamp01(f); }
	public void SetBrake(float f) { brakeInput = Mathf.Clamp01(f); }
	public void SetSteer(float f) { steerInput = Mathf.Clamp(f, -1f, 1f); }
	public void SetEbrake(float f) { ebrakeInput = Mathf.Clamp01(f); }

	// true when the wheels were off and are switched on now
	public bool EnableWheels() {
		if(wheels_enabled) return false;
		wheels_enabled = true;
		return true;
	}

	public void DisableWheels() {
		wheels_enabled = false;
	}

	// a vehicle moved by another player: wheels follow its synced motion
	public void RotateWheelsMultiplayer() {
		localVelocity = transform.InverseTransformDirection(rb.velocity);
		velMag = rb.velocity.magnitude;
		SpinWheels();
	}

	public void WheelsTeleport() {
		foreach(Wheel w in wheels) w.currentRPM = 0f;
	}

	void FixedUpdate() {
		localVelocity = transform.InverseTransformDirection(rb.velocity);
		velMag = rb.velocity.magnitude;
		if(!wheels_enabled) return;
		SpinWheels();
		if(engine == null) return;	// trailers and implements roll behind their hitch

		float dt = Time.deltaTime;
		float speed = localVelocity.z;
		if(accelInput > 0f) {
			reversing = false;
		} else if(brakeInput > 0f && speed < 0.5f) {
			reversing = true;
		}
		bool running = engine.enabled && engine.ignition;
		float throttle = running ? (reversing ? brakeInput : accelInput) : 0f;
		float max_speed = topSpeed * (highrange ? 1f : lowRangeFactor);
		float target = (reversing ? -0.5f : 1f) * throttle * max_speed;
		float rate = throttle > 0f ? 3f : 1f;		// m/s² of drive, or of rolling to a stop
		if(!reversing) rate += brakeInput * 8f;
		rate += ebrakeInput * 8f;
		speed = Mathf.MoveTowards(speed, target, rate * dt);

		float yaw_rate = Mathf.Rad2Deg * speed * Mathf.Tan(steerInput * maxSteerAngle * Mathf.Deg2Rad) / wheelBase;
		transform.Rotate(0f, yaw_rate * dt, 0f);
		rb.velocity = transform.TransformDirection(new Vector3(0f, localVelocity.y, speed));
	}

	void SpinWheels() {
		foreach(Wheel w in wheels) w.currentRPM = localVelocity.z / (2f * Mathf.PI * w.radius) * 60f;
	}
}
