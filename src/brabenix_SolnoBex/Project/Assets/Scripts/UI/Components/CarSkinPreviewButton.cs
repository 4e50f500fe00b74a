/*
 * Shows one skin as a preview button. Assigning carSkin renames the object and refreshes its
 * icons, and a click asks the owning CarCustomizeUI to preview the skin.
 */
using UnityEngine;

public class CarSkinPreviewButton : MonoBehaviour {
    [HideInInspector]
    public CarCustomizeUI _carCustomizeUi;
    CarSkin _carSkin;
    string _initialName; 

    [System.Serializable]
    public class UI
    {
        public UISprite skinIcon;
        public UISprite installedIcon;
        public UISprite availableIcon;
        public UISprite lockedIcon;
    }
    public UI ui = new UI();

    public void Awake()
    {
        // The base name is captured once so that each assignment rebuilds the name rather than
        // appending to it, giving the base name plus (id) or (null).
        _initialName = gameObject.name;
    }
    public CarSkin carSkin 
        { 
        get
        {
            return _carSkin;
        }
        set 
        {
            gameObject.name = _initialName + (value == null? "(null" : "("+value.id) + ")"; 
            _carSkin = value;
            RefreshUI();
        }}

    private void OnClick()
    {
        if (_carCustomizeUi != null && _carSkin != null)
        {
           _carCustomizeUi.PreviewSkin(_carSkin);
        }
    }

    public void RefreshUI() 
    {
        // A null skin hides the button.
        if (_carSkin == null)
        {
            gameObject.SetActive(false);
            return;
        }

        gameObject.SetActive(true);

        ui.skinIcon.spriteName = _carSkin.id;

        ui.installedIcon.gameObject.SetActive(_carSkin.isSelected);

        ui.availableIcon.gameObject.SetActive(!_carSkin.isSelected && _carSkin.isPurchased);

        // A default skin never shows the lock. If it is neither selected nor purchased, it shows
        // no status icon at all.
        ui.lockedIcon.gameObject.SetActive(!_carSkin.isDefault && !_carSkin.isSelected && !_carSkin.isPurchased);
    }
}
