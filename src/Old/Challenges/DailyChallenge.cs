/*
 * Wraps a Challenge as the daily challenge. It reports the challenge's payload and completion
 * through an event and keeps a persisted flag for whether its dialog may be shown.
 */
using UnityEngine;
using System.Collections;

public class DailyChallenge : MonoBehaviour
{
    public string name;
    public string description;
    public Challenge challenge;
    public bool isNew;

    public UIShowDialogEvent dialog = new UIShowDialogEvent("daily_challenge", "Daily Challenge!", "", "", "", true, "OK", true, "", "", 0, true);

    void Start()
    {
        if (LevelManager.Singleton.mainScene != Application.loadedLevelName) return;
        if (!GameManager.Player.nameIsset) return;

        if (GameManager.previewSceneData.SceneName != "") return;
    }

    public bool isDone
    {
        get
        {
            return challenge.isDone;
        }
    }

    public void reset()
    {
        // Re-allows the dialog, then resets the inner challenge.
        canShowDialog = true;
        challenge.reset();
    }

    public bool canShowDialog
    {
        get
        {
            // Stored as 1 or 0 in obscured player prefs; an unset key reads as 1, so the dialog is
            // allowed by default.
            return CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt("DailyChallenge_CanShowDialog", 1) == 1;
        }
        set
        {
            if (value)
                CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetInt("DailyChallenge_CanShowDialog", 1);
            else
                CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetInt("DailyChallenge_CanShowDialog", 0);
        }
    }

    IEnumerator showDialog()
    {
        // Waits one second, raises the dialog, then sends the challenge data.
        yield return new WaitForSeconds(1);
        Events.instance.Raise(dialog);
        sendData();
    }

    public void sendData()
    {
        // isNew is read into the event before it is cleared, so only the first send after it is
        // set reports the challenge as new.
        var e = new SendDailyChallengeDataEvent(challenge.data, isNew);

        if (isDone)
            e.isCompleted = true;

        Events.instance.Raise(e);

        if (isNew)
            isNew = false;
    }
}
