/*
 * Sets the level's objective text on a single label.
 */
using UnityEngine;

public class UILevelPreviewObjective : MonoBehaviour {
	
	public UILabel lb_description;
	
	public void setText (string _text) {
		lb_description.text = _text;
	}
}
