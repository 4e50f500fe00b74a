/*
 * Builds the campaign map at start with one marker per enabled, non-PVP level. Each marker is
 * numbered from zero and given a startable state from the player's stars and unlock flags. It is
 * placed at the level's stored position or a generated one. Afterwards the first startable marker
 * is selected and the map scrolls to it.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class UILevelSelector : MonoBehaviour {

	public MGMapContainer	mapContainer;
	public GameObject 		markerPrefab;
	
	// Use this for initialization
	void Start () {
		initLevels();
	}
	
	void initLevels() {
		// The prefab stays active while it is cloned so every instance starts active, and it is
		// deactivated again at the end.
		markerPrefab.SetActive(true);
		
		int markerIndex						= 0;
		MGMapMarker firstUnlockedMapmarker	= null;
		int levelNumIndex					= 0;
		
		int playerStars						= StarManager.Singleton.getTotalAchievedStars();
		for (int i = 0; i < LevelManager.Singleton.levels.Count; ++i) {
			
			LevelData levelData				= LevelManager.Singleton.levels[i];
			
			if(!levelData.enabled || levelData.isPVP)
				continue;
			
			GameObject markerInstance		= (GameObject)Instantiate(markerPrefab);
			MGMapMarker mapMarker			= markerInstance.GetComponent<MGMapMarker>();
			mapMarker.levelData				= levelData;
			mapMarker.obj_number_lbl.text	= levelNumIndex.ToString();
			
			++levelNumIndex;
			
			// A positive result is the number of stars still missing. For example, 12 required
			// with 9 owned gives 3, and the mission stays locked.
			int	neededStarsToUnlockMission	= mapMarker.levelData.collectStarsToUnlock - playerStars;
			
			bool	canStartMission	= (
										neededStarsToUnlockMission <= 0 && 
										(levelData.unlocked || levelData.isCompleteLevelsUnlocked)
										);
			
			// The next level is found by skipping PVP entries only. A startable level keeps its
			// startable state only while that next level is short of stars, not unlocked, or
			// disabled. So a startable level whose successor is also available is passed false.
			int nextIndex = i + 1;
			while (nextIndex < LevelManager.Singleton.levels.Count && LevelManager.Singleton.levels[nextIndex].isPVP)
				++nextIndex;
			
			if (nextIndex < LevelManager.Singleton.levels.Count)
			{
				if(canStartMission)	//To next lvl
				{
					LevelData nextLevelData				= LevelManager.Singleton.levels[nextIndex];
					
					neededStarsToUnlockMission	= nextLevelData.collectStarsToUnlock - playerStars;
					
					canStartMission	= (	
											neededStarsToUnlockMission > 0 ||
											!(nextLevelData.unlocked || nextLevelData.isCompleteLevelsUnlocked) ||
											!nextLevelData.enabled
										);
				}
			}
			mapMarker.chekState(	canStartMission	);
			
			if (firstUnlockedMapmarker == null) {
                if (canStartMission) {
                    firstUnlockedMapmarker = mapMarker;
                }
            }
			
			++markerIndex;
			
			Vector3 markerPosition = levelData.markerPosition;
			// A zero x gets a random integer from 100 to 499. A zero y is counted down from the
			// top of the content, 150 units per marker: a height of 2000 for the third marker
			// gives 1550.
			if (markerPosition.x == 0) {
				markerPosition.x = Random.Range(100, 500);
			}
	        if (markerPosition.y == 0) {
	            markerPosition.y = mapContainer.contentSize.height - markerIndex * 150;
	        }
			
	        markerPosition.z = 0; // hold z value for DraggablePanel's horizontalScrollBar/verticalScrollBar to work
			mapContainer.addMarker(mapMarker,
				markerPosition);
		}
		
		markerPrefab.SetActive(false);
		
		firstUnlockedMapmarker.select();
		// The container moves so the selected marker sits at y 315. A marker at 1550 gives a
		// container y of -1235.
		Vector3 containerPos = new Vector3(0, 315 - firstUnlockedMapmarker.transform.localPosition.y, 0);
		mapContainer.jumpTo(containerPos);
	}
}
