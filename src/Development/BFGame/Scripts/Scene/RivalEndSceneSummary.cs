/*
 * Watches the escaper spawned by the MissionChaseController on this object. Once its health
 * reaches zero or below, takes control from the player and runs a timed end sequence. The sequence
 * hides the health bar, stops the chasers without explosions and marks the level as ending, and
 * also as completed or failed. After the delay it hides the fader UI lists and the trafficking
 * timer. It then sets the mission result and shows the result UI once that result's own delay has
 * passed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RivalEndSceneSummary : MonoBehaviour
{
	public string toScene;
	public bool showUIBySceneEnding;
	
	private AIEscape health;
	private bool activate = false;
	private bool trigger;
	[HideInInspector]
	public int payout = 500;
	public float delay = 2;
	

// Use this for initialization
	void Start ()
	{
		// The escaper is known only through this event, so Update stays idle until it fires.
		GetComponent<MissionChaseController>().EscaperSpawned += RivalEndSceneSummary_EscaperSpawned;
	}

	void RivalEndSceneSummary_EscaperSpawned (GameObject go)
	{
		health = go.GetComponent<AIEscape>();
	}

// Update is called once per frame
	void Update ()
	{
		// This parses as (health == null && !trigger) || activate: polling waits for an escaper
		// and stops once the sequence has finished.
		if(health == null && !trigger || activate){ return; }
		
		if(!trigger && health.currentHealth <= 0)
		{
			GameManager.Player.controlOff();
			endScene(delay, true);
			// Setting trigger keeps endScene from starting a second time in later frames.
			trigger = true;
		}
	}
	
	/// <summary>
	/// Public entry point. A _win of false marks the level as failed and sets the FailByTime
	/// result.
	/// </summary>
	public void endScene(float _seconds, bool _win = true)
	{
		Debug.LogError("END SCENE");
		StartCoroutine(ieEndScene(_seconds, _win));
	}
	
	
	
	void stopChasers(bool destroy = true)
	{
		StopChasersEvent ev = new StopChasersEvent();
		ev.withExplosion = destroy;
		
		Events.instance.Raise(ev);
	}
	
	IEnumerator ieEndScene(float _seconds, bool _win = true)
	{
		Events.instance.Raise(new ShowHideHealthBarEvent(false)); // hide chaser health bar
		// Passing false stops the chasers without the explosion flag.
		stopChasers(false);
		
		if(!_win)
			GameManager.levelFailed = true;

		GameManager.levelEnding = true;
		if(_win)
		{
			UILevelCompleted.CompletLevel(Application.loadedLevelName);
		}
		TimerUI.Singleton.isActive = false;
		
		yield return new WaitForSeconds(_seconds);
		if (SceneFadeInOut.Singleton.UIFadeInOnStart != null)
		{
			foreach(GameObject go in SceneFadeInOut.Singleton.UIFadeInOnStart)
			{
				if(go == null){ continue; }
				NGUITools.SetActive(go, false);
			}
		}
		if (SceneFadeInOut.Singleton.UIHideOnFade != null)
		{
			foreach(GameObject go in SceneFadeInOut.Singleton.UIHideOnFade)
			{
				if(go == null) { continue; }
				NGUITools.SetActive(go, false);
			}	
		}
		
		TraffickingManager.currentManager.timerUI.gameObject.SetActive(false);
		
		// Setting activate here makes Update return early from now on.
		activate = true;
		
		if(_win)
			MissionResultUI.Singleton.result = MissionResultUI.Result.Success;
		else
			MissionResultUI.Singleton.result = MissionResultUI.Result.FailByTime;
		

		// Only Success or FailByTime can be set above, so a loss waits the fail delay and a win
		// waits the success delay.
		if(MissionResultUI.Singleton.result == MissionResultUI.Result.FailByDamage || MissionResultUI.Singleton.result == MissionResultUI.Result.FailByTime)
			yield return new WaitForSeconds(MissionResultUI.Singleton.timing.showingFailUiDelay);
		else
			yield return new WaitForSeconds(MissionResultUI.Singleton.timing.showingSuccessUiDelay);
		
		
		NGUITools.SetActive(MissionResultUI.Singleton.gameObject, true);
		MissionResultUI.Singleton.RefreshUI();		
	}
}
