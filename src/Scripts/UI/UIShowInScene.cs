/*
 * Keeps its object active only while the loaded scene's name equals scene, which is taken from the
 * level manager's main scene when mainScene is set. With no level manager, visibility is left as
 * it is.
 */
using UnityEngine;

public class UIShowInScene : MonoBehaviour {
    
    public bool mainScene;
    public string scene = "garage";

    private void Start () {
        OnEnable ();
    }
    private void OnEnable () {
        if (LevelManager.Singleton == null) {
            return;
        }
        if (mainScene) {
            scene = LevelManager.Singleton.mainScene;
        }
        if (Application.loadedLevelName == scene) {
            gameObject.SetActive (true);
        } else {
            gameObject.SetActive (false);
        }
    }
}
