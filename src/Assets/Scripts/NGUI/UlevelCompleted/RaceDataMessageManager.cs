/*
 * Rebuilds a grid of race results of one kind, offensive or defensive, chosen by raceDataType.
 * Start subscribes racesLoaded to the matching server handler event. LoadRaces requests that kind
 * with getRaceData(0) or getRaceData(1). Each result is filled on a temporary RaceDataDefinition
 * instance, copied under the grid, and the temporary instance destroyed.
 */
using UnityEngine;
using System.Collections.Generic;

public class RaceDataMessageManager : MonoBehaviour {

	public enum Types {
		Offensive,Defensive
	}
	
	public MessageServerHandler serverHandler;
	
	public GameObject raceDataPrefab;
	public GameObject grid;
	
	public MessagePlayerMenu playerMenuPrefab;
	
	public Types raceDataType;
	
	void Start () {
		switch (raceDataType) {
		case Types.Offensive:
			this.serverHandler.OffensiveRacesLoaded+= racesLoaded;
			break;
		case Types.Defensive:
			this.serverHandler.DefensiveRacesLoaded+= racesLoaded;
			break;
		}
	}
	
	void racesLoaded (List<RaceDataSummary> raceDataList) {
		// Removes child 0 until the grid is empty.
		while (grid.transform.childCount > 0) {
			GameObject toDestroy = grid.transform.GetChild(0).gameObject;
			NGUITools.DestroyImmediate(toDestroy);
			NGUITools.Destroy(toDestroy);
		}
		
		foreach (RaceDataSummary root in raceDataList) {
			
			GameObject prefab = (GameObject)Instantiate(raceDataPrefab);
			RaceDataDefinition rdd = (RaceDataDefinition)prefab.GetComponent<RaceDataDefinition>();
			// Tells the row which panel shows the user; see RaceDataDefinition.refreshUI.
			rdd.offensive = this.raceDataType==Types.Offensive;
			rdd.raceData = root;
			// Set before refreshUI, which reads and hides this menu.
			rdd.settings.playerMenuPrefab = playerMenuPrefab;
			
			rdd.refreshUI();
			
				
			// AddChild copies the filled instance, so the temporary one is destroyed next.
			NGUITools.AddChild(grid,prefab);
			Destroy(prefab);
				
		}
		grid.GetComponent<UIGrid>().Reposition();
		
	}
	
	public void LoadRaces () {
		switch (raceDataType) {
		case Types.Offensive:
			// 0 requests offensive races and 1 requests defensive races, matching the event
			// subscribed in Start.
			this.serverHandler.getRaceData(0);
			break;
		case Types.Defensive:
			this.serverHandler.getRaceData(1);
			break;
		}	
	}
}
