/*
 * Each physics step, puts the sphere at the wheel and moves it three units down. On field cells
 * with no crop whose growth_data slot 6 is 2, it then sets the sphere's height from the ground hit
 * below, plus a fixed adjustment and a heightmap-driven displacement.
 */
using UnityEngine;

public class FieldElevationTest : MonoBehaviour {
	
	public Transform sphere;
	public Transform wheel;
	public Texture2D heightmap;
	public Vector2 texture_offset;
	public Vector2 field_offset;
	public float uv_scale;
	public float height_adjustment;
	public float displacement;
	public FieldController field; 
	
	private void Start () {
		
	}
	
	private void FixedUpdate () {
		sphere.position = wheel.position;
		// Translate defaults to the sphere's local space, so this "down" follows the sphere's
		// rotation.
		sphere.Translate(Vector3.down*3);
		
		float height = 0;
		
		if (field.foliage_type[Mathf.RoundToInt(sphere.position.x - field.map_offset.x),Mathf.RoundToInt(sphere.position.z - field.map_offset.y)] == FieldController.CropType.none) {
			RaycastHit hitinfo;
			
			if (field.growth_data[Mathf.RoundToInt(sphere.position.x - field.map_offset.x), Mathf.RoundToInt(sphere.position.z - field.map_offset.y), 6] == 2) {
				
				// The ray starts 100 units up so it finds ground even when the sphere sits below
				// it, and the mask keeps only layer 8 hits.
				if (Physics.Raycast(sphere.position+Vector3.up*100, Vector3.down, out hitinfo, 1000, 1 << 8) && hitinfo.collider != null) {
					height = hitinfo.point.y;
					height += height_adjustment;
					
					// The pixel is texture_offset plus the scaled, rounded offset from
					// field_offset; e.g. uv_scale 2 and 10.3 units gives 21.
					Color c = heightmap.GetPixel((int)texture_offset.x+Mathf.RoundToInt(uv_scale*(sphere.position.x-field_offset.x)), (int)texture_offset.y+Mathf.RoundToInt(uv_scale*(sphere.position.z-field_offset.y)));
					height = height+c.r*displacement;
					
					sphere.position = new Vector3(sphere.position.x, height, sphere.position.z);
				}
			}
		}
		
	}
}
