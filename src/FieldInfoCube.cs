/*
 * Shows, in its public fields, the crop and growth data of the field cell under this object. When
 * the change flag is set, it writes the edited values back to that cell or to a whole field. Each
 * frame it picks a FieldController from a 4-by-4 grid, turns its position into a cell index, reads
 * that cell, then performs any pending write.
 */
using UnityEngine;

public class FieldInfoCube : MonoBehaviour {
	
	public Vector2 location;
	public LevelController LC;
	public FieldController FC;
	public FieldController.CropType cropType;
	public FieldController.CropType cropType_change;
	public ushort growth_time;
	public ushort growth_stage;
	public ushort growth_percentage;
	public ushort moisture;
	public ushort fertilized;
	public ushort angle;
	public ushort ground_type;
	public ushort height;
	public ushort yield;

	public float snow_height;

	public ushort growth_time_change;
	public ushort growth_stage_change;
	public ushort growth_percentage_change;
	public ushort moisture_change;
	public ushort fertilized_change;
	public ushort angle_change;
	public ushort ground_type_change;
	public ushort yield_change;
	public bool change;
	public bool entire_field;
	
	// Use this for initialization
	private void Start () {
		
	}
	
	// Update is called once per frame
	private void Update () {
		
		// Splits 1024 units into 256-unit tiles, four per row; e.g. x=300, z=700 gives 4*1+2 = 6.
		FC = LC.FieldControllers[4*Mathf.FloorToInt(transform.position.x/1024f*4)+Mathf.FloorToInt(transform.position.z/1024f*4)];
		
		int x = Mathf.RoundToInt(transform.position.x - FC.map_offset.x);
		int y = Mathf.RoundToInt(transform.position.z - FC.map_offset.y);
		
		location = new Vector2(x,y);
		
		// Outside 0..255 the shown fields keep their last values.
		if (x >= 0 && x <= 255 && y >= 0 && y <= 255) {
			cropType = FC.foliage_type[x,y];
			growth_time = FC.growth_data[x,y,0];
			growth_stage = FC.growth_data[x,y,1];
			growth_percentage = FC.growth_data[x,y,2];
			yield = FC.growth_data[x,y,8];
			moisture = FC.growth_data[x,y,3];
			fertilized = FC.growth_data[x,y,4];
			angle = FC.growth_data[x,y,5];
			ground_type = FC.growth_data[x,y,6];
			height = FC.growth_data[x,y,7];
			
			// Derived from slot 3; e.g. a value of 90 gives 50/200*4-0.1 = 0.9, and values under
			// 40 go negative.
			snow_height = ((FC.growth_data[x,y,3]-40)/200f*4 - 0.1f);
		}
		
		if (change) {
			// Cleared first, so each setting of the flag writes once.
			change = false;
			
			if (entire_field) {
				for (int j = 0;j<=255;j++) {
					for (int i = 0;i<=255;i++) {
						// Only cells whose slot 6 is 2 are overwritten. Slots 0 to 5 and 8 are
						// written, and slots 6 and 7 are left as they are.
						if (FC.growth_data[j,i,6] == 2) {
							FC.foliage_type[j,i] = cropType_change;
							
							FC.growth_data[j,i,0] = growth_time_change;
							FC.growth_data[j,i,1] = growth_stage_change;
							FC.growth_data[j,i,2] = growth_percentage_change;
							FC.growth_data[j,i,3] = moisture_change;
							FC.growth_data[j,i,4] = fertilized_change;
							FC.growth_data[j,i,5] = angle_change;
							FC.growth_data[j,i,8] = yield_change;
						}
					}
				}
			} else if (x >= 0 && x <= 255 && y >= 0 && y <= 255) {
				FC.foliage_type[x,y] = cropType_change;
				
				FC.growth_data[x,y,0] = growth_time_change;
				FC.growth_data[x,y,1] = growth_stage_change;
				FC.growth_data[x,y,2] = growth_percentage_change;
				FC.growth_data[x,y,3] = moisture_change;
				FC.growth_data[x,y,4] = fertilized_change;
				FC.growth_data[x,y,5] = angle_change;
				FC.growth_data[x,y,8] = yield_change;
			}
		}
		
	}
}
