/*
 * Opens the edit-profile dialog from settings when the player has at least EditProfile.price gold.
 * Otherwise it raises an out-of-resource event. On opening it also hides the settings dialog, logs
 * an analytics event, and calls EditProfile.Reset.
 */
using UnityEngine;

public class EditProfileButton : MonoBehaviour 
{
	/// <summary>
	/// The ID "edit_profile" is what EditProfile matches in both its show and action handlers.
	/// </summary>
	UIShowDialogEvent dialog = new UIShowDialogEvent("edit_profile", "Choose profile picture",
                        "Enter nickname",
                        "character_girl_2", string.Empty,
                        true, "CONFIRM", true,
                        "Cancel", string.Empty, 0f, true);

    public UILabel priceLabel;

    void Start()
    {
        priceLabel.text = "[G] " + EditProfile.price.ToString();
    }

	void OnClick()
	{
        if (GameManager.Player.gold >= EditProfile.price)
        {
            Events.instance.Raise(dialog);
            Events.instance.Raise(new UIHideDialogEvent("game_settings"));
            // The time argument is whole minutes since startup, so 125 seconds is sent as "2".
            RGAnalytics.SendEvent("Settings", "Edit_Profile", string.Empty, string.Empty, string.Empty, string.Empty, string.Empty,
                  string.Empty, Mathf.FloorToInt(Time.time / 60).ToString(), GameManager.Player.level.ToString(),
                  LevelManager.Singleton.getLevelDataByID(LevelManager.LastCompletedLevelID).name, "Sink", "2",
                  EditProfile.price.ToString(), GameManager.Player.gold.ToString());

            EditProfile.Singleton.Reset();
        }
        else
        {
            Events.instance.Raise(new OutOfResourceEvent(Currency.Gold));
        }

		print ("<color=green>Unity Event</color> Setting");
	}
}
