/*
 * Runs the multiplayer tutorial as a step machine checked every frame. InitTutorial decides
 * whether the tutorial is active. Update runs CheckSteps only while TutorialDialogV2.Singleton
 * exists and this manager is active and started. CheckSteps advances stepIndex each time the
 * current dialog component becomes disabled. RedirectEvent messages also rewrite stepIndex, based
 * on the page name and on readInfo, so navigation can move the flow as well as closing dialogs.
 * InitTutorial is public so it can be rerun after the current tutorial changes.
 */
using UnityEngine;

public class MultiplayerTutorialManager : MonoBehaviour
{
	private Player.Tutorials tutorial = Player.Tutorials.Multiplayer;
	private bool started = false;
    /// <summary>
    /// Set when the step 3 dialog closes; OnRedirect uses it to choose between going back to step 2
    /// or going on to step 4.
    /// </summary>
    private bool readInfo = false;
	public bool active = false;

	public int stepIndex = 0;
	public GameObject blinking; 
	public TutorialDialogV2.Dialog[] dialogs;
	
	public bool ignorePlayedRaceCheck = false;

	void Start()
	{
		InitTutorial();
	}

	public void InitTutorial()
	{
		// Hides the blinking object on every call; step 0 shows it again.
		started = true;
		blinking.SetActive(false);
		// Recomputed on every call, so calling again after CurrentTutorial becomes Multiplayer can
		// switch the tutorial on.
		active = tutorial == GameManager.Player.CurrentTutorial;
		if (active)
		{
		    if (!ignorePlayedRaceCheck)
		    {
		        // Unless the check is ignored, a player with one or more tracked races skips the
		        // tutorial.
		        if (EventTrackingManager.FuseEventTracking.TotalNumberOfRaces > 0)
		        {
		            active = false;
		            Debug.Log("User already played " + EventTrackingManager.FuseEventTracking.TotalNumberOfRaces + " races.");
		        }
		    }
		}
	}

    private void OnEnable()
    {
        Events.instance.AddListener<RedirectEvent>(OnRedirect);
    }

    private void OnDisable()
    {
        Events.instance.RemoveListener<RedirectEvent>(OnRedirect);
    }

    /// <summary>
    /// The multiplayer page goes to step 2 before the info dialogs were read, or to step 4 with
    /// dialogs[3] reset after them. Any other page hides dialogs[3] if it was reached and parks the
    /// flow at step 5.
    /// </summary>
    private void OnRedirect(RedirectEvent e)
    {
        if (active)
        {
            if (e.page == "multiplayer")
            {
                if (!readInfo)
                {
                    stepIndex = 2;
                    
                }
                else
                {
                    stepIndex = 4;
                    dialogs[3].reset();
                }
                
            
            }
            else
            {
                if (readInfo)
                {
                    dialogs[3].hide();
                }
                stepIndex = 5;
            }
        }
    }

	void Update ()
	{
		// Unity's bool test on the singleton is also false for a destroyed object, so no step runs
		// without a live dialog.
		if (!TutorialDialogV2.Singleton || !active || !started) return;
        CheckSteps();
	}

	private void CheckSteps()
	{
	    switch (stepIndex)
	    {
            case 0:
	            blinking.SetActive(true);
                stepIndex++;
	            break;
            // Step 1 has no exit in this method; it keeps showing dialogs[0] with the modal mask
            // off until OnRedirect sets stepIndex.
            case 1:
                dialogs[0].applay();
                TutorialDialogV2.Singleton.modalMask.SetActive(false);
                break;
            // Steps 2 to 4 apply their dialog every frame and advance once, with an analytics
            // event, on the first frame the dialog component is disabled.
            case 2:
                dialogs[1].applay();
                if (!TutorialDialogV2.Singleton.enabled)
                {
                    RGAnalytics.SendEvent("FTUE_M", "Next1", "Ready_for_street_racing", string.Empty, string.Empty,
                        string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty,
                        string.Empty, string.Empty, string.Empty);
                    stepIndex++;
                }
                break;
            case 3:
                dialogs[2].applay();
                if (!TutorialDialogV2.Singleton.enabled)
                {
                    stepIndex ++;
                    RGAnalytics.SendEvent("FTUE_M", "Next2", "Earn_Cash", string.Empty, string.Empty,
                        string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty,
                        string.Empty, string.Empty, string.Empty);
                    readInfo = true;
                }
                break;
            case 4: 
                dialogs[3].applay();
                TutorialDialogV2.Singleton.modalMask.SetActive(false);
				if (!TutorialDialogV2.Singleton.enabled)
				{
                    stepIndex ++;
					TutorialDialogV2.Singleton.arrows[2].SetActive(false);
					RGAnalytics.SendEvent("FTUE_M", "Intro_Race_Start1", "Ready_for_street_racing", string.Empty, string.Empty,
						string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty,
						string.Empty, string.Empty, string.Empty);
				}
                break;
            // Final resting step: keeps the third arrow hidden on every frame.
            case 5:
				TutorialDialogV2.Singleton.arrows[2].SetActive(false);
                break;
	    }
	}
}
