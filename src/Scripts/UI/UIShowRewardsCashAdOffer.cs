/*
 * Rewards-cash ad button. Each frame it mirrors free-cash availability into exlMark, but only when
 * an ads manager exists. A click does nothing without a FuseManager instance; past tutorial step 2
 * it first sends an IAP_Store analytics event. Then, if an attached button component is enabled,
 * it opens the free-cash dialog when the ads manager's launch-session flag allows it, and
 * otherwise raises the ads manager's no-ad dialog event.
 */
using UnityEngine;
using ZalreLia.Utilities;

public class UIShowRewardsCashAdOffer : MonoBehaviour
{
    private UIImageButton uiImageButton;
    private UIButton uiButton;
    public UISprite exlMark;
    private string toZone = "REWARDS_CASH";

    private void Start ()
    {
        uiImageButton = GetComponent<UIImageButton> ();
        uiButton = GetComponent<UIButton> ();
    }

    private void Update ()
    {
        if (exlMark != null && AdsManager.Singleton != null) {
            exlMark.enabled = AdsManager.Singleton.CanEarnFreeCash();
        }
    }

    private void OnClick ()
    {		
        if (FuseManager.Singleton == null) {
            return;
        }

        // Tutorial steps 0 to 2 send no analytics; the minutes field is whole minutes since
        // startup, so 125 seconds gives 2.
        if ((int)GameManager.Player.CurrentTutorial > 2) {
            RGAnalytics.SendEvent ("IAP_Store", "Free_Cash", string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, "Free Cash Screen", 
                Mathf.FloorToInt (Time.time / 60).ToString (), GameManager.Player.level.ToString (), 
                LevelManager.Singleton.getLevelDataByID (LevelManager.LastCompletedLevelID).name, 
                "Source", "1", string.Empty,
                GameManager.Player.cash.ToString ());
        }

        // The components are looked up again here, but the error is still logged because both
        // fields were null on entry.
        if (uiImageButton == null && uiButton == null) {
            uiImageButton = GetComponent<UIImageButton> ();
            uiButton = GetComponent<UIButton> ();
            Debug.LogError ("UIImageButton/UIButton component is missing!! Add UIImageButton or UIButton component to " + gameObject.name + " GameObject");
        }
        if ((uiImageButton != null && uiImageButton.isEnabled) || (uiButton != null && uiButton.enabled)) {
            Debug.Log ("the ad show session is " + AdsManager.GetisAdShowLaunchSession ());
            if (AdsManager.GetisAdShowLaunchSession()) {
                AdsManager.Singleton.showFreeCashDialog ();
            } else {
                ZalreLiaLogs.Log ("Ads Not Shown Due to Session Count Variable");	
                AdsManager ad = new AdsManager();
                Events.instance.Raise(AdsManager.Singleton.noAdToWatchDialog);
            }
            
            Debug.Log ("<color=green>Unity Event</color> IAP_Store");
            Debug.Log ("UIShowRewardsCashAdOffer: Switch zone to " + toZone + " and preload");
        }
    }
}
