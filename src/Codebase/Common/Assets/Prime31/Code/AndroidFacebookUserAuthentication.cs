/*
 * Runs the Android Facebook login flow and mirrors the session into PlayerLocalData and the Azure
 * profile. Login and logout requests come in as events and open confirmation dialogs; confirming
 * them calls the plugin. Facebook callbacks only store results and raise flags. Update then runs
 * the matching step once per flag: on login it gets the user, then the image URL for that ID, then
 * links the account through AzureUserAuthentication.LinkToFB. The friends list is published the
 * same way. OnEnable and OnDisable attach and detach every handler, so callbacks only reach this
 * object while it is enabled.
 */
using UnityEngine;
using Prime31;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;

public class AndroidFacebookUserAuthentication : MonoBehaviour
{
	//
	// MonoBehaviour
	//
	#region Public Properties
	public UITexture debugProfileImage;
	#endregion Public Properties
	
	#region Private Variables
	/// <summary>
	/// Filled by Start and also found lazily by the azureUserAuthentication property, so it is
	/// still set if Start has not run yet.
	/// </summary>
	private AzureUserAuthentication _azureUserAuthentication;
	/// <summary>
	/// The three flags below are set by callbacks and cleared by Update just before it runs the
	/// deferred step, so each step runs once per time its flag is set.
	/// </summary>
	private bool canOnGetUser = false;
	private bool canOnFetchProfileImage = false;
	private bool canUpdateFacebookFriendsIdis = false;

	/// <summary>
	/// Granted on a successful login only while canEarnFreeGold is true, which makes it a one-time
	/// reward per PlayerPrefs store.
	/// </summary>
	public ObscuredInt rewardGold = 10;

	/// <summary>
	/// Reused for every friends response and cleared at the start of each one.
	/// </summary>
	private List<string> _facebookFriendIds = new List<string>();

	#endregion Private Variables

	/// <summary>
	/// Looks the component up in the scene only while the cached field is null, so a successful
	/// lookup is reused afterwards.
	/// </summary>
	public AzureUserAuthentication azureUserAuthentication
	{
		get
		{
			if (_azureUserAuthentication == null) {
				_azureUserAuthentication = GameObject.FindObjectOfType(typeof(AzureUserAuthentication)) as AzureUserAuthentication;
			}
			return _azureUserAuthentication;
		}
	}
	
	void Awake() {
		// shows debug messages
		FacebookAndroid.init(true);
	}
	
	// Use this for initialization
	void Start ()
	{
		_azureUserAuthentication = FindObjectOfType(typeof(AzureUserAuthentication)) as AzureUserAuthentication;
		if (debugProfileImage != null)
		    debugProfileImage.mainTexture = GameManager.Player.profileImage;
		// Restoring the session and clearing stale Facebook data only happens in scene index 0;
		// other scenes keep what is already stored.
		if (Application.loadedLevel != 0) return;
	    if (FacebookAndroid.isSessionValid()) {
	        
            // If our player comes with null or empty fb id it means that we've reset our azure database but left our facebook session opened.
	        if (PlayerLocalData.PlayerData != null)
	        {
	            if (PlayerLocalData.PlayerData.facebookId == string.Empty || PlayerLocalData.PlayerData.facebookId == null)
	            {
                    logout();
                    return;
	            }
	        }

		    // Drops any pending user step; only the friends list is refreshed for a session that
		    // was already open.
		    canOnGetUser = false;
		    Facebook.instance.getFriends (OnGetFacebookFriends);
		} else {
			// With no valid session, the stored Facebook ID, name and image URL are blanked so the
			// rest of the game treats the player as logged out.
			PlayerLocalData.FacebookID = string.Empty;
			PlayerLocalData.FacebookName = string.Empty;
			PlayerLocalData.FacebookProfileImageURL = string.Empty;
		}
	}
	
	void OnEnable()
	{
		Events.instance.AddListener<FacebookTriggerLoginEvent>(OnFacebookTriggerLogin);
		Events.instance.AddListener<FacebookTriggerLogoutEvent>(OnFacebookTriggerLogout);
		Events.instance.AddListener<UIDialogActionEvent>(OnUIDialogAction);
		Prime31.FacebookManager.sessionOpenedEvent += OnSuccessLogin;
		Prime31.FacebookManager.loginFailedEvent += OnloginFailed;
	}
	
	void OnDisable()
	{
		Events.instance.RemoveListener<FacebookTriggerLoginEvent>(OnFacebookTriggerLogin);
		Events.instance.RemoveListener<FacebookTriggerLogoutEvent>(OnFacebookTriggerLogout);
		Events.instance.RemoveListener<UIDialogActionEvent>(OnUIDialogAction);
		Prime31.FacebookManager.sessionOpenedEvent -= OnSuccessLogin;
		Prime31.FacebookManager.loginFailedEvent -= OnloginFailed;
	}
	
	//
	// Update
	//
	void Update()
	{
	    // Each flag is cleared before its step runs, so a callback that sets the flag again during
	    // that step queues a new run for the next frame.
	    if (canOnFetchProfileImage) {
	        canOnFetchProfileImage = false;
		    OnFetchProfileImage();
	    }

	    if (canOnGetUser) {
	        canOnGetUser = false;
		    FBHelper.Singleton.getFacebookImageURLByUserId(PlayerLocalData.FacebookID, OnFetchProfileImageURL);
	    }

		if (canUpdateFacebookFriendsIdis) {
			canUpdateFacebookFriendsIdis = false;
			// Stores the friend IDs locally and tells the leaderboard about them in the same
			// frame.
			PlayerLocalData.FacebookFriendsIDs = _facebookFriendIds;
			Events.instance.Raise(new LeaderoardFBEvent(_facebookFriendIds));
		}
	}
	
	//
	// Event Handlers
	//
	
	private void OnFacebookTriggerLogin(FacebookTriggerLoginEvent e)
	{
		Events.instance.Raise(FacebookDialogManager.Singleton.loginInfoDialog);
	}
	
	private void OnFacebookTriggerLogout(FacebookTriggerLogoutEvent e)
	{
		Events.instance.Raise(FacebookDialogManager.Singleton.logoutInfoDialog);
	}

    private void OnUIDialogAction(UIDialogActionEvent e)
    {
        // Only Confirm on the login or logout info dialog is handled here; Cancel on the login
        // dialog is handled by FacebookDialogManager.
        if (e.sender.ID == FacebookDialogManager.Singleton.loginInfoDialog.ID && e.action == UIDialogActionEvent.Action.Confirm)
        {
            e.sender.hide();
            confirmLogin();
        }
        else if (e.sender.ID == FacebookDialogManager.Singleton.logoutInfoDialog.ID && e.action == UIDialogActionEvent.Action.Confirm)
        {
            e.sender.hide();
            confirmLogout();
        }
    }

    /// <summary>
    /// Stored in PlayerPrefs and defaults to 1 (true) when the key is missing; false is written as
    /// -1, and any stored value other than 1 reads as false.
    /// </summary>
    private bool canEarnFreeGold
    {
        get
        {
            return (PlayerPrefs.GetInt("Facebook_User_Can_Earn_Free_Gold", 1) == 1);
        }
        set
        {
            int val = (value == false ? -1 : 1);
            PlayerPrefs.SetInt("Facebook_User_Can_Earn_Free_Gold", val);
        }
    }
	
	private void confirmLogin()
	{
		Debug.Log("confirmLogin");
		login();
	}
	
	private void confirmLogout()
	{
		Debug.Log("confirmLogout");
		logout();
	}
	
	private void login()
	{
		// The result comes back through sessionOpenedEvent or loginFailedEvent, which OnEnable
		// hooks to OnSuccessLogin and OnloginFailed.
		FacebookAndroid.loginWithReadPermissions(new string[] { "public_profile", "email", "user_birthday", "user_friends" });
        EventTrackingManager.FuseEventTracking.RegisterLoginToFacebookEvent(); 
	}
	
	private void logout()
	{
		// Clears deferred steps that are already queued, so a pending image lookup or Azure link
		// does not run after the logout.
		canOnGetUser = false;
		canOnFetchProfileImage = false;
		AzureUserAuthentication azureUserAuthentication = FindObjectOfType(typeof(AzureUserAuthentication)) as AzureUserAuthentication;
		if(azureUserAuthentication != null) {
            // A name or image URL is kept only if the player set it apart from Facebook; for
            // example, if Name and FacebookName are both "Ann", an empty name is sent to Azure.
            string playerName = PlayerLocalData.Name == PlayerLocalData.FacebookName ? string.Empty : PlayerLocalData.Name;
            string playerURLProfileImage = PlayerLocalData.URLProfileImage == PlayerLocalData.FacebookAzureProfileImageUrl ? string.Empty : PlayerLocalData.URLProfileImage;

			PlayerLocalData.FacebookName = string.Empty;
			PlayerLocalData.FacebookProfileImageURL = string.Empty;
			PlayerLocalData.FacebookID = string.Empty;

            azureUserAuthentication.UpdatePlayerInfo(playerName, playerURLProfileImage);
		}
		
		// The plugin logout runs even if no Azure component is found; in that case the local
		// Facebook fields are left as they were.
		FacebookAndroid.logout();
	}
	
	private void OnGetUser (string response, FacebookMeResult result)
	{
		// Update uses the stored FacebookID on the next frame to ask FBHelper for the profile
		// image URL. Clearing canOnFetchProfileImage makes LinkToFB wait for the URL of this ID.
		canOnGetUser = true;
		PlayerLocalData.FacebookName = result.name;
		PlayerLocalData.FacebookID = result.id;
		canOnFetchProfileImage = false;

	}

	/// <summary>
	/// Last step of the login chain. It runs only after OnFetchProfileImageURL has stored the URL,
	/// so LinkToFB sees the name, ID and image URL already set.
	/// </summary>
	private void OnFetchProfileImage()
	{
		if (azureUserAuthentication != null) {
			azureUserAuthentication.LinkToFB ();
		} else {			
			Debug.LogError("OnFetchProfileImage: azureUserAuthentication == null");
		}
	}

    private void OnFetchProfileImageURL(string url)
    {
        PlayerLocalData.FacebookProfileImageURL = url;
        canOnFetchProfileImage = true;
        if(debugProfileImage != null)
            debugProfileImage.mainTexture = GameManager.Player.profileImage;
    }
	
	private void OnGetFacebookFriends(string response, FacebookFriendsResult result)
	{
		// Clearing first means a null result still publishes an empty list through Update.
		_facebookFriendIds.Clear();
		
		if (result == null) {
			// == null
			Debug.Log("OnGetFacebookFriends: result == null");
		} else {
			// != null
			for (int i = 0; i < result.data.Count; i++)
				_facebookFriendIds.Add(result.data[i].id);
		}

		canUpdateFacebookFriendsIdis = true;
	}
	
	// Open Session
	private void OnSuccessLogin()
	{
        // The free gold dialog and reward are given only on the first successful login for this
        // PlayerPrefs store; after that the flag is stored as false.
        if(canEarnFreeGold)
        {
            DialogStackManager.Singleton.AddDialogToStack(FacebookDialogManager.Singleton.freeGoldDialog, true);
            GameManager.Player.gold += rewardGold;
            canEarnFreeGold = false;
        }

		// Both requests go out at once; their callbacks set separate flags, so the user chain and
		// the friends update run independently in Update.
		Facebook.instance.getMe (OnGetUser);
		Facebook.instance.getFriends (OnGetFacebookFriends);
	}
		
	// Failed Session
	private void OnloginFailed( P31Error error)
	{
		Debug.LogError(error.message);
	}
}
