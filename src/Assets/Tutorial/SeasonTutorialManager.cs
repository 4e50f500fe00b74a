/*
 * Drives the two-part season tutorial that follows the first multiplayer race. Opening the
 * multiplayer page calls InitAfterFirstRaceTutorial, which moves a player who has already raced
 * past the Multiplayer tutorial and runs the first dialog from step 0. InitSeasonTutorial later
 * switches to the Season tutorial and starts at step 2. Update only advances CheckSteps while the
 * dialog singleton exists and both active and started are set, so the two Init methods gate all
 * progress.
 */
using UnityEngine;

public class SeasonTutorialManager : MonoBehaviour
{
    public bool active;
    public int stepIndex;
    public TutorialDialogV2.Dialog[] dialogs;

    public bool ignorePlayedSeasonRaceCheck;

    /// <summary>
    /// Cleared after step 0, so nothing runs again until InitSeasonTutorial sets it.
    /// </summary>
    bool started = false;
    bool readInfo;

    Player.Tutorials tutorial = Player.Tutorials.Season;

    void OnEnable()
    {
        Events.instance.AddListener<RedirectEvent>(OnRedirect);
    }

    void OnDisable()
    {
        Events.instance.RemoveListener<RedirectEvent>(OnRedirect);
    }

    void OnRedirect(RedirectEvent e)
    {
        if (e.page == "multiplayer")
        {
            InitAfterFirstRaceTutorial();
        }
    }

    public void InitAfterFirstRaceTutorial()
    {
        if (GameManager.Player.CurrentTutorial == Player.Tutorials.Multiplayer)
        {
            if (EventTrackingManager.FuseEventTracking.TotalNumberOfRaces > 0)
            {
                stepIndex = 0;
                started = true;
                GameManager.Player.CurrentTutorial = Player.Tutorials.FirstRaceCompleted;
            }
        }

        // Computed whether or not the transition above ran, so a player already at
        // FirstRaceCompleted is also made active, but without started being set.
        active = GameManager.Player.CurrentTutorial == Player.Tutorials.FirstRaceCompleted;
    }

    public void InitSeasonTutorial()
    {
        //Tutorial after first race
        if (GameManager.Player.CurrentTutorial == Player.Tutorials.FirstRaceCompleted)
        {
            if (EventTrackingManager.FuseEventTracking.TotalNumberOfRaces > 0)
            {
                if ((EventTrackingManager.FuseEventTracking.TotalNumberOfSeasonRaces == 0)
                    || (ignorePlayedSeasonRaceCheck))
                {
                    GameManager.Player.CurrentTutorial = tutorial;
                    // Skips steps 0 and 1 and goes straight to the season dialog.
                    stepIndex = 2;
                    started = true;
                }
                // Logged on every pass through the races-above-zero branch, including the one that
                // just started the tutorial.
                Debug.Log("User already played " + EventTrackingManager.FuseEventTracking.TotalNumberOfSeasonRaces + " season races.");
            }
        }

        active = tutorial == GameManager.Player.CurrentTutorial;
    }

    void Update()
    {
        if (!TutorialDialogV2.Singleton || !active || !started)
        {
            return;
        }
        CheckSteps();
    }

    void CheckSteps()
    {
        switch (stepIndex)
        {
            case 0:
                dialogs[0].applay();
                // The dialog counts as dismissed once the singleton component is disabled.
                if (!TutorialDialogV2.Singleton.enabled)
                {
                    RGAnalytics.SendEvent("FTUE_M", "Next4", "Improve_Finish_Times", "", "", "", "", "", "", "", "", "", "", "", "");
                    stepIndex++;
                    // Parks on step 1, which does nothing, until InitSeasonTutorial resumes at
                    // step 2.
                    started = false;
                }
                break;
            case 1:
                break;
            case 2:
                dialogs[1].applay();
                if (!TutorialDialogV2.Singleton.enabled)
                {
                    stepIndex++;
                    RGAnalytics.SendEvent("FTUE_M", "Next5", "Highest_Rank_Season", "", "", "", "", "", "", "", "", "", "", "", "");
                }
                break;
            case 3:
                // Marks the tutorial finished. Step 4 then does nothing, so the manager idles
                // while active stays true.
                GameManager.Player.CurrentTutorial = Player.Tutorials.Completed;
                stepIndex++;
                break;
            case 4:
                break;
        }
    }
}
