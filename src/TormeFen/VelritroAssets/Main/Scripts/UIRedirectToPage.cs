/*
 * A navigation button that raises RedirectEvent for RedirectUIManager, either when clicked or when
 * Escape is pressed (Escape is also the Android back button). OnClick chooses the target and the
 * back-navigation flag from the toggle settings, the current page and a stored one-time tutorial
 * flag. Once the tutorial has reached mission selection, it also sends an analytics event for menu
 * destinations. Update forwards Escape to OnClick only when no dialog is open and the tutorial
 * state read in OnEnable does not block the button.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIRedirectToPage : MonoBehaviour 
{
    public bool canSelectNextNotPurchasedCarInDealer = false;
    public string toPage = "main_menu";
	public string toggleToPage = string.Empty;
    public bool goToPreviousPage = true;
    private bool disabledByTutorial;
    public bool checkInternetConnection = false;
    public bool backButtonOnDevice = true;
	/// <summary>
	/// Lists the pages from which OnClick overrides this button's goToPreviousPage setting.
	/// </summary>
	public List<string> fromPagsToPage = new List<string>();



	public UIShowDialogEvent InternetReachabilityDialog = new UIShowDialogEvent("internet_reachability", "OOPS!",
				"YOU ARE NOT CONNECTED TO THE INTERNET.", string.Empty, string.Empty, true, "OK!", false, string.Empty, string.Empty, 0f, true);

    /// <summary>
    /// Stays true until this instance's first click targeting shop. After that, neither logging
    /// block in OnClick runs again.
    /// </summary>
    private bool temp = true;


    void OnEnable()
    {
        // Read only on enable, so finishing the tutorial while this button stays enabled does not
        // unblock its back key until the button is re-enabled.
        if (GameManager.Player.CurrentTutorial != Player.Tutorials.Completed && GameManager.Player.CurrentTutorial != Player.Tutorials.Disabled)
        {
                disabledByTutorial = true;
        }
        else
        {
                disabledByTutorial = false;
            }
    }

    void OnDisable()
    {
    }

	public void OnClick()
	{
        Dialog.currentPage = string.Empty;

        // A toggle button pressed while its own page is showing goes to toggleToPage instead. This
        // skips the tutorial and analytics handling below.
        if(toggleToPage != string.Empty && toPage == RedirectUIManager.Singleton.selectedPageName)
		{
			Events.instance.Raise(new RedirectEvent(toggleToPage, goToPreviousPage, canSelectNextNotPurchasedCarInDealer));
			
			Debug.Log($"ToggleToPage {toggleToPage}GotoPreviousPage {goToPreviousPage}CanSelectNextNotPurchasedCarInDealer {canSelectNextNotPurchasedCarInDealer}");
			return;
		}

		bool tempGoToPreviousPage = goToPreviousPage;

		int upgradeScreen = 0;
        // Creating the key with 0 makes the first multiplayer-tutorial click below the one that
        // sets it to 1.
        if (!PlayerPrefs.HasKey("Upgrade_Screen"))
        {
			PlayerPrefs.SetInt("Upgrade_Screen", 0);
		}

		upgradeScreen = PlayerPrefs.GetInt("Upgrade_Screen");

		// Only the first such click during the multiplayer tutorial forces a forward redirect from
		// the listed pages. Every other click from those pages forces back navigation, which
		// RedirectUIManager turns into a history pop when history exists.
		if (GameManager.Player.CurrentTutorial == Player.Tutorials.Multiplayer && upgradeScreen == 0)
		{
			PlayerPrefs.SetInt("Upgrade_Screen", 1);

			Debug.Log("value of check " + upgradeScreen);

			if (fromPagsToPage.Contains(RedirectUIManager.Singleton.selectedPageName))
			{
				tempGoToPreviousPage = false;
			}

		}
		else
		{
			if (fromPagsToPage.Contains(RedirectUIManager.Singleton.selectedPageName))
			{
				tempGoToPreviousPage = true;
			}
		}

		Events.instance.Raise(new RedirectEvent(toPage, tempGoToPreviousPage, canSelectNextNotPurchasedCarInDealer));
		Debug.Log($"To page {toPage}Go to previousPage {goToPreviousPage}Can Select NextNotPurchaseCar in Dealer {canSelectNextNotPurchasedCarInDealer}");

		if (toPage.Equals("shop") && temp)
		{
			Debug.Log($"Called {toPage}");
			Debug.Log("<color=green>Unity Event</color> IAP_Store");

			temp = false;
		}

		if (temp)
		{
			Debug.Log($"to page {toPage}");
			Debug.Log("<color=green>Unity Event</color> Main_Menu_Nav");
		}

		// Compares tutorial enum order, so this covers MissionSelection and every stage declared
		// after it.
		if (GameManager.Player.CurrentTutorial >= Player.Tutorials.MissionSelection)
        {
            // Lower-casing lets page names match regardless of case; pages not listed here send
            // nothing.
            switch (toPage.ToLower())
            {
                case "campaign":
                    RGAnalytics.SendEvent("Main_Menu_Nav", "Missions", string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
                    break;

                case "multiplayer":
                    RGAnalytics.SendEvent("Main_Menu_Nav", "Multiplayer", string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
                    break;

                case "upgrade":
                    RGAnalytics.SendEvent("Main_Menu_Nav", "Upgrades", string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
                    break;

                case "dealer":
                    RGAnalytics.SendEvent("Main_Menu_Nav", "Dealer", string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
                    break;

                case "leaderboard":
                    RGAnalytics.SendEvent("Main_Menu_Nav", "Leaderboard", string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
                    break;

                case "shop":
                    RGAnalytics.SendEvent("Main_Menu_Nav", "IAP_Store", string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
                    break;

                case "buy_cash":
                    // Sends whole minutes since startup; a Time.time of 125 seconds is sent as
                    // "2".
                    RGAnalytics.SendEvent("IAP_Store",
                        "Buy_Cash",
                        string.Empty,
                        string.Empty,
                        string.Empty,
                        string.Empty,
                        string.Empty,
                        "Buy Cash Screen",
                        Mathf.FloorToInt(Time.time / 60).ToString(),
                        GameManager.Player.level.ToString(),
                        LevelManager.Singleton.getLevelDataByID(LevelManager.LastCompletedLevelID).name,
                        "Source",
                        "1",
                        string.Empty,
                        GameManager.Player.cash.ToString());
                    break;

                case "buy_gold":
                    RGAnalytics.SendEvent("IAP_Store",
                        "Buy_Gold",
                        string.Empty,
                        string.Empty,
                        string.Empty,
                        string.Empty,
                        string.Empty,
                        "Buy Gold Screen",
                        Mathf.FloorToInt(Time.time / 60).ToString(),
                        GameManager.Player.level.ToString(),
                        LevelManager.Singleton.getLevelDataByID(LevelManager.LastCompletedLevelID).name,
                        "Source",
                        "2",
                        string.Empty,
                        GameManager.Player.gold.ToString());
                    break;

                default:
                    break;
            }
        }
    }

    void Update()
    {
        // Every enabled instance with backButtonOnDevice sees the same Escape press and handles it
        // on its own.
        if (backButtonOnDevice && !disabledByTutorial)
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                if (DialogManager.Singleton.HasActiveDialogs())
                    return;
                // A toggle button reacts to Escape only while its own page is showing, which
                // OnClick turns into a move to toggleToPage.
                if (toggleToPage != string.Empty && RedirectUIManager.Singleton.selectedPageName != toPage)
                    return;

                Debug.Log("From [" + RedirectUIManager.Singleton.selectedPageName + "] to [" + toPage + "]");
                OnClick();
            }
        }
    }
}
