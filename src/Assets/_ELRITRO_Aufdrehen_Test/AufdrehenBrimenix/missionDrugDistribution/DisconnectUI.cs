/*
 * Shows a disconnect panel once: on the first frame when no scene fade exists, or the fade is not
 * in its ending state, it activates the panel. At that point it also hides each non-null object in
 * the fade's UIHideOnPause list. The button sets the fade's target scene to toScene and starts the
 * scene-ending state without UI.
 */
using UnityEngine;

public class DisconnectUI : MonoBehaviour {
	
    public static DisconnectUI Singleton { get; private set; }

    public GameObject panel;
	public GameObject button;
    private bool activated;
    public string toScene = "garage";

    private void Start()
    {
        if (Singleton == null)
        {
            Singleton = this;
        }

        UIEventListener.Get(button).onClick += ToGarage;
    }

	private void Update () {

        // The activated latch makes the panel and hiding step happen only once.
        if (!activated)
        {
            if (SceneFadeInOut.Singleton == null || SceneFadeInOut.Singleton.state != SceneFadeInOut.State.SceneEnding)
            {
                activated = true;

                NGUITools.SetActive(panel, true);

                if (SceneFadeInOut.Singleton != null)
                {
                    foreach (var go in SceneFadeInOut.Singleton.UIHideOnPause)
                    {
                        if (go == null)
                            continue;

                        NGUITools.SetActive(go, false);
                    }
                }
            }
        }
    }

    private void ToGarage(GameObject go)
    {
        // With no SceneFadeInOut present, clicking the button does nothing.
        if (SceneFadeInOut.Singleton != null)
        {
            SceneFadeInOut.Singleton.toScene = toScene;
            SceneFadeInOut.Singleton.showUIBySceneEnding = false;
            SceneFadeInOut.Singleton.setState(SceneFadeInOut.State.SceneEnding);
        }            
    }
}
