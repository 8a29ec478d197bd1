/*
 * Keeps a networked bale or log's physics in step with who owns it and how far it is from the
 * camera, and adds it to one of the level's lists on non-master clients. The owner always
 * simulates it. Other clients set teleport_only beyond 20 units from the camera and simulate only
 * within 8 units.
 */
using UnityEngine;


public class BaleLogMP : MonoBehaviour {
	LevelController LC;
	public PhotonView PV;
	Rigidbody rb;
	public bool is_rb_hay;
	public bool is_rb_straw;
	public bool is_sb_hay;
	public bool is_sb_straw;
	public bool is_s_log;
	public bool is_m_log;
	public bool is_l_log;
	void Awake () {
		LC = GameObject.FindGameObjectWithTag("LevelController").GetComponent<LevelController>();
	}	
	void Start () {
		PV = gameObject.GetComponent<PhotonView>();
		rb = gameObject.GetComponent<Rigidbody>();
	}

	void Update () {
		if (PV.isMine) {
			rb.isKinematic = false;
		} else {
			// Example: a remote bale 10 units away gets teleport_only false and stays kinematic,
			// because 10 lies between 8 and 20.
			float camDist = Vector3.Distance(transform.position, Camera.main.transform.position);
			if (camDist > 20 ) {
				PV.teleport_only = true;
			} else {
				PV.teleport_only = false;
			}
			if (camDist < 8) {
				rb.isKinematic = false;
			} else {
				rb.isKinematic = true;
			}
		}
		
	}
	public void OnPhotonInstantiate(PhotonMessageInfo info) {
		// The flags are checked in order, so only the first true one picks a list, and with none
		// set the transform is added nowhere.
		if (PhotonNetwork.isMasterClient == false) {
			if (is_rb_hay == true) {
				LC.RoundBalesHay.Add(transform);		
			} else if (is_sb_hay == true) {
				LC.SquareBalesHay.Add(transform);
			} else if (is_rb_straw == true) {
				LC.RoundBalesStraw.Add(transform);
			} else if (is_sb_straw == true) {
				LC.SquareBalesStraw.Add(transform);
			} else if (is_s_log == true) {
				LC.SmallLogs.Add(transform);
			} else if (is_m_log == true) {
				LC.MediumLogs.Add(transform);
			} else if (is_l_log == true) {
				LC.LargeLogs.Add(transform);
			}
		}
	}

}
