// Stand-in for Jacovone's PathMagic (animated paths): while playing, currentPos runs from 0 to 1 (or back, with a negative velocityBias) at velocityBias per second and moves the target along the waypoints (positions and rotations local to the path's transform, or looking at a waypoint's lookAt).
using UnityEngine;

namespace Jacovone
{
	public class PathMagic : MonoBehaviour
	{
		public Waypoint[] waypoints = new Waypoint[0];
		public Transform target;
		public float velocityBias = 1f;
		public float currentPos;
		bool playing;

		public void Play() {
			playing = true;
		}

		public void Rewind() {
			currentPos = 0f;
		}

		void Update() {
			if(!playing) return;
			currentPos = Mathf.Clamp01(currentPos + velocityBias * Time.deltaTime);
			if(target != null && waypoints.Length > 1) {
				float f = currentPos * (waypoints.Length - 1);
				int i = Mathf.Min((int)f, waypoints.Length - 2);
				Vector3 pos = transform.TransformPoint(Vector3.Lerp(waypoints[i].position, waypoints[i + 1].position, f - i));
				target.position = pos;
				target.rotation = Quaternion.Slerp(RotationAt(waypoints[i], pos), RotationAt(waypoints[i + 1], pos), f - i);
			}
			if(currentPos == 0f || currentPos == 1f) playing = false;
		}

		Quaternion RotationAt(Waypoint w, Vector3 pos) {
			if(w.lookAt != null) return Quaternion.LookRotation(w.lookAt.position - pos);
			return transform.rotation * Quaternion.Euler(w.rotation);
		}
	}

	[System.Serializable]
	public class Waypoint
	{
		public Vector3 position;
		public Vector3 rotation;
		public Transform lookAt;
	}
}
