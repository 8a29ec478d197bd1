// Stand-in for Randomation Vehicle Physics' GearboxTransmission: the gear ratios (reverse, neutral, forward gears) and the top gear the game sets from them.
using UnityEngine;

public class GearboxTransmission : MonoBehaviour
{
	public float[] gears = new float[] { -4f, 0f, 4f, 2.5f, 1.6f, 1f };
	public int maxGear;
}
