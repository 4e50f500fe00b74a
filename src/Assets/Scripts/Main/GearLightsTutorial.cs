/*
 * Advances the tutorial by one step the first time the sibling GearLights component reports each
 * of GearSoon1, GearNow and RevNow; each state has its own flag, so the order they appear in does
 * not matter.
 */
using UnityEngine;

public class GearLightsTutorial : MonoBehaviour {

	GearLights lights;
	bool reffing;
	bool gearNow;
	bool gearStart;

	void Start () {
		lights = GetComponent<GearLights> ();
	}

	void LateUpdate () {
		switch (lights.state) {
		case GearLights.State.GearSoon1:
				if(!gearStart){
					gearStart = true;
					TutorialManager.Singleton.nextStep(-1);
				}
			break;
		case GearLights.State.GearNow:
				if(!gearNow){
					gearNow = true;
					TutorialManager.Singleton.nextStep(-1);
				}
			break;
		case GearLights.State.RevNow:
				if(!reffing){
					reffing = true;
					TutorialManager.Singleton.nextStep(-1);
				}
			break;
		}
	}
}
