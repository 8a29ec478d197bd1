using UnityEngine;

public class DeerStand : MonoBehaviour {
	public Transform entrance;				//Foot of the stand, where the player enters and leaves.
	public Transform interior;				//Seat in the stand, facing the hunting ground.
	public bool in_stand;
	public GameObject spawned_deer;
	public bool dead_deer;

	float deer_timer = 10f;

	void Update(){
		//A deer walks out some time after the player sits in the stand.
		if(in_stand && spawned_deer == null){
			deer_timer -= Time.deltaTime;
			if(deer_timer <= 0){
				SpawnDeer();
			}
		}
		//Nobody watching: a live deer wanders off.
		if(!in_stand && spawned_deer != null && !dead_deer){
			RemoveDeer();
		}
	}

	void SpawnDeer(){
		Vector3 ahead = new Vector3(interior.forward.x, 0, interior.forward.z).normalized;
		spawned_deer = new GameObject("Deer");
		spawned_deer.layer = LayerMask.NameToLayer("deer");
		spawned_deer.transform.position = entrance.position + ahead * Random.Range(30f, 60f) + Vector3.up * 0.6f;
		spawned_deer.transform.rotation = Quaternion.LookRotation(Vector3.Cross(ahead, Vector3.up));
		spawned_deer.AddComponent<BoxCollider>().size = new Vector3(0.5f, 1.2f, 1.6f);
		dead_deer = false;
	}

	void RemoveDeer(){
		Destroy(spawned_deer);
		spawned_deer = null;
		dead_deer = false;
		deer_timer = Random.Range(10f, 30f);
	}

	public void KillDeer(){
		if(dead_deer){
			return;
		}
		dead_deer = true;
		spawned_deer.transform.Rotate(Vector3.forward, 90f, Space.Self);
		spawned_deer.transform.position += Vector3.down * 0.4f;
	}

	//The shot scares the deer off.
	public void ShootMiss(){
		if(!dead_deer){
			RemoveDeer();
		}
	}

	public void HarvestDeer(){
		RemoveDeer();
	}
}
