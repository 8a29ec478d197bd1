using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;

/// <summary>
/// Runs the dairy barn. Hunger, health, milk production, milk and manure advance in steps of scaled
/// game time, not once per frame.
/// </summary>
public class DairyFarmController : MonoBehaviour {
	public LevelController LC;
	public List<Animal> dairy_cows = new List<Animal>();
	Dictionary<Animal, GameObject> animal_gameobjects = new Dictionary<Animal, GameObject>();
	List<Animal> removal_list = new List<Animal>();
	public GameObject DairyCowPrefab;
	public bool is_purchased;
	public float purchase_price = 100000f;
	public Transform purchase_transform;
	// the feed mounds along the feed alley; a mound's trigger is named with its index at the end, e.g. "FeedMound0"
	public float[] feed_mounds_storage = new float[4];
	public float[] feed_mound_quality = new float[4];
	public float current_total_feed;
	public float max_feed_per_mound = 10000f;
	public int storage_feedbins;
	public int max_storage_feedbins = 50000;
	public int storage_silage;
	public int max_storage_silo = 100000;
	public float milk_storage;				// 57.14 units a gallon
	public ManureMesh VD;
	public float feed_rate = 0.05f;
	public float health_rate = 0.02f;
	public float production_rate = 0.01f;	// % of milk production gained or lost a second
	public float milk_rate = 0.125f;		// milk units a second per cow at 100% production (8 gallons a game day)
	public float manure_rate = 0.003f;		// gallons a second per cow
	public Vector2 pen_size = new Vector2(60f, 30f);	// the barn floor, centred on this object
	float update_timer;

	void Start () {
		LC = GameObject.FindGameObjectWithTag("LevelController").GetComponent<LevelController>();
	}

	void Update () {
		purchase_transform.Rotate(Vector3.up, 45f * Time.deltaTime);
		// Scaled game time builds up until it reaches 1. Each step then uses all of it, so at high
		// day or animal speed one step can cover more than 1 unit.
		update_timer += Time.deltaTime * LC.daySpeed * LC.animalSpeed;
		if (update_timer >= 1f) {
			for (int i = 0; i < dairy_cows.Count; i++) {
				dairy_cows[i].age += update_timer;
				// if the cow is hungry, it eats TMR from the fullest mound and its milk production follows the TMR's quality
				dairy_cows[i].hunger = Mathf.Clamp(dairy_cows[i].hunger + feed_rate * update_timer * 0.5f, 0f, 100f);
				if (dairy_cows[i].hunger > 10f) {
					int mound = FullestMound(feed_mounds_storage);
					// A cow eats only if the fullest mound still holds a whole portion; otherwise
					// its hunger keeps rising.
					if (feed_mounds_storage[mound] >= feed_rate * update_timer) {
						dairy_cows[i].hunger = Mathf.Clamp(dairy_cows[i].hunger - feed_rate * update_timer, 0f, 100f);
						// Production moves toward 100 times the mound's quality by at most
						// production_rate per unit of time, e.g. quality 0.8 gives a target of 80.
						dairy_cows[i].production = Mathf.MoveTowards(dairy_cows[i].production, 100f * feed_mound_quality[mound], production_rate * update_timer);
						feed_mounds_storage[mound] -= feed_rate * update_timer;
					}
				}
				if (dairy_cows[i].hunger <= 90f) {
					// With milk_rate 0.125, production 80 and a step of 1, this adds 0.125 * 80 /
					// 100 = 0.1 units.
					milk_storage += milk_rate * dairy_cows[i].production / 100f * update_timer;
				}
				// animal hunger and health
				if (dairy_cows[i].hunger > 99f) {
					dairy_cows[i].production = Mathf.Clamp(dairy_cows[i].production - 1.5f * production_rate * update_timer, 0f, 100f);
					dairy_cows[i].health = Mathf.Clamp(dairy_cows[i].health - health_rate * update_timer, 0f, 100f);
					if (dairy_cows[i].production <= 0f) {
						// At zero production a starving cow loses health at twice health_rate.
						dairy_cows[i].health = Mathf.Clamp(dairy_cows[i].health - health_rate * update_timer, 0f, 100f);
					}
					LC.IC.AddMessage("DFC_Hunger", "Dairy Cows Hungry!", 5f);
				} else if (dairy_cows[i].hunger > 90f) {
					dairy_cows[i].production = Mathf.Clamp(dairy_cows[i].production - production_rate * update_timer, 0f, 100f);
				} else {
					dairy_cows[i].health = Mathf.Clamp(dairy_cows[i].health + health_rate * update_timer, 0f, 100f);
				}
				if (dairy_cows[i].health <= 1f) {
					// RemoveAnimal takes the cow out of dairy_cows, which would shift the indices
					// of this loop, so dead cows are only collected here.
					removal_list.Add(dairy_cows[i]);
					LC.IC.AddMessage("DFC_Dead", "Dairy Cow Died!", 5f);
				}
			}
			if (dairy_cows.Count > 0) {
				VD.AddManure(manure_rate * dairy_cows.Count * update_timer);
			}
			// You have to remove animals AFTER the loop
			for (int i = 0; i < removal_list.Count; i++) {
				RemoveAnimal(removal_list[i]);
			}
			removal_list.Clear();
			update_timer = 0f;
		}
		current_total_feed = feed_mounds_storage.Sum();
	}

	/// <summary>
	/// Ties keep the lowest index, and an empty array gives 0.
	/// </summary>
	public static int FullestMound(float[] mounds) {
		int fullest = 0;
		for (int i = 1; i < mounds.Length; i++) {
			if (mounds[i] > mounds[fullest]) {
				fullest = i;
			}
		}
		return fullest;
	}

	public static int MoundIndex(string mound_name) {
		// The name must end in digits; otherwise the match is empty and int.Parse throws.
		return int.Parse(Regex.Match(mound_name, @"\d+$").Value);
	}

	// how close a mixer load "hay:straw:feed:silage" (fractions of the mixer) is to the ideal ration, 0..1
	public static float TMRQuality(string ratio, float[] ideal) {
		string[] parts = ratio.Split(':');
		float[] mix = new float[4];
		float total = 0f;
		for (int i = 0; i < 4; i++) {
			mix[i] = float.Parse(parts[i]);
			total += mix[i];
		}
		if (total <= 0f) {
			return 0f;
		}
		float distance = 0f;
		for (int i = 0; i < 4; i++) {
			distance += Mathf.Abs(mix[i] / total - ideal[i]);
		}
		return 1f - distance / 2f;
	}

	// the dairy's ration is silage and feed 2:1, as the mixer wagon loads it at the dairy
	public bool AddToFeedMound(string mound_name, string ratio, int amount) {
		int mound = MoundIndex(mound_name);
		// Only a full mound refuses a load. A load is taken whole, so storage can end above
		// max_feed_per_mound.
		if (feed_mounds_storage[mound] >= max_feed_per_mound) {
			return false;
		}
		float quality = TMRQuality(ratio, new float[] {0f, 0f, 1f / 3f, 2f / 3f});
		// Quality is averaged by amount: 1000 units at 0.9 plus 500 at 0.6 gives 0.8.
		feed_mound_quality[mound] = (feed_mound_quality[mound] * feed_mounds_storage[mound] + quality * amount) / (feed_mounds_storage[mound] + amount);
		feed_mounds_storage[mound] += amount;
		return true;
	}

	// a spot a short walk from where the cow stands, inside the barn
	public Vector2 GetNewWaypoint(Vector2 position) {
		// position.y carries the world z. The step is up to 10 on each axis, clamped to the pen.
		float x = Mathf.Clamp(position.x + Random.Range(-10f, 10f), transform.position.x - pen_size.x / 2f, transform.position.x + pen_size.x / 2f);
		float z = Mathf.Clamp(position.y + Random.Range(-10f, 10f), transform.position.z - pen_size.y / 2f, transform.position.z + pen_size.y / 2f);
		return new Vector2(x, z);
	}

	/// <summary>
	/// Adding a cow already in the list does nothing, so each cow has one spawned object.
	/// </summary>
	public void AddAnimal(Animal animal) {
		if (dairy_cows.Contains(animal) == false) {
			dairy_cows.Add(animal);
			GameObject animal_go = Instantiate(DairyCowPrefab);
			animal_go.transform.position = new Vector3(transform.position.x + Random.Range(-pen_size.x / 2f, pen_size.x / 2f), transform.position.y, transform.position.z + Random.Range(-pen_size.y / 2f, pen_size.y / 2f));
			animal_go.GetComponent<AnimalAI>().DFC = this;
			animal_go.GetComponent<AnimalAI>().raycast_timer = Random.Range(0f, 1f);
			animal_gameobjects.Add(animal, animal_go);
		}
	}

	/// <summary>
	/// Does nothing for a cow not in the list.
	/// </summary>
	public void RemoveAnimal(Animal animal) {
		if (dairy_cows.Contains(animal)) {
			if (animal_gameobjects.ContainsKey(animal)) {
				Destroy(animal_gameobjects[animal]);
				animal_gameobjects.Remove(animal);
			}
			dairy_cows.Remove(animal);
		}
	}
}
