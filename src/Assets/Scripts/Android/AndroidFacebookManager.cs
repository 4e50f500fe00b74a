/*
 * Initializes the Prime31 Facebook plugin on Android at start and asks for email, birthday and
 * friends read permissions when login is called. While the component is enabled it listens for the
 * plugin's session-opened and login-failed events. A successful session sends two requests, one
 * for the user's own profile and one for the friends list, and each result is only serialized to
 * JSON and written to the log. A failed login logs the error message.
 */
using UnityEngine;
using Prime31;
using LitJson;
using CodeStage.AntiCheat.ObscuredTypes;

public class AndroidFacebookManager : MonoBehaviour
{
    void Start()
    {
        FacebookAndroid.init(true);
    }
    
    public void login()
    {
        FacebookAndroid.loginWithReadPermissions(new string[] { "email", "user_birthday", "user_friends" });
    }

    void OnEnable()
    {
        FacebookManager.sessionOpenedEvent += OnSuccessLogin;
        FacebookManager.loginFailedEvent += OnloginFailed;
    }

    void OnDisable()
    {
        FacebookManager.sessionOpenedEvent -= OnSuccessLogin;
        FacebookManager.loginFailedEvent -= OnloginFailed;
    }

    void OnGetUser(string response, FacebookMeResult result)
    {
        Debug.Log(JsonMapper.ToJson(result));
    }

    void OnGetFacebookFriends(string response, FacebookFriendsResult result)
    {
        Debug.Log(JsonMapper.ToJson(result));
    }

    void OnSuccessLogin()
    {
        Facebook.instance.getMe(OnGetUser);
        Facebook.instance.getFriends(OnGetFacebookFriends);
    }

    void OnloginFailed(P31Error error)
    {
        Debug.LogError(error.message);
    }
}
