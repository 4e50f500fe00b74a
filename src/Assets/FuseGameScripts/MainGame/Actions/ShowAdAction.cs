/*
 * Shows a Fuse ad and reports the end of the attempt through isDone. OnEnter arms a request, or
 * finishes it as failed at once in the editor or when there is no FuseManager. Update calls showAd
 * once an availability event reports an ad, and gives up after timeToShow seconds. Close,
 * display-failure and rewarded-completion events end the request when they come from the matching
 * zone, or from any zone if zoneName is empty.
 */
using UnityEngine;

public class ShowAdAction : Action {
    
	public bool isDone=false;
	public bool showNoAdFound;
	private bool isMe=false;
	public string zoneName;
	private float timeWaiting;
	private bool adIsAvailable = false;
	private bool readyToShow = false;
	private bool isShowing = false;
	/// <summary>
	/// These are seconds of unscaled time, so the timeout still advances when Time.timeScale is 0.
	/// </summary>
	private float timeToShow =  2;
	
	public override void OnEnter() {
		if(FuseManager.Singleton != null){
			isMe = true; // once you call OnEnter you are the instance that will receive the callback
			isDone = false;

			if(Application.isEditor){
				OnAdFinished(AdAction.FAILED); // Simulate no ad found
			}else{
				readyToShow = true;
				isShowing = false;
				timeWaiting = 0;
				
			}

		}else{		
			OnAdFinished(AdAction.FAILED);
		}
	}
	

	public void forceToFinish () {
		OnAdFinished(AdAction.FAILED);
	}
	
	void Update () {
		if(readyToShow && !isDone){

			if(adIsAvailable && !isShowing){
				FuseManager.Singleton.currentZone.showAd();
				isShowing = true;
			}

			if(!adIsAvailable || isShowing){
				if(Application.isPlaying){
					// Time builds up both while no ad is available and after showAd is called. It
					// stops once DidShow clears readyToShow, and 2 seconds in all ends the attempt
					// as failed.
					timeWaiting += Time.unscaledDeltaTime;
					if(timeWaiting > timeToShow){
						readyToShow = false;
						forceToFinish();
					}
				}
			}
			
		}
	}
	

	
	//-----------------------------------
	//--
	//-- EVENT LISTENER CALLBACKS
	//--
	//-----------------------------------
	void OnEnable() {
		Events.instance.AddListener<FuseAdAvailabilityResponseEvent>(OnFuseAdAvailabilityResponse);
		Events.instance.AddListener<FuseAdWillCloseEvent>(OnFuseAdWillClose);
		Events.instance.AddListener<FuseAdFailedToDisplayEvent>(OnFuseAdFailedToDisplay);
		Events.instance.AddListener<FuseAdDidShowEvent>(OnFuseAdDidShow);
		Events.instance.AddListener<FuseRewardedAdCompletedWithObjectEvent>(OnFuseRewardedAdCompletedWithObject);
		
	}
	
	void OnDisable() {
		Events.instance.RemoveListener<FuseAdAvailabilityResponseEvent>(OnFuseAdAvailabilityResponse);
		Events.instance.RemoveListener<FuseAdWillCloseEvent>(OnFuseAdWillClose);
		Events.instance.RemoveListener<FuseAdFailedToDisplayEvent>(OnFuseAdFailedToDisplay);
		Events.instance.RemoveListener<FuseAdDidShowEvent>(OnFuseAdDidShow);
		Events.instance.RemoveListener<FuseRewardedAdCompletedWithObjectEvent>(OnFuseRewardedAdCompletedWithObject);
		
	}
	
	void OnFuseRewardedAdCompletedWithObject(FuseRewardedAdCompletedWithObjectEvent e){
		// An empty zoneName accepts events from every zone.
		if( zoneName != e.zone.name && zoneName != string.Empty){ return; }
		OnAdFinished(AdAction.REWARD_COMPLETED);
	}
	
	void OnFuseAdDidShow (FuseAdDidShowEvent e){
		if( zoneName != e.zone.name && zoneName != string.Empty){ return; }
		OnAdFinished(AdAction.DID_SHOW);
		// Clearing readyToShow stops Update's timeout once the ad is on screen. isDone stays false
		// until the ad closes, fails or rewards.
		readyToShow = false;
	}

	void OnFuseAdAvailabilityResponse (FuseAdAvailabilityResponseEvent e){
		if( zoneName != e.zone.name  && zoneName != string.Empty){ return; }
		adIsAvailable = e.adAvailable;
	}

	
	void OnFuseAdWillClose (FuseAdWillCloseEvent e){
		if( zoneName != e.zone.name && zoneName != string.Empty){ return; }
		OnAdFinished(AdAction.DISMISSED);
	}
	
	void OnFuseAdFailedToDisplay (FuseAdFailedToDisplayEvent e){
		if( zoneName != e.zone.name  && zoneName != string.Empty){ return; }
		OnAdFinished(AdAction.FAILED);
		Debug.LogError("ShowAdAction "+zoneName+"| OnFuseAdFailedToDisplay:"+ e.zone.toString());
		
	}
	
	void OnAdFinished(AdAction action){
		// DID_SHOW is not an end state, so the request stays open until a close, failure or reward
		// arrives.
		if(action == AdAction.DID_SHOW){
			return;
		}

		isDone = true;
		isMe = false; // once MW has decided you are not the instance anymore that received the callback
		isShowing=false;
		readyToShow=false;
	}
	
	
	
	
	
	
}
