/*
 * Drives the edit-profile dialog: it keeps the chosen nickname and profile image in static fields,
 * shows or hides a uGUI canvas when the "edit_profile" dialog is shown, and handles its confirm or
 * cancel. OnEnable subscribes to the dialog events and calls Reset to load the saved name and
 * image. Confirming is free the first time a profile is created; later edits cost price gold.
 * Either way the dialog closes and the game unpauses.
 */
using UnityEngine;
using System.Collections;

public class EditProfile : MonoBehaviour 
{
    public UIInput nicknameInput;
    public UnityEngine.UI.InputField nicknameInputField;
    public Canvas canvas;
    public UIAnchor anchor;

    public UITexture uitProfileImage;

    /// <summary>
    /// Gold charged per edit after the first profile; EditProfileButton also reads it for its label
    /// and its own gold check.
    /// </summary>
    public static int price = 100;
    public static int profileImageIndex;
    public static string profileImageName;
    public static string nickname;

    public static EditProfile Singleton { get; private set; }

    void Awake()
    {
        Singleton = this;

        if (ConfigDataManager.Singleton != null)
        {
            ConfigDataManager.Singleton.setData(this);
        }
    }

    void OnEnable ()
    {
        Events.instance.AddListener<UIDialogActionEvent>(OnDialogAction);
        Events.instance.AddListener<UIShowDialogEvent>(OnUIShowDialog);
        canvas.gameObject.SetActive(false);
        // Reset needs nicknameInputField and GameManager.Player to be available when the object is
        // enabled.
        Reset();
    }

    public void Reset()
    {
        Debug.Log("EditProfile.Reset()");
        nickname = PlayerLocalData.Name;

        Debug.Log("\t nickname = " + nickname);
        // Caps the nickname at 11 characters, so a 14-character saved name keeps its first 11.
        nickname = nickname.Length <= 11 ? nickname : nickname.Substring(0,11);

        nicknameInputField.text = nickname;
        Debug.Log("\t capped nickname = " + nickname);

        // An index of -1 takes the Facebook image URL; any other index takes the stored profile
        // image URL.
        int index = GameManager.Player.profileImageIndex;
        SelectProfileImage(index, index != -1 ? PlayerLocalData.URLProfileImage : PlayerLocalData.FacebookAzureProfileImageUrl);
        profileImageIndex = index;
        profileImageName = index != -1 ? PlayerLocalData.URLProfileImage : PlayerLocalData.FacebookAzureProfileImageUrl;
    }

    void OnDisable()
    {
        Events.instance.RemoveListener<UIDialogActionEvent>(OnDialogAction);
        Events.instance.RemoveListener<UIShowDialogEvent>(OnUIShowDialog);
    }

    void OnDialogAction(UIDialogActionEvent e)
    {
        if (e.sender.ID == "edit_profile" && e.action == UIDialogActionEvent.Action.Confirm)
        {
            Debug.Log("Edi profile pause");
            // After the first profile, confirming costs gold. Without enough gold, an
            // out-of-resource event is raised and nothing is saved, though the dialog still closes
            // below.
            if (GameManager.Player.profileIsCreated)
            {
                if (GameManager.Player.gold >= EditProfile.price)
                {
                    GameManager.Player.gold -= EditProfile.price;
                    SaveProfile();
                }
                else
                {
                    Events.instance.Raise(new OutOfResourceEvent(Currency.Gold));
                }
            }
            else
            {
                GameManager.Player.profileIsCreated = true;
                SaveProfile();
                DialogStackManager.Singleton.ShowDialog();
            }
        }

        // Runs for any action on this dialog, confirm or not. It restores the UI hidden for the
        // pause, shows the timer again and unpauses.
        if (e.sender.ID == "edit_profile")
        {
            canvas.gameObject.SetActive(false);
            Debug.Log("Edi profile pause");

            foreach (GameObject _gameObj in SceneFadeInOut.Singleton.UIHideOnPause)
            {
                if (_gameObj == null) continue;
                NGUITools.SetActive(_gameObj, true);
            }

            if (TimerUI.Singleton != null)
            {
                TimerUI.Singleton.gameObject.SetActive(true);
            }

            GameManager.Pause.setState(false);
        }
    }

    void OnUIShowDialog (UIShowDialogEvent e)
    {
        if (e.ID == "edit_profile") 
        {
            nicknameInputField.text = nickname;
            SetTexture(profileImageName);
            canvas.gameObject.SetActive(true);
            // The canvas renders through the NGUI anchor's camera so it lines up with the rest of
            // the dialog.
            canvas.worldCamera = anchor.uiCamera;
        } else {
            canvas.gameObject.SetActive(false);
        }
    }

    public void SetNickname()
    { 
        nickname = nicknameInputField.text;
    }

    /// <summary>
    /// Checks only the last character, meant to run after each edit. "Bob!" becomes "Bob", so at
    /// most one character is removed per call.
    /// </summary>
    public void ValidateNickname()
    {

        string str = nicknameInputField.text;
        if (str.Length == 0) return;
        var lastChar = str[str.Length - 1];

        if (!char.IsLetterOrDigit(lastChar) || char.IsWhiteSpace(lastChar))
        {
            nicknameInputField.text = str.Substring(0, str.Length - 1);
        }
    }

    /// <summary>
    /// Names containing ".png" are loaded by coroutine, with the default image when the load yields
    /// null. Other names are looked up as built-in images, also falling back to the default. The
    /// default argument "" takes the lookup path.
    /// </summary>
    public void SetTexture(string _profileImage = "")
    {
        if(_profileImage.Contains(".png")){
            StartCoroutine(ImageDataHelper.getTexture2DProfileImage((Texture2D texture) => 
                {
                    if (texture != null) {
                        uitProfileImage.mainTexture = texture;
                    } else {
                        
                        if (texture == null)
                        {
                            texture = GameManager.Singleton.defaultProfileImage;
                        }
                        uitProfileImage.mainTexture = texture;
                    }
                }
            , _profileImage));

        }
        else
        {
            uitProfileImage.mainTexture = GameManager.Singleton.getFakeProfileImageByName(_profileImage);
            if (uitProfileImage.mainTexture == null)
                uitProfileImage.mainTexture = GameManager.Singleton.defaultProfileImage;
        }
        // Each call raises the texture's depth by one at the end of the frame.
        StartCoroutine(ie_Fix_Depth());
    }

    /// <summary>
    /// Saves the image index locally and sends the nickname and image name to the Azure component
    /// if one is in the scene. The analytics event goes only to non-Facebook players and reads the
    /// values stored in PlayerLocalData, not the static fields.
    /// </summary>
    private void SaveProfile()
    {
        GameManager.Player.profileImageIndex = profileImageIndex;
        AzureUserAuthentication _azure = GameObject.FindObjectOfType<AzureUserAuthentication>();
        if (_azure != null)
        {
            Debug.Log("Nickname: " + nickname + " , profileImageName: " + profileImageName);
            _azure.UpdatePlayerInfo(nickname, profileImageName);
        }

        if (string.IsNullOrEmpty(PlayerLocalData.FacebookName))
        {

            RGAnalytics.SendEvent("Create_Profile", "Normal_Profile", PlayerLocalData.URLProfileImage, PlayerLocalData.Name, 
                          string.Empty, string.Empty, string.Empty,
                          string.Empty, string.Empty, string.Empty,
                          string.Empty, string.Empty, string.Empty,
                          string.Empty, string.Empty);
        }

        Debug.Log("SAVE PROFILE " + PlayerLocalData.URLProfileImage + " | " + PlayerLocalData.Name);
    }

    private void OnSubmit()
    {
    }

    /// <summary>
    /// Only stores the choice; the texture is not changed until SetTexture is called.
    /// </summary>
    public static void SelectProfileImage(int index, string profileImage="")
    {
        profileImageIndex = index;
        profileImageName = profileImage;
    }

    System.Collections.IEnumerator ie_Fix_Depth(){
        yield return new WaitForEndOfFrame();
        uitProfileImage.depth ++;
    }
}
