/*
 * Moves along world forward at speed and lifts and spins the root rigidbody of each collider
 * staying in its trigger.
 */
using UnityEngine;

public class TornadoController : MonoBehaviour {
	
	public float speed;
	
	public float force;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		transform.Translate(Vector3.forward * Time.deltaTime * speed, Space.World);
	}
	
	/// <summary>
	/// Lift is force divided by distance, capped at force: force 20 at 4 units gives 5. Torque uses
	/// half of force.
	/// </summary>
	void OnTriggerStay(Collider col)
	{
		// Push up
		col.transform.root.GetComponent<Rigidbody>().AddForce(Vector3.up * Mathf.Clamp((force/Vector3.Distance(transform.position, col.transform.position)), 0, force), ForceMode.Acceleration);
		// rotate
		col.transform.root.GetComponent<Rigidbody>().AddTorque((Vector3.up+Vector3.right) * Mathf.Clamp(((force*0.5f)/Vector3.Distance(transform.position, col.transform.position)), 0, (force*0.5f)), ForceMode.Acceleration);
	}
}
