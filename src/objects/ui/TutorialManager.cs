/*
 * Drives a scripted tutorial as an array of steps. Each step toggles GameObjects and may
 * auto-advance after a timer, pause or unpause the game, save progress to the player's
 * tutorialStage, or switch scenes. Start restores the step from saved progress unless manualStep
 * is set, and a step of -1 disables the object. nextStep either advances by one or runs every step
 * up to a target index in turn, so skipped steps still apply their effects.
 */
using System.Collections;
using UnityEngine;

public class TutorialManager : MonoBehaviour
{
	[System.Serializable]
	public class Step
	{
		public string name;

		public GameObject[] activate;

		public GameObject[] deactivate;

		/// <summary>
		/// Seconds before advancing automatically; zero or less waits for an explicit nextStep
		/// call.
		/// </summary>
		public float autoSwitch;

		public bool setPause;

		public bool pauseState;

		/// <summary>
		/// A positive value is passed to Pause.setState as a duration.
		/// </summary>
		public float pauseTime;

		public bool delayedPause;

		public float pauseDelay;

		public bool saveProgressCurrent;

		/// <summary>
		/// Stores step + 1, so a reload resumes after this step.
		/// </summary>
		public bool saveProgressNext;

		public string switchToScene;
	}

	public enum ProgressType
	{
		Tutorial
	}

	public ProgressType progressType;

	public Step[] steps;

	public int step;

	public bool manualStep;

	private float autoswitch;

	public static TutorialManager Singleton
	{
		get;
		private set;
	}

	private void Start()
	{
		// The first instance becomes Singleton; later instances still run but are not reachable
		// through it.
		if (Singleton == null)
		{
			Singleton = this;
		}
		if (!manualStep)
		{
			switch (progressType)
			{
			case ProgressType.Tutorial:
				step = GameManager.Player.tutorialStage;
				break;
			}
			Debug.Log("Loaded step: " + step);
		}
		if (step == -1)
		{
			base.gameObject.SetActive(false);
		}
		else
		{
			RunStep();
		}
	}

	private void activate(int s)
	{
		foreach (GameObject target in steps[s].activate)
		{
			if (target != null)
			{
				NGUITools.SetActive(target, state: true);
			}
		}
	}

	private void deactivate(int s)
	{
		foreach (GameObject target in steps[s].deactivate)
		{
			if (target != null)
			{
				NGUITools.SetActive(target, state: false);
			}
		}
	}

	private void Update()
	{
		// Counts down the timer set by RunStep. Only the crossing from positive to zero or below
		// calls nextStep, and it does so once.
		if (autoswitch > 0f)
		{
			autoswitch -= Time.deltaTime;
			if (autoswitch <= 0f)
			{
				nextStep();
			}
		}
	}

	public void nextStep(int s = -1)
	{
		if (s == -1)
		{
			step++;
			RunStep();
		}
		else if (s > step)
		{
			for (int i = step + 1; i <= s; i++)
			{
				step = i;
				RunStep();
			}
		}
	}

	public void RunStep()
	{
		// Deactivating before activating means an object listed in both ends up active.
		deactivate(step);
		activate(step);
		// A zero autoSwitch does not clear a countdown still running from an earlier step.
		if (steps[step].autoSwitch > 0f)
		{
			autoswitch = steps[step].autoSwitch;
		}
		if (steps[step].setPause)
		{
			if (steps[step].delayedPause)
			{
				delayedPause(steps[step].pauseState, steps[step].pauseDelay, steps[step].pauseTime);
			}
			else if (steps[step].pauseTime > 0f)
			{
				GameManager.Pause.setState(steps[step].pauseState, steps[step].pauseTime);
			}
			else
			{
				GameManager.Pause.setState(steps[step].pauseState);
			}
		}
		if (steps[step].saveProgressCurrent)
		{
			saveProgress(step);
		}
		if (steps[step].saveProgressNext)
		{
			saveProgress(step + 1);
		}
		// Switches scene only when the name is non-empty and differs from the loaded scene; the
		// scene being left is recorded either way.
		if (steps[step].switchToScene != null && steps[step].switchToScene != string.Empty && steps[step].switchToScene != Application.loadedLevelName)
		{
			SceneFadeInOut sceneFadeInOut = (SceneFadeInOut)Object.FindObjectOfType(typeof(SceneFadeInOut));
			GameManager.previewSceneData.SceneName = Application.loadedLevelName;
			if (sceneFadeInOut)
			{
				sceneFadeInOut.toScene = steps[step].switchToScene;
				sceneFadeInOut.showUIBySceneEnding = false;
				sceneFadeInOut.setState(SceneFadeInOut.State.SceneEnding);
			}
			else
			{
				GameManager.LoadLevel(steps[step].switchToScene);
			}
		}
	}

	private void saveProgress(int s)
	{
		switch (progressType)
		{
		case ProgressType.Tutorial:
			GameManager.Player.tutorialStage = s;
			break;
		}
	}

	private void delayedPause(bool state, float delay, float time)
	{
		StartCoroutine(delayPauseCR(state, delay, time));
	}

	private IEnumerator delayPauseCR(bool state, float delay, float time)
	{
		yield return new WaitForSeconds(delay);
		if (time > 0f)
		{
			GameManager.Pause.setState(state, time);
		}
		else
		{
			GameManager.Pause.setState(state);
		}
	}
}
