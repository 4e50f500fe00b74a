/*
 * Paints a row of slot sprites. The highlight index wins, then indices below active, then those
 * below inactive, then empty.
 */
using System.Collections.Generic;
using UnityEngine;

public class UpgradeSlots : MonoBehaviour {

	public List<UISprite> sprites;
	public string activeSprite;
	public string inactiveSprite;
	public string emptySprite;
	public string highlightSprite;

	public void UpdateState(int active, int inactive, int highlight) {
		for (int i = 0; i < sprites.Count; i++) {
			sprites[i].spriteName = (i == highlight ? highlightSprite : i < active ? activeSprite : i < inactive ? inactiveSprite : emptySprite);
            // An empty sprite name hides the slot.
            sprites[i].alpha = (sprites[i].spriteName == string.Empty ? 0 : 1);
		}
	}
}
