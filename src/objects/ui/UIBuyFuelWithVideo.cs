/*
 * Offers free fuel for watching a video when clicked, provided FuseManager exists and the attached
 * UIImageButton is enabled. The analytics event is sent before the enabled check, so clicks on a
 * disabled button are still counted. AdsManager decides the dialog: the free-fuel offer when ads
 * may show this session, otherwise the no-ad dialog.
 */
using UnityEngine;

public class UIBuyFuelWithVideo : MonoBehaviour
{
	private string toZone = "REWARDS_FUEL";

	private UIImageButton uiImageButton;

	private void OnClick()
	{
		if (FuseManager.Singleton == null)
		{
			return;
		}
		// Looked up on each click; without the component, only the analytics event happens.
		uiImageButton = GetComponent<UIImageButton>();
		RGAnalytics.SendEvent("Get_Fuel", "Free", string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
		if (uiImageButton != null && uiImageButton.isEnabled)
		{
			Debug.Log("UIBuyFuelWithVideo: Switch zone to " + toZone + " and preload");
			if (AdsManager.GetisAdShowLaunchSession())
			{
				Events.instance.Raise(AdsManager.Singleton.getFreeFuelDialog);
			}
			else
			{
				ZalreLia.Utilities.ZalreLiaLogs.Log("Ads Not Shown Due to Session Count Variable");
				AdsManager adsManager = new AdsManager();
				Events.instance.Raise(AdsManager.Singleton.noAdToWatchDialog);
			}
			Debug.Log("<color=green>Unity Event</color> Main_Menu_Nav To_page");
		}
	}
}
