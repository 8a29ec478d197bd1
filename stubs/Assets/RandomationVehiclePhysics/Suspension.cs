// Stand-in for Randomation Vehicle Physics' Suspension: holds the wheel it carries (the Wheel on it or below it).
using UnityEngine;

public class Suspension : MonoBehaviour
{
	[System.NonSerialized] public Wheel wheel;

	void Awake() {
		wheel = GetComponentInChildren<Wheel>(true);
	}
}
