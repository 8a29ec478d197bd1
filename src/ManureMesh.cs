using UnityEngine;

// The manure layer on a barn or lot floor (DairyFarmController.VD, FeedLotController.VD1/VD2): manure raises
// and colours the vertices of the object's mesh; the vertices and colours are saved with the farm.
public class ManureMesh : MonoBehaviour {
	public Vector3[] vertices;
	public Color[] colors;
	public bool update_mesh;
	public float max_height = 0.3f;			// deepest manure over the floor
	public float height_per_gallon = 0.01f;
	public Color manure_color = new Color(0.3f, 0.2f, 0.1f, 1f);
	Mesh mesh;
	Vector3[] floor_vertices;

	void Awake () {
		mesh = GetComponent<MeshFilter>().mesh;
		floor_vertices = mesh.vertices;
		vertices = mesh.vertices;
		// a clean floor: manure colour with no opacity
		colors = new Color[vertices.Length];
		for (int i = 0; i < colors.Length; i++) {
			colors[i] = new Color(manure_color.r, manure_color.g, manure_color.b, 0f);
		}
	}

	void Update () {
		if (update_mesh) {
			mesh.vertices = vertices;
			mesh.colors = colors;
			update_mesh = false;
		}
	}

	// the gallons land on one spot of the floor
	public void AddManure(float gallons) {
		if (vertices.Length == 0) {
			return;
		}
		int i = Random.Range(0, vertices.Length);
		float height = Mathf.Clamp(vertices[i].y - floor_vertices[i].y + gallons * height_per_gallon, 0f, max_height);
		vertices[i].y = floor_vertices[i].y + height;
		colors[i] = new Color(manure_color.r, manure_color.g, manure_color.b, height / max_height);
		update_mesh = true;
	}
}
