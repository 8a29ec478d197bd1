/*
 * Moves a set of hinged parts toward their "in" or "out" local rotations, easing each part by its
 * own speed, and records how far each has got as a 0–1 progress. Cylinders are aimed at their
 * pivot points every frame so they follow the moving parts. ForceIn and ForceOut snap straight to
 * a pose.
 */
using UnityEngine;

public class HydraulicController : MonoBehaviour
{
	public string Description;
	/// <summary>
	/// in_angles, out_angles and speed are indexed in step with transforms, and pivot_lookat in
	/// step with cylinder.
	/// </summary>
	public Transform[] transforms;
	public Vector3[] in_angles;
	public Vector3[] out_angles;
	public float[] speed;
	public float[] progress;
	public Transform[] cylinder;
	public Transform[] pivot_lookat;
	public bool go_in;
	public bool go_out;
	private void Start()
	{
		progress = new float[transforms.Length];
	}
	private void Update()
	{
		for (int i = 0; i < cylinder.Length; i++)
		{
			cylinder[i].LookAt(pivot_lookat[i], transform.up);
		}
		// go_in wins when both flags are set.
		if (go_in)
		{
			for (int j = 0; j < transforms.Length; j++)
			{
				// Lerping from the current rotation by a fraction of speed times frame time eases
				// in: each frame covers part of the remaining gap, so the target is approached
				// rather than reached exactly.
				transforms[j].localRotation = Quaternion.Lerp(transforms[j].localRotation, Quaternion.Euler(in_angles[j]), speed[j] * Time.deltaTime);
				// Progress is 1 minus the remaining angle over the full in-to-out angle: 90
				// degrees total with 30 left gives 0.667.
				progress[j] = 1f - Quaternion.Angle(Quaternion.Euler(in_angles[j]), transforms[j].localRotation) / Quaternion.Angle(Quaternion.Euler(in_angles[j]), Quaternion.Euler(out_angles[j]));
			}
		}
		else if (go_out)
		{
			for (int k = 0; k < transforms.Length; k++)
			{
				transforms[k].localRotation = Quaternion.Lerp(transforms[k].localRotation, Quaternion.Euler(out_angles[k]), speed[k] * Time.deltaTime);
				progress[k] = 1f - Quaternion.Angle(Quaternion.Euler(out_angles[k]), transforms[k].localRotation) / Quaternion.Angle(Quaternion.Euler(in_angles[k]), Quaternion.Euler(out_angles[k]));
			}
		}
	}
	public void ForceIn()
	{
		go_in = true;
		go_out = false;
		for (int i = 0; i < transforms.Length; i++)
		{
			transforms[i].localRotation = Quaternion.Euler(in_angles[i]);
			// After snapping, the remaining angle is zero, so progress is 1.
			progress[i] = 1f - Quaternion.Angle(Quaternion.Euler(in_angles[i]), transforms[i].localRotation) / Quaternion.Angle(Quaternion.Euler(in_angles[i]), Quaternion.Euler(out_angles[i]));
		}
	}
	public void ForceOut()
	{
		go_in = false;
		go_out = true;
		for (int i = 0; i < transforms.Length; i++)
		{
			transforms[i].localRotation = Quaternion.Euler(out_angles[i]);
			progress[i] = 1f - Quaternion.Angle(Quaternion.Euler(out_angles[i]), transforms[i].localRotation) / Quaternion.Angle(Quaternion.Euler(in_angles[i]), Quaternion.Euler(out_angles[i]));
		}
	}
}
