/*
 * Each time this component is enabled, sets every listed sprite and label to one configured
 * colour. Empty lists change nothing.
 */
using UnityEngine;

public class UISpritesColorChangerOnEnable : MonoBehaviour {
	
	public UISprite[] spriteList;
	public UILabel[] labelList;
	public Color color;
	
	void OnEnable () {
		foreach (var item in spriteList) {
			item.color = color;
		}
		foreach (var item in labelList) {
			item.color = color;
		}
	}
}
