using UnityEngine;

public class SkidSteerWheels : MonoBehaviour {
}
