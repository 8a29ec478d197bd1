// Stand-in for Randomation Vehicle Physics' Wheel (with the game's in_field and terrain_modifier): its VehicleParent sets currentRPM from the vehicle's speed; the game reads its position and sets the field/mud state.
using UnityEngine;

public class Wheel : MonoBehaviour
{
	public float radius = 0.75f;
	[System.NonSerialized] public float currentRPM;
	[System.NonSerialized] public bool in_field;
	[System.NonSerialized] public float terrain_modifier;
}
