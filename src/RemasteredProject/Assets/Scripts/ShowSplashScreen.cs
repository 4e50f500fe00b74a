/*
 * Keeps a splash screen up until 3 seconds after level load, then hides it, activates
 * objectsToShow and enables the Main component. The static _finished flag survives scene reloads,
 * so a later load of this scene skips the wait and hides on the first Update.
 */
using UnityEngine;
using System.Collections;

public class ShowSplashScreen : MonoBehaviour 
{
	Main _main;

	static bool _finished;
	bool _waiting;

	public GameObject[] objectsToShow;
	public GameObject splashScreen;
	float duration = 3;

	void Awake()
	{
		_main = GetComponent<Main>();
	}
		
	void Start () 
	{
		_waiting = true;
		Debug.LogError("SPLASH SCREEN START " + Time.timeSinceLevelLoad);
	}


	void Update()
	{
		if(_waiting)
		{
			// The time check sets _finished in one frame, and Hide runs in the following frame.
			if (!_finished) 
			{
				if(Time.timeSinceLevelLoad >= duration)
				{
					Debug.LogError("FINISHED " + Time.timeSinceLevelLoad  + " / " + duration );
					_finished = true;
				}											   
				else
				{
					Debug.LogError("TIMESPENT = " + Time.timeSinceLevelLoad);
				}
			}
			else
			{
				Hide();
				_waiting = false;
			}
		}
	}

	void Hide()
	{
		splashScreen.gameObject.SetActive(false);
		foreach (GameObject ob in objectsToShow)
		{
			ob.SetActive(true);
		}
		
		_main.enabled = true;
	}

	IEnumerator ie_Splash_Screen ()
	{
		// Does the same reveal as Hide, timed with WaitForSeconds when run as a coroutine.
		yield return new WaitForSeconds(duration);
		splashScreen.gameObject.SetActive (false);
		foreach (GameObject ob in objectsToShow) {
			ob.SetActive (true);
		}
		
		_main.enabled = true;
		
	}
}
