using UnityEngine;

public class ThrottleSlider : MonoBehaviour {
}
