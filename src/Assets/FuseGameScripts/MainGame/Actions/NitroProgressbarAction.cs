/*
 * Shows the nitro amount as a coloured number in Cruise mode. It hides itself at Start and
 * whenever nitro reaches 0, and OnEnter shows it again.
 */
using UnityEngine;

public class NitroProgressbarAction : Action {
	public UILabel label;
	
	void Start(){
		gameObject.SetActive(false);
	}
	
	void Update(){
		if(GameManager.getMode() == GameManager.Mode.Cruise){
			Nitro nitro = GameManager.Player.car.nitro;

			// Over 67 shows green, over 34 yellow, and anything lower red.
			if(nitro.progressValue > 67){
				label.color = Color.green;
			}else if(nitro.progressValue > 34) {
				label.color = Color.yellow;
			}else{
				label.color = Color.red;
			}			
				
			label.text = nitro.progressValue.ToString();
			
			if(nitro.progressValue == 0){
				gameObject.SetActive(false);
			}
		}
	}
	
	public override void OnEnter() {
		gameObject.SetActive(true);
	}
}
