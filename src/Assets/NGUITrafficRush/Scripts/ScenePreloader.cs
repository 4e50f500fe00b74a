/*
 * Once a Pro license is present and GameManager.previewSceneData names a scene, starts loading
 * that scene in the background with activation held back. After load is set, it either fades
 * fadeoutObject out, then shows showAfterLoading and lets the scene activate, or activates at once
 * when there is no fade object. isFading makes the tween start only once.
 */
using UnityEngine;

public class ScenePreloader : MonoBehaviour
{
	private AsyncOperation loader;
	public GameObject[] showAfterLoading;
	private bool isFading = false;
	[HideInInspector]
	public bool load = false;

	public GameObject fadeoutObject;
	public float fadeoutTime = 2;
	
	void Start ()
	{
	}
	
	void Update ()
	{
		if (!Application.HasProLicense() || GameManager.previewSceneData.SceneName == string.Empty)
			return;

		if (loader == null)
		{
			loader = Application.LoadLevelAsync(GameManager.previewSceneData.SceneName);
			loader.allowSceneActivation = false;
		}
		if (load == false)
			return;
		if (fadeoutObject != null)
		{
			if (!isFading)
			{
				TweenAlpha tween = TweenAlpha.Begin(fadeoutObject, fadeoutTime, 0);
				tween.onFinished = delegate(UITweener tt) {
					if (showAfterLoading != null)
					{
						foreach (var item in showAfterLoading)
						{
							NGUITools.SetActive(item, true);
						}
					}
					loader.allowSceneActivation = true;
				};
				isFading = true;
			}
		}
		else
		{
			loader.allowSceneActivation = true;
		}
	}
}
