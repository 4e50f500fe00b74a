/*
 * Advances the tutorial on click, only once unless `once` is false. With hideDelay above 0 it
 * fires by itself after that many seconds, or just hides itself when switchStep is false; an
 * earlier click cancels that timer.
 */
using UnityEngine;

public class NextStepClick : MonoBehaviour {

	public float hideDelay = 0;
	public int step = -1;
	public bool once = true;
	public bool switchStep = true;

	float counter = 0;
		
	bool used = false;

	void OnClick(){
		if (!used || !once) {
			used = true;
			TutorialManager.Singleton.nextStep (step);		
		}
	}
	 
	void Update () {
		if (hideDelay > 0 && !used) {
			counter += Time.deltaTime;
			if(counter >= hideDelay){
				used = true;
				if (switchStep) {
					TutorialManager.Singleton.nextStep (step);
				} else {
					NGUITools.SetActive(gameObject, false);
				}
			}
		}
	}
}
