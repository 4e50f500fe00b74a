/*
 * Sets one sprite to the configured colour each time this component is enabled.
 */
using UnityEngine;

public class UISpriteColorChangerOnEnable : MonoBehaviour {
	
	public UISprite	element;
	public Color color;
	
	void OnEnable () {
		element.color = color;
	}
}
