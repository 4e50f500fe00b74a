/*
 * Fades a panel's alpha along either a fade-in or a fade-out curve, advancing position _t from 0
 * to 1 every frame. Fade-out raises UIFaderFadeOutCompletedEvent once when it ends. The last
 * instance to run Awake becomes Singleton.
 */
using UnityEngine;

public class UIFader : MonoBehaviour {

	public static UIFader Singleton { get; set;} 
	
	public static UIFader AlreadyExists {
		get{
			return GameObject.FindObjectOfType(typeof(UIFader)) as UIFader;
		}
	}
	
	public UIPanel panel;
	public AnimationCurve fadeInCurve;
	public AnimationCurve fadeOutCurve;
	
	private float _t = 0;
	
	private AnimationCurve currentCurve;
	
	private bool isFadeOutePlaying;
	
	private float fadeInSpeed = 10;
	private float fadeOutSpeed = 2;
	
	private float currentSpeed = 1;
	
	public void playFadeIn(float position = 0){
		// Calling again while this curve is current does not restart it. The position argument
		// lets a fade-in begin partway along the curve.
		if(currentCurve == fadeInCurve)
			return;
		currentCurve = fadeInCurve;
		_t = position;
		currentSpeed = fadeInSpeed;
		alpha = currentCurve.Evaluate(this._t);

	}
	
	public void playFadeOut(){
		if(currentCurve == fadeOutCurve)
			return;
		currentCurve = fadeOutCurve;
		_t = 0;
		currentSpeed = fadeOutSpeed;
		isFadeOutePlaying = true;
		alpha = currentCurve.Evaluate(this._t);
	}
	
	public bool isFadeOutCompleted{
		get{
			return currentCurve == fadeOutCurve && _t >= 1;
		}
	}
	
	public bool isFadeInCompleted{
		get{
			return currentCurve == fadeInCurve && _t >= 1;
		}
	}
	

	void Awake(){
		Singleton = this;
	}
	
	void Update () {
		if(currentCurve != null && _t < 1){
			// With speeds 10 and 2, fade-in reaches the end five times sooner than fade-out.
			_t += GameManager.Pause.fixedRealDeltaTime * currentSpeed;
			
			_t = Mathf.Clamp(_t, 0.0f, 1.0f);
			
			alpha = currentCurve.Evaluate(this._t);
		}
		
		// isFadeOutePlaying makes sure the completion event is raised only once per fade-out.
		if(this.isFadeOutePlaying && isFadeOutCompleted){
			isFadeOutePlaying = false;
			Events.instance.Raise(new UIFaderFadeOutCompletedEvent());
		}
		
		
	}
	
	
	public float alpha{
		get{
			return panel.alpha;
		}
		set{
			panel.alpha = Mathf.Clamp(value, 0.0f, 1.0f);
		}
	}
}
