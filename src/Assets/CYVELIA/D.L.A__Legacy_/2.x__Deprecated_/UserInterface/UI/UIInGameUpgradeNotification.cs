/*
 * Shows a fading notice when a RealTimeDelayComplitedEvent reports a finished upgrade or car
 * delivery for a car the player owns. The handler fills the title and text from format strings,
 * resets the countdown and sets _t to 0, which starts the fade in Update. As the visible time runs
 * down, _t rises to 1, alphaCurve turns it into panel alpha, and at 1 the panel is deactivated.
 */
using UnityEngine;



public class UIInGameUpgradeNotification : MonoBehaviour {


	public UIPanel panel;
	public UILabel title;
	public UILabel text;

	public AnimationCurve alphaCurve;

	public float visibleTime = 2;

	public string upgradeDelayTitleFormat = "{0}";
	public string componentCategoryFormat = "{0} is upgraded!";

	public string buyCarDelayTitleFormat = "{0}";
	public string carArrivedFormat = "Has been delivered!";

	void Start () {
		panel.gameObject.SetActive(false);
		panel.alpha = 0;
		
		_currentVisibleTime = visibleTime;
	}
	
	/// <summary>
	/// Starting at 1 keeps Update idle until the first event.
	/// </summary>
	private float _t = 1;
	private float _currentVisibleTime = 2;

	void Update () {
		if(_t < 1){
			// The countdown is clamped to 0 through visibleTime, so _t cannot pass its range
			// because of large frame times.
			_currentVisibleTime -= Time.deltaTime;
			_currentVisibleTime = Mathf.Clamp(_currentVisibleTime , 0 , visibleTime);
			_t = 1 - Calculator.Map(_currentVisibleTime , 0 , visibleTime , 0 , 1);
			_t = Mathf.Clamp(_t , 0 , 1);
			
			panel.alpha = alphaCurve.Evaluate(_t);
			
			if(_t >= 1){
				panel.gameObject.SetActive(false);
			}
		}
	}

	void OnEnable(){
		Events.instance.AddListener<RealTimeDelayComplitedEvent>(OnRealTimeDelayComplited);
	}
	
	void OnDisable(){
		Events.instance.RemoveListener<RealTimeDelayComplitedEvent>(OnRealTimeDelayComplited);
	}

	private void OnRealTimeDelayComplited(RealTimeDelayComplitedEvent e){
		if(e.sender.delayType == RealTimeDelay.DelayType.Upgrade){
			// The car is found by the "carName" entry of the delay's data. An unknown car shows
			// nothing.
			PlayerCarHolder pch = GameManager.Player.carCollectionInstance.getCarHolderByCarName(e.sender.data["carName"].ToString());

			if(pch != null){
				panel.gameObject.SetActive(true);
				panel.alpha = 0;
				
				_currentVisibleTime = visibleTime;
				_t = 0;
				
				title.text = string.Format(upgradeDelayTitleFormat , pch.patternInstance.displayName);
				text.text = string.Format(componentCategoryFormat , e.sender.data["componentCategory"].ToString());
			}
		}else if(e.sender.delayType == RealTimeDelay.DelayType.Car){
			PlayerCarHolder pch = GameManager.Player.carCollectionInstance.getCarHolderByCarName(e.sender.data["carName"].ToString());
			
			if(pch != null){
				panel.gameObject.SetActive(true);
				panel.alpha = 0;
				
				_currentVisibleTime = visibleTime;
				_t = 0;
				
				title.text = string.Format(buyCarDelayTitleFormat , pch.patternInstance.displayName);
				// The default carArrivedFormat has no {0}, so the car name is ignored unless the
				// format contains a placeholder.
				text.text = string.Format(carArrivedFormat , pch.patternInstance.displayName);
			}
		}
	}
}
