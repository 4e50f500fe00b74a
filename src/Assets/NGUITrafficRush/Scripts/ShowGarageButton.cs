/*
 * Each time this object is enabled, shows garageBtn only if the anti-cheat prefs hold a nonzero
 * value under "<current level>_Completed".
 */
using UnityEngine;

public class ShowGarageButton : MonoBehaviour 
{
    public GameObject garageBtn;

	void OnEnable()
	{
        if (CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt(string.Format("{0}_Completed", Application.loadedLevelName)) == 0)
		{
			NGUITools.SetActive(garageBtn, false);
		}
        else
		{
			NGUITools.SetActive(garageBtn, true);
		}
	}
}
