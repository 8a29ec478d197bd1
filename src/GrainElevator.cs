using UnityEngine;

public class GrainElevator : MonoBehaviour {
	public LevelController LC;
	// base prices per unit at multiplier 1 (milk: $2.00 a gallon of 57.14 units, as the livestock tab counts it)
	public float corn_price = 0.06f;
	public float soybeans_price = 0.14f;
	public float wheat_price = 0.11f;
	public float barley_price = 0.10f;
	public float feed_price = 0.15f;
	public float milk_price = 2f / 57.14f;
	// market history for the market panel, [0] is the newest point
	public float[] corn_multiplier = NewHistory();
	public float[] soybeans_multiplier = NewHistory();
	public float[] wheat_multiplier = NewHistory();
	public float[] barley_multiplier = NewHistory();
	public float[] feed_multiplier = NewHistory();
	public float[] milk_multiplier = NewHistory();
	// selling lowers these, they recover with every market update
	public float corn_qty_multiplier = 1f;
	public float soybeans_qty_multiplier = 1f;
	public float wheat_qty_multiplier = 1f;
	public float barley_qty_multiplier = 1f;
	public float feed_qty_multiplier = 1f;
	public float milk_qty_multiplier = 1f;
	public float qty_drop = 0.0000005f;		// qty multiplier lost per unit sold
	public float qty_recovery = 0.02f;		// qty multiplier regained per market update
	// price trends: x is the change per market update, y the market updates left in the trend
	public Vector2 corn_dir;
	public Vector2 sb_dir;
	public Vector2 w_dir;
	public Vector2 b_dir;
	public Vector2 f_dir;
	public Vector2 milk_dir;
	public float update_timer;
	public float update_time = 300f;		// game seconds between market updates: the 73 points span 3 months

	void Start () {
		LC = GameObject.FindGameObjectWithTag("LevelController").GetComponent<LevelController>();
	}

	void Update () {
		update_timer += Time.deltaTime * LC.daySpeed;
		while (update_timer >= update_time) {
			update_timer -= update_time;
			UpdateMultiplier(corn_multiplier, ref corn_dir);
			UpdateMultiplier(soybeans_multiplier, ref sb_dir);
			UpdateMultiplier(wheat_multiplier, ref w_dir);
			UpdateMultiplier(barley_multiplier, ref b_dir);
			UpdateMultiplier(feed_multiplier, ref f_dir);
			UpdateMultiplier(milk_multiplier, ref milk_dir);
			corn_qty_multiplier = Mathf.MoveTowards(corn_qty_multiplier, 1f, qty_recovery);
			soybeans_qty_multiplier = Mathf.MoveTowards(soybeans_qty_multiplier, 1f, qty_recovery);
			wheat_qty_multiplier = Mathf.MoveTowards(wheat_qty_multiplier, 1f, qty_recovery);
			barley_qty_multiplier = Mathf.MoveTowards(barley_qty_multiplier, 1f, qty_recovery);
			feed_qty_multiplier = Mathf.MoveTowards(feed_qty_multiplier, 1f, qty_recovery);
			milk_qty_multiplier = Mathf.MoveTowards(milk_qty_multiplier, 1f, qty_recovery);
		}
	}

	public static float[] NewHistory() {
		float[] history = new float[73];
		for (int i = 0; i < history.Length; i++) {
			history[i] = 1f;
		}
		return history;
	}

	// shift the history back one point and move the newest point along its trend; a new trend leans back towards 1
	public static void UpdateMultiplier(float[] multiplier, ref Vector2 dir) {
		if (dir.y <= 0f) {
			dir = new Vector2(Random.Range(-0.01f, 0.01f) + (1f - multiplier[0]) * 0.05f, Random.Range(6f, 24f));
		}
		for (int i = multiplier.Length - 1; i > 0; i--) {
			multiplier[i] = multiplier[i - 1];
		}
		multiplier[0] = Mathf.Clamp(multiplier[0] + dir.x + Random.Range(-0.005f, 0.005f), 0.5f, 1.5f);
		if (multiplier[0] <= 0.5f || multiplier[0] >= 1.5f) {
			dir.x = -dir.x;
		}
		dir.y -= 1f;
	}

	public void SellGrain(FieldController.CropType crop, float moisture, int amount) {
		// wet grain is docked 2% for every point of moisture above 15%
		float moisture_factor = Mathf.Clamp(1f - (moisture - 15f) * 0.02f, 0.5f, 1f);
		float price = 0f;
		if (crop == FieldController.CropType.corn) {
			price = corn_price * corn_multiplier[0] * corn_qty_multiplier;
			corn_qty_multiplier = Mathf.Clamp(corn_qty_multiplier - amount * qty_drop, 0.5f, 1f);
		} else if (crop == FieldController.CropType.soybeans) {
			price = soybeans_price * soybeans_multiplier[0] * soybeans_qty_multiplier;
			soybeans_qty_multiplier = Mathf.Clamp(soybeans_qty_multiplier - amount * qty_drop, 0.5f, 1f);
		} else if (crop == FieldController.CropType.wheat) {
			price = wheat_price * wheat_multiplier[0] * wheat_qty_multiplier;
			wheat_qty_multiplier = Mathf.Clamp(wheat_qty_multiplier - amount * qty_drop, 0.5f, 1f);
		} else if (crop == FieldController.CropType.barley) {
			price = barley_price * barley_multiplier[0] * barley_qty_multiplier;
			barley_qty_multiplier = Mathf.Clamp(barley_qty_multiplier - amount * qty_drop, 0.5f, 1f);
		} else if (crop == FieldController.CropType.feed) {
			price = feed_price * feed_multiplier[0] * feed_qty_multiplier;
			feed_qty_multiplier = Mathf.Clamp(feed_qty_multiplier - amount * qty_drop, 0.5f, 1f);
		}
		LC.AddMoney(price * moisture_factor * amount);
	}

	public void SellMilk(int amount) {
		LC.AddMoney(milk_price * milk_multiplier[0] * milk_qty_multiplier * amount);
		milk_qty_multiplier = Mathf.Clamp(milk_qty_multiplier - amount * qty_drop, 0.5f, 1f);
	}

	// charges the player for feed and returns what was charged
	public float PurchaseFeed(int amount) {
		float cost = feed_price * feed_multiplier[0] * feed_qty_multiplier * amount;
		if (LC.SubtractMoney(cost)) {
			return cost;
		}
		return 0f;
	}
}
