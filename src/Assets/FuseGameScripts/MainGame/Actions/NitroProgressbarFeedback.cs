/*
 * Recolours the nitro sprite every frame: nitroLow below half capacity and nitroHalfFull from half
 * capacity up. At half capacity alpha is held at 1, and at full capacity the blinker drives it.
 */
using UnityEngine;

public class NitroProgressbarFeedback : Action {
	public UISpriteAlphaAnimator blinker;

	public Color nitroLow = Color.red;	
	public Color nitroHalfFull = Color.white;	
	private UISprite  sprite;

	void Start(){
		sprite = GetComponent<UISprite >();
	}

	void Update () {
		
		if(GameManager.Player.car == null	 && GameManager.Player.car == null	){ return; }				
		
		if(GameManager.Player.car.nitro.isHalfFullCapacity || GameManager.Player.car.nitro.isFullCapacity){ 
			sprite.color = nitroHalfFull;
			if(GameManager.Player.car.nitro.isFullCapacity){
				blinker.update();				
			}else{
				sprite.alpha = 1;
			}
		}else{
			sprite.color = nitroLow;			
		}
		
	}
}
