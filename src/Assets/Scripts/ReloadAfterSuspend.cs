/*
 * Restarts the game from scene 0 when the app resumes after a pause of at least triggerDelay
 * seconds (300 by default), clearing the preview scene name first.
 */
using UnityEngine;
using System;

public class ReloadAfterSuspend : MonoBehaviour
{
    bool initialized;
    bool paused;
    DateTime pauseTime;
    public float triggerDelay = 300f;

    void Start()
    {
        initialized = true;
    }

    void OnApplicationPause(bool focusStatus)
    {
        // Pause events before Start are ignored; a resume with no recorded pause compares against
        // DateTime's default value and so reloads.
        if (initialized)
        {
            paused = focusStatus;

            if (paused)
            {
                pauseTime = DateTime.Now;
            }
            else
            {
                Check();
            }
        }
    }

    void Check()
    {
        if (DateTime.Now.Subtract(pauseTime).TotalSeconds >= triggerDelay)
        {
            GameManager.previewSceneData.SceneName = string.Empty;
            Application.LoadLevel(0);
        }
    }
}
