/*
 * Runs a timed chase against one rival. A small state machine starts the mission timer. In
 * Chasing, Update watches for three endings: the rival wrecked (a win), the timer running out, or
 * the player's car wrecked or deactivated (both losses). Whichever ending comes first calls
 * endScene once. The ieEndScene coroutine then fades audio, stops chasers, records the outcome,
 * hides scene UI after a delay and opens the result screen.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RivalFlow : MonoBehaviour {

	public enum State
	{
		Starting,
		Start,
		Chasing,
		Destroyed
	}

	public State _state;
	public State state
	{
		get { return _state; }
		set { _state = value; SwitchState (); }
	}

    public static RivalFlow Singleton
    {
		get;
		private set;
	}

	public GameObject tutorialUI;
	public AIEscape rival;
	public bool showUIBySceneEnding;
	public float missionTime = 180f;
	public float delay = 2f;// sec.
	/// <summary>
	/// activate turns true after the end coroutine's first wait; trigger marks that endScene has
	/// already been called, so later checks do nothing.
	/// </summary>
	private bool activate;
	private bool trigger;
	private CruiseChaseController playerController;
	
	void Start () 
	{
        if (Singleton == null)
        {
			Singleton = this;
		}

		SwitchState ();
	}

    void PreviewClick(GameObject obj)
    {
        state = State.Start;
    }

    /// <summary>
    /// From Starting, assigning Start re-enters here through the setter, which initialises the
    /// timer; with the default missionTime this gives a 180-second timer.
    /// </summary>
    void SwitchState()
    {
        switch (state)
        {
            case State.Starting:
                state = State.Start;
                break;
            case State.Start:
                TimerUI.Singleton.init(true, missionTime);
                break;
        }
    }
	
	void Update ()
    {
        if (playerController == null)
        {
			playerController = GameManager.Player.car.GetComponent<CruiseChaseController>();
		}

		switch (state) 
		{
		case State.Chasing:
			// Parsed as (rival == null && !trigger) || activate, so checks are skipped with no
			// rival and no outcome yet, or once the ending has activated.
			if (rival == null && !trigger || activate)
			{
				return;
			}
			// Если разбил соперника
			if (!trigger && rival.currentHealth <= 0)
			{
				// The win check comes before the timeout check, so a rival wrecked on the same
				// frame the timer runs out still counts as a win.
				GameManager.Player.controlOff();
				endScene(delay);
				trigger = true;
			}
			// Время вышло
			if (TimerUI.Singleton.timeOut && !trigger)
			{
				GameManager.Player.controlOff();
				endScene(delay, false);
				trigger = true;
			}
			// Проиграли
			if (playerController != null)
			{
				if (playerController.currentPlayerHealth <= 0 || !playerController.gameObject.activeSelf)
				{
					if (!trigger)
					{
						GameManager.Player.controlOff();
						endScene(delay, false);
						trigger = true;
					}
				}
			}
			break;
		}
	}

	public void endScene(float _seconds, bool _win = true)
	{		
		Debug.Log("END SCENE");
		StartCoroutine (ieEndScene (_seconds, _win));
	}

	void stopChasers(bool destroy = true)
	{		
		var e = new StopChasersEvent();
		e.withExplosion = destroy;
		Events.instance.Raise(e);
	}

	IEnumerator ieEndScene(float _seconds, bool _win = true)
	{
		var audioFader = new AudioFaderEvent();
		audioFader.option = AudioFaderEvent.Option.FadeOut;
		Events.instance.Raise(audioFader);

		Events.instance.Raise(new ShowHideHealthBarEvent(false));

		stopChasers(false);

		if (!_win)
		{
			GameManager.levelFailed = true;
		}
		GameManager.levelEnding = true;

		if (_win)
		{
			UILevelCompleted.CompletLevel(Application.loadedLevelName);
		}

		TimerUI.Singleton.isActive = false;

		MissionResultUI.Singleton.formats.timeOverride = Time.timeSinceLevelLoad;

		yield return new WaitForSeconds(_seconds);

		if (SceneFadeInOut.Singleton.UIFadeInOnStart != null)
		{
			foreach (var item in SceneFadeInOut.Singleton.UIFadeInOnStart)
			{
				if (item == null)
					continue;

				NGUITools.SetActive(item, false);
			}
		}

		if (SceneFadeInOut.Singleton.UIHideOnFade != null)
		{
			foreach (var item in SceneFadeInOut.Singleton.UIHideOnFade)
			{
				if (item == null)
					continue;

				NGUITools.SetActive(item, false);
			}
		}

		activate = true;

		if (_win) 
		{
			MissionResultUI.Singleton.result = MissionResultUI.Result.Success;
		} 
		else 
		{
			// A loss counts as damage if the player's car is wrecked or inactive at this point,
			// otherwise as a timeout; with no controller it is always a timeout.
			if (playerController != null)
			{
				if (playerController.currentPlayerHealth <= 0 || !playerController.gameObject.activeSelf)
				{
					MissionResultUI.Singleton.result = MissionResultUI.Result.FailByDamage;
				}
				else
				{
					MissionResultUI.Singleton.result = MissionResultUI.Result.FailByTime;
				}
			}
			else
			{
				MissionResultUI.Singleton.result = MissionResultUI.Result.FailByTime;
			}
		}
		
		if (MissionResultUI.Singleton.result == MissionResultUI.Result.FailByDamage || MissionResultUI.Singleton.result == MissionResultUI.Result.FailByTime) 
		{
			yield return new WaitForSeconds(MissionResultUI.Singleton.timing.showingFailUiDelay);
		} 
		else 
		{
			yield return new WaitForSeconds(MissionResultUI.Singleton.timing.showingSuccessUiDelay);
		}
		NGUITools.SetActive(MissionResultUI.Singleton.gameObject, true);
		MissionResultUI.Singleton.RefreshUI();
	}
}
