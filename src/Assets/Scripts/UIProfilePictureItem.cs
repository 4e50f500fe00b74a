/*
 * Shows one profile picture choice and reports clicks to EditProfile.SelectProfileImage with its
 * index and image value. A value containing ".png" is loaded as a texture through ImageDataHelper;
 * anything else is used as a sprite name. Index -1 marks the item for the player's own picture,
 * which loads the stored profile image URL on enable.
 */
using UnityEngine;
using System.Collections;

public class UIProfilePictureItem : MonoBehaviour {
    public UITexture uitProfileImage;
    public UISprite profileSprite;
    public string profileImage;
    public int index = -1;

    void OnEnable() {
        if (index == -1)
            SetTexture(PlayerLocalData.FacebookAzureProfileImageUrl);

        // The dialog's cancel button is enabled only once the player's profile exists.
        GetComponent<UIShowDialogButton>().dialog.buttonCancelEnabled = GameManager.Player.profileIsCreated;
    }

    public void SetTexture(string _profileImage = "") {
        profileImage = _profileImage;
        if (_profileImage.Contains(".png")) {
            uitProfileImage.gameObject.SetActive(true);
            profileSprite.gameObject.SetActive(false);
            // The load runs as a coroutine; a null texture from the callback falls back to
            // GameManager.Singleton.defaultProfileImage.
            StartCoroutine(ImageDataHelper.getTexture2DProfileImage((texture) => {
                if (texture != null) {
                    uitProfileImage.mainTexture =  texture;
                }else {
                    if (texture == null)
                        texture = GameManager.Singleton.defaultProfileImage;
                    uitProfileImage.mainTexture = texture;
                }
            }, _profileImage));
        }
        else {
            uitProfileImage.gameObject.SetActive(false);
            profileSprite.gameObject.SetActive(true);
            profileSprite.spriteName = _profileImage;
            if (index == -1) { // Assign for new create user
                profileSprite.spriteName = "Profile_Images";
            }
        }
    }

    void OnClick() {
        EditProfile.SelectProfileImage(index, profileImage);
    }

    System.Collections.IEnumerator ie_Fix_Depth() {
        yield return new WaitForEndOfFrame();
        uitProfileImage.depth += 1;
    }
}
