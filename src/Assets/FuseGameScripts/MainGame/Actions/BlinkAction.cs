/*
 * Makes the UIPanel on the same GameObject blink for a while after OnEnter or a
 * TriggerMPButtonEvent by pulsing its alpha each frame, and holds alpha at 1 once the countdown
 * runs out.
 */
using UnityEngine;

public class BlinkAction : Action {
	public float time=10;
	public float speed=3;
	private float currentTime=0;
	private UIPanel panel;

	private void Awake() {
		
		panel = gameObject.GetComponent<UIPanel>();
	}
	
	private void OnEnable() {
		Events.instance.AddListener<TriggerMPButtonEvent>(OnTriggerMPButton);
	}
	
	private void OnDisable() {
		Events.instance.RemoveListener<TriggerMPButtonEvent>(OnTriggerMPButton);
	}
	
	private void OnTriggerMPButton(TriggerMPButtonEvent e){
		OnEnter();
	}

	public override void OnEnter() {
		if(enabled) {
			currentTime = time;
		}
	}
	
	private void Update() {
		if(panel!=null && currentTime>0){
			currentTime-=Time.deltaTime*speed;
			// |sin| runs from 0 to 1, so alpha swings between 0.5 and 1. With time 10 and speed 3
			// the blinking lasts about 3.3 seconds.
			float value =  1- Mathf.Abs(Mathf.Sin(currentTime)) * .5f; 
			panel.alpha = value;
		}else if(panel!=null){
			panel.alpha = 1;
		}

	}


}
