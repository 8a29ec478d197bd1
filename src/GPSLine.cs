using UnityEngine;

public class GPSLine : MonoBehaviour {
	public Transform line;				//Thin guide line object, stretched along its forward axis.

	//Lays the guide line through the vehicle along its heading, from edge to edge of the field.
	public void CreateGPSLine(Transform vehicle, FieldController FC){
		if(FC == null){
			return;
		}
		if(line == null){
			line = new GameObject("GPSLine").transform;
		}

		Vector3 p = vehicle.position;
		Vector3 d = new Vector3(vehicle.forward.x, 0, vehicle.forward.z).normalized;

		//Where the line enters and leaves the field's square.
		float t0 = -1000f;
		float t1 = 1000f;
		if(Mathf.Abs(d.x) > 0.001f){
			float a = (FC.map_offset.x - p.x) / d.x;
			float b = (FC.map_offset.x + 256f - p.x) / d.x;
			t0 = Mathf.Max(t0, Mathf.Min(a, b));
			t1 = Mathf.Min(t1, Mathf.Max(a, b));
		}
		if(Mathf.Abs(d.z) > 0.001f){
			float a = (FC.map_offset.y - p.z) / d.z;
			float b = (FC.map_offset.y + 256f - p.z) / d.z;
			t0 = Mathf.Max(t0, Mathf.Min(a, b));
			t1 = Mathf.Min(t1, Mathf.Max(a, b));
		}

		line.position = p + d * ((t0 + t1) * 0.5f);
		line.rotation = Quaternion.LookRotation(d);
		line.localScale = new Vector3(0.1f, 0.1f, t1 - t0);
		line.gameObject.SetActive(true);
	}
}
