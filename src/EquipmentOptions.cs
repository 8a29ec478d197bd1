/*
 * Holds one piece of equipment's dealership data and the options chosen for it, and applies those
 * options to the VehicleController and ImplementController on the same object. Awake caches both
 * components; either may be null, so each setter checks before using it. Initialize is a coroutine
 * that waits one frame, then replays each saved choice through its setter for the options this
 * equipment offers, and rehitches the implement whose UID was saved. The setters record the choice
 * in the saved_ fields, except SetWheels, which records it only when asked.
 */
using UnityEngine;
using System.Collections;
using System;

public class EquipmentOptions : MonoBehaviour {
	//Dealership and equipment map
	public string EquipmentName;
	public string EquipmentTag;							//Prefab path this equipment is spawned and saved by.
	public Sprite sprite;
	public float vertical_offset;
	public int equipment_pack;
	public int base_cost;
	public Vector3 camera_location;
	public Vector3 camera_rotation;
	public Color[] main_colors = new Color[0];

	//Options this equipment offers
	public bool tractor_wheels;
	public bool tractor_loader_attachment;
	public bool truck_toolbox;
	public bool trailer_seedfert;
	public bool has_tracks;

	public VehicleController VC;
	public ImplementController IC;

	//Chosen options, saved with the equipment
	public int saved_color;
	public int saved_wheels;							//0 standard, 1 narrow, 2 duals
	public bool saved_loader;
	public bool saved_fuel_truck;
	public bool saved_seedfert;
	public bool saved_tracks;

	void Awake(){
		VC = GetComponent<VehicleController>();
		IC = GetComponent<ImplementController>();
	}

	public void GenerateUID(){
		// Keeps the first 8 hex digits of a dash-free GUID, upper-cased, and gives the same id to
		// the vehicle and the implement.
		string uid = Guid.NewGuid().ToString("N").Substring(0,8).ToUpper();
		if(VC != null){
			VC.UID = uid;
		}
		if(IC != null){
			IC.UID = uid;
		}
	}

	//Applies the saved options once the equipment has started.
	public IEnumerator Initialize(){
		// The saved_ fields are read only after this one-frame wait, so values assigned to them
		// before the next frame are the ones applied.
		yield return null;

		SetColor(saved_color);
		if(tractor_wheels){
			SetWheels(saved_wheels, false);
		}
		if(tractor_loader_attachment){
			SetLoader(saved_loader);
		}
		if(truck_toolbox){
			SetTruck(saved_fuel_truck);
		}
		if(trailer_seedfert){
			SetTrailer(saved_seedfert);
		}
		if(has_tracks){
			SetTracks(saved_tracks);
		}
		//The implement this vehicle had hitched when saved
		if(VC != null && !string.IsNullOrEmpty(VC.UID_IMPLEMENT)){
			// Every implement in the level whose UID matches is connected; the loop does not stop
			// at the first match.
			foreach(ImplementController implement in VC.LC.Implements){
				if(implement.UID == VC.UID_IMPLEMENT){
					VC.ConnectImplement(implement, false);
				}
			}
		}
	}

	public void SetColor(int i){
		saved_color = i;
		// An index past the palette is still saved but tints nothing, e.g. i = 3 with three
		// colours.
		if(i >= main_colors.Length){
			return;
		}
		if(VC != null){
			if(VC.body_mats.Length > 0){
				// Only the body material at body_mat_index is tinted.
				VC.body_mats[VC.body_mat_index].color = main_colors[i];
			}
			if(VC.body_lod){
				VC.lod_mats[VC.lod_body_mat_index].color = main_colors[i];
			}
		}
		if(IC != null){
			if(IC.body_mat != null){
				IC.body_mat.color = main_colors[i];
			}
			if(IC.body_lod_mat != null){
				IC.body_lod_mat.color = main_colors[i];
			}
		}
	}

	//save: keep the choice as the saved option (dealership), false when applying the saved one.
	public void SetWheels(int w, bool save){
		if(save){
			saved_wheels = w;
		}
		if(VC == null){
			return;
		}
		// Any w other than 1 or 2 clears both flags and shows the standard meshes, the same as 0.
		VC.using_narrow_wheels = w == 1;
		VC.using_duals = w == 2;
		if(VC.wheels_standard_smr != null && VC.wheels_duals_smr != null){
			VC.wheels_standard_smr.gameObject.SetActive(w != 2);
			VC.wheels_duals_smr.gameObject.SetActive(w == 2);
			// wheels_smr and wheels_mat switch to whichever set is visible, so later use of them
			// reaches the shown wheels.
			VC.wheels_smr = w == 2 ? VC.wheels_duals_smr : VC.wheels_standard_smr;
			VC.wheels_mat = VC.wheels_smr.material;
		}
		if(VC.wheels_standard_lod != null && VC.wheels_duals_lod != null){
			VC.wheels_standard_lod.gameObject.SetActive(w != 2);
			VC.wheels_duals_lod.gameObject.SetActive(w == 2);
		}
	}

	public void SetLoader(bool b){
		saved_loader = b;
		// loader_attached is set only on a vehicle with LoaderControls; saved_loader is kept
		// either way.
		if(VC != null && VC.LoaderControls != null){
			VC.loader_attached = b;
			if(VC.Loader != null){
				VC.Loader.SetActive(b);
			}
		}
	}

	public void SetTruck(bool b){
		saved_fuel_truck = b;
		if(VC != null){
			VC.is_repair_fuel_truck = b;
			if(VC.truck_toolbox != null){
				VC.truck_toolbox.SetActive(b);
			}
		}
	}

	public void SetTrailer(bool b){
		saved_seedfert = b;
		if(IC != null){
			IC.is_seedfert = b;
			if(IC.TC != null && IC.TC.trailer_seedfert != null){
				IC.TC.trailer_seedfert.SetActive(b);
			}
		}
	}

	public void SetTracks(bool b){
		saved_tracks = b;
		if(VC != null){
			VC.using_tracks = b;
		}
		if(IC != null){
			if(IC.tracks_smr != null){
				// The wheel mesh is toggled opposite to the tracks, and only when a track mesh
				// exists.
				IC.tracks_smr.gameObject.SetActive(b);
				if(IC.wheels_smr != null){
					IC.wheels_smr.gameObject.SetActive(!b);
				}
			}
			if(IC.tracks_smr_lod != null){
				IC.tracks_smr_lod.gameObject.SetActive(b);
				if(IC.wheels_smr_lod != null){
					IC.wheels_smr_lod.gameObject.SetActive(!b);
				}
			}
		}
	}
}
