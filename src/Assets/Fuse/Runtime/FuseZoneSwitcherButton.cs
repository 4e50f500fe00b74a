/*
 * Selects a named zone on click and, when preloadOnSelect is set, preloads an ad, letting through
 * one click in every skipeAdCount plus one.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class FuseZoneSwitcherButton : MonoBehaviour {

	public string toZone;
    public int skipeAdCount;

    public static int currentSkipeAdCount;

    public bool preloadOnSelect = true;
	public void OnClick()
	{
        if (preloadOnSelect)
        {
            if (skipeAdCount != 0)
            {
                // The counter is static and shared by all buttons; with skipeAdCount 2, clicks one
                // and two return early, and click three resets it and proceeds.
                if (currentSkipeAdCount >= skipeAdCount)
                {
                    currentSkipeAdCount = 0;
                }
                else
                {
                    currentSkipeAdCount++;
                    return;
                }
            }
        }
        FuseManager.Singleton.selectZoneByName(toZone);
        if (preloadOnSelect)
        {
            FuseManager.Singleton.currentZone.preloadAd();
        }

    }
}
