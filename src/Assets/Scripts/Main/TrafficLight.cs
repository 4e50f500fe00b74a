/*
 * Steps through a sequence of sprites. Once started, it shows the next sprite every _switchTime
 * seconds; on reaching the last one it sets stop, clears start and hides the background. Each
 * Awake replaces the static Singleton that all static members act on.
 */
using UnityEngine;

public class TrafficLight : MonoBehaviour {

	public static TrafficLight Singleton {get; private set;}

	public GameObject[] sprites;
	public float _switchTime = 1;

	bool _start  = false;
	bool _stop  = false;
	public GameObject bg;
	public UIPanel panel;

	void Awake () {
		Singleton = this;
	}
	public static void reset(){		
		Singleton._start = false;
		Singleton._stop = false;
		Singleton._currentSwitchTime = 0;
		Singleton._currentIndex = 0;
	}

	public static bool start {
		get { return Singleton._start; }
		set { Singleton._start = value; }
	}
	public static bool isActive{
		get { return Singleton.gameObject.activeSelf; }
		set { 
			// Hides every sprite, then shows only the current one when value is true; the getter
			// reads the GameObject's own active flag instead.
			foreach(GameObject o in Singleton.sprites){
				o.SetActive(false);
			}
			Singleton.sprites[Singleton._currentIndex].SetActive(value);
			 }
	}
	public static bool stop {
		get { return Singleton._stop; }
		set { Singleton._stop = value; }
	}

	float _currentSwitchTime = 0;
	int _currentIndex = 0;
	void Update () {
		if (_start) {
            Singleton.panel.alpha = 1;
			_currentSwitchTime += Time.deltaTime;
			// E.g. with three sprites and _switchTime 1, the index goes from 0 to 1 after just
			// over one second and to 2 after two, which ends the run.
			if (_currentSwitchTime > _switchTime) {
				_currentSwitchTime = 0;
				if (_currentIndex < sprites.Length - 1) {
					sprites[_currentIndex].SetActive (false);
					_currentIndex++;
					sprites[_currentIndex].SetActive (true);
					if (_currentIndex >= sprites.Length - 1) {
						_stop = true;
						_start = false;
						if (bg != null) {
							NGUITools.SetActive(bg, false);
						}
					}
				} else {
				
					// Reached only when start is set again while already on the last sprite
					// without reset; it hides that sprite and the background and disables this
					// component.
					sprites [_currentIndex].SetActive (false);
					if (bg != null) {
						NGUITools.SetActive(bg, false);
					}
					enabled = false;
				}
			}
		}
	}
}
