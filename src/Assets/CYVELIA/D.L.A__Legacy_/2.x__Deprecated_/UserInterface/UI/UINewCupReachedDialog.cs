/*
 * When the dialog "next_cup_reached" is shown, sets the cup sprite to the big icon for the
 * player's current position. It listens only while enabled and leaves the sprite unchanged when
 * data or the cup is missing.
 */
using UnityEngine;

public class UINewCupReachedDialog : MonoBehaviour {
	public UISprite cupSprite;
	
	void OnEnable() {
		Events.instance.AddListener<UIShowDialogEvent>(OnShowDialog);
	}

	void OnDisable() {
		Events.instance.RemoveListener<UIShowDialogEvent>(OnShowDialog);
	}
	
	private void OnShowDialog(UIShowDialogEvent e) {
		if( e.ID == "next_cup_reached" && CupManager.Singleton != null && CupManager.Singleton.playerData != null){
			Cup cup = CupManager.Singleton.data.GetCupData(CupManager.Singleton.playerData.position);
			if(cup != null){
				cupSprite.atlas = cup.atlas;
				cupSprite.spriteName = cup.bigIconSpriteName;
			}
		}
	}
}
