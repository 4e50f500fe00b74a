/*
 * Runs a short tutorial one step at a time, each step in its own frame, but only while this
 * tutorial is the player's current one and a tutorial dialog singleton exists. Step 0 raises a
 * redirect event. Step 1 selects the map marker for this mission and locks map scrolling. Step 2
 * keeps the first dialog up until the dialog singleton is disabled.
 */
using UnityEngine;

public class MissionTutorialManager : MonoBehaviour {
	public bool active = false;
	public int stepIndex = 0;
	public MGMapContainer mgMapContainer;
	
	public TutorialDialogV2.Dialog[] dialogs;

	private bool started = false;
	private Player.Tutorials tutorial = Player.Tutorials.PrisonEscape;
	
	void Start(){
		
		started = true;
		active = tutorial == GameManager.Player.CurrentTutorial;
	}
	
	void  Update (){
		if(!TutorialDialogV2.Singleton || !active || !started){ return; }
		
		CheckSteps();
	}
	
	void CheckSteps(){
		switch(stepIndex){
		case 0:
				Events.instance.Raise(new RedirectEvent("campaign", false, false));
				stepIndex++;
			break;
		case 1:
				
				MGMapMarker[] allMarker = mgMapContainer.transform.GetComponentsInChildren<MGMapMarker>();
				foreach(var marker in allMarker)
				{
					if(marker.levelData != null)
					{
						// Markers are matched by exact level-data name. If no marker matches, the
						// step still advances and the map is left unchanged.
						if(marker.levelData.name == "Prison Escape")
						{
							marker.select();
							mgMapContainer.jumpTo(new Vector3(0,-2500,0));
							mgMapContainer.disableScrolling = true;
							// This only leaves the marker loop, so stepIndex still increments
							// below.
							break;
						}
					}
				}
				stepIndex++;
			break;
		case 2:
				// applay runs every frame while this step waits. Once stepIndex reaches 3, no case
				// matches and CheckSteps does nothing more.
				dialogs[0].applay(); // first dialog
				if(!TutorialDialogV2.Singleton.enabled){ // when first dialog has finished
					stepIndex ++;
				}
			break;
			}
	}
}
