/*
 * Keeps a fuel progress bar, a "fuel/max" label and a time-to-refill label in step with
 * FuelManager, refreshing on fuel change and on timer tick events. Used fuel shows a floating "-N"
 * feedback; a zero-or-less use blinks the bar through blinkCurve, which Update applies to the bar
 * alpha. The fill is kept in a static field on disable and restored on enable, so it is shared by
 * every instance.
 */
using UnityEngine;

public class UIFuelProgressbar: MonoBehaviour {
	
	private UIProgressbar _progressbar;
	
	public UITextInfoFeedback feedback;
	public UILabel timeToFill;
	public UISprite timeBgGrey;
	public UISprite timeBgRed;
	public UISprite costPerLevelSprite;
	
	public UIProgressbarFeedback progressbarFeedback;
	
	[AnimationFloatCurve(0, 10, true)]
	public AnimationFloatCurve blinkCurve;
	
	private bool showProgresValue;
	private static float _currentAmount;
	
	
	UIProgressbar progressbar{
		get{
			if(_progressbar == null){
				_progressbar = this.GetComponent<UIProgressbar>();
			}
			return _progressbar;
		}
	}
	
	// Use this for initialization
	void Start () {
		OnFuelChange(null);
		blinkCurve.stop();
		if(!showProgresValue){
			// Nothing here sets showProgresValue, so the numeric text is hidden.
			progressbar.text.gameObject.SetActive(false);
		}
		
		
		if(costPerLevelSprite != null)
		{
			// Shows one use's share of the tank: a cost of 20 with a max of 100 fills 0.2.
			this.costPerLevelSprite.fillAmount = (float)FuelManager.Singleton.costPerLevel/(float)FuelManager.Singleton.maxFuel;
		}
	}
	
	// Update is called once per frame
	void Update () {
		if(blinkCurve.isPlaying){
			blinkCurve.update();
			progressbar.bar.alpha = blinkCurve.value;
		}
	}
	
	void OnEnable(){
		Events.instance.AddListener<FuelChangeEvent>(OnFuelChange);
		Events.instance.AddListener<FuelTimeTicksEvent>(OnFuelTimeTicks);
		Events.instance.AddListener<FuelUsedEvent>(OnFuelUsed);
		progressbar.fillAmount = _currentAmount;
		
	}
	
	void OnDisable(){
		Events.instance.RemoveListener<FuelChangeEvent>(OnFuelChange);
		Events.instance.RemoveListener<FuelTimeTicksEvent>(OnFuelTimeTicks);
		Events.instance.RemoveListener<FuelUsedEvent>(OnFuelUsed);
		
		_currentAmount = progressbar.fillAmount;
	}
	
	void OnFuelChange(FuelChangeEvent e){
		float oldValue = progressbar.fillAmount;
		
		progressbar.fillAmount = FuelManager.Singleton.fuel / 100;
		
		// Going from 0.6 to 0.4 passes Play(0.6, -0.2) to the feedback; no change plays nothing.
		float diff =   progressbar.fillAmount - oldValue;
		
	
		
		if(progressbarFeedback != null && diff != 0){
			progressbarFeedback.Play(oldValue, diff);
		}
		
		string valueString = (int)FuelManager.Singleton.fuel+"/"+FuelManager.Singleton.maxFuel;
		if(!FuelManager.Singleton.isEnoughForUse){
			// Without enough fuel for one use, the remaining seconds are shown as two two-digit
			// fields on the red background.
			this.timeToFill.text = Calculator.ToTimeFromSec(FuelManager.Singleton.remainingSecondsToFillPerCost, "{0:00}:{1:00}");
			if(timeBgRed != null)
				timeBgRed.gameObject.SetActive(true);
			
			if(timeBgGrey != null)
				timeBgGrey.gameObject.SetActive(false);
		}else{
			
			this.timeToFill.text = "READY";
			if(timeBgRed != null)
				timeBgRed.gameObject.SetActive(false);
			
			if(timeBgGrey != null)
				timeBgGrey.gameObject.SetActive(true);
		}
		progressbar.text.text = valueString;
	}
	
	void OnFuelTimeTicks(FuelTimeTicksEvent e){
		this.OnFuelChange(null);
	}
	
	void OnFuelUsed(FuelUsedEvent e){
		
		if(e.usedAmount > 0){
			if(feedback){
				feedback.play("-"+e.usedAmount);
			}
		}
		else{
			blinkCurve.play(-1, 0);
		}
	}
}
