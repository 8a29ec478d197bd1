// Stand-in for Unity Standard Assets' FreeLookCam (with the game's is_enabled): while enabled, the cab camera looks around from its resting rotation by the Mouse X/Mouse Y axes.
using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;

namespace UnityStandardAssets.Cameras
{
	public class FreeLookCam : MonoBehaviour
	{
		public bool is_enabled = true;
		public float turnSpeed = 1.5f;
		Quaternion rest_rotation;
		float yaw, pitch;

		public void Awake() {
			rest_rotation = transform.localRotation;
			yaw = pitch = 0f;
		}

		void Update() {
			if(!is_enabled) return;
			yaw += CrossPlatformInputManager.GetAxis("Mouse X") * turnSpeed;
			pitch = Mathf.Clamp(pitch - CrossPlatformInputManager.GetAxis("Mouse Y") * turnSpeed, -45f, 75f);
			transform.localRotation = rest_rotation * Quaternion.Euler(pitch, yaw, 0f);
		}
	}
}
