using UnityEngine;

public class DealershipController : MonoBehaviour {
	public LevelController LC;
	public Camera camera;
	public Transform[] lot_spaces;			// where the previewed equipment is placed
	public bool showDealershipButton;
	public float button_distance = 10f;
	Vector3 camera_position;
	Quaternion camera_rotation;

	void Start () {
		LC = GameObject.FindGameObjectWithTag("LevelController").GetComponent<LevelController>();
		camera_position = camera.transform.position;
		camera_rotation = camera.transform.rotation;
	}

	void Update () {
		// the dealership panel opens while the player stands at the dealership on foot
		showDealershipButton = !LC.is_driving && Vector3.Distance(LC.Player.transform.position, transform.position) < button_distance;
	}

	public Transform FindLotSpace() {
		foreach (Transform lot_space in lot_spaces) {
			if (!Physics.CheckBox(lot_space.position + Vector3.up * 1.5f, new Vector3(5f, 1f, 5f), Quaternion.identity)) {
				return lot_space;
			}
		}
		return null;
	}

	// position and euler are the equipment's camera_location and camera_rotation, in the equipment's own frame
	public void SetupCamera(Transform target, Vector3 position, Vector3 euler) {
		camera.transform.position = target.position + target.rotation * position;
		camera.transform.rotation = target.rotation * Quaternion.Euler(euler);
	}

	public void ResetCamera() {
		camera.transform.position = camera_position;
		camera.transform.rotation = camera_rotation;
	}
}
