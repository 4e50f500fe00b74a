/*
 * Switches the joystick input between stick and slider on each click, and at start sets the
 * ButtonToggle to on when the stick is in use. Every switch sends a settings analytics event
 * marked Down for slider or Up for stick, with the minutes played, the player level and the name
 * of the last completed level.
 */
using UnityEngine;

public class PlayerControlToggle : MonoBehaviour {
	
	void Start()
	{
		ButtonToggle buttonToggle = GetComponent<ButtonToggle>();
		
		if(buttonToggle != null)
		{
			buttonToggle.state = Joystick.inputMethod == Joystick.InputMethod.Stick;
			buttonToggle.setState();
		}
	}

	void OnClick()
	{
		Joystick.inputMethod = Joystick.inputMethod == Joystick.InputMethod.Stick ? Joystick.InputMethod.Slider : Joystick.InputMethod.Stick;
		
		if(Joystick.inputMethod == Joystick.InputMethod.Slider) 
		{
			// Minutes are rounded down, so a Time.time of 150 seconds reports 2.
			RGAnalytics.SendEvent("Settings", "Controls", "Down", string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, Mathf.FloorToInt(Time.time / 60.0f).ToString(), GameManager.Player.level.ToString(), LevelManager.Singleton.getLevelDataByID(LevelManager.LastCompletedLevelID).name, string.Empty, string.Empty, string.Empty, string.Empty);					
		}
		else if(Joystick.inputMethod == Joystick.InputMethod.Stick) 
		{
			RGAnalytics.SendEvent("Settings", "Controls", "Up", string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, Mathf.FloorToInt(Time.time / 60.0f).ToString(), GameManager.Player.level.ToString(), LevelManager.Singleton.getLevelDataByID(LevelManager.LastCompletedLevelID).name, string.Empty, string.Empty, string.Empty, string.Empty);					
		}
	}
}
