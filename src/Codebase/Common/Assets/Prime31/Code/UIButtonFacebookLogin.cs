/*
 * Handles a click on the Facebook button by raising a login or logout trigger event, depending on
 * whether the Android Facebook session is valid. AndroidFacebookUserAuthentication turns that
 * event into a confirmation dialog.
 */
using UnityEngine;
using Prime31;

public class UIButtonFacebookLogin : MonoBehaviour {

	private void OnClick()
	{
        // The analytics event is sent only after the player has gone past the OpponentTakedown
        // tutorial step.
        if (GameManager.Player.CurrentTutorial > Player.Tutorials.OpponentTakedown)
        {
            RGAnalytics.SendEvent("Main_Menu_Nav", "Facebook_Login",
                string.Empty, string.Empty, string.Empty, string.Empty, string.Empty,
                string.Empty, string.Empty, string.Empty, string.Empty, string.Empty,
                string.Empty, string.Empty, string.Empty);
        }

		if(!FacebookAndroid.isSessionValid())
		{
			Events.instance.Raise(new FacebookTriggerLoginEvent());
		}else{
			Events.instance.Raise(new FacebookTriggerLogoutEvent());
		}
	}
}
