using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;

public class LoaderController : MonoBehaviour {
	public ImplementController connected_implement;			//Implement on the tractor_loader hitch.
	public float loader_scale = 1f;							//Scale of implements connected to this loader.

	//Degrees: loader arm raised from its lowest position, bucket (Feeder) tipped forward.
	public float loader_angle;
	public float bucket_angle;

	//Snow bucket: arm below move_snow pushes/fills, bucket between fill and dump fills, past dump dumps.
	public float loader_angle_move_snow;
	public float bucket_angle_dump_snow;
	public float bucket_angle_fill_snow;

	VehicleController VC;

	void Awake(){
		VC = gameObject.GetComponent<VehicleController>();
	}

	//The loader joystick's virtual axes move the arm (VC.Loader) and the bucket (VC.Feeder).
	void Update(){
		if(!VC.is_driving || !VC.loader_attached){
			return;
		}

		float arm = CrossPlatformInputManager.GetAxis("Loader") * 30f * Time.deltaTime;
		if((arm > 0 && loader_angle < 60f) || (arm < 0 && loader_angle > 0f)){
			loader_angle += arm;
			if(VC.Loader != null){
				VC.Loader.transform.Rotate(Vector3.right, -arm, Space.Self);
			}
		}

		float bucket = CrossPlatformInputManager.GetAxis("Bucket") * 45f * Time.deltaTime;
		if((bucket > 0 && bucket_angle < 90f) || (bucket < 0 && bucket_angle > -30f)){
			bucket_angle += bucket;
			if(VC.Feeder != null){
				VC.Feeder.transform.Rotate(Vector3.right, bucket, Space.Self);
			}
		}
	}
}
