/*
 * Shows an on-screen ad debug readout that a long press or a desktop key toggles. Update
 * accumulates touch hold time, OnAdsDebugSendInfo stores the latest text from
 * AdsDebugSendInfoEvent, and OnGUI draws it while the shared static isEnabled flag is set.
 */
using UnityEngine;
using ZalreLia.AdMediation;

public class UIAdsDebuger : MonoBehaviour
{
		public static bool isEnabled;
		float holdTime = 0;
		string currentActiveAd = string.Empty;
		string debugMSG = string.Empty;

		void Update ()
		{
				// Hold time resets whenever the tap is released, so only one continuous press
				// longer than 5 seconds toggles. The counter is then zeroed, so holding on toggles
				// again only after another 5 seconds.
				if (InputManager.getTap (0).press) {
						holdTime += Time.deltaTime;
				} else {
						holdTime = 0;
				}
				if (holdTime > 5f || InputManager.desktop.Alpha1Up) {
						holdTime = 0;
						isEnabled = !isEnabled;
				}
		}

		void OnEnable ()
		{
				Events.instance.AddListener<AdsDebugSendInfoEvent> (OnAdsDebugSendInfo);
		}

		void OnDisable ()
		{
				Events.instance.RemoveListener<AdsDebugSendInfoEvent> (OnAdsDebugSendInfo);
		}

		void OnAdsDebugSendInfo (AdsDebugSendInfoEvent e)
		{
				currentActiveAd = e.activeAdd;
				debugMSG = e.debugMSG;
		}

		void OnGUI ()
		{
				if (isEnabled) {
						// The readout is anchored at half the screen height.
						GUILayout.BeginArea (new Rect (10, Screen.height / 2, 1000, 500));
						GUILayout.Label ("Active Ad: " + currentActiveAd);
						GUILayout.Label ("debug: " + debugMSG);
						GUILayout.EndArea ();
						GUILayout.BeginArea (new Rect (10, Screen.height / 2 + 50, 200, 200));
						if (GUILayout.Button ("Show Ads")) {
						}
						GUILayout.EndArea ();
				}
		}
}
