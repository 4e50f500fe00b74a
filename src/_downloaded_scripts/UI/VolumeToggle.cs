/*
 * Toggle button for music or sound effects. Start copies the current enabled flag for the chosen
 * category into an attached ButtonToggle. A click flips that flag in the FMOD manager and sends a
 * Settings analytics event with the new On or Off state. It then reruns Start, so the button shows
 * the new state.
 */
using UnityEngine;
using ZalreLia.Utilities;

public class VolumeToggle : MonoBehaviour {

    public Category category;

    private void Start () {
        ButtonToggle button = GetComponent<ButtonToggle> ();
        if (button) {
            button.state = category == Category.Music ? FMODMusicManager.IsMusicEnabled : FMODManager.IsSFXEnabled;
            button.setState ();
        }
    }
    private void OnClick () {
        if(category == Category.Music) {
            FMODMusicManager.IsMusicEnabled = !FMODMusicManager.IsMusicEnabled;
			// The flag is already flipped at this point, so Off is sent when music has just been
			// disabled.
			RGAnalytics.SendEvent ("Settings", "Music", !FMODMusicManager.IsMusicEnabled ? "Off" : "On", string.Empty, string.Empty, string.Empty, string.Empty, string.Empty,
                Mathf.FloorToInt (Time.time / 60).ToString (), GameManager.Player.level.ToString (), LevelManager.Singleton.getLevelDataByID (LevelManager.LastCompletedLevelID).name, string.Empty, string.Empty, string.Empty, string.Empty);
        
        } else {
            FMODManager.IsSFXEnabled = !FMODManager.IsSFXEnabled;
			 RGAnalytics.SendEvent ("Settings", "SFX", !FMODManager.IsSFXEnabled ? "Off" : "On", string.Empty, string.Empty, string.Empty, string.Empty, string.Empty,
                Mathf.FloorToInt (Time.time / 60).ToString (), GameManager.Player.level.ToString (), LevelManager.Singleton.getLevelDataByID (LevelManager.LastCompletedLevelID).name, string.Empty, string.Empty, string.Empty, string.Empty);
        }
        Start ();
    }

    public enum Category {
        Music,
        Sound
    }
}
