/*
 * Keeps the last awakened instance as a static singleton. Any code can then toggle its cruise,
 * race or garage object groups through static calls. Each call does nothing until an instance has
 * awakened, and each call skips null array entries.
 */
using UnityEngine;

public class GUIDisplayController : MonoBehaviour {

	public GameObject[] cruiseGuis;
	public GameObject[] raceGuis;
	public GameObject[] garageGuis;

	public static GUIDisplayController Singleton { get; private set; }

	void Awake(){
		Singleton = this;
	}

	public static void CruiseGuisDisplay(bool _value){
		if(Singleton == null)
			return;

		foreach (GameObject gui in Singleton.cruiseGuis) {
			if(gui != null)
				gui.SetActive(_value);
		}
	}

	public static void RaceGuisDisplay(bool _value)
	{
		if(Singleton == null)
			return;
		
		foreach (GameObject gui in Singleton.raceGuis) {
			if(gui != null)
				gui.SetActive(_value);
		}
	}

	public static void GarageGuisDisplay(bool _value)
	{
		if(Singleton == null)
			return;
		
		foreach (GameObject gui in Singleton.garageGuis) {
			if(gui != null)
				gui.SetActive(_value);
		}
	}

}
