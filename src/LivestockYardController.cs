using System.Collections.Generic;
using UnityEngine;

public class LivestockYardController : MonoBehaviour {
	public LevelController LC;
	// the dealer's stock, one of each kind; a bought animal is a copy
	public List<Animal> lyc_animals = new List<Animal>();
	// base prices at multiplier 1: beef cattle and hogs by the pound of live weight, dairy cows by the head
	public float beef_price = 1.5f;
	public float pig_price = 0.7f;
	public float dairy_price = 1500f;
	public float buying_markup = 1.1f;
	// market history for the market panel, [0] is the newest point
	public float[] beef_multiplier = GrainElevator.NewHistory();
	public float[] pig_multiplier = GrainElevator.NewHistory();
	// selling lowers these, they recover with every market update
	public float beef_qty_multiplier = 1f;
	public float pig_qty_multiplier = 1f;
	public float beef_qty_drop = 0.01f;		// per head sold
	public float pig_qty_drop = 0.001f;		// per head sold
	public float qty_recovery = 0.02f;
	// price trends: x is the change per market update, y the market updates left in the trend
	public Vector2 beef_dir;
	public Vector2 pig_dir;
	public float update_timer;
	public float update_time = 300f;

	void Start () {
		LC = GameObject.FindGameObjectWithTag("LevelController").GetComponent<LevelController>();
		// ages in game seconds, 86400 a year
		AddStock("LYC01", Animal.AnimalType.beef_cow_angus, Animal.AnimalSex.steer, 800f, 86400f);
		AddStock("LYC02", Animal.AnimalType.beef_cow_angus, Animal.AnimalSex.heifer, 800f, 86400f);
		AddStock("LYC03", Animal.AnimalType.beef_cow_angus, Animal.AnimalSex.cow, 1200f, 259200f);
		AddStock("LYC04", Animal.AnimalType.beef_cow_angus, Animal.AnimalSex.bull, 1600f, 259200f);
		AddStock("LYC05", Animal.AnimalType.beef_cow_hereford, Animal.AnimalSex.steer, 800f, 86400f);
		AddStock("LYC06", Animal.AnimalType.beef_cow_hereford, Animal.AnimalSex.heifer, 800f, 86400f);
		AddStock("LYC07", Animal.AnimalType.beef_cow_hereford, Animal.AnimalSex.cow, 1200f, 259200f);
		AddStock("LYC08", Animal.AnimalType.beef_cow_hereford, Animal.AnimalSex.bull, 1600f, 259200f);
		AddStock("LYC09", Animal.AnimalType.dairy_cow, Animal.AnimalSex.cow, 100f, 172800f);
		AddStock("LYC10", Animal.AnimalType.pig, Animal.AnimalSex.steer, 50f, 14400f);
	}

	void Update () {
		update_timer += Time.deltaTime * LC.daySpeed;
		while (update_timer >= update_time) {
			update_timer -= update_time;
			GrainElevator.UpdateMultiplier(beef_multiplier, ref beef_dir);
			GrainElevator.UpdateMultiplier(pig_multiplier, ref pig_dir);
			beef_qty_multiplier = Mathf.MoveTowards(beef_qty_multiplier, 1f, qty_recovery);
			pig_qty_multiplier = Mathf.MoveTowards(pig_qty_multiplier, 1f, qty_recovery);
		}
	}

	void AddStock(string id, Animal.AnimalType type, Animal.AnimalSex sex, float production, float age) {
		Animal animal = new Animal();
		animal.animal_id = id;
		animal.animal_type = type;
		animal.animal_sex = sex;
		animal.production = production;
		animal.age = age;
		lyc_animals.Add(animal);
	}

	public float GetAnimalPrice(Animal animal, bool buying) {
		float price;
		if (animal.animal_type == Animal.AnimalType.dairy_cow) {
			price = dairy_price * beef_multiplier[0] * beef_qty_multiplier;
		} else if (animal.animal_type == Animal.AnimalType.beef_cow_angus || animal.animal_type == Animal.AnimalType.beef_cow_hereford) {
			price = beef_price * animal.production * beef_multiplier[0] * beef_qty_multiplier;
		} else {
			price = pig_price * animal.production * pig_multiplier[0] * pig_qty_multiplier;
		}
		if (buying) {
			return price * buying_markup;
		}
		// a sick animal sells for less
		return price * animal.health / 100f;
	}

	public bool BuyAnimal(Animal animal) {
		return LC.SubtractMoney(GetAnimalPrice(animal, true));
	}

	public void SellAnimal(Animal animal) {
		LC.AddMoney(GetAnimalPrice(animal, false));
		if (animal.animal_type == Animal.AnimalType.beef_cow_angus || animal.animal_type == Animal.AnimalType.beef_cow_hereford || animal.animal_type == Animal.AnimalType.dairy_cow) {
			beef_qty_multiplier = Mathf.Clamp(beef_qty_multiplier - beef_qty_drop, 0.5f, 1f);
		} else {
			pig_qty_multiplier = Mathf.Clamp(pig_qty_multiplier - pig_qty_drop, 0.5f, 1f);
		}
	}
}
