/*
 * Shows or hides groups of objects depending on the loaded scene. On start, on enable and after
 * each scene load, a coroutine waits two end-of-frames. Then, if LevelManager.Singleton exists, it
 * runs each UIItems rule; without it nothing changes. Every rule switches its objects on or off in
 * both branches, so their state depends only on the current scene name.
 */
using UnityEngine;
using System.Collections;

public class UISceneVisibility : MonoBehaviour{
    public enum Option { ShowInScenes, HideInScenes, ShowInMainScene, HideInMainScene}

    public UIItems[] items;

    void Start() {
        OnEnable();
    }
    void OnEnable()
    {
        StartCoroutine(waitForLevelManager());
    }

    /// <summary>
    /// Unity calls this after a new scene loads, so the rules are rerun against the new scene name.
    /// </summary>
    void OnLevelWasLoaded(int level)
    {
        StartCoroutine(waitForLevelManager());
    }

    System.Collections.IEnumerator waitForLevelManager() {
        for (int skip = 2; skip > 0; skip--)
            yield return new WaitForEndOfFrame();
        
        action();
    }

    void action() {
        if (LevelManager.Singleton == null)
            return;

        for (int i = 0; i < items.Length; i++)
        {
            items[i].action();
        }
    }

    [System.Serializable]
    public class UIItems {
        public Option option;
        public GameObject[] items;
        public string[] scenes;

        /// <summary>
        /// Main-scene options compare the scene name with LevelManager.Singleton.mainScene, while
        /// list options look for the name in scenes. For example, HideInScenes with scenes {"A"}
        /// hides the objects in scene A and shows them everywhere else.
        /// </summary>
        public void action()
        {
            string currentScene = Application.loadedLevelName;
            string mainScene = LevelManager.Singleton.mainScene;

            switch (option)
            {
                case Option.HideInMainScene:
                    if (currentScene == mainScene)
                    {
                        setItemsActive(false);
                    }
                    else {
                        setItemsActive(true);
                    }
                    break;
                case Option.ShowInMainScene:
                    if (currentScene == mainScene)
                    {
                        setItemsActive(true);
                    }
                    else {
                        setItemsActive(false);
                    }
                    break;
                case Option.HideInScenes:
                    if (sceneContainsInList(currentScene))
                    {
                        setItemsActive(false);
                    }
                    else
                    {
                        setItemsActive(true);
                    }
                    break;
                case Option.ShowInScenes:
                    if (sceneContainsInList(currentScene))
                    {
                        setItemsActive(true);
                    }
                    else
                    {
                        setItemsActive(false);
                    }
                    break;
            }
        }

        /// <summary>
        /// Linear scan with ordinal, case-sensitive string equality; an empty list matches no
        /// scene.
        /// </summary>
        bool sceneContainsInList(string scene) {
            for (int i = 0; i < scenes.Length; i++)
            {
                if (scenes[i] == scene)
                    return true;
            }
            return false;
        }

        void setItemsActive(bool value)
        {
            for (int i = 0; i < items.Length; i++)
            {
                if (items[i] != null)
                {
                    items[i].SetActive(value);
                }
            }
        }
    }
}
