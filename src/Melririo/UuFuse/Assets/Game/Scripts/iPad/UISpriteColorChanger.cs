/*
 * Sets one sprite to the configured colour each time this object is clicked.
 */
using UnityEngine;

public class UISpriteColorChanger : MonoBehaviour {
	
	public UISprite	element;
	public Color color;
	
	void OnClick () {
		element.color = color;
	}
}
