// Stand-in for Unity Standard Assets' SmoothFollow (with the game's SetTarget): the outside camera eases to a point behind and above its target and looks at it.
using UnityEngine;

namespace UnityStandardAssets.Utility
{
	public class SmoothFollow : MonoBehaviour
	{
		public float damping = 3f;
		Transform target;
		Vector2 minmax_height, minmax_distance;

		public void SetTarget(Transform target, Vector2 minmax_height, Vector2 minmax_distance) {
			this.target = target;
			this.minmax_height = minmax_height;
			this.minmax_distance = minmax_distance;
		}

		void LateUpdate() {
			if(target == null) return;
			float height = (minmax_height.x + minmax_height.y) * 0.5f;
			float distance = (minmax_distance.x + minmax_distance.y) * 0.5f;
			Vector3 wanted = target.position - target.forward * distance + Vector3.up * height;
			transform.position = Vector3.Lerp(transform.position, wanted, Mathf.Clamp01(damping * Time.deltaTime));
			transform.LookAt(target);
		}
	}
}
