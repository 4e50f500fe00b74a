/*
 * On click, calls ChallengePopupUI.Singleton to start the race or opt out, according to action.
 */
using UnityEngine;



public class UILoadSceneActions : MonoBehaviour {
	
	public enum Actions{
		StartRace, OptOut
	}
	
	public Actions action;
	
	void OnClick(){
		switch(action){
		case Actions.StartRace:
			ChallengePopupUI.Singleton.startRace();	
			break;
		case Actions.OptOut:
			ChallengePopupUI.Singleton.optOut();
			break;
		}
	}
}
