using UnityEngine;

public class CropDuster : MonoBehaviour {
	public Transform points;				//Children are flown in order.
	public int current_point_index;
	FieldController dusting_field;			//Field hired to be dusted, null on a flyover.

	public void StartDusting(FieldController FC){
		dusting_field = FC;
		points = FC.crop_dusting_points;
		current_point_index = 0;
		transform.position = points.GetChild(0).position;
	}

	void Update(){
		Vector3 target = points.GetChild(current_point_index).position;
		transform.position = Vector3.MoveTowards(transform.position, target, 40f * Time.deltaTime);
		if(transform.position != target){
			transform.LookAt(target);
			return;
		}

		current_point_index++;
		if(current_point_index >= points.childCount){
			//Done: the hired field is sprayed as a sprayer does it.
			if(dusting_field != null && dusting_field.is_purchased){
				for(int x = 0; x < 256; x++){
					for(int y = 0; y < 256; y++){
						dusting_field.Spray(x, y);
					}
				}
			}
			dusting_field = null;
			gameObject.SetActive(false);
		}
	}
}
