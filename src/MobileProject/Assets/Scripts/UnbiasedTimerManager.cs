/*
 * Holds two lists of UnbiasedTimer: timers configured in the inspector, awakened in Awake, and
 * runTimetimers created at runtime by AddRunTimeTimer or loadDelayTimers. Application pause and
 * quit notifications go to every timer in both lists, and each lookup searches one list by key.
 */
using UnityEngine;
using System.Collections.Generic;

public class UnbiasedTimerManager : MonoBehaviour
{

		public static UnbiasedTimerManager Singleton { get; private set; }

		public List<UnbiasedTimer> timers = new List<UnbiasedTimer> ();
		public List<UnbiasedTimer> runTimetimers = new List<UnbiasedTimer> ();

		void Awake ()
		{
				Singleton = this;

				// Only inspector timers are awakened here; runtime timers are awakened when they
				// are added.
				for (int i=0; i<timers.Count; i++) {
						timers [i].awake ();
				}
		}

		void OnApplicationPause (bool paused)
		{
				for (int i=0; i<timers.Count; i++) {
						timers [i].onApplicationPause (paused);
				}
				for (int i=0; i<runTimetimers.Count; i++) {
						runTimetimers [i].onApplicationPause (paused);
				}
		}

		void OnApplicationQuit ()
		{
				for (int i=0; i<timers.Count; i++) {
						timers [i].onApplicationQuit ();
				}
				for (int i=0; i<runTimetimers.Count; i++) {
						runTimetimers [i].onApplicationQuit ();
				}
		}

		public UnbiasedTimer getTimerByKey (string key)
		{
				// Returns the first timer with the key, or null; keys are not checked for
				// uniqueness.
				for (int i=0; i< timers.Count; i++) {
						if (timers [i].key == key) {
								return timers [i];
						}
				}		

				return null;
		}

		public UnbiasedTimer getRunTimeTimerByKey (string key)
		{
				for (int i=0; i< runTimetimers.Count; i++) {
						if (runTimetimers [i].key == key) {
								return runTimetimers [i];
						}
				}		
		
				return null;
		}

		/// <summary>
		/// Does not check for an existing key, so repeated calls add duplicates. The timer is
		/// started only when start is true.
		/// </summary>
		public void AddRunTimeTimer (string key, int seconds, bool start = false)
		{
				UnbiasedTimer tmpTimer = new UnbiasedTimer (key, seconds);
				tmpTimer.awake ();
				if (start)
						tmpTimer.start ();
				runTimetimers.Add (tmpTimer);
		}

		public void removeRunTimeTimer (string key)
		{
				for(int i=0; i <runTimetimers.Count; i++)
				{
						if(runTimetimers[i].key == key)
						{
								// Removes only the first match and returns at once, which also
								// keeps the index loop valid after RemoveAt.
								runTimetimers.RemoveAt(i);
								return;
						}
				}
		}

		public void loadDelayTimers (Dictionary<string, RealTimeDelay> delays)
		{
				if (delays == null)
						return;
				List<string> keys = new List<string> (delays.Keys);
				for (int i=0; i<keys.Count; i++) {
						// Uses each value's own ID, not the dictionary key, and adds the timer
						// unstarted.
						AddRunTimeTimer (delays [keys [i]].ID, delays [keys [i]].timeInSeconds);
				}
		}
}
