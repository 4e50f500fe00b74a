/*
 * Button handler that returns to the scene named in GameManager.previewSceneData. With a Pro
 * licence, Update starts loading that scene asynchronously, holds its activation until the button
 * is clicked, then optionally fades an object out before letting the scene activate. Without a Pro
 * licence, a click hands the load to GameManager.LoadLevel and Update does nothing.
 */
using UnityEngine;

public class PreviousSceneAction : MonoBehaviour
{
    [SerializeField] public string loadingText = "LOADING";
    [SerializeField] public string loadingPercentText = "LOADING";
    [SerializeField] public string continueText = "CONTINUE";
    [SerializeField] public GameObject[] showAfterLoading;
    [SerializeField] public float fadeoutTime = 2;

    private AsyncOperation loader;
    public UILabel buttonTextLabel;
    private bool isFading;
    private bool load;
    public GameObject fadeoutObject;

    private void OnEnable()
    {
    }

    private void Update()
    {
        if (!Application.HasProLicense()) return;

        if (loader == null)
        {
            // The first Update starts the load with activation held back, so the scene streams in
            // while the button still reads continueText.
            loader = Application.LoadLevelAsync(GameManager.previewSceneData.SceneName);
            loader.allowSceneActivation = false;

            buttonTextLabel.text = continueText;
        }

        // Until OnClick sets load, the scene keeps loading but never activates.
        if (!load) return;

        // With activation held, Unity stops progress at 0.9, so reaching 0.9 means the scene is
        // ready to activate.
        if(!loader.isDone && loader.progress < 0.9f)
        {
            buttonTextLabel.text = loadingText;
        }
        else
        {
            if (fadeoutObject != null)
            {
                if (!isFading)
                {
                    // The fade runs once, guarded by isFading. Its completion reveals
                    // showAfterLoading and only then allows the scene to activate.
                    var tween = TweenAlpha.Begin(fadeoutObject, fadeoutTime, 0);
                    tween.onFinished = delegate (UITweener tween1)
                    {
                        if (showAfterLoading != null)
                        {
                            foreach (var item in showAfterLoading)
                                NGUITools.SetActive(item, true);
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

    private void OnClick()
    {
        // An empty scene name makes the click do nothing.
        if (GameManager.previewSceneData.SceneName != string.Empty)
        {
            if (Application.HasProLicense())
            {
                load = true;

                // Hides the button's tween target once loading has been requested.
                NGUITools.SetActive(GetComponent<UIButton>().tweenTarget, false);
            }
            else
            {
                GameManager.LoadLevel(GameManager.previewSceneData.SceneName);
            }
        }
    }
}
