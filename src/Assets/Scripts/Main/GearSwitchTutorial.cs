/*
 * Polls the sibling UILabel each frame and advances the tutorial once, when its text equals the
 * gear number (e.g. "3").
 */
using UnityEngine;

public class GearSwitchTutorial : MonoBehaviour {

	public int gear = 3;
	bool used = false;


	UILabel l;
	
	void Start () {
		l = GetComponent<UILabel> ();

	}
	

	void Update () {
		if (!used) {
			if (l.text == gear.ToString ()) {
				used = true;
				TutorialManager.Singleton.nextStep(-1);
			}
		}
	}
}
