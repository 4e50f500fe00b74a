/*
 * Starts a move to another scene when the action is entered or its object is clicked, at most once
 * per instance. With a SceneFadeInOut present it hands that fade the target scene and, with
 * preloading, the async loader built in Update, then records the current scene, player pose and
 * challenger type. Without one it activates the preloaded scene, or fades in through UIFader and
 * loads once the fade completes, or loads directly.
 */
using UnityEngine;

public class LoadSceneAction : Action {
	public string sceneName;
	public bool showUIBySceneEnding;
	public bool preloadOnStart;
	public bool loadMainScene;
	public bool showAds =true;
	
	private bool _transitionDone = false;
    private AsyncOperation loader;
	private bool useUIFader = false;
	
	public override void OnEnter(){
		if(!_transitionDone && enabled) { startTransition(); }
	}

	/// <summary>
	/// Overwrites sceneName, so loadMainScene wins over any name set in the inspector.
	/// </summary>
	void Start(){
		if (loadMainScene) {
			sceneName = LevelManager.Singleton.mainScene;		
		}
	}

	void Update(){

		if(useUIFader && UIFader.Singleton != null && UIFader.Singleton.isFadeInCompleted){ 
			// Cleared before loading so the load runs once; disabling also stops OnEnter and
			// OnClick from starting another transition.
			useUIFader = false;
			GameManager.LoadLevel(sceneName);
			enabled = false;
		}

		// Without a Pro license nothing is preloaded, and startTransition checks the same license
		// before it touches loader.
		if(false == Application.HasProLicense()){ return; } 
		
		if( loader == null && preloadOnStart){
			loader = Application.LoadLevelAsync(sceneName); 
			// Holds the loaded scene back until startTransition sets allowSceneActivation to true.
			loader.allowSceneActivation = false; 
		}
		
	}

	private void OnClick ()
	{

		if(showAds){
			ShowAdOnSceneLoad.ShowAdNow();

		}
		
		if(!_transitionDone && enabled) { startTransition(); }
	}
	
	private void startTransition(){	
		SceneFadeInOut fadeInOut = (SceneFadeInOut) GameObject.FindObjectOfType(typeof(SceneFadeInOut));
		if(fadeInOut){
			fadeInOut.toScene = sceneName;
			fadeInOut.showUIBySceneEnding = showUIBySceneEnding;
			fadeInOut.setState(SceneFadeInOut.State.SceneEnding);
			_transitionDone = true;
			
			if(preloadOnStart &&  Application.HasProLicense()) {
				fadeInOut.loader = loader;
				
			}
			
			// Save the pevious Scene Data
			GameManager.previewSceneData.SceneName = Application.loadedLevelName;
			
			if(GameManager.Player.car.vehicleController != null){
				GameManager.previewSceneData.playerPosition = GameManager.Player.car.vehicleController.transform.position;
				GameManager.previewSceneData.playerRotation = GameManager.Player.car.vehicleController.transform.rotation;
			}

			// The challenger type comes from which component sits on this object; chase is checked
			// before escape.
			if(transform.GetComponent<CruiseChaseController>() != null){
				GameManager.previewSceneData.challengers = GameManager.PreviewSceneData.Challengers.Chaser;
			}else if(transform.GetComponent<AIEscape>() != null){
				GameManager.previewSceneData.challengers = GameManager.PreviewSceneData.Challengers.Escaper;
			}else{
				GameManager.previewSceneData.challengers = GameManager.PreviewSceneData.Challengers.None;
			}
		}else{
			
			if(preloadOnStart  &&  Application.HasProLicense()) {
				loader.allowSceneActivation = true;
			}else if(UIFader.Singleton != null){
				UIFader.Singleton.playFadeIn(0f);
				useUIFader = true;	
			}else{					
				GameManager.LoadLevel(sceneName);
			}
		}
	}
}
