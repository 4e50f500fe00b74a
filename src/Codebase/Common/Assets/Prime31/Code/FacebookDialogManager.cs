/*
 * Holds the three Facebook dialog definitions through a static Singleton set in Awake, which
 * AndroidFacebookUserAuthentication reads to show them. When the dialog with ID
 * "login_info_dialog" is cancelled and the player has no profile yet, it raises a dialog that
 * offers to create one.
 */
using UnityEngine;

public class FacebookDialogManager : MonoBehaviour {

	/// <summary>
	/// Overwritten by each instance's Awake, so the last one to wake is the one everyone uses.
	/// </summary>
	public static FacebookDialogManager Singleton {get; private set;}

    public UIShowDialogEvent loginInfoDialog;
    public UIShowDialogEvent logoutInfoDialog;
    public UIShowDialogEvent freeGoldDialog;

	private void Awake()
	{
		Singleton = this;
	}

    private void OnEnable()
    {
        Events.instance.AddListener<UIDialogActionEvent>(OnDialogAction);
    }

    private void OnDisable()
    {
        Events.instance.RemoveListener<UIDialogActionEvent>(OnDialogAction);
    }

    private void OnDialogAction(UIDialogActionEvent e)
    {
        // The dialog is matched by its literal ID string, not through loginInfoDialog.
        if (e.sender.ID == "login_info_dialog" && e.action == UIDialogActionEvent.Action.Cancel)
        {
            if (!GameManager.Player.profileIsCreated)
                Events.instance.Raise(new UIShowDialogEvent("create_profile", "Create a player profile",
                                                            string.Empty, "character_girl_2", string.Empty,
                                                            true, "CREATE PROFILE", false, "Cancel",
                                                            string.Empty, 0f, true));
        }
    }
}
