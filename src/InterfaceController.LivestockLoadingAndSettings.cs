/*
 * Lets the player move livestock between a connected trailer and the pens, barns or dealer, and
 * applies the game's speed, control and graphics settings. The shared fields loading_animals,
 * loading_menu_animals_area_selection and loading_menu_animals_sort choose which list is shown, in
 * what order, and which way animals move. LoadingUnloadingAnimalButtonPanel sets the direction and
 * rebuilds the rows; each row's button passes its animal id to LoadUnloadAnimalButtonMenu, which
 * moves the animal and rebuilds the rows again. The Setup methods store a level and sync the
 * toggles, the Set methods apply it, and LoadGameSettings reapplies the stored graphics and
 * resolution levels.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

public partial class InterfaceController : MonoBehaviour
{

	/// <summary>
	/// Rebuilds the scrolling animal list from scratch and updates the money and capacity labels.
	/// When loading, the rows come from the area chosen by loading_menu_animals_area_selection (0–1
	/// hogs by barn, 2 dairy_cows, 3–4 feedlot_cows by barn, 5–7 cows by barn, 99 the lyc_animals
	/// list); when unloading, they come from the trailer.
	/// </summary>
	public void GenerateMenuAnimalRowsLoadUnload()
	{
		// Area 99 switches the list into buy/sell mode, which shows the player's money and prices
		// instead of plain Load/Unload.
		bool dealer = loading_menu_animals_area_selection == 99;
		var price = 0;

		// Old rows are destroyed and the list cleared first, so repeated calls never stack
		// duplicate rows.
		for(int i = 0; i < menu_animals_rows.Count; i++)
		{
			Destroy (menu_animals_rows[i]);
		}
		menu_animals_rows.Clear ();

		if(dealer)
		{
			LivestockMoneyText.gameObject.SetActive (true);
			LivestockMoneyText.text = "$" + Mathf.RoundToInt (LC.PlayerMoney).ToString ("N0");
		}
		else
		{
			LivestockMoneyText.gameObject.SetActive (false);
		}

		List<Animal> sorted = new List<Animal> ();
		// Sort 0 orders by age, oldest first; 1 by health, lowest first; 2 by production, highest
		// first. Any other sort value leaves sorted empty and no rows are built.
		if(loading_menu_animals_sort == 0)
		{
			if(loading_animals)	//picking animals from the pens
			{
				if(loading_menu_animals_area_selection <= 1)
				{
					// Only the first 100 hogs are listed, because a hog barn can hold far more
					// animals than the other areas.
					sorted = (from o in LC.HBC.hogs.FindAll(x => x.barn_number == loading_menu_animals_area_selection) orderby o.age descending select o).Take (100).ToList ();
				}
				else if(loading_menu_animals_area_selection == 2)
				{
					sorted = (from o in LC.DFC.dairy_cows orderby o.age descending select o).ToList ();
				}
				else if(loading_menu_animals_area_selection == 3 || loading_menu_animals_area_selection == 4)
				{
					sorted = (from o in LC.FLC.feedlot_cows.FindAll(x => x.barn_number == (loading_menu_animals_area_selection - 3)) orderby o.age descending select o).ToList ();
				}
				else if(loading_menu_animals_area_selection == 5 || loading_menu_animals_area_selection == 6 || loading_menu_animals_area_selection == 7)
				{
					sorted = (from o in LC.BC.cows.FindAll(x => x.barn_number == (loading_menu_animals_area_selection - 5)) orderby o.age descending select o).ToList ();
				}
				else if(loading_menu_animals_area_selection == 99)
				{
					// The dealer list is assigned as it stands, not ordered, so every sort mode
					// shows it in the same order.
					sorted = LC.LYC.lyc_animals;
				}
			}
			else		//putting animals to the trailer
			{
				// Unloading lists the trailer's animals whatever area is selected, since the
				// trailer is the source.
				sorted = (from o in LC.current_vehicle.connected_implement.GetComponent<TrailerController> ().animals orderby o.age descending select o).ToList ();
			}
		}
		else if(loading_menu_animals_sort == 1)
		{
			if(loading_animals)
			{
				if(loading_menu_animals_area_selection <= 1)
				{
					sorted = (from o in LC.HBC.hogs.FindAll(x => x.barn_number == loading_menu_animals_area_selection) orderby o.health select o).Take (100).ToList ();
				}
				else if(loading_menu_animals_area_selection == 2)
				{
					sorted = (from o in LC.DFC.dairy_cows orderby o.health select o).ToList ();
				}
				else if(loading_menu_animals_area_selection == 3 || loading_menu_animals_area_selection == 4)
				{
					sorted = (from o in LC.FLC.feedlot_cows.FindAll(x => x.barn_number == (loading_menu_animals_area_selection - 3)) orderby o.health select o).ToList ();
				}
				else if(loading_menu_animals_area_selection == 5 || loading_menu_animals_area_selection == 6 || loading_menu_animals_area_selection == 7)
				{
					sorted = (from o in LC.BC.cows.FindAll(x => x.barn_number == (loading_menu_animals_area_selection - 5)) orderby o.health select o).ToList ();
				}
				else if(loading_menu_animals_area_selection == 99)
				{
					sorted = LC.LYC.lyc_animals;
				}
			}
			else
			{
				sorted = (from o in LC.current_vehicle.connected_implement.GetComponent<TrailerController> ().animals orderby o.health select o).ToList ();
			}
		}
		else if(loading_menu_animals_sort == 2)
		{
			if(loading_animals)
			{
				if(loading_menu_animals_area_selection <= 1)
				{
					sorted = (from o in LC.HBC.hogs.FindAll(x => x.barn_number == loading_menu_animals_area_selection) orderby o.production descending select o).Take (100).ToList ();
				}
				else if(loading_menu_animals_area_selection == 2)
				{
					sorted = (from o in LC.DFC.dairy_cows orderby o.production descending select o).ToList ();
				}
				else if(loading_menu_animals_area_selection == 3 || loading_menu_animals_area_selection == 4)
				{
					sorted = (from o in LC.FLC.feedlot_cows.FindAll(x => x.barn_number == (loading_menu_animals_area_selection - 3)) orderby o.production descending select o).ToList ();
				}
				else if(loading_menu_animals_area_selection == 5 || loading_menu_animals_area_selection == 6 || loading_menu_animals_area_selection == 7)
				{
					sorted = (from o in LC.BC.cows.FindAll(x => x.barn_number == (loading_menu_animals_area_selection - 5)) orderby o.production descending select o).ToList ();
				}
				else if(loading_menu_animals_area_selection == 99)
				{
					sorted = LC.LYC.lyc_animals;
				}
			}
			else
			{
				sorted = (from o in LC.current_vehicle.connected_implement.GetComponent<TrailerController> ().animals orderby o.production descending select o).ToList ();
			}
		}

		//animal count for capacity limit

		if(!loading_animals)
		{
			// When unloading, the label shows how full the destination is, using the per-barn
			// limits that LoadUnloadAnimalButtonMenu enforces: 1000 hogs, 200 dairy, 20 feedlot,
			// 100 cows.
			if(loading_menu_animals_area_selection <= 1)
			{
				loading_menu_animal_capacity.text = LC.HBC.hogs.Count(x => x.barn_number == loading_menu_animals_area_selection) + "/1000";
			}
			else if(loading_menu_animals_area_selection == 2)
			{
				loading_menu_animal_capacity.text = LC.DFC.dairy_cows.Count () + "/200";
			}
			else if(loading_menu_animals_area_selection == 3 || loading_menu_animals_area_selection == 4)
			{
				loading_menu_animal_capacity.text = LC.FLC.feedlot_cows.Count(x => x.barn_number == (loading_menu_animals_area_selection - 3)) + "/20";
			}
			else if(loading_menu_animals_area_selection == 5 || loading_menu_animals_area_selection == 6 || loading_menu_animals_area_selection == 7)
			{
				loading_menu_animal_capacity.text = LC.BC.cows.Count(x => x.barn_number == (loading_menu_animals_area_selection - 5)) + "/100";
			}
			// When selling to the dealer there is no pen to fill, so the trailer's load is shown
			// instead, overwriting nothing because area 99 matches none of the branches above.
			if(dealer)
			{
				loading_menu_animal_capacity.text = LC.current_vehicle.connected_implement.GetComponent<TrailerController> ().animals.Count + "/" + LC.current_vehicle.connected_implement.max_animals;
			}
		}
		else
		{
			// When loading, the trailer is the destination; its first animal decides the kind of
			// load, since a trailer holds only pigs or only cattle.
			if(LC.current_vehicle.connected_implement.GetComponent<TrailerController> ().animals.Count > 0)
			{
				// A pig load allows three times max_animals; for example max_animals 10 gives
				// "n/30" for pigs and "n/10" for cattle or an empty trailer.
				if(LC.current_vehicle.connected_implement.GetComponent<TrailerController> ().animals [0].animal_type == Animal.AnimalType.pig)
				{
					loading_menu_animal_capacity.text = LC.current_vehicle.connected_implement.GetComponent<TrailerController> ().animals.Count + "/" + (LC.current_vehicle.connected_implement.max_animals * 3);
				}
				else
				{
					loading_menu_animal_capacity.text = LC.current_vehicle.connected_implement.GetComponent<TrailerController> ().animals.Count + "/" + LC.current_vehicle.connected_implement.max_animals;
				}
			}
			else
			{
				loading_menu_animal_capacity.text = LC.current_vehicle.connected_implement.GetComponent<TrailerController> ().animals.Count + "/" + LC.current_vehicle.connected_implement.max_animals;
			}
		}

		// No animals means no rows; the labels above are still refreshed.
		if(sorted.Count == 0)
		{
			return;
		}

		// Each pass fills the shared row template's texts and icons for one animal, then clones
		// the template into the container.
		for(int i = 0; i < sorted.Count; i++)
		{
			if(!dealer)
			{
				loading_menu_animal_row_header_text.text = "ID: " + sorted [i].animal_id;
			}
			else
			{
				if(loading_animals)
				{
					// Animals offered for sale by the dealer show no ID, only the tags added
					// below.
					loading_menu_animal_row_header_text.text = string.Empty;
				}
				else
				{
					loading_menu_animal_row_header_text.text = "ID: " + sorted [i].animal_id;
				}
			}

			if(sorted [i].animal_type == Animal.AnimalType.beef_cow_angus || sorted [i].animal_type == Animal.AnimalType.beef_cow_hereford)
			{
				if(sorted [i].animal_type == Animal.AnimalType.beef_cow_angus)
				{
					loading_menu_animal_pic_icon.sprite = angus_sprite;
				}
				else
				{
					loading_menu_animal_pic_icon.sprite = hereford_sprite;
				}
				loading_menu_animal_value_icon.sprite = weight_sprite;
				if(sorted [i].animal_sex == Animal.AnimalSex.bull)
				{
					loading_menu_animal_row_header_text.text += " [Bull]";
				}
				else if(sorted [i].animal_sex == Animal.AnimalSex.cow)
				{
					loading_menu_animal_row_header_text.text += " [Cow]";
					if(sorted [i].pregnancy > 0.01f)
					{
						// Age-like values are turned into months as value × 12 / 86400, so 86400
						// counts as one year; a pregnancy of 43200 shows "[Pregnant (6/9 Mo.)]".
						loading_menu_animal_row_header_text.text += " [Pregnant (" + Mathf.FloorToInt (sorted [i].pregnancy * 12f / 86400f).ToString ("0") + "/9 Mo.)]";
					}
					if(sorted [i].child_age > 0.01f)
					{
						loading_menu_animal_row_header_text.text += " [Calf (" + Mathf.FloorToInt (sorted [i].child_age * 12f / 86400f).ToString ("0") + " Mo.)]";
					}
					// The barn tag appears only when taking animals from the player's own barns,
					// where several barns share one list; barn_number is zero-based, so barn 0
					// shows as "Barn1".
					if(loading_animals && !dealer)
					{
						loading_menu_animal_row_header_text.text += " [Barn" + (sorted [i].barn_number + 1) + "]";
					}
				}
				else if(sorted [i].animal_sex == Animal.AnimalSex.heifer)
				{
					loading_menu_animal_row_header_text.text += " [Heifer]";
					if(sorted [i].pregnancy > 0.01f)
					{
						loading_menu_animal_row_header_text.text += " [Pregnant (" + Mathf.FloorToInt (sorted [i].pregnancy * 12f / 86400f).ToString ("0") + "/9 Mo.)]";
					}
					if(sorted [i].child_age > 0.01f)
					{
						loading_menu_animal_row_header_text.text += " [Calf (" + Mathf.FloorToInt (sorted [i].child_age * 12f / 86400f).ToString ("0") + " Mo.)]";
					}
					if(loading_animals && !dealer)
					{
						loading_menu_animal_row_header_text.text += " [Barn" + (sorted [i].barn_number + 1) + "]";
					}
				}
				else if(sorted [i].animal_sex == Animal.AnimalSex.steer)
				{
					loading_menu_animal_row_header_text.text += " [Steer]";
					if(loading_animals && !dealer)
					{
						loading_menu_animal_row_header_text.text += " [Barn" + (sorted [i].barn_number + 1) + "]";
					}
				}
			}
			else if(sorted [i].animal_type == Animal.AnimalType.dairy_cow)
			{
				loading_menu_animal_pic_icon.sprite = dairy_cow_sprite;
				loading_menu_animal_value_icon.sprite = milk_sprite;
			}
			else if(sorted [i].animal_type == Animal.AnimalType.pig)
			{
				loading_menu_animal_pic_icon.sprite = pig_sprite;
				if(loading_animals && !dealer)
				{
					loading_menu_animal_row_header_text.text += " [Barn" + (sorted [i].barn_number + 1) + "]";
				}
				loading_menu_animal_value_icon.sprite = weight_sprite;
			}

			// The price is worked out for every row but only shown in dealer mode; the int cast
			// drops any cents.
			price = (int)LC.LYC.GetAnimalPrice (sorted [i], loading_animals);

			// Age is split into whole years and the months left over; an age of 129600 gives years
			// 1 and months floor(18) − 12 = 6, shown as "1 Y 6 M".
			int years = Mathf.FloorToInt (sorted [i].age / 86400);
			int months = Mathf.FloorToInt (sorted [i].age * 12 / 86400) - (years * 12);

			loading_menu_animal_row_age_text.text = string.Empty;
			if(years > 0)
			{
				loading_menu_animal_row_age_text.text = years + " Y";
			}
			if(months > 0)
			{
				loading_menu_animal_row_age_text.text += " " + months + " M";
			}
			// Dairy cows' production is shown as a percentage, the other animals' as pounds.
			loading_menu_animal_row_health_text.text = sorted [i].health.ToString ("0") + "%";
			if(sorted[i].animal_type != Animal.AnimalType.dairy_cow)
			{
				loading_menu_animal_row_value_text.text = sorted [i].production.ToString ("0") + " lb";
			}
			else
			{
				loading_menu_animal_row_value_text.text = sorted [i].production.ToString ("0") + "%";
			}
			// Health under 80 is drawn in red to flag weaker animals.
			if(sorted [i].health < 80f)
			{
				loading_menu_animal_row_health_text.color = Color.red;
			}
			else
			{
				loading_menu_animal_row_health_text.color = Color.black;
			}

			if(!dealer)
			{
				loading_menu_animal_loadbutton.GetComponentInChildren<Text> ().text = loading_animals ? "Load" : "Unload";
			}
			else
			{
				// The Buy label carries a "$" sign, while the Sell label shows the number alone.
				loading_menu_animal_loadbutton.GetComponentInChildren<Text> ().text = loading_animals ? "Buy: $" + price.ToString ("N0") : "Sell: " + price.ToString ("N0");
			}
			// The id is copied into a local declared inside the loop so each button's lambda keeps
			// its own animal's id rather than one shared loop variable.
			string anim_id = sorted [i].animal_id;
			// The clone takes the template's current texts and icons; the template itself stays in
			// place to be reused for the next row.
			GameObject row = GameObject.Instantiate (loading_menu_animal_row);
			row.GetComponentInChildren<Button> ().onClick.AddListener (() => LoadUnloadAnimalButtonMenu (anim_id));
			row.transform.SetParent (loading_menu_animal_row_container.transform, false);
			row.SetActive (true);
			menu_animals_rows.Add (row);
		}
	}

	/// <summary>
	/// Called from the panel buttons: true takes animals out of pens or buys from the dealer into
	/// the trailer, false unloads or sells.
	/// </summary>
	public void LoadingUnloadingAnimalButtonPanel(bool loading)
	{
		loading_animals = loading;
		GenerateMenuAnimalRowsLoadUnload ();
	}

	/// <summary>
	/// Flips the panel's active state, so the same call both opens and closes it.
	/// </summary>
	public void CloseLoadingAnimalPanel()
	{
		LivestockLoadPanel.SetActive (!LivestockLoadPanel.activeSelf);
	}

	/// <summary>
	/// Moves one animal, found by id, in the direction set by loading_animals, then rebuilds the
	/// list. Each branch checks the trailer's kind of load, the target's capacity and the animal's
	/// type before anything changes, and quietly does nothing when a check fails.
	/// </summary>
	public void LoadUnloadAnimalButtonMenu(string id)
	{
		Animal animal;
		int trailer_load = 0;	//0 empty, 1 pigs, 2 cattle

		// The trailer's load kind comes from its first animal; mixing pigs and cattle is blocked
		// by the area conditions below.
		if(LC.current_vehicle.connected_implement.GetComponent<TrailerController> ().animals.Count > 0)
		{
			if(LC.current_vehicle.connected_implement.GetComponent<TrailerController> ().animals [0].animal_type == Animal.AnimalType.pig)
			{
				trailer_load = 1;
			}
			else
			{
				trailer_load = 2;
			}
		}

		// A full trailer stops loading; for example, with max_animals 10, a pig trailer is full at
		// 30 and a cattle trailer at 10. An empty trailer (trailer_load 0) never hits this check.
		if(loading_animals)
		{
			if
				(trailer_load == 1 && LC.current_vehicle.connected_implement.GetComponent<TrailerController> ().animals.Count == (LC.current_vehicle.connected_implement.max_animals * 3)
				|| trailer_load == 2 && LC.current_vehicle.connected_implement.GetComponent<TrailerController> ().animals.Count == LC.current_vehicle.connected_implement.max_animals)
			{
				return;
			}
		}

		// A cattle trailer cannot use the hog areas, and the areas below reject a pig trailer,
		// which keeps every load to a single kind.
		if(loading_menu_animals_area_selection <= 1 && trailer_load != 2)	//hog pen
		{
			if(loading_animals)
			{
				// Matching uses Contains, so the first animal whose id includes the given id as a
				// substring is the one moved.
				animal = LC.HBC.hogs.Find(x => x.animal_id.Contains(id));
				if(animal != null && animal.barn_number == loading_menu_animals_area_selection)
				{
					LC.current_vehicle.connected_implement.GetComponent<TrailerController> ().animals.Add (animal);
					LC.HBC.hogs.Remove (animal);
				}
			}
			else
			{
				animal = LC.current_vehicle.connected_implement.GetComponent<TrailerController> ().animals.Find(x => x.animal_id.Contains(id));
				// Unloading into a hog barn needs the barn purchased, a pig, and fewer than 1000
				// hogs already in that barn; barn_number is set before the add so the hog lands in
				// the selected barn.
				if(LC.HBC.is_purchased && animal != null && animal.animal_type == Animal.AnimalType.pig && LC.HBC.hogs.Count(x => x.barn_number == loading_menu_animals_area_selection) < 1000)
				{
					animal.barn_number = loading_menu_animals_area_selection;
					LC.HBC.hogs.Add (animal);
					LC.current_vehicle.connected_implement.GetComponent<TrailerController> ().animals.Remove (animal);
				}
			}
		}
		else if(loading_menu_animals_area_selection == 2 && trailer_load != 1)	//dairy barn
		{
			if(loading_animals)
			{
				animal = LC.DFC.dairy_cows.Find(x => x.animal_id.Contains(id));
				if(animal != null)
				{
					LC.current_vehicle.connected_implement.GetComponent<TrailerController> ().animals.Add (animal);
					LC.DFC.RemoveAnimal (animal);
				}
			}
			else
			{
				animal = LC.current_vehicle.connected_implement.GetComponent<TrailerController> ().animals.Find(x => x.animal_id.Contains(id));
				// Dairy unloading checks purchase and type here; any limit on herd size is left to
				// AddAnimal.
				if(LC.DFC.is_purchased && animal != null && animal.animal_type == Animal.AnimalType.dairy_cow)
				{
					LC.DFC.AddAnimal (animal);
					LC.current_vehicle.connected_implement.GetComponent<TrailerController> ().animals.Remove (animal);
				}
			}
		}
		else if((loading_menu_animals_area_selection == 3 || loading_menu_animals_area_selection == 4) && trailer_load != 1)	//feedlot
		{
			if(loading_animals)
			{
				animal = LC.FLC.feedlot_cows.Find(x => x.animal_id.Contains(id));
				if(animal != null && animal.barn_number == loading_menu_animals_area_selection - 3)
				{
					LC.current_vehicle.connected_implement.GetComponent<TrailerController> ().animals.Add (animal);
					LC.FLC.RemoveAnimal (animal);
				}
			}
			else
			{
				animal = LC.current_vehicle.connected_implement.GetComponent<TrailerController> ().animals.Find(x => x.animal_id.Contains(id));
				if(LC.FLC.is_purchased && animal != null)
				{
					if(animal.animal_type == Animal.AnimalType.beef_cow_angus || animal.animal_type == Animal.AnimalType.beef_cow_hereford)
					{
						if(animal.animal_sex != Animal.AnimalSex.bull)
						{
							// Only non-bull beef cattle that are not pregnant and have no calf
							// (both values under 1) enter a feedlot barn, which holds at most 20.
							if(animal.child_age < 1f && animal.pregnancy < 1f)
							{
								if(LC.FLC.feedlot_cows.Count(x => x.barn_number == (loading_menu_animals_area_selection - 3)) < 20)
								{
									animal.barn_number = loading_menu_animals_area_selection - 3;
									LC.FLC.AddAnimal (animal);
									LC.current_vehicle.connected_implement.GetComponent<TrailerController> ().animals.Remove (animal);
								}
							}
						}
					}
				}
			}
		}
		else if((loading_menu_animals_area_selection == 5 || loading_menu_animals_area_selection == 6 || loading_menu_animals_area_selection == 7) && trailer_load != 1)
		{
			if(loading_animals && trailer_load != 1)
			{
				animal = LC.BC.cows.Find(x => x.animal_id.Contains(id));
				if(animal != null && animal.barn_number == loading_menu_animals_area_selection - 5)
				{
					LC.current_vehicle.connected_implement.GetComponent<TrailerController> ().animals.Add (animal);
					LC.BC.RemoveAnimal (animal);
				}
			}
			else
			{
				animal = LC.current_vehicle.connected_implement.GetComponent<TrailerController> ().animals.Find(x => x.animal_id.Contains(id));
				// Unloading into the cow barns needs beef cattle and fewer than 100 in the chosen
				// barn.
				if(animal != null)
				{
					if(animal.animal_type == Animal.AnimalType.beef_cow_angus || animal.animal_type == Animal.AnimalType.beef_cow_hereford)
					{
						if(LC.BC.cows.Count(x => x.barn_number == (loading_menu_animals_area_selection - 5)) < 100)
						{
							// A bull is accepted only when the chosen barn has no bull yet, so
							// each barn keeps at most one.
							if(animal.animal_sex != Animal.AnimalSex.bull
								|| (animal.animal_sex == Animal.AnimalSex.bull && LC.BC.cows.Count(x => x.animal_sex == Animal.AnimalSex.bull && x.barn_number == (loading_menu_animals_area_selection - 5)) == 0))
							{
								animal.barn_number = loading_menu_animals_area_selection - 5;
								LC.BC.AddAnimal (animal);
								LC.current_vehicle.connected_implement.GetComponent<TrailerController> ().animals.Remove (animal);
							}
						}
					}
				}
			}
		}
		else if(loading_menu_animals_area_selection == 99)	//dealer
		{
			if(loading_animals)
			{
				animal = LC.LYC.lyc_animals.Find(x => x.animal_id.Contains(id));
				if(animal != null)
				{
					// A dealer animal may join an empty trailer, or one already holding the same
					// kind (pigs with pigs, cattle with cattle).
					if(trailer_load == 0 || (trailer_load == 1 && animal.animal_type == Animal.AnimalType.pig) || (trailer_load == 2 && animal.animal_type != Animal.AnimalType.pig))
					{
						// The trailer gets a new Animal copied from the dealer's animal only when
						// BuyAnimal returns true; the dealer's listing stays in lyc_animals in
						// this code.
						if(LC.LYC.BuyAnimal (animal))
						{
							Animal clone = new Animal ();
							// The new id is the first four hex digits of a fresh GUID,
							// upper-cased; only sex, type, production, hunger and age are copied
							// over.
							clone.animal_id = System.Guid.NewGuid ().ToString ("N").Substring (0, 4).ToUpper ();
							clone.animal_sex = animal.animal_sex;
							clone.animal_type = animal.animal_type;
							clone.production = animal.production;
							clone.hunger = animal.hunger;
							clone.age = animal.age;
							LC.current_vehicle.connected_implement.GetComponent<TrailerController> ().animals.Add (clone);
						}
					}
				}
			}
			else
			{
				animal = LC.current_vehicle.connected_implement.GetComponent<TrailerController> ().animals.Find(x => x.animal_id.Contains(id));
				if(animal != null)
				{
					// Selling hands the trailer animal to SellAnimal and then removes it from the
					// trailer.
					LC.LYC.SellAnimal (animal);
					LC.current_vehicle.connected_implement.GetComponent<TrailerController> ().animals.Remove (animal);
				}
			}
		}

		// Rebuilding here refreshes the rows, counts and money after any move, including a move
		// that was refused.
		GenerateMenuAnimalRowsLoadUnload ();
	}

	public void CropDusterService(int field)
	{
		LC.HireCropDuster (field);
	}

	/// <summary>
	/// Reapplies the stored quality and resolution levels; the Setup methods only store these
	/// levels and set the toggles.
	/// </summary>
	public void LoadGameSettings()
	{
		SetGraphicsQuality (qualityLevel);
		SetResolution (resolutionLevel);
	}

	public void SetDaySpeed(float value)
	{
		// In multiplayer only the master client may change the world speed settings; other clients
		// return without touching any value.
		if(LC.playing_multiplayer)
		{
			if(!PhotonNetwork.isMasterClient)
			{
				return;
			}
		}
		daySpeed = value;
		LC.daySpeed = value;
		// The slider is written only when it differs, so a call made from code, such as a load,
		// moves the slider to match the applied value.
		if(slider_daySpeed.value != value)
		{
			slider_daySpeed.value = value;
		}
	}

	public void SetCropSpeed(float value)
	{
		if(LC.playing_multiplayer)
		{
			if(!PhotonNetwork.isMasterClient)
			{
				return;
			}
		}
		// The slider value is rounded to a level, so 2.4 becomes level 2 and a speed of 1; levels
		// 1, 2 and 3 map to 0.75, 1 and 1.25.
		int speed_level = Mathf.RoundToInt (value);
		cropSpeed = speed_level;
		// A level outside 1–3 is still stored in cropSpeed but leaves LC.cropSpeed unchanged.
		if(speed_level == 1)
		{
			LC.cropSpeed = 0.75f;
		}
		else if(speed_level == 2)
		{
			LC.cropSpeed = 1f;
		}
		else if(speed_level == 3)
		{
			LC.cropSpeed = 1.25f;
		}
		if(slider_cropSpeed.value != value)
		{
			slider_cropSpeed.value = value;
		}
	}

	public void SetAnimalSpeed(float value)
	{
		if(LC.playing_multiplayer)
		{
			if(!PhotonNetwork.isMasterClient)
			{
				return;
			}
		}
		// Same rounding and mapping as the crop speed, applied to LC.animalSpeed.
		int speed_level = Mathf.RoundToInt (value);
		animalSpeed = speed_level;
		if(speed_level == 1)
		{
			LC.animalSpeed = 0.75f;
		}
		else if(speed_level == 2)
		{
			LC.animalSpeed = 1f;
		}
		else if(speed_level == 3)
		{
			LC.animalSpeed = 1.25f;
		}
		if(slider_animal_Speed.value != value)
		{
			slider_animal_Speed.value = value;
		}
	}

	public void SetTouchSensitivity(float value)
	{
		LC.touchSensitivity = value;
		// A difference under 0.1 leaves the slider alone, so small float drift does not rewrite
		// it.
		if(Mathf.Abs (slider_touchSensitivity.value - value) > 0.1f)
		{
			slider_touchSensitivity.value = value;
		}
	}

	/// <summary>
	/// Turns the whole group off before switching one toggle on, so only the chosen steering toggle
	/// stays selected; other values just store steeringMethod.
	/// </summary>
	public void SetupSteeringToggles(int value)	//1 tilt, 2 finger
	{
		steeringMethod = value;
		if(value == 1)	//tilt
		{
			toggle_SliderSteering.group.SetAllTogglesOff ();
			toggle_tiltSteering.isOn = true;
		}
		else if(value == 2)	//finger
		{
			toggle_SliderSteering.group.SetAllTogglesOff ();
			toggle_SliderSteering.isOn = true;
		}
	}

	public void SetSteeringMethod(int value)
	{
		// The value is already an int, so rounding changes nothing.
		steeringMethod = Mathf.RoundToInt (value);
	}

	public void SetEasyMudToggle(bool value)
	{
		toggle_EasyMud.isOn = value;
		LC.easy_mud = value;
	}

	/// <summary>
	/// Records the level and shows it on the three toggles without applying it; SetGraphicsQuality
	/// does the applying.
	/// </summary>
	public void SetupGraphicsQuality(int value)
	{
		Debug.LogWarning ("Setup Quality Called: " + value);
		qualityLevel = value;
		if(value == 0)
		{
			toggle_lowGFX.group.SetAllTogglesOff ();
			toggle_lowGFX.isOn = true;
			toggle_mediumGFX.isOn = false; toggle_highGFX.isOn = false;
		}
		else if(value == 1)
		{
			toggle_lowGFX.group.SetAllTogglesOff ();
			toggle_mediumGFX.isOn = true;
			toggle_lowGFX.isOn = false; toggle_highGFX.isOn = false;
		}
		else if(value == 2)
		{
			toggle_lowGFX.group.SetAllTogglesOff ();
			toggle_highGFX.isOn = true;
			toggle_lowGFX.isOn = false; toggle_mediumGFX.isOn = false;
		}
	}

	/// <summary>
	/// Applies a quality level to Unity's QualitySettings and to LC's foliage timer settings.
	/// </summary>
	public void SetGraphicsQuality(int value)
	{
		int quality = Mathf.RoundToInt (value);
		qualityLevel = quality;
		// The level is set only when it differs from the current one, so repeated calls at the
		// same level skip the switch.
		if(QualitySettings.GetQualityLevel() != quality)
		{
			QualitySettings.SetQualityLevel (quality);
		}
		// Levels 0 and 1 have their own foliage settings; any other value, 2 or higher, takes the
		// highest settings and sets highest_quality.
		if(value == 0)
		{
			LC.SetFoliageCreatorTimer (0.3f, 100f);
			LC.highest_quality = false;
		}
		else if(value == 1)
		{
			LC.SetFoliageCreatorTimer (0.1f, 175f);
			LC.highest_quality = false;
		}
		else
		{
			LC.SetFoliageCreatorTimer (0.05f, 250f);
			LC.highest_quality = true;
		}
	}

	//Resolution

	public void SetupResolution(int value)
	{
		// Like SetupGraphicsQuality, this stores the level and syncs the three resolution toggles;
		// the level is applied by SetResolution through LoadGameSettings.
		Debug.LogWarning ("Setup Resolution Called: " + value);
		resolutionLevel = value;
		if(value == 0)
		{
			toggle_lowRES.group.SetAllTogglesOff ();
			toggle_lowRES.isOn = true;
			toggle_mediumRES.isOn = false; toggle_highRES.isOn = false;
		}
		else if(value == 1)
		{
			toggle_lowRES.group.SetAllTogglesOff ();
			toggle_mediumRES.isOn = true;
			toggle_lowRES.isOn = false; toggle_highRES.isOn = false;
		}
		else if(value == 2)
		{
			toggle_lowRES.group.SetAllTogglesOff ();
			toggle_highRES.isOn = true;
			toggle_lowRES.isOn = false; toggle_mediumRES.isOn = false;
		}
	}
}
