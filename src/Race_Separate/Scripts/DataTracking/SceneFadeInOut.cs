/*
 * Drives a full-screen fader that hides and reveals the scene. It also handles the scene switch
 * that ends in loading toScene. Update runs one step of the current State each frame.
 * SceneStarting and Fadein fade to clear, while SceneEnding and Fadeout fade to black, and each
 * returns to None once the fader reports its animation complete. When SceneEnding is fully black,
 * it either lets a pending AsyncOperation activate, or keeps this object alive while it loads
 * "switcher". On arrival in "switcher" it loads toScene and destroys itself. Groups of UI objects
 * are hidden or shown at fixed points of this flow, and audio volume follows the fade.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SceneFadeInOut : MonoBehaviour 
{
	public static SceneFadeInOut Singleton { get; private set; }
	
	public GameObject 	UIFaderPrefab;
	public UIFader 		uiFader;

	public GameObject[] UILoadScenePrefabs;
    /// <summary>
    /// Instances made from UILoadScenePrefabs, whose visibility init sets for each state.
    /// </summary>
    List<GameObject> _UILoadSceneInstances = new List<GameObject>();
    
    public GameObject[] UIHideOnFade;
    public GameObject[] UIShowOnTransition;
    public GameObject[] UIFadeInOnStart;
    public GameObject[] UIHideOnPause;
    
	public bool showUIBySceneStarting = false;
		
	[HideInInspector]
	public bool uiFaded = false;
	/// <summary>
	/// Latches once the UIFadeInOnStart group has been revealed, so it is revealed at most once
	/// until InstantFade clears the latch.
	/// </summary>
	bool uiFadedIn = false;

	public bool nextTutorialOnTransition = false;
	
	public bool faded { get; private set; }
	
	public void setHUDUIActive(bool value)
	{
		foreach(GameObject _obj in UIHideOnPause)
		{
			if(_obj == null)
				continue;
			
			NGUITools.SetActive(_obj, value);	
		}
	}
	
	public enum State
	{
		Fadeout,
		Fadein,
		SceneStarting,
		SceneEnding,
		None,
        Clear,
	}
	
	public State state = State.SceneStarting;
	public string toScene = "Race_Separate";
    public float fadeDamping = 1.5f;
	
	/// <summary>
	/// Re-runs init so that changing state also resets the fader alpha and the visibility of the
	/// load-scene UI.
	/// </summary>
	public void setState(State _state)
	{
		state = _state;
		init();
	}
	
	public float alpha 
	{
		get
		{
			return uiFader.alpha;  
		}
		
		set
		{
			uiFader.alpha  = value;	
		}	
	}
	
	public bool showUIBySceneEnding = true;
	public float uiFadeinMaskOpacity = 0.3f;
	public bool fadeInVolume = true;
	
	// Use this for initialization
	void Awake () {
		// Detaches the object to the scene root; DontDestroyOnLoad in EndScene only applies to
		// root objects.
		transform.parent = null;
		
		Singleton = this;
		
		faded = false;
		
		foreach(GameObject _loadScenePrefab in UILoadScenePrefabs)
		{
			if(_loadScenePrefab && UIManager.Singleton)
			{
				GameObject _loadSceneInstance = (GameObject)Instantiate(_loadScenePrefab, Vector3.zero, Quaternion.identity);
				
				_UILoadSceneInstances.Add(_loadSceneInstance);
				
				UIManager.AddUIGameObjectToCamera(_loadSceneInstance);
			}
		}
		
		// uiFadedIn starts false, so the else branch only runs when the list is null, which marks
		// the reveal as already done.
		if(!uiFadedIn &&  UIFadeInOnStart != null)
		{
			foreach(GameObject _loadScenePrefab in UIFadeInOnStart)
			{
				if(_loadScenePrefab == null)
					continue;
				
				NGUITools.SetActive(_loadScenePrefab, false);
			}
		}
		else
			uiFadedIn = true;
		
		init();
	}
	
	/// <summary>
	/// Enables the component, finds or creates the fader, then sets the starting alpha and
	/// load-scene UI visibility for the current state.
	/// </summary>
	void init()
	{
		enabled = true;	
		
		// Reuses a fader that already exists, such as one that survived a scene load, before
		// creating a new one.
		UIFader.Singleton = UIFader.AlreadyExists;
		
		if(UIFader.Singleton != null && uiFader == null)
		{
			uiFader = UIFader.Singleton;
		}
		
		
		if(uiFader == null)
		{
			
			// A new fader is parented to the first UICamera found, centred at unit scale.
			GameObject _UIFaderInstance = (GameObject)Instantiate(UIFaderPrefab, Vector3.zero, Quaternion.identity);
			
			UICamera _UICamera = (UICamera)FindObjectOfType(typeof(UICamera));
			
			uiFader = _UIFaderInstance.GetComponent<UIFader>();
				
			uiFader.transform.parent = _UICamera.transform;
			uiFader.transform.localScale = Vector3.one;
			uiFader.transform.localPosition = Vector3.zero;
		}
			
		switch(state)
		{
			case State.SceneStarting:
				foreach(GameObject _loadSceneInstance in _UILoadSceneInstances)
				{
					if(_loadSceneInstance == null)
						continue;
					
					_loadSceneInstance.SetActive(showUIBySceneStarting);
				}
				
				// Starting from black means StartScene's fade reveals the new scene.
				uiFader.alpha = 1;
			break;
			
			case State.SceneEnding:
			
				foreach(GameObject _loadSceneInstance in _UILoadSceneInstances)
				{
					if(_loadSceneInstance == null)
						continue;
					
					_loadSceneInstance.SetActive(showUIBySceneEnding);
				}
				
				uiFader.alpha = 0;
	
			break;
			
			default:
                foreach (GameObject _loadSceneInstance in _UILoadSceneInstances)
                {
                    if (_loadSceneInstance == null)
                        continue;

                    _loadSceneInstance.SetActive(false);
                }
				
				// States other than starting and ending begin fully clear and reveal the
				// start-of-scene UI here at once, rather than waiting for a fade.
				uiFader.alpha = 0;
				
				
				if(uiFader.alpha <= uiFadeinMaskOpacity && !uiFadedIn && UIFadeInOnStart != null)
					{
						foreach(GameObject _loadScenePrefab in UIFadeInOnStart)
						{
							if(_loadScenePrefab == null)
								continue;
							
							NGUITools.SetActive(_loadScenePrefab, true);
						}
						
						uiFadedIn = true;
						
						if(GameManager.interfaceSettings != null)
							GameManager.interfaceSettings.setPositions();
					}
			
			break;	
		}
	}
	
	
	// Update is called once per frame
	void Update () {
        switch (state)
        {
            case State.SceneStarting:
                StartScene();
                break;

            case State.SceneEnding:
                EndScene();
                break;

            case State.Fadeout:
                Fadeout();
                break;

            case State.Fadein:
                Fadein();
                break;

            case State.Clear:
                // Clear forces the fader to transparent every frame.
                alpha = 0;
                break;
        }
	}
	
	public void FadeToClear()
	{
		// Only objects that FadeToBlack actually hid are shown again.
		if(uiFaded && UIHideOnFade != null && UIHideOnFade.Length > 0)
		{
			foreach(GameObject _loadScenePrefab in UIHideOnFade)
			{
				if(_loadScenePrefab == null)
					continue;
				
				NGUITools.SetActive(_loadScenePrefab, true);
			}
		}
		
		// On the fader, playFadeOut is the call that clears the screen and playFadeIn the call
		// that blackens it.
		uiFader.playFadeOut();
		
		// Each call moves volume part of the way toward 1. For example, with fadeDamping 1.5 and a
		// step of 0.02, each call closes 1.5 percent of the remaining gap.
		AudioListener.volume = Mathf.Lerp(AudioListener.volume, 1, fadeDamping * GameManager.Pause.fixedRealDeltaTime * 0.5f);
	}
	
	
	public void FadeToBlack()
	{
		if(UIHideOnFade != null && UIHideOnFade.Length > 0)
		{
			foreach(GameObject _loadScenePrefab in UIHideOnFade)
			{
				if(_loadScenePrefab == null)
					continue;
				
				NGUITools.SetActive(_loadScenePrefab, false);
			}
			
			// uiFaded is only set when there was something to hide.
			uiFaded = true;
		}
		
		if(nextTutorialOnTransition && TutorialManager.Singleton != null)
			TutorialManager.Singleton.nextStep(-1);	
		
        uiFader.playFadeIn();

        // Volume drops to silence at once; it only returns gradually in FadeToClear.
        AudioListener.volume = 0.0f;
	}

    /// <summary>
    /// If set, scene activation waits for the end of the fade instead of going through the
    /// "switcher" scene.
    /// </summary>
    public AsyncOperation loader;
	
	void StartScene()
	{
		FadeToClear();
		
		// The reveal happens once the fader has cleared down to uiFadeinMaskOpacity, which is
		// before the fade ends.
		if(uiFader.alpha <= uiFadeinMaskOpacity && !uiFadedIn && UIFadeInOnStart != null)
		{
			foreach(GameObject _loadScenePrefab in UIFadeInOnStart)
			{
				if(_loadScenePrefab == null)
					continue;
				
				NGUITools.SetActive(_loadScenePrefab, true);
			}
			
			uiFadedIn = true;
			
			GameManager.interfaceSettings.setPositions();
		}
		
		// The state ends only when the fader reports its animation done, so Update keeps calling
		// this every frame until then.
		if(uiFader.isFadeOutCompleted)
			state = State.None;
	}
	
	public void EndScene()
	{
		FadeToBlack();	

		foreach(GameObject _loadScenePrefab in UIShowOnTransition)
		{
			if(_loadScenePrefab == null)
				continue;
			
			NGUITools.SetActive(_loadScenePrefab, true);
		}
		
		
		// EndScene runs every frame while ending, so the groups above are re-applied each frame
		// until the fade completes.
		if(uiFader.isFadeInCompleted)
		{
            if (loader == null)
            {
                GameObject.DontDestroyOnLoad(gameObject);
                GameManager.LoadLevel("switcher");
            }
            else
            {
                loader.allowSceneActivation = true;
            }
		}
	}

    public void Fadeout()
    {
        FadeToBlack();

        if (uiFader.isFadeInCompleted)
        {
            // faded tells callers that the screen is now fully black.
            faded = true;
            state = State.None;
        }
    }

    void OnLevelWasLoaded(int level)
    {
        // Only the "switcher" scene triggers the second load, because the object survives into it.
        if (Application.loadedLevelName == "switcher")
            StartCoroutine(loadWithDelay());
    }

    IEnumerator loadWithDelay()
    {
        // Disabling stops Update from driving any state during the handover.
        enabled = false;
        Resources.UnloadUnusedAssets();

        yield return new WaitForEndOfFrame();

        // Loads at the end of the frame, after the unused-asset unload has been started.
        GameManager.LoadLevel(toScene);

        Destroy(gameObject);
    }

    public void Fadein()
    {
        FadeToClear();

        if (uiFader.alpha <= uiFadeinMaskOpacity && !uiFadedIn && UIFadeInOnStart != null)
        {
            foreach (GameObject _loadScenePrefab in UIFadeInOnStart)
            {
                if (_loadScenePrefab == null)
                    continue;

                NGUITools.SetActive(_loadScenePrefab, true);
            }

            uiFadedIn = true;
        }

        if (uiFader.isFadeOutCompleted)
        {
            state = State.None;
            faded = false;
        }
    }

    /// <summary>
    /// Jumps straight to black without animating. Clearing uiFadedIn lets the next fade to clear
    /// reveal the start-of-scene UI again.
    /// </summary>
    public void InstantFade()
    {
        uiFader.alpha = 1;
        faded = true;
        uiFaded = true;
        uiFadedIn = false;
    }
}
