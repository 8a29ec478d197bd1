/*
 * Aims an auger at a bin top: the base yaws toward it on the horizontal plane, and the tube
 * pitches by the angle between its aim and the base's forward. Both rotations are eased each
 * frame. Without a target, both ease back to rest.
 */
using UnityEngine;

public class AugerLineup : MonoBehaviour
{
	public Transform auger_base;
	public Transform auger_tube;
	public Transform auger_end;
	public Transform bin_top;
	
	public float			distance;

	// Use this for initialization
	void Start()
	{
	
	}
	
	// Update is called once per frame
	void Update()
	{
		distance = 10;
		if (bin_top != null)
		{
			auger_base.rotation = Quaternion.Lerp(auger_base.rotation, Quaternion.LookRotation(new Vector3(bin_top.position.x - auger_base.position.x, 0.0f, bin_top.position.z - auger_base.position.z)), Time.deltaTime);
			auger_tube.localRotation = Quaternion.Lerp(auger_tube.localRotation, Quaternion.Euler(Vector3.Angle(bin_top.position - auger_tube.position, auger_base.forward) * -1.0f, 0, 0), 10.0f * Time.deltaTime);
			distance = Vector3.Distance(auger_end.position, bin_top.position);
			if (distance > 8)
			{
				// A target more than 8 units from the auger end is released.
				bin_top = null;
			}
		}
		else
		{
			auger_base.localRotation = Quaternion.Lerp(auger_base.localRotation, Quaternion.identity, Time.deltaTime);
			auger_tube.localRotation = Quaternion.Lerp(auger_tube.localRotation, Quaternion.identity, Time.deltaTime);
		}
	}
}
