/*
 * Tints every listed sprite and label with enabledColor when this component is enabled, and with
 * disabledColor when it is disabled.
 */
using UnityEngine;

public class UIColorToggler : MonoBehaviour {
	
	public UISprite[] spriteList;
	public UILabel[] labelList;
	
	public Color enabledColor;
	public Color disabledColor;
	
	void OnEnable () {
		
		foreach (UISprite root in spriteList) {
			root.color = enabledColor;
		}
		foreach (UILabel root in labelList) {
			root.color = enabledColor;
		}
	}
	void OnDisable () {
		foreach (UISprite root in spriteList) {
			root.color = disabledColor;
		}
		foreach (UILabel root in labelList) {
			root.color = disabledColor;
		}
	}
}
