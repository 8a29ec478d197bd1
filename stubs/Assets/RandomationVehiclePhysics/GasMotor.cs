// Stand-in for Randomation Vehicle Physics' GasMotor (the engine behind VehicleParent.engine): with ignition on it runs from idle to maxRPM (thousands) by the throttle of its VehicleParent; targetDrive and outputDrives[0] carry rpm and torque (0-1).
using UnityEngine;

public class GasMotor : MonoBehaviour
{
	public bool ignition;
	public float maxRPM = 2.2f;
	[System.NonSerialized] public DriveForce targetDrive = new DriveForce();
	[System.NonSerialized] public DriveForce[] outputDrives = new DriveForce[] { new DriveForce() };
	VehicleParent vp;

	void Start() {
		vp = GetComponentInParent<VehicleParent>();
	}

	void Update() {
		float throttle = ignition ? (vp.reversing ? vp.brakeInput : vp.accelInput) : 0f;
		targetDrive.torque = Mathf.MoveTowards(targetDrive.torque, throttle, Time.deltaTime * 2f);
		targetDrive.rpm = ignition ? Mathf.Lerp(0.3f, 1f, targetDrive.torque) * maxRPM * 1000f : 0f;
		outputDrives[0].torque = targetDrive.torque;
		outputDrives[0].rpm = targetDrive.rpm;
	}
}

public class DriveForce
{
	public float rpm;
	public float torque;
}
