/*
 * Gates a screen on the levels in Levels being completed, using ObscuredPrefs keys of the form
 * name + "_Completed". Start turns off this object's other behaviours if any level is still 0. If
 * all are done and no preview scene is set, Start clicks this object's UIAlphaVisibilityToggle
 * components at the end of the frame. OnClick fades to the first unfinished level in list order,
 * and CompletLevel marks a level done.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using System.Collections;

public class UILevelCompleted : MonoBehaviour {

	public GameObject loadUI;
	
    public static string[] Levels = { "PrisonEscape", "TheRival" };

	void Start () 
	{
		Debug.Log(gameObject.name);
		foreach (string levelName in Levels)
		{
			
			// A value of 0 for any level disables the other components and returns, so later
			// levels are not checked.
			if (ObscuredPrefs.GetInt(levelName + "_Completed") == 0)
			{
				foreach (MonoBehaviour root in transform.GetComponents<MonoBehaviour>()) {
					if (root!=this)
						root.enabled = false;
				}
				return;
			}
		}
		// Only an empty preview scene name triggers the automatic toggle.
		if (GameManager.previewSceneData.SceneName==string.Empty) {
			StartCoroutine(skipe());
		}
		return;
	}
	
	void Update () {
		
	}
	
	IEnumerator skipe () {
		// Deferred to the end of the frame before the toggles' OnClick is invoked.
		yield return new WaitForEndOfFrame();
		UIAlphaVisibilityToggle[] vs = transform.GetComponents<UIAlphaVisibilityToggle>();
		foreach (UIAlphaVisibilityToggle root in vs) {
			root.OnClick();
		}
		
	}
	
	void OnClick () {
		foreach (string levelName in Levels)
		{
			// Levels are checked in order, and the break sends the player to the first unfinished
			// one only.
			if (ObscuredPrefs.GetInt(levelName + "_Completed") == 0)
			{
				if (loadUI)
					NGUITools.SetActive(loadUI,true);
				// The fade is enabled, given the target scene, and set to its ending state at full
				// alpha.
				SceneFadeInOut.Singleton.enabled = true;
				SceneFadeInOut.Singleton.toScene = levelName;
				SceneFadeInOut.Singleton.setState (SceneFadeInOut.State.SceneEnding);
				SceneFadeInOut.Singleton.alpha = 1f;
				SceneFadeInOut.Singleton.enabled = true;
				Debug.Log(SceneFadeInOut.Singleton.enabled);
				break;
			}
		}
	}

	public static void CompletLevel (string _levelName)
	{
		ObscuredPrefs.SetInt(_levelName + "_Completed", 1);
	}
}
