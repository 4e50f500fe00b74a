/*
 * Age gate screen. Start positions the age slider and initializes the analytics, pricing,
 * game-variable and ad plugins, and the slider maps to an age between 5 and 30. OnConfirm stores
 * whether that age permits Facebook and marks the age as checked. Both flags are persisted in
 * ObscuredPrefs and saved immediately.
 */
using UnityEngine;
using UnityEngine.UI;
using Prime31;

public class Terms : MonoBehaviour
{
		public static Terms Singleton{ get; private set; }

		/// <summary>
		/// Age InputField
		/// </summary>
		public InputField ageLabel;
		public Slider ageSlider;
		private int age=0;

		/// <summary>
		/// The same key string as in TermsSDKManager, so both classes read and write one stored
		/// flag.
		/// </summary>
		const string PREF_KEY_FACEBOOKENABLE = "Terms_SDK_Manager_FacebookEnabled";
		public static bool FacebookEnabled {
				get { return CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt (PREF_KEY_FACEBOOKENABLE, 0) == 1; }
				set {
						int valueToInt = !value ? 0 : 1;
						CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetInt (PREF_KEY_FACEBOOKENABLE, valueToInt);
						CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.Save ();
				}
		}

		const string PREF_KEY_AGE_VALIDATED = "Terms_Age_Is_Checked";
		public static bool AgeIsChecked {
				get {
						return CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt (PREF_KEY_AGE_VALIDATED, 0) == 1;
				}
				
				set {
						int valueToInt = !value ? 0 : 1;
						CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetInt (PREF_KEY_AGE_VALIDATED, valueToInt);
						CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.Save ();
				}
		}

		void Awake ()
		{
		}

		void Start ()
		{
			// Places the handle at age 13: (13 − 5) / (30 − 5) = 0.32.
			ageSlider.value = Mathf.InverseLerp (5, 30, 13);

			ZalreLia.ZalreLiaManager.InitializeZalreLiaManager();
			ZalreLia.PluginsManager.InitializeRGGameVariablesPlugin();
			ZalreLia.PluginsManager.InitializeRGPricingTool ();
			ZalreLia.AdMediation.RGAdMediationManager.Initialize ();
			ZalreLia.PluginsManager.InitializeRGAnalytics();
			AdsManager.isAdShownCheckForGameLaunchCount ();
			if (!AgeIsChecked) {
					Debug.Log ("<color=green>Unity Event</color> firstLaunch");
			}

			Debug.Log ("<color=green>Unity Event</color>gameLaunch");
		}

		public void OnSliderChanged(float _value){
			// Inverts the Start mapping: 0.32 gives 13, and 1 gives 30, shown as "30+". The float
			// result is truncated by the cast.
			age = (int)Mathf.Lerp(5, 30, _value);
			ageLabel.text = (age >= 30) ? age.ToString() + "+":age.ToString();
		}

	public void OnConfirm(){
			// Only ages 13 and up enable Facebook; age is 0 until OnSliderChanged has run.
			FacebookEnabled = age >= 13;
			Debug.Log ("<color=green>Unity Event</color>Enter_Age");
			RGAnalytics.SendEvent ("Enter Age", "Accept", age.ToString (), string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
			AgeIsChecked = true;
	}
}
