/*
 * Drives a radial nitro sprite in Cruise mode. Once nitro is ready and the top panel bar is at
 * least 0.5, the sprite fills and shows nitroNormal. While nitro is on it shrinks with
 * progressValue; otherwise it goes transparent and the optional background dims. A full sprite
 * blinks, and the first instance to start becomes Singleton.
 */
using UnityEngine;

public class NitroRadialProgressbarAction : Action {
	
	[HideInInspector]
	public UISprite  sprite;
	public UISprite  background;
	public Color nitroNormal = Color.red;	
	public Color nitroSuper = Color.white;
	public float emptyBackgroundAlpha = 0.5f;
	public float fadeinTime = 1;
	public float fadeoutTime = 0.6f;
	private bool up = false;
	private bool canGetNewNitro = true;
	
	// Static singleton property
	public static NitroRadialProgressbarAction Singleton { get; private set; }

	void Start(){
		// Any inspector value for nitroNormal is replaced with red here.
		nitroNormal = Color.red;
		if(Singleton == null){
			Singleton = this;
		}
		sprite = GetComponent<UISprite >();
	}
	void Update () {
		
		// Blink effect
		if(sprite.fillAmount >= 1){
			if(up){
				sprite.alpha += Time.deltaTime * fadeinTime;
				if(sprite.alpha >= 1){
					up = !up;	// go down
				}
			}else{
				sprite.alpha -= Time.deltaTime * fadeoutTime;
				if(sprite.alpha <= 0){
					up = !up;	// go up
				}
			}
			// The green channel tells the colours apart, since white has 1 and red 0. Either match
			// overwrites the up/down fade above with a cosine pulse, which runs twice as fast for
			// white as for red.
			if (sprite.color.g.Equals(Color.white.g))
			{
				sprite.alpha = Calculator.Map(Mathf.Cos((Time.time* 40)),-1,1,0.1f,1);
			}
			else if (sprite.color.g.Equals(Color.red.g))
			{
				sprite.alpha = Calculator.Map(Mathf.Cos((Time.time* 20)),-1,1,0.1f,1);
			}
		}else{
			up = false;
			sprite.alpha = 1;
		}
		
		
		
		if(GameManager.getMode() == GameManager.Mode.Cruise){

			if(GameManager.Player.car == null	 && GameManager.Player.car == null	){ return; }				
			
			Nitro nitro = GameManager.Player.car.nitro;
			
			if(nitro == null) {
				return;
			}
			
			if (nitro.isReady && TopPanel.Singleton.nitroProgressBar >= 0.5f) {
				// canGetNewNitro lets the ready state refill the sprite only once. It is set again
				// only while nitro is on.
				if (canGetNewNitro == false)
					return;
				
				sprite.color = nitroNormal;
				sprite.fillAmount = 1;
				canGetNewNitro = false;
				
				if (background != null)
					background.alpha=1;
			} else if(nitro.isOn) {
				canGetNewNitro = true;
				// progressValue is read out of 100, so 40 gives a fill of 0.4.
				sprite.fillAmount = (float)nitro.progressValue / 100;
			}else{
				sprite.color = new Color(0,0,0,0);
				if (background != null)
					background.alpha=emptyBackgroundAlpha;
			}
		}
	}
	
	public override void OnEnter() {
		gameObject.SetActive(true);
	}
}
