/*
 * Plain data record for one farm animal, with no behaviour; health, hunger and production start at
 * 100, 25 and 50 unless set.
 */
using UnityEngine;

public class Animal
{
	public enum AnimalType{pig, beef_cow_angus, beef_cow_hereford, dairy_cow, horse};
	public enum AnimalSex{bull, steer, cow, heifer};

	public string 		animal_id = string.Empty;
	public AnimalType	animal_type;
	public AnimalSex	animal_sex;
	public float		age;
	public string		child_id = string.Empty;
	public float		child_age;
	public float		pregnancy;
	public float		health = 100.0f;
	public float		hunger = 25.0f;
	public float		production = 50.0f;
	public int			barn_number;
}
