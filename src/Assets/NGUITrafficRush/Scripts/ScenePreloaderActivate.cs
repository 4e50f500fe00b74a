/*
 * Click handler for the preview scene. With a Pro license it tells the preloader to finish and
 * hides the button's tween target; otherwise it loads the level directly. An empty scene name does
 * nothing.
 */
using UnityEngine;

public class ScenePreloaderActivate:MonoBehaviour
{
	public ScenePreloader preloader;
	
	private void OnClick ()
    {
		if (GameManager.previewSceneData.SceneName != string.Empty)
        {
            if (Application.HasProLicense())
            {
			    preloader.load = true;
			    NGUITools.SetActive(gameObject.GetComponent<UIButton>().tweenTarget, false);
		    }
            else
            {
			    GameManager.LoadLevel(GameManager.previewSceneData.SceneName);
		    }
		}
	}
}
