// Stand-in for Unity Standard Assets' TouchPad (touch area driving look axes): there are no touches here; it keeps the sensitivity the game sets.
using UnityEngine;

namespace UnityStandardAssets.CrossPlatformInput
{
	public class TouchPad : MonoBehaviour
	{
		public float sensitivityMultiplier = 1f;
	}
}
