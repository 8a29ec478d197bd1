// Stand-in for Unity Standard Assets' FirstPersonController and MouseLook: walks the player by the Horizontal/Vertical virtual axes relative to its facing and turns it by the Mouse X/Mouse Y axes.
using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;

namespace UnityStandardAssets.Characters.FirstPerson
{
	public class FirstPersonController : MonoBehaviour
	{
		public float m_WalkSpeed = 5f;
		public MouseLook m_MouseLook = new MouseLook();

		void Start() {
			m_MouseLook.Init(transform, GetComponentInChildren<Camera>().transform);
		}

		void Update() {
			m_MouseLook.LookRotation(CrossPlatformInputManager.GetAxis("Mouse X"), CrossPlatformInputManager.GetAxis("Mouse Y"));
			Vector3 move = transform.forward * CrossPlatformInputManager.GetAxis("Vertical") + transform.right * CrossPlatformInputManager.GetAxis("Horizontal");
			transform.position += Vector3.ClampMagnitude(move, 1f) * m_WalkSpeed * Time.deltaTime;
		}
	}

	[System.Serializable]
	public class MouseLook
	{
		public float XSensitivity = 2f;
		public float YSensitivity = 2f;
		Transform character, camera;
		float pitch;

		public void Init(Transform character, Transform camera) {
			this.character = character;
			this.camera = camera;
		}

		public void LookRotation(float x, float y) {
			character.Rotate(0f, x * XSensitivity, 0f);
			pitch = Mathf.Clamp(pitch - y * YSensitivity, -90f, 90f);
			camera.localRotation = Quaternion.Euler(pitch, 0f, 0f);
		}

		// turns toward the target, or takes its heading when standing on it (as at a vehicle's door)
		public void LookAt(Transform target) {
			Vector3 dir = target.position - character.position;
			dir.y = 0f;
			if(dir.sqrMagnitude < 0.01f) {
				dir = target.forward;
				dir.y = 0f;
			}
			character.rotation = Quaternion.LookRotation(dir);
			pitch = 0f;
			camera.localRotation = Quaternion.identity;
		}
	}
}
