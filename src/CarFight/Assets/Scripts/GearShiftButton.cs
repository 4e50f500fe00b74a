/*
 * Button that exposes the player's car; setActive stores its flag and dims the background to half
 * alpha when inactive.
 */
using UnityEngine;

public class GearShiftButton : MonoBehaviour {

	public UISprite background;
	
	public Car car {
		get { return GameManager.Player.car; }
	}

	private bool isActive = true;

	void OnClick()
	{
		if(isActive) {

		}
	}
	
	public void setActive(bool value)
	{
		isActive = value;
		background.alpha = value ? 1f : 0.5f;
	}
	
	void Update () 
	{
	}
}
