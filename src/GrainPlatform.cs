using UnityEngine;

public class GrainPlatform : MonoBehaviour {
	public LevelController LC;
	public int storage_corn;
	public int storage_soybeans;
	public int storage_wheat;
	public int storage_barley;
	public float moisture_corn;
	public float moisture_soybeans;
	public float moisture_wheat;
	public float moisture_barley;
	GrainTriggers fill_trailer;		// the empty trailer at the platform that the Fill buttons load
	float button_timer;

	void Start () {
		LC = GameObject.FindGameObjectWithTag("LevelController").GetComponent<LevelController>();
	}

	void Update () {
		// the Fill buttons stay while the trailer keeps reporting itself from the platform's auger trigger
		if (button_timer > 0f) {
			button_timer -= Time.deltaTime;
			if (button_timer <= 0f) {
				fill_trailer = null;
				ShowButtons(false, false, false, false, false);
			}
		}
		LC.IC.MarketGrainPlatformStorage.text = "Corn: " + storage_corn.ToString("N0") + "\nSoybeans: " + storage_soybeans.ToString("N0")
			+ "\nWheat: " + storage_wheat.ToString("N0") + "\nBarley: " + storage_barley.ToString("N0");
		LC.IC.MarketGrainPlatformMoisture.text = moisture_corn.ToString("0.0") + "%\n" + moisture_soybeans.ToString("0.0") + "%\n"
			+ moisture_wheat.ToString("0.0") + "%\n" + moisture_barley.ToString("0.0") + "%";
	}

	public void UpdateButtons(GrainTriggers GT) {
		fill_trailer = GT;
		button_timer = 0.5f;
		ShowButtons(storage_corn > 0, storage_wheat > 0, storage_soybeans > 0, storage_barley > 0, storage_corn > 0 || storage_soybeans > 0);
	}

	void ShowButtons(bool corn, bool wheat, bool soybeans, bool barley, bool feed) {
		LC.IC.buttonFillCorn.SetActive(corn);
		LC.IC.buttonFillWheat.SetActive(wheat);
		LC.IC.buttonFillSoybeans.SetActive(soybeans);
		LC.IC.buttonFillBarley.SetActive(barley);
		LC.IC.buttonFillFeed.SetActive(feed);
	}

	// giving the empty trailer a crop type makes the platform's auger trigger load that crop into it (feed is made from corn and soybeans)
	void Fill(FieldController.CropType crop, bool in_stock) {
		if (fill_trailer != null && in_stock) {
			fill_trailer.IC.crop_type = crop;
		}
	}

	public void FillCorn() {
		Fill(FieldController.CropType.corn, storage_corn > 0);
	}

	public void FillWheat() {
		Fill(FieldController.CropType.wheat, storage_wheat > 0);
	}

	public void FillSoybeans() {
		Fill(FieldController.CropType.soybeans, storage_soybeans > 0);
	}

	public void FillBarley() {
		Fill(FieldController.CropType.barley, storage_barley > 0);
	}

	public void FillFeed() {
		Fill(FieldController.CropType.feed, storage_corn > 0 || storage_soybeans > 0);
	}
}
