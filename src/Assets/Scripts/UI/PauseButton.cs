using UnityEngine;

public class PauseButton : MonoBehaviour
{
	public static bool isReady = false; // set to false when player app paused and back again
	public static bool dontEnable = false; // make the pause button never enabled, due to tutorial etc stuff
	public bool hideUI = true;
	private bool _active = true;


	
	public void Click()
	{
		// Re-enables the component unless pausing is blocked or inactive. OnClick still runs
		// either way.
		if(!enabled && !dontEnable && _active)
		{
			enabled = true;	
		}

		OnClick();			
	}
	
	private void OnClick()
	{
		// While blocked, clicks are logged and do nothing.
		if(!_active || dontEnable)
		{
            Debug.LogError("!_active == "+!_active +" || !enabled == "+ !enabled +" || dontEnable == "+ dontEnable);
			return;
		}
		
		// Toggles pause. In-game UI is hidden while paused and restored on resume.
		if(!GameManager.Pause.getState())
		{
			GameManager.Pause.setState(true, 1.0f);
			SetActive(false);
		}
		else
		{
			GameManager.Pause.setState(false, 1.0f);
			SetActive(true);
		}
	}
	
    private void OnEnable()
    {
		// _active is reset from dontEnable on every enable.
		if(dontEnable)
		{
			_active	= false;
		}
		else
		{
			_active = true;
		}
        Events.instance.AddListener<TweenMainCamCompleteEvent>(OnTweenMainCamComplete);
    }

    private void OnDisable()
    {
        Events.instance.RemoveListener<TweenMainCamCompleteEvent>(OnTweenMainCamComplete);

    }
	
	//event listener for when camera tweening is complete from level start
	private void OnTweenMainCamComplete(TweenMainCamCompleteEvent e)
	{
		// Marks the button ready once the camera intro tween finishes.
		isReady = true;
	}

	void SetActive(bool state)
	{
		// Without a SceneFadeInOut instance, nothing is hidden or shown.
		if(SceneFadeInOut.Singleton == null)
		{
			return;
		}

		foreach (GameObject go in SceneFadeInOut.Singleton.UIHideOnPause) 
		{
			// Destroyed entries in the list are skipped.
			if(go == null) continue;
			NGUITools.SetActive(go, state);
		}
		
		if(TimerUI.Singleton != null)
		{
			TimerUI.Singleton.gameObject.SetActive(state);
		}
	}
	
	/// <summary>
	/// Loading a level lifts the block and reactivates the button.
	/// </summary>
	private void OnLevelWasLoaded(int level)
	{
		_active = true;
		dontEnable = false;
	}	
}
