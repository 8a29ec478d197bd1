/*
 * Simulates a herd of cattle split across three barns (barn_number 0–2), each with its own feeder
 * and pasture. Update advances the herd in discrete ticks: feeding from the barn's feeder or its
 * pasture, adjusting weight (production) and health, breeding, birthing and weaning calves, and
 * removing dead animals. Grazing is not applied to the grass grids at once; it builds up in the
 * removal amounts, which UpdatePastureAmount subtracts from the field growth grids on the next
 * tick. The cows list is the source of truth, and PopulatePrefabs creates missing scene objects
 * for it. Start must find the LevelController before Update runs.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

public class BarnController : MonoBehaviour {
	public LevelController LC;
	/// <summary>
	/// Feed stock per barn, drained by Update for cows with the matching barn_number; divided by
	/// max_feed_level to give the feeder mesh fill fraction.
	/// </summary>
	public float feed_level_feeder0;
	public float feed_level_feeder1;
	public float feed_level_feeder2;
	public float max_feed_level;
	public float feed_rate;
	public float weight_gain_rate;
	public float health_rate;
	public float minimum_weight;
	public float maximum_weight;
	float animal_speed;
	/// <summary>
	/// Every simulated animal. WeanCalf appends to this list while Update is still iterating over
	/// it.
	/// </summary>
	public List<Animal> cows = new List<Animal>();
	/// <summary>
	/// Keyed by Animal instance: one adult object per cow, plus a separate dictionary for the
	/// object of a nursing calf.
	/// </summary>
	Dictionary<Animal, GameObject> animal_gameobjects = new Dictionary<Animal, GameObject>();
	Dictionary<Animal, GameObject> animal_child_gameobjects = new Dictionary<Animal, GameObject>();
	/// <summary>
	/// Scaled time gathered since the last tick; a tick runs once it reaches 1.
	/// </summary>
	float update_timer;
	public float pregnancy_timer;
	public FieldController FC_01;
	public FieldController FC_02;
	public FieldController FC_10;
	public FieldController FC_11;
	/// <summary>
	/// Grass per pasture, as the sum of each cell's fill fraction; recomputed every tick by
	/// UpdatePastureAmount.
	/// </summary>
	public float pasture1_grass_amount;
	public float pasture2_grass_amount;
	public float pasture3_grass_amount;
	/// <summary>
	/// Grazing owed by each pasture that has not yet been subtracted from its growth grid.
	/// </summary>
	public float pasture1_removal_amount;
	public float pasture2_removal_amount;
	public float pasture3_removal_amount;
	/// <summary>
	/// Indexes into cows of dead animals, removed once the loop has finished.
	/// </summary>
	List<int> removal_list = new List<int>();
	public Transform feeder_mesh_0;
	public Transform feeder_mesh_1;
	public Transform feeder_mesh_2;
	public GameObject BeefCowAngusPrefab;
	public GameObject BeefSteerAngusPrefab;
	public GameObject BeefCowHerefordPrefab;
	public GameObject BeefSteerHerefordPrefab;
	public GameObject BeefBullAngusPrefab;
	public GameObject BeefBullHerefordPrefab;
	public GameObject BeefCalfAngusPrefab;
	public GameObject BeefCalfHerefordPrefab;
	/// <summary>
	/// One-frame flags; ResetButtons clears them, along with TC, at the end of the frame in which
	/// Update sees them.
	/// </summary>
	public bool show_load_trigger0;
	public bool show_load_trigger1;
	public bool show_load_trigger2;
	public TrailerController TC;

	void Start () {
		LC = GameObject.FindGameObjectWithTag("LevelController").GetComponent<LevelController>();

	}
	

	void Update () {
		// Example: daySpeed 10 and deltaTime 0.02 add 0.2 per frame, so a tick runs about every 5
		// frames. The whole accumulated value is then used as the elapsed time, so a long frame
		// still counts in full.
		update_timer += Time.deltaTime * LC.daySpeed;
		if (update_timer >= 1f) {
			pregnancy_timer += update_timer;
			// If this throws, the grass amounts keep their previous values and the cow loop still
			// runs.
			try {
			UpdatePastureAmount();
			}
			catch {
			}
			try {
			// The main loop for handling the "cows" List
			for (int i = 0; i < cows.Count; i ++) {
				cows[i].age += update_timer;
				// A child_id longer than one character marks a nursing calf; WeanCalf sets it
				// empty to stop this clock.
				if (cows[i].child_id.Length > 1) {
					cows[i].child_age += update_timer;
				}
				// Zero means not pregnant. Breeding sets the marker 2, so only pregnant cows age
				// their pregnancy.
				if (cows[i].pregnancy > 1f) {
					cows[i].pregnancy += update_timer;
				}
				// if animal is not hungry, then it consumes the feed
				cows[i].hunger += feed_rate * update_timer * 0.5f;
				if (cows[i].hunger > 10) {
					if (cows[i].barn_number == 0) {
						// The feeder is used first, and the pasture only as a fallback. Pasture
						// eating does not touch the grid here; it adds to pasture1_removal_amount.
						// The second condition stops grazing once the pending removal exceeds the
						// grass total.
						if (feed_level_feeder0 >= feed_rate * update_timer) {
							cows[i].hunger = Mathf.Clamp(cows[i].hunger - (feed_rate * update_timer), 0f, 100f);
							cows[i].production = Mathf.Clamp(cows[i].production + (weight_gain_rate * update_timer), minimum_weight, maximum_weight);
							feed_level_feeder0 -= feed_rate * update_timer;
						} else if (pasture1_grass_amount >= feed_rate * update_timer && pasture1_grass_amount > pasture1_removal_amount) {
							pasture1_removal_amount += feed_rate * update_timer;
							cows[i].hunger = Mathf.Clamp(cows[i].hunger - (feed_rate * update_timer), 0f, 100f);
							cows[i].production = Mathf.Clamp(cows[i].production + (weight_gain_rate * update_timer), minimum_weight, maximum_weight);
						}

					}
					else if (cows[i].barn_number == 1) {
						// Barn 1 uses pasture2, and barn 2 uses pasture3.
						if (feed_level_feeder1 >= feed_rate * update_timer) {
							cows[i].hunger = Mathf.Clamp(cows[i].hunger - (feed_rate * update_timer), 0f, 100f);
							cows[i].production = Mathf.Clamp(cows[i].production + (weight_gain_rate * update_timer), minimum_weight, maximum_weight);
							feed_level_feeder1 -= feed_rate * update_timer;
						} else if (pasture2_grass_amount >= feed_rate * update_timer && pasture2_grass_amount > pasture2_removal_amount) {
							pasture2_removal_amount += feed_rate * update_timer;
							cows[i].hunger = Mathf.Clamp(cows[i].hunger - (feed_rate * update_timer), 0f, 100f);
							cows[i].production = Mathf.Clamp(cows[i].production + (weight_gain_rate * update_timer), minimum_weight, maximum_weight);
						}
					}
					else if (cows[i].barn_number == 2) {
						if (feed_level_feeder2 >= feed_rate * update_timer) {
							cows[i].hunger = Mathf.Clamp(cows[i].hunger - (feed_rate * update_timer), 0f, 100f);
							cows[i].production = Mathf.Clamp(cows[i].production + (weight_gain_rate * update_timer), minimum_weight, maximum_weight);
							feed_level_feeder2 -= feed_rate * update_timer;
						} else if (pasture3_grass_amount >= feed_rate * update_timer && pasture3_grass_amount > pasture3_removal_amount) {
							pasture3_removal_amount += feed_rate * update_timer;
							cows[i].hunger = Mathf.Clamp(cows[i].hunger - (feed_rate * update_timer), 0f, 100f);
							cows[i].production = Mathf.Clamp(cows[i].production + (weight_gain_rate * update_timer), minimum_weight, maximum_weight);
						}
					}
				}
				// animal hunger and health
				if (cows[i].hunger > 99) {
					cows[i].production = Mathf.Clamp(cows[i].production - (1.5f * weight_gain_rate * update_timer), minimum_weight, maximum_weight);
					cows[i].health = Mathf.Clamp(cows[i].health - (health_rate * update_timer), 0, 100);
					// At minimum weight the health loss is applied a second time, doubling it.
					if (cows[i].production <= minimum_weight){
						cows[i].health = Mathf.Clamp(cows[i].health - (health_rate * update_timer), 0, 100);
					}
					LC.IC.AddMessage("BC_Hunger", "Pasture Cows Hungry!",5f);
				}else if (cows[i].hunger > 90){
					cows[i].production = Mathf.Clamp(cows[i].production - (weight_gain_rate * update_timer), minimum_weight, maximum_weight);
				}
				else {
					cows[i].health = Mathf.Clamp(cows[i].health + (health_rate * update_timer), 0, 100);
				}
				// The index is only queued here, because removing now would shift the indexes of
				// the cows not yet visited.
				if (cows[i].health <= 1) {
					removal_list.Add(i);
					LC.IC.AddMessage("BC_Dead", "Pasture Cow Died!",5f);
				}
				// CREATE a calf when Pregnancy has occured for a long enough time			
				if (pregnancy_timer > 60f) {
					if (cows[i].animal_sex == Animal.AnimalSex.heifer || cows[i].animal_sex == Animal.AnimalSex.cow) {
                        // The cow needs exactly one bull in her barn: none, or two or more,
                        // prevents breeding. She must also be neither pregnant nor nursing.
                        if (cows.Count((x) => x.animal_sex == Animal.AnimalSex.bull && x.barn_number == cows[i].barn_number) == 1 && cows[i].pregnancy < 1 && cows[i].child_age < 1) {
							// The integer Random.Range excludes its upper bound, so this is a 1 in
							// 10 chance per eligible cow per check.
							if (UnityEngine.Random.Range(0, 10) == 0) {
								cows[i].pregnancy = 2f;
							}
						}
					}
				}
				// BirthCalf resets pregnancy to 0, so a birth fires only once.
				if (cows[i].pregnancy >= 64800) {
					try {
					BirthCalf(cows[i]);
					}
					catch {
					}
				}
				// Weaning on the new calf
				if (cows[i].child_age >= 57600) {
					try {
					WeanCalf(cows[i]);
					}
					catch {
					}
				}
			}
			} catch {
			}
			try {
			// You have to remove animals AFTER the loop, otherwise the index won't match inside the loop
			if (removal_list.Count > 0) {
				// removal_list is in ascending order, so removing from the highest index first
				// keeps the lower indexes valid. Example: with [1,3], removing index 1 first would
				// move the cow at 3 to index 2.
				for (int i = removal_list.Count - 1; i >= 0; i--){
					RemoveAnimal(cows[removal_list[i]]);
				}
				removal_list.Clear();		
			}
			} catch {
			}
			// Leftover time above 1 is discarded rather than carried into the next tick.
			update_timer = 0;
			if (pregnancy_timer > 60f) {
				pregnancy_timer = 0f;				
			}
		}
		// update the feeder in the barn based on the amount of feed
		feeder_mesh_0.transform.localPosition = Vector3.Lerp(new Vector3(0f, -0.4f, 0f), new Vector3(0f, 0.5f, 0f), feed_level_feeder0 / max_feed_level);
		feeder_mesh_0.transform.localScale = Vector3.Lerp(new Vector3(1.2f, 1.2f, 1.2f), new Vector3(1.2f, 1.2f, 6f), feed_level_feeder0 / max_feed_level);
		feeder_mesh_1.transform.localPosition = Vector3.Lerp(new Vector3(0f, -0.4f, 0f), new Vector3(0f, 0.5f, 0f), feed_level_feeder1 / max_feed_level);
		feeder_mesh_1.transform.localScale = Vector3.Lerp(new Vector3(1.2f, 1.2f, 1.2f), new Vector3(1.2f, 1.2f, 6f), feed_level_feeder1 / max_feed_level);
		feeder_mesh_2.transform.localPosition = Vector3.Lerp(new Vector3(0f, -0.4f, 0f), new Vector3(0f, 0.5f, 0f), feed_level_feeder2 / max_feed_level);
		feeder_mesh_2.transform.localScale = Vector3.Lerp(new Vector3(1.2f, 1.2f, 1.2f), new Vector3(1.2f, 1.2f, 6f), feed_level_feeder2 / max_feed_level);
		//Create a couroutine to Reset buttons
		if (show_load_trigger0 || show_load_trigger1 || show_load_trigger2 || TC != null) {	
		StartCoroutine(ResetButtons());
		}
	}

	/// <summary>
	/// Applies pending grazing to each pasture's cells and re-totals its grass. Pasture1 lies on
	/// FC_02 and FC_01, pasture2 on FC_11, and pasture3 on two FC_11 rectangles plus FC_10.
	/// </summary>
	void UpdatePastureAmount() {
		float total = 0;
		// Pasture1 covers 160×81 + 161×22 = 16502 cells, so pasture1_grass_amount is at most
		// 16502.
		for (int x = 10; x < 170; x++) {
			for (int z = 0; z < 81; z++) {
				if (pasture1_removal_amount >= 1) {
					// The same rounded amount is subtracted from every cell. The result is clamped
					// to 0..65000 before the ushort cast so that it cannot wrap. Example: a
					// removal of 1.4 rounds to 1 per cell.
					FC_02.growth_data[x, z, 0] = (ushort)Mathf.Clamp(FC_02.growth_data[x, z, 0] - Mathf.RoundToInt(pasture1_removal_amount), 0, 65000);
				}
				// A cell counts as full grass at a growth value of 7200.
				total += Mathf.Clamp01(FC_02.growth_data [x, z, 0] / 7200f);
			}
		}
		for (int x = 10; x < 171; x++) {
			for (int z = 234; z < 256; z++) {
				if (pasture1_removal_amount >= 1) {
					FC_01.growth_data[x, z, 0] = (ushort)Mathf.Clamp(FC_01.growth_data[x, z, 0] - Mathf.RoundToInt(pasture1_removal_amount), 0, 65000);
				}
				total += Mathf.Clamp01(FC_01.growth_data [x, z, 0] / 7200f);
			}
		}
		pasture1_grass_amount = total;
		// The removal is reset only once it has been applied; smaller amounts carry over and keep
		// accumulating.
		if (pasture1_removal_amount >= 1) {
			pasture1_removal_amount = 0;
		}
		total = 0;
		for (int x = 176; x < 246; x++) {
			for (int z = 136; z < 236; z++) {
				// Pasture2 applies from 0.5 and subtracts double. Example: 0.6 gives
				// RoundToInt(1.2) = 1 per cell, and 0.8 gives 2.
				if (pasture2_removal_amount >= 0.5f) {
					FC_11.growth_data[x, z, 0] = (ushort)Mathf.Clamp(FC_11.growth_data[x, z, 0] - Mathf.RoundToInt(pasture2_removal_amount * 2), 0, 65000);
				}
				total += Mathf.Clamp01(FC_11.growth_data [x, z, 0] / 7200f);
			}
		}
		pasture2_grass_amount = total;
		if (pasture2_removal_amount >= 0.5f) {
			pasture2_removal_amount = 0;
		}
		total = 0;
		for (int x = 32; x < 244; x++) {
			for (int z = 0; z < 48; z++) {
				if (pasture3_removal_amount >= 1) {
					FC_11.growth_data[x, z, 0] = (ushort)Mathf.Clamp(FC_11.growth_data[x, z, 0] - Mathf.RoundToInt(pasture3_removal_amount), 0, 65000);
				}
				total += Mathf.Clamp01(FC_11.growth_data [x, z, 0] / 7200f);
			}
		}
		for (int x = 104; x < 244; x++) {
			for (int z = 48; z < 94; z++) {
				if (pasture3_removal_amount >= 1) {
					FC_11.growth_data[x, z, 0] = (ushort)Mathf.Clamp(FC_11.growth_data[x, z, 0] - Mathf.RoundToInt(pasture3_removal_amount), 0, 65000);
				}
				total += Mathf.Clamp01(FC_11.growth_data [x, z, 0] / 7200f);
			}
		}
		for (int x = 22; x < 244; x++) {
			for (int z = 228; z < 256; z++) {
				if (pasture3_removal_amount >= 1) {
					FC_10.growth_data[x, z, 0] = (ushort)Mathf.Clamp(FC_10.growth_data[x, z, 0] - Mathf.RoundToInt(pasture3_removal_amount), 0, 65000);
				}
				total += Mathf.Clamp01(FC_10.growth_data [x, z, 0] / 7200f);
			}
		}
		pasture3_grass_amount = total;
		if (pasture3_removal_amount >= 1) {
			pasture3_removal_amount = 0;
		}
	}

	/// <summary>
	/// Picks a random point inside the barn's area, using the same x/z rectangles that
	/// PopulatePrefabs uses for spawning. Barn 2 chooses either rectangle with equal odds. Any
	/// other barn number returns zero.
	/// </summary>
	public Vector2 GetNewWaypoint(int barn_number) {
		if (barn_number == 0) {
			return new Vector2(UnityEngine.Random.Range(12f, 169f), UnityEngine.Random.Range(492f, 592f));
		} else if (barn_number == 1) {
			return new Vector2(UnityEngine.Random.Range(434f, 499f), UnityEngine.Random.Range(395f, 490f));
		} else if (barn_number == 2) {
			if (UnityEngine.Random.Range(0, 2) == 0) {
				return new Vector2(UnityEngine.Random.Range(400f, 500f), UnityEngine.Random.Range(235f, 350f));
			} else {
				return new Vector2(UnityEngine.Random.Range(290f, 400f), UnityEngine.Random.Range(255f, 295));
			}
		} else {
			return Vector2.zero;
		}
	}
	/// <summary>
	/// Creates scene objects for every cow that lacks one, so it is safe to call repeatedly:
	/// existing animals are skipped.
	/// </summary>
	void PopulatePrefabs() {
		for (int i = 0; i < cows.Count; i++) {
			if (!animal_gameobjects.Keys.Contains(cows[i])) {
				GameObject animal_go;
				GameObject calf_go = null;
				// Every type other than angus gets a Hereford prefab, and every sex other than
				// steer or bull gets the cow prefab.
				if (cows[i].animal_sex == Animal.AnimalSex.steer) {
					if (cows[i].animal_type == Animal.AnimalType.beef_cow_angus) {
						animal_go = Instantiate(BeefSteerAngusPrefab);
					} else {
						animal_go = Instantiate(BeefSteerHerefordPrefab);
					}
				} else if (cows[i].animal_sex == Animal.AnimalSex.bull) {
					if (cows[i].animal_type == Animal.AnimalType.beef_cow_angus) {
						animal_go = Instantiate(BeefBullAngusPrefab);
					} else {
						animal_go = Instantiate(BeefBullHerefordPrefab);
					}
				} else {
					if (cows[i].animal_type == Animal.AnimalType.beef_cow_angus) {
						animal_go = Instantiate(BeefCowAngusPrefab);
						// A calf object is made here only for a cow already nursing past child_age
						// 1; a newborn with child_age 0 gets its calf from BirthCalf instead.
						if (cows[i].child_id != null && cows[i].child_id.Length > 1 && cows[i].child_age > 1f && 
						    !animal_child_gameobjects.Keys.Contains(cows[i])) {
							calf_go = Instantiate(BeefCalfAngusPrefab);
						}
					} else {
						animal_go = Instantiate(BeefCowHerefordPrefab);
						if (cows[i].child_id != null && cows[i].child_id.Length > 1 && cows[i].child_age > 1f && 
						    !animal_child_gameobjects.Keys.Contains(cows[i])) {
							calf_go = Instantiate(BeefCalfHerefordPrefab);
						}
					}
				}
				// Heights of 30 or 24 are used per area. Any barn number outside 0–2 leaves the
				// object at the prefab's own position.
				if (cows[i].barn_number == 0) {
					animal_go.transform.position = new Vector3(UnityEngine.Random.Range(12f, 169f), 30, UnityEngine.Random.Range(492f, 592f));
					if (calf_go != null) {
						calf_go.transform.position = new Vector3(UnityEngine.Random.Range(12f, 169f), 30, UnityEngine.Random.Range(492f, 592f));
					}
				} else if (cows[i].barn_number == 1) {
					animal_go.transform.position = new Vector3(UnityEngine.Random.Range(434f, 499f), 24, UnityEngine.Random.Range(395f, 490f));
					if (calf_go != null) {
						calf_go.transform.position = new Vector3(UnityEngine.Random.Range(434f, 499f), 24, UnityEngine.Random.Range(395f, 490f));
					}
				} else if (cows[i].barn_number == 2) {
					if (UnityEngine.Random.Range(0, 2) == 0) {
						animal_go.transform.position = new Vector3(UnityEngine.Random.Range(400f, 500f), 30, UnityEngine.Random.Range(235f, 350f));
						if (calf_go != null) {
							calf_go.transform.position = new Vector3(UnityEngine.Random.Range(400f, 500f), 30, UnityEngine.Random.Range(235f, 350f));
						}
					} else {
						animal_go.transform.position = new Vector3(UnityEngine.Random.Range(290f, 400f), 24, UnityEngine.Random.Range(255f, 310f));
						if (calf_go != null) {
							calf_go.transform.position = new Vector3(UnityEngine.Random.Range(290f, 400f), 24, UnityEngine.Random.Range(255f, 310f));
						}
					}
				}
				animal_go.GetComponent<AnimalAI>().BC = this;
				animal_go.GetComponent<AnimalAI>().barn_number = cows[i].barn_number;				
				// Each animal starts with its own random raycast_timer value between 0 and 1.
				animal_go.GetComponent<AnimalAI>().raycast_timer = UnityEngine.Random.Range(0f, 1f);
				animal_gameobjects.Add(cows[i], animal_go);
				if (calf_go != null) {
					calf_go.GetComponent<AnimalAI>().BC = this;
					calf_go.GetComponent<AnimalAI>().barn_number = cows[i].barn_number;
					calf_go.GetComponent<AnimalAI>().raycast_timer = UnityEngine.Random.Range(0f, 1f);
					animal_child_gameobjects.Add(cows[i], calf_go);
				}
			}
		}
	}
	/// <summary>
	/// Does nothing for an animal that is not in cows; otherwise it destroys both the adult and
	/// calf objects before dropping the entry.
	/// </summary>
	public void RemoveAnimal(Animal animal) {
		if (cows.Contains(animal)) {
            if (animal_gameobjects.Keys.Contains(animal)) {
            	Destroy(animal_gameobjects[animal]);
            	animal_gameobjects.Remove(animal);
            }
            if (animal_child_gameobjects.Keys.Contains(animal)) {
            	Destroy(animal_child_gameobjects[animal]);
            	animal_child_gameobjects.Remove(animal);
            }
            cows.Remove(animal);
		}
	}
	/// <summary>
	/// Duplicates are ignored. PopulatePrefabs then spawns the object for the new animal.
	/// </summary>
	public void AddAnimal(Animal animal) {
		if (cows.Contains(animal) == false) {
			cows.Add(animal);
			PopulatePrefabs();
		}
	}
	public void BirthCalf(Animal animal) {
		animal.pregnancy = 0f;
		// A new 4-character upper-case id taken from a GUID; since its length is over 1, Update
		// starts advancing child_age.
		animal.child_id = System.Guid.NewGuid().ToString("N").Substring(0, 4).ToUpper();		
		animal.child_age = 0f;
		// A heifer becomes a cow on her first birth.
		animal.animal_sex = Animal.AnimalSex.cow;
		// Ensures the mother has an object, which the next lines index. It creates no calf,
		// because child_age is still 0.
		PopulatePrefabs();
		if (!animal_child_gameobjects.Keys.Contains(animal)) {
			GameObject calf = Instantiate(animal.animal_type == Animal.AnimalType.beef_cow_angus ? BeefCalfAngusPrefab : BeefCalfHerefordPrefab);
			calf.transform.position = animal_gameobjects[animal].transform.position;
			calf.GetComponent<AnimalAI>().BC = this;
			calf.GetComponent<AnimalAI>().barn_number = animal.barn_number;
			animal_child_gameobjects.Add(animal, calf);
		}
	}
	/// <summary>
	/// Turns the nursing calf into an adult animal, a steer or heifer with equal odds, in the
	/// mother's barn.
	/// </summary>
	public void WeanCalf(Animal animal) {
		Animal calf = new Animal();
		calf.animal_id = animal.child_id;
		int newsex = UnityEngine.Random.Range(0, 2);
		if (newsex == 0) {
		calf.animal_sex = Animal.AnimalSex.steer;
		} else
		calf.animal_sex = Animal.AnimalSex.heifer;
		calf.animal_type = animal.animal_type;
		calf.production = 550;
		calf.hunger = 0;
		calf.barn_number = animal.barn_number;
		// The new animal starts at the weaning threshold age.
		calf.age = 57600;		

		animal.child_id = string.Empty;
		animal.child_age = 0f;

		// AddAnimal spawns the adult prefab for the weaned animal, after which the mother's calf
		// object is destroyed.
		AddAnimal(calf);
		if (animal_child_gameobjects.Keys.Contains(animal)) {
            Destroy(animal_child_gameobjects[animal]);
            animal_child_gameobjects.Remove(animal);
        }
		PopulatePrefabs();
	}

	/// <summary>
	/// Waits for the end of the frame, then clears the load flags and TC.
	/// </summary>
	IEnumerator ResetButtons() {
		yield return new WaitForEndOfFrame();
		show_load_trigger0 = false;
		show_load_trigger1 = false;
		show_load_trigger2 = false;
		TC = null;
	}
}
