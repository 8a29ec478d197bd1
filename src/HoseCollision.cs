/*
 * Lowers the dirt level of a vehicle or implement whose root object is hit by particles.
 */
using UnityEngine;

public class HoseCollision : MonoBehaviour
{
	private void Start()
	{
	}
	private void Update()
	{
	}
	private void OnParticleCollision(GameObject other)
	{
		if (other.transform.root.CompareTag("Vehicle"))
		{
			// Each collision callback subtracts 0.05 times frame time, for example 0.02 × 0.05 =
			// 0.001 at 50 fps.
			other.transform.root.gameObject.GetComponent<VehicleController>().dirt_level -= Time.deltaTime * 0.05f;
		}
		else if (other.transform.root.CompareTag("Implement"))
		{
			other.transform.root.gameObject.GetComponent<ImplementController>().dirt_level -= Time.deltaTime * 0.05f;
		}
	}
}
