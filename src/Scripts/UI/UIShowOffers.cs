/*
 * Free-cash offer button: each frame the exlMark sprite mirrors whether the ads manager can grant
 * free cash. A click opens the free-cash dialog when an attached UIImageButton or UIButton is
 * enabled.
 */
using UnityEngine;

public class UIShowOffers : MonoBehaviour {
    private UIImageButton uiImageButton;
    private UIButton uiButton;
    public UISprite exlMark;
    
    private void Start () {
        uiImageButton = GetComponent<UIImageButton> ();
        uiButton = GetComponent<UIButton> ();
    }

    private void Update () {
        if (exlMark != null) {
            exlMark.enabled = AdsManager.Singleton.CanEarnFreeCash();
        }
    }

    private void OnClick () {
        // A missing button component only logs an error; the check below then finds nothing
        // enabled, so no dialog opens.
        if (uiImageButton == null && uiButton == null) {
            Debug.LogError ("UIImageButton/UIButton component is missing!! Add UIImageButton or UIButton component to " + gameObject.name + " GameObject");
        }

        if ((uiImageButton != null && uiImageButton.isEnabled) || (uiButton != null && uiButton.enabled)) {
            AdsManager.Singleton.showFreeCashDialog ();
        }
    }
}
