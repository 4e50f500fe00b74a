/*
 * Opens one of the legal pages or a support e-mail on click, chosen by the link field.
 */
using UnityEngine;

public class UIButtonOpenURL : MonoBehaviour
{
	public enum LINK
	{
		urlForPrivacyPolicy,
		urlForEULA,
		urlForTOS,
		urlMailToSupport
	}

	public LINK link = LINK.urlForEULA;

	private void OnClick()
	{
		switch (link)
		{
		case LINK.urlForEULA:
			Application.OpenURL("https://legal.studio.example/legalapp/EULA.html");
			break;
		case LINK.urlForPrivacyPolicy:
			Application.OpenURL("https://legal.studio.example/legalapp/privacy_and_cookie_policy.html");
			break;
		case LINK.urlForTOS:
			Application.OpenURL("https://legal.studio.example/legalapp/terms_of_service.html");
			break;
		case LINK.urlMailToSupport:
			// Before mailing, sends a settings event with play time in whole minutes, player level
			// and the last completed level's name. Example: a Time.time of 150 seconds floors to
			// 2.
			RGAnalytics.SendEvent("Settings", "Support", string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, (Mathf.FloorToInt(Time.time / 60f) + string.Empty), GameManager.Player.level + string.Empty, LevelManager.Singleton.getLevelDataByID(LevelManager.LastCompletedLevelID).name, string.Empty, string.Empty, string.Empty, string.Empty);
			// The subject carries the player's unique identifier, and the already URL-encoded body
			// asks the user not to remove it.
			Application.OpenURL("mailto:support@studio.example?subject=" + PlayerLocalData.UniqueIdentifier + "&body=Please%20clearly%20describe%20your%20issue%20and%20don%27t%20forget%20to%20mention%20the%20device%20and%20operating%20system%20version%20you%20are%20using.%20%0A%0AIMPORTANT%3A%20do%20not%20delete%20the%20unique%20user%20ID%20that%20has%20automatically%20been%20added%20in%20the%20subject%20space%20above.");
			break;
		}
	}
}
