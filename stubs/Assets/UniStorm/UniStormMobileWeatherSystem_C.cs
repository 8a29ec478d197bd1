// Stand-in for UniStorm's UniStormMobileWeatherSystem_C (day/night and weather system): a clock that advances with Time.deltaTime and timeMultiplier (the day part lasts dayLength real minutes, the night part nightLength), two days a month, twelve months a year starting in March; weather state is set by the game's UniStormWeatherForecast.
using UnityEngine;

public class UniStormMobileWeatherSystem_C : MonoBehaviour
{
	public float dayLength = 10f;		// real minutes from dayLengthHour to nightLengthHour at timeMultiplier 1
	public float nightLength = 5f;		// real minutes from nightLengthHour to dayLengthHour
	public int dayLengthHour = 6;
	public int nightLengthHour = 20;
	public float timeMultiplier = 1f;

	public float startTimeHour = 8f;
	public int startTimeMinute;
	public float Hour;
	public int minuteCounter;
	public int hourCounter;
	public int dayCounter = 1;
	public int monthCounter = 1;
	public int yearCounter = 1;
	public string[] MonthNames = new string[] { "March", "April", "May", "June", "July", "August", "September", "October", "November", "December", "January", "February" };

	public bool staticWeather;
	public int weatherForecaster = 8;
	public int weatherForecaster_next = 8;
	public int temperature;

	public AudioSource soundComponent;
	public AudioSource rainSoundComponent;
	public AudioSource windSoundComponent;

	public UniStormWeatherForecast UWF;

	void Start() {
		LoadTime();
	}

	void Update() {
		float day_hours = nightLengthHour - dayLengthHour;
		if(Hour >= dayLengthHour && Hour < nightLengthHour) {
			Hour += timeMultiplier * Time.deltaTime / (dayLength * 60f) * day_hours;
		} else {
			Hour += timeMultiplier * Time.deltaTime / (nightLength * 60f) * (24f - day_hours);
		}
		if(Hour >= 24f) {
			Hour -= 24f;
			dayCounter++;
			if(dayCounter > 2) {
				dayCounter = 1;
				monthCounter++;
				if(monthCounter > 12) {
					monthCounter = 1;
					yearCounter++;
				}
			}
		}
		SetCounters();
	}

	// starts the clock at startTimeHour:startTimeMinute (the hour's fraction comes from the minutes)
	public void LoadTime() {
		Hour = Mathf.Floor(startTimeHour) + startTimeMinute / 60f;
		SetCounters();
	}

	void SetCounters() {
		hourCounter = (int)Hour;
		minuteCounter = (int)((Hour - hourCounter) * 60f);
	}
}
