/*
 * On click, asks the race data manager to load races.
 */
using UnityEngine;

public class RaceDataManagerLoadAction : MonoBehaviour {
	
	public RaceDataMessageManager manager;
	void OnClick () {
		manager.LoadRaces();
	}
}
