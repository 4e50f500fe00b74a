/*
 * Button that moves the nitro or joystick control to the next or previous position in
 * GameManager.interfaceSettings, reapplies the positions and sends a Settings analytics event.
 * Start syncs an optional ButtonToggle with the saved selection.
 */
using UnityEngine;

public class InterfacePositionChanger : MonoBehaviour {
	
	public enum Type {
		Nitro,
		Joystick
	}

	public enum Action {
		Next,
		Back
	}
	
	public Type type;
	public Action action;
	public ButtonToggle toggle;
	
	void Start()
	{
		if (toggle!=null) {
			switch(type){
			case Type.Nitro:
				// The toggle is on only when the selected index is exactly 1.
				toggle.state = GameManager.interfaceSettings.nitroSelectedIndex == 1;
				toggle.setState();
				break;
			case Type.Joystick:
				toggle.state = GameManager.interfaceSettings.joystickSelectedIndex == 1;
				toggle.setState();
				break;
			}
		}
	}
	
	void OnClick () {
		string onPressed = string.Empty;
		string hardwareType = string.Empty;

		switch (type) {
		case Type.Nitro:
			switch (action) {
			case Action.Next:
				onPressed = "Up";
				// Each move is followed by setPositions, so the new layout takes effect at once.
				GameManager.interfaceSettings.nextNitroPosition();
				GameManager.interfaceSettings.setPositions();
				break;
			case Action.Back:
				onPressed = "Down";
				GameManager.interfaceSettings.backNitroPosition();
				GameManager.interfaceSettings.setPositions();
				break;
			}
			hardwareType = "Nitro";
			// Reports Up or Down, the control type, whole minutes since start (Time.time 125 gives
			// 2), the player level and the last completed level's name.
			RGAnalytics.SendEvent("Settings", "Control_Position", onPressed, hardwareType, string.Empty, string.Empty, string.Empty, string.Empty, Mathf.FloorToInt(Time.time / 60f).ToString(), GameManager.Player.level.ToString(), LevelManager.Singleton.getLevelDataByID(LevelManager.LastCompletedLevelID).name, string.Empty, string.Empty, string.Empty, string.Empty);
			break;
		case Type.Joystick:
			switch (action) {
			case Action.Next:
				onPressed = "Up";
				GameManager.interfaceSettings.nextJoystickPosition();
				GameManager.interfaceSettings.setPositions();
				break;
			case Action.Back:
				onPressed = "Down";
				GameManager.interfaceSettings.backJoystickPosition();
				GameManager.interfaceSettings.setPositions();
				break;
			}
			hardwareType = "Joystick";
			RGAnalytics.SendEvent("Settings", "Control_Position", onPressed, hardwareType, string.Empty, string.Empty, string.Empty, string.Empty, Mathf.FloorToInt(Time.time / 60f).ToString(), GameManager.Player.level.ToString(), LevelManager.Singleton.getLevelDataByID(LevelManager.LastCompletedLevelID).name, string.Empty, string.Empty, string.Empty, string.Empty);
			break;
		}
	}
}
