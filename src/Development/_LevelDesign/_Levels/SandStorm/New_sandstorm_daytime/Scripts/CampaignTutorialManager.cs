/*
 * Runs a campaign tutorial as a per-frame step machine. Start marks it started and activates it
 * only when the player's current tutorial equals the tutorial field. Update then drives CheckSteps
 * whenever the dialog singleton exists. Each step applies a dialog every frame and advances once
 * the singleton is disabled.
 */
using UnityEngine;


public class CampaignTutorialManager : MonoBehaviour {
	public bool active = false;
	public int stepIndex = 0;
	public MGMapContainer mgMapContainer;
	public GameObject missionReviewSpeechCloud;
	public GameObject missionReviewCharacterText;
	
	public TutorialDialogV2.Dialog[] dialogs;
	
	private Player.Tutorials tutorial;
	private bool FTUEStartEvent;
	private bool started = false;
	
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
				dialogs[0].applay(); // first dialog
				// Step 0 repeats every frame until its dialog closes, so this flag keeps the start
				// event to a single send.
				if(!FTUEStartEvent)
				{
					FTUEStartEvent = true;
					RGAnalytics.SendEvent("FTUE", "FTUE_Start", "");
				}
				
				if(!TutorialDialogV2.Singleton.enabled){ // when first dialog has finished
					RGAnalytics.SendEvent("FTUE", "Next" + 1, "", "Welcome");
					stepIndex++;
				}
				break;
			case 1:
				dialogs[1].applay(); // second dialog

				if(!TutorialDialogV2.Singleton.enabled){ // when second dialog has finsihed
					stepIndex++;
					missionReviewSpeechCloud.SetActive(false);
				}
				break;
			case 2:
				// Jumps straight to step 5, so steps 3 and 4 are never reached through this path.
				stepIndex = 5;
				break;
			case 3:
				if(!TutorialDialogV2.Singleton.enabled){
					stepIndex ++;
					mgMapContainer.ResetDepth();
				}
				break;
			case 4:
				dialogs[3].applay(); // fourth dialog
                
				if(!TutorialDialogV2.Singleton.enabled){ // when fourth dialog has finished
					stepIndex ++;
				}
				break;
			// After step 5, stepIndex becomes 6, which no case handles, so the tutorial then stays
			// idle.
			case 5:
				dialogs[4].applay(); // fifth dialog
                
				if(!TutorialDialogV2.Singleton.enabled){ // when fifth dialog has finished
					stepIndex ++;
				}
				break;
		}
	}
}
