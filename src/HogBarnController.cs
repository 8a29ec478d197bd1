/*
 * Simulates the hogs in a two-section barn: each frame every hog ages, grows hungrier, eats from
 * its section's feed if enough is left, and gains or loses weight and health based on hunger.
 * Eating adds to a shared manure level that moves the pit surface between two heights. Hogs whose
 * health drops to 1 or below are removed after the loop. The load-trigger flags and trailer
 * reference are cleared at the end of every frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HogBarnController : MonoBehaviour
{
	public LevelController LC;
	public double feed_level_barn0;
	public double feed_level_barn1;
	public double manure_level;
	public float max_feed_level;
	public float feed_rate;
	public float weight_gain_rate;
	public float health_rate;
	public float manure_rate;
	public float minimum_weight;
	public float maximum_weight;
	public float manure_y_min;
	public float manure_y_max;
	public Transform manure_pit_texture;
	public bool show_load_trigger0;
	public bool show_load_trigger1;
	public TrailerController TC;
	/// <summary>
	/// Each hog's barn_number picks the feed store it eats from; hogs with any other number never
	/// eat.
	/// </summary>
	public List<Animal> hogs = new List<Animal>();
	public Transform[] fans;
	private List<Animal> removal_list = new List<Animal>();
	public bool is_purchased;
	public float purchase_price;
	public Transform purchase_transform;
	private void Start()
	{
		LC = GameObject.FindGameObjectWithTag("LevelController").GetComponent<LevelController>();
	}
	private void Update()
	{
		purchase_transform.Rotate(Vector3.up, 45f * Time.deltaTime);
		for (int i = 0; i < hogs.Count; i++)
		{
			hogs[i].age += Time.deltaTime * LC.daySpeed;
			// Hunger rises at half the feed rate; eating lowers it at the full rate, so a fed hog
			// loses hunger at half the rate overall: rate 2 with one game unit elapsed gives +1
			// then -2, net -1.
			hogs[i].hunger = Mathf.Clamp(hogs[i].hunger + feed_rate * Time.deltaTime * 0.5f * LC.daySpeed, 0f, 100f);
			if (hogs[i].hunger > 10f)
			{
				// A hog eats only when its section holds at least this frame's full portion;
				// partial portions are not taken.
				if (hogs[i].barn_number == 0 && feed_level_barn0 >= feed_rate * Time.deltaTime * LC.daySpeed)
				{
					hogs[i].hunger = Mathf.Clamp(hogs[i].hunger - feed_rate * Time.deltaTime * LC.daySpeed, 0f, 100f);
					hogs[i].production = Mathf.Clamp(hogs[i].production + weight_gain_rate * Time.deltaTime * LC.daySpeed, minimum_weight, maximum_weight);
					feed_level_barn0 -= feed_rate * Time.deltaTime * LC.daySpeed;
					manure_level += manure_rate * Time.deltaTime * LC.daySpeed;
				}
				else if (hogs[i].barn_number == 1 && feed_level_barn1 >= feed_rate * Time.deltaTime * LC.daySpeed)
				{
					hogs[i].hunger = Mathf.Clamp(hogs[i].hunger - feed_rate * Time.deltaTime * LC.daySpeed, 0f, 100f);
					hogs[i].production = Mathf.Clamp(hogs[i].production + weight_gain_rate * Time.deltaTime * LC.daySpeed, minimum_weight, maximum_weight);
					feed_level_barn1 -= feed_rate * Time.deltaTime * LC.daySpeed;
					manure_level += manure_rate * Time.deltaTime * LC.daySpeed;
				}
			}
			// Above 99 a hog loses weight at 1.5 times the gain rate and loses health, doubly at
			// minimum weight; between 90 and 99 it loses weight only; at 90 or below it regains
			// health.
			if (hogs[i].hunger > 99f)
			{
				hogs[i].production = Mathf.Clamp(hogs[i].production - 1.5f * weight_gain_rate * Time.deltaTime * LC.daySpeed, minimum_weight, maximum_weight);
				hogs[i].health = Mathf.Clamp(hogs[i].health - health_rate * Time.deltaTime * LC.daySpeed, 0f, 100f);
				if (hogs[i].production <= minimum_weight)
				{
					hogs[i].health = Mathf.Clamp(hogs[i].health - health_rate * Time.deltaTime * LC.daySpeed, 0f, 100f);
				}
				LC.IC.AddMessage("HBC_Hunger", "Hogs Hungry!", 5f);
			}
			else if (hogs[i].hunger > 90f)
			{
				hogs[i].production = Mathf.Clamp(hogs[i].production - weight_gain_rate * Time.deltaTime * LC.daySpeed, minimum_weight, maximum_weight);
			}
			else
			{
				hogs[i].health = Mathf.Clamp(hogs[i].health + health_rate * Time.deltaTime * LC.daySpeed, 0f, 100f);
			}
			if (hogs[i].health <= 1f)
			{
				// Dead hogs are queued and removed after the loop so the indexed iteration is not
				// disturbed.
				removal_list.Add(hogs[i]);
				LC.IC.AddMessage("HBC_Dead", "Hog Died!", 5f);
			}
		}
		if (removal_list.Count > 0)
		{
			for (int j = 0; j < removal_list.Count; j++)
			{
				RemoveAnimal(removal_list[j]);
			}
			removal_list.Clear();
		}
		// Manure level is mapped linearly onto the pit's height range with 30000 as full, so 15000
		// places the surface halfway.
		manure_pit_texture.localPosition = new Vector3(manure_pit_texture.localPosition.x, Mathf.Clamp(manure_y_min + (float)manure_level / 30000f * (manure_y_max - manure_y_min), manure_y_min, manure_y_max), manure_pit_texture.localPosition.z);
		for (int k = 0; k < fans.Length; k++)
		{
			fans[k].Rotate(-720f * Time.deltaTime, 0f, 0f, Space.Self);
		}
		// Started every frame, so the flags and TC hold only until the end of the frame unless set
		// again.
		StartCoroutine(ResetButtons());
	}
	public void RemoveAnimal(Animal animal)
	{
		if (hogs.Contains(animal))
		{
			hogs.Remove(animal);
		}
	}
	private IEnumerator ResetButtons()
	{
		yield return new WaitForEndOfFrame();
		show_load_trigger0 = false;
		show_load_trigger1 = false;
		TC = null;
	}
}
