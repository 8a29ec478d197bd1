/*
 * Simulates two beef lots: about once per game second, scaled by daySpeed and animalSpeed, every
 * animal ages, grows hungry, eats from its lot's fullest feed mound, gains or loses weight and
 * health, and adds manure. Animals with barn_number 1 use lot 2 and all others lot 1. Animals
 * whose health falls to 1 or less are collected during the loop and removed after it. AddAnimal
 * spawns a prefab at a random point in the animal's lot and links it back here; RemoveAnimal
 * destroys it. AddToFeedMound blends each load's quality into a mound's running average.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class FeedLotController : MonoBehaviour {
	public LevelController LC;
	public List<Animal> feedlot_cows = new List<Animal>();
	/// <summary>
	/// Lets RemoveAnimal find and destroy the object spawned for each animal.
	/// </summary>
	Dictionary<Animal, GameObject> animal_gameobjects = new Dictionary<Animal, GameObject>();
	List<Animal> removal_list = new List<Animal>();
	public GameObject BeefCowAngusPrefab;
	public GameObject BeefSteerAngusPrefab;
	public GameObject BeefCowHerefordPrefab;
	public GameObject BeefSteerHerefordPrefab;
	public bool is_purchased;
	public float purchase_price = 50000f;
	public Transform purchase_transform;
	// the feed mounds of lot 1 and lot 2 (barn_number 0 and 1); a mound's trigger is named with its index at the end, e.g. "FeedMound0"
	public float[] feed_mounds_storage1 = new float[2];
	public float[] feed_mounds_storage2 = new float[2];
	public float[] feed_mound_quality1 = new float[2];
	public float[] feed_mound_quality2 = new float[2];
	public float current_total_feed1;
	public float current_total_feed2;
	public float max_feed_per_mound = 5000f;
	public int storage_feedbins;
	public int max_storage_feedbins = 50000;
	public float manure_level;				// gallons
	public ManureMesh VD1;
	public ManureMesh VD2;
	public float feed_rate = 0.05f;
	public float weight_gain_rate = 0.03f;	// pounds a second on a ration of full quality
	public float health_rate = 0.02f;
	public float manure_rate = 0.003f;		// gallons a second per animal
	public float minimum_weight = 400f;
	public float maximum_weight = 1600f;
	public Vector2 lot_size = new Vector2(30f, 30f);	// the two lots lie side by side along x, centred on this object
	float update_timer;

	void Start () {
		LC = GameObject.FindGameObjectWithTag("LevelController").GetComponent<LevelController>();
	}

	void Update () {
		purchase_transform.Rotate(Vector3.up, 45f * Time.deltaTime);
		// Every rate below is multiplied by update_timer, so a long frame gives one larger step,
		// e.g. update_timer 1.2 raises hunger by 0.05 * 1.2 * 0.5 = 0.03.
		update_timer += Time.deltaTime * LC.daySpeed * LC.animalSpeed;
		if (update_timer >= 1f) {
			int lot1_count = 0;
			for (int i = 0; i < feedlot_cows.Count; i++) {
				feedlot_cows[i].age += update_timer;
				float[] mounds = feed_mounds_storage1;
				float[] quality = feed_mound_quality1;
				if (feedlot_cows[i].barn_number == 1) {
					mounds = feed_mounds_storage2;
					quality = feed_mound_quality2;
				} else {
					lot1_count++;
				}
				// if the animal is hungry, it eats TMR from the fullest mound of its lot and gains by the TMR's quality
				feedlot_cows[i].hunger = Mathf.Clamp(feedlot_cows[i].hunger + feed_rate * update_timer * 0.5f, 0f, 100f);
				if (feedlot_cows[i].hunger > 10f) {
					int mound = DairyFarmController.FullestMound(mounds);
					// The animal eats only if the fullest mound holds a whole step's ration. Gain
					// scales with that mound's quality: quality 1 over one second adds 0.03 lb,
					// quality 0.5 adds 0.015.
					if (mounds[mound] >= feed_rate * update_timer) {
						feedlot_cows[i].hunger = Mathf.Clamp(feedlot_cows[i].hunger - feed_rate * update_timer, 0f, 100f);
						feedlot_cows[i].production = Mathf.Clamp(feedlot_cows[i].production + weight_gain_rate * quality[mound] * update_timer, minimum_weight, maximum_weight);
						mounds[mound] -= feed_rate * update_timer;
					}
				}
				// This total counts every animal; the per-lot counts feed the two manure meshes
				// after the loop.
				manure_level += manure_rate * update_timer;
				// animal hunger and health
				if (feedlot_cows[i].hunger > 99f) {
					feedlot_cows[i].production = Mathf.Clamp(feedlot_cows[i].production - 1.5f * weight_gain_rate * update_timer, minimum_weight, maximum_weight);
					feedlot_cows[i].health = Mathf.Clamp(feedlot_cows[i].health - health_rate * update_timer, 0f, 100f);
					if (feedlot_cows[i].production <= minimum_weight) {
						feedlot_cows[i].health = Mathf.Clamp(feedlot_cows[i].health - health_rate * update_timer, 0f, 100f);
					}
					LC.IC.AddMessage("FLC_Hunger", "Feedlot Cattle Hungry!", 5f);
				} else if (feedlot_cows[i].hunger > 90f) {
					feedlot_cows[i].production = Mathf.Clamp(feedlot_cows[i].production - weight_gain_rate * update_timer, minimum_weight, maximum_weight);
				} else {
					feedlot_cows[i].health = Mathf.Clamp(feedlot_cows[i].health + health_rate * update_timer, 0f, 100f);
				}
				if (feedlot_cows[i].health <= 1f) {
					removal_list.Add(feedlot_cows[i]);
					LC.IC.AddMessage("FLC_Dead", "Feedlot Cow Died!", 5f);
				}
			}
			if (lot1_count > 0) {
				VD1.AddManure(manure_rate * lot1_count * update_timer);
			}
			// Animals not counted in lot 1 are the lot 2 animals.
			if (feedlot_cows.Count - lot1_count > 0) {
				VD2.AddManure(manure_rate * (feedlot_cows.Count - lot1_count) * update_timer);
			}
			// You have to remove animals AFTER the loop
			for (int i = 0; i < removal_list.Count; i++) {
				RemoveAnimal(removal_list[i]);
			}
			removal_list.Clear();
			update_timer = 0f;
		}
		current_total_feed1 = feed_mounds_storage1.Sum();
		current_total_feed2 = feed_mounds_storage2.Sum();
	}

	// the feedlot's ration is silage and feed 1:2, as the mixer wagon loads it at the feedlot
	public bool AddToFeedMound(string mound_name, string ratio, int amount, int barn_number) {
		// Any barn_number other than 1 selects lot 1.
		float[] mounds = barn_number == 1 ? feed_mounds_storage2 : feed_mounds_storage1;
		float[] quality = barn_number == 1 ? feed_mound_quality2 : feed_mound_quality1;
		int mound = DairyFarmController.MoundIndex(mound_name);
		// Fullness is checked before adding, so a mound just under the limit can exceed it by up
		// to the whole amount.
		if (mounds[mound] >= max_feed_per_mound) {
			return false;
		}
		float load_quality = DairyFarmController.TMRQuality(ratio, new float[] {0f, 0f, 2f / 3f, 1f / 3f});
		// Weighted by amount: 1000 at quality 0.5 plus 500 at 0.8 gives (500 + 400) / 1500 = 0.6.
		quality[mound] = (quality[mound] * mounds[mound] + load_quality * amount) / (mounds[mound] + amount);
		mounds[mound] += amount;
		return true;
	}

	Vector3 LotCenter(int barn_number) {
		// With a 30 wide lot, barn 0 is centred 15 to the -x of this object and barn 1 15 to the
		// +x.
		return transform.position + new Vector3((barn_number - 0.5f) * lot_size.x, 0f, 0f);
	}

	public Vector2 GetNewWaypoint(int barn_number) {
		Vector3 center = LotCenter(barn_number);
		// The Vector2's y holds world z.
		return new Vector2(center.x + Random.Range(-lot_size.x / 2f, lot_size.x / 2f), center.z + Random.Range(-lot_size.y / 2f, lot_size.y / 2f));
	}

	public void AddAnimal(Animal animal) {
		// An animal already in the list is ignored, so no second object is spawned.
		if (feedlot_cows.Contains(animal) == false) {
			feedlot_cows.Add(animal);
			GameObject animal_go;
			// Any sex but steer gets a cow prefab, and any type but Angus gets Hereford.
			if (animal.animal_sex == Animal.AnimalSex.steer) {
				if (animal.animal_type == Animal.AnimalType.beef_cow_angus) {
					animal_go = Instantiate(BeefSteerAngusPrefab);
				} else {
					animal_go = Instantiate(BeefSteerHerefordPrefab);
				}
			} else {
				if (animal.animal_type == Animal.AnimalType.beef_cow_angus) {
					animal_go = Instantiate(BeefCowAngusPrefab);
				} else {
					animal_go = Instantiate(BeefCowHerefordPrefab);
				}
			}
			Vector2 spot = GetNewWaypoint(animal.barn_number);
			animal_go.transform.position = new Vector3(spot.x, transform.position.y, spot.y);
			animal_go.GetComponent<AnimalAI>().FLC = this;
			animal_go.GetComponent<AnimalAI>().barn_number = animal.barn_number;
			animal_go.GetComponent<AnimalAI>().raycast_timer = Random.Range(0f, 1f);
			animal_gameobjects.Add(animal, animal_go);
		}
	}

	public void RemoveAnimal(Animal animal) {
		// Animals not in the feedlot list are left alone.
		if (feedlot_cows.Contains(animal)) {
			if (animal_gameobjects.ContainsKey(animal)) {
				Destroy(animal_gameobjects[animal]);
				animal_gameobjects.Remove(animal);
			}
			feedlot_cows.Remove(animal);
		}
	}
}
