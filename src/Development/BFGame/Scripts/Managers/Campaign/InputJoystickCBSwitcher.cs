/*
 * Turns on exactly one of the two steering tutorial managers when the scene starts.
 */
using UnityEngine;

public class InputJoystickCBSwitcher : MonoBehaviour {

	public SteeringJoystickTutorialManager steeringJoystickTutorialManager;
	public SteeringTutorialManager steeringTutorialManager;
	
	void Start () {
		// The joystick-control flag picks the tutorial: when it is true the joystick tutorial is
		// active and the other is inactive, and when it is false the reverse holds.
		steeringJoystickTutorialManager.gameObject.SetActive(GameManager.Player.joystickControl);
		steeringTutorialManager.gameObject.SetActive(!GameManager.Player.joystickControl);
	}
}
