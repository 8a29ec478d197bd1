// Stand-in for Dynamic Occlusion Culling's DynamicOC: nothing is culled here, so the object is always showing; LOSMC is its line-of-sight mesh culler entry.
using UnityEngine;

public class DynamicOC : MonoBehaviour
{
	public bool currently_showing = true;
	public DynamicOCLineOfSight LOSMC;

	public void ShowAll() {
		currently_showing = true;
	}
}

public class DynamicOCLineOfSight : MonoBehaviour
{
	public bool ExcludeFromManager;
}
