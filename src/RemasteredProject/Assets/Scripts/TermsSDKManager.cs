/*
 * Drives the persisted FacebookEnabled flag from age-verification callbacks through a small state
 * machine polled in Update. The On... message handlers only set state and canShowUI, and the next
 * Update applies the state. CRITERIA_MET enables Facebook, while CRITERIA_NOT_MET and
 * PENDING_DIALOG_DISPLAY disable it and run their UI steps; each of these then moves to NONE. The
 * initial CHECK state keeps writing false until a callback arrives.
 */
using UnityEngine;
using System.Collections;
using Prime31;

public class TermsSDKManager : MonoBehaviourGUI
{
		public static TermsSDKManager Singleton{ get; private set; }

		const string PREF_KEY_FACEBOOKENABLE = "Terms_SDK_Manager_FacebookEnabled";
		public static bool FacebookEnabled {
				get { return CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt (PREF_KEY_FACEBOOKENABLE, 0) == 1; }
				set {
						int valueToInt = !value ? 0 : 1;
						CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetInt (PREF_KEY_FACEBOOKENABLE, valueToInt);
						CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.Save ();
				}
		}

		[HideInInspector]
		public TermsState state = TermsState.CHECK;

		void Awake ()
		{
				Singleton = this;
				Debug.Log ("TermsSDKManager: register events");
		}

		void Update ()
		{
				switch (state) {
				case TermsState.CHECK:
						// Runs every frame while in CHECK, writing and saving false each time.
						FacebookEnabled = false;
						break;
				case TermsState.CRITERIA_MET:
						FacebookEnabled = true;
						// Moving to NONE makes each result apply once.
						state = TermsState.NONE;
						break;
				case TermsState.CRITERIA_NOT_MET:
						showTermsUI ();
						FacebookEnabled = false;
						state = TermsState.NONE;
						break;
				case TermsState.PENDING_DIALOG_DISPLAY:
						FacebookEnabled = false;
						// The coroutine waits for two end-of-frame points and does nothing
						// further.
						StartCoroutine (ie_showTermsUI ());
						state = TermsState.NONE;
						break;
				case TermsState.NONE:
						break;
				}
		}

		// Use this for initialization
		void Start ()
		{
				closeTermsSession ();
				initialiseTermsSession ();
		}

		IEnumerator ie_showTermsUI ()
		{
				yield return new WaitForEndOfFrame ();
				yield return new WaitForEndOfFrame ();
		}

		public void initialiseTermsSession ()
		{
		}

		public void showTermsUI ()
		{
		}

		public void closeTermsSession ()
		{
		}

		void OnGUI ()
		{
		}

		void OnEnable ()
		{
		}

		void OnDisable ()
		{
		}

		bool preCOPPA = true;
		bool useCustomSkin;
		bool canShowUI;
		/// <summary>
		/// Polls canShowUI once per second until a pending-dialog message has set it, then waits
		/// another 7 seconds in four steps.
		/// </summary>
		IEnumerator ie_startTerms ()
		{
				bool done = false;

				do {
					if(canShowUI)
					{
						done = true;	
					}
					else 
					{
						Debug.Log("[TermsTestMenu] We haven't received a message via the OnAgeVerificationPendingDialogDisplay yet");	
					}

					yield return new WaitForSeconds(1);
				} 
				while(!done);

				yield return new WaitForSeconds(2);
				yield return new WaitForSeconds(1);
				yield return new WaitForSeconds(1);
				yield return new WaitForSeconds(3);
		}

		public void OnAgeVerificationCriteriaMet (string message)
		{
				Debug.Log ("[TermsTestMenu] OnAgeVerificationCriteriaMet message received: " + message);
				// Result messages clear canShowUI, while the pending-dialog message sets it.
				canShowUI = false;
				state = TermsState.CRITERIA_MET;
		}

		public void OnAgeVerificationCriteriaNotMet (string message)
		{
				Debug.Log ("[TermsTestMenu] OnAgeVerificationCriteriaNotMet message received: " + message);
				canShowUI = false;
				state = TermsState.CRITERIA_NOT_MET;
		}

		public void OnAgeVerificationPendingDialogDisplay (string message)
		{
				Debug.Log ("[TermsTestMenu] OnAgeVerificationPendingDialogDisplay message received: " + message);
				state = TermsState.PENDING_DIALOG_DISPLAY;
				canShowUI = true;
		}

		/// <summary>
		/// Only logs; state is left unchanged.
		/// </summary>
		public void OnCountryIsRealNameSensitive (string message)
		{
				Debug.Log ("[TermsTestMenu] OnCountryIsRealNameSensitive message received: " + message);
		}

		public enum TermsState
		{
				NONE,
				CHECK,
				CRITERIA_MET,
				CRITERIA_NOT_MET,
				PENDING_DIALOG_DISPLAY}
		;
}
