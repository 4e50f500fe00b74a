/*
 * Shows a closing dialog for the prison escape tutorial after a successful mission, then hands
 * over to the PurchaseAndResearch tutorial. A successful result screen sets stepIndex to 1, which
 * only waits. The end of the result animation moves it to 0, where dialogs[0] is applied until it
 * closes. Nothing runs while stepIndex keeps its starting value of -1.
 */
using UnityEngine;

public class PrisonEscapeTutorialManager : MonoBehaviour
{
    private Player.Tutorials tutorial = Player.Tutorials.PrisonEscape;
    private bool started = false;
    public bool active = false;
    public int stepIndex = -1;
    public TutorialDialogV2.Dialog[] dialogs;

    void Start()
    {
        started = true;
        // Active only if PrisonEscape is the current tutorial when the scene starts.
        active = tutorial == GameManager.Player.CurrentTutorial;
        Debug.Log("<color=green>Unity Event</color> Mission_Campaign1");
    }

    private void OnEnable()
    {
        Events.instance.AddListener<MissionResultUIShownEvent>(OnMissionResultUIShown);
        Events.instance.AddListener<MissionResultUIAnimationFinishedEvent>(OnAnimationFinished);
    }

    private void OnDisable()
    {
        Events.instance.RemoveListener<MissionResultUIShownEvent>(OnMissionResultUIShown);
        Events.instance.RemoveListener<MissionResultUIAnimationFinishedEvent>(OnAnimationFinished);
    }

    private void OnMissionResultUIShown(MissionResultUIShownEvent e)
    {
        // A failed mission leaves stepIndex unchanged, so no dialog follows.
        if (e.success)
        {
            stepIndex = 1;
        }
        Debug.Log("<color=green>Unity Event</color> FTUE_2-Intro_Mission_Complete1");
    }

    private void OnAnimationFinished(MissionResultUIAnimationFinishedEvent e)
    {
        if (stepIndex == 1)
        {
            stepIndex = 0;
        }
    }

    void Update()
    {
        if (!TutorialDialogV2.Singleton || !active || !started) return;
        CheckSteps();
    }

    private void CheckSteps()
    {
        switch (stepIndex)
        {
            case 0:
                dialogs[0].applay();
                // stepIndex stays 0, so CurrentTutorial is set again on every frame after the
                // dialog closes.
                if (!TutorialDialogV2.Singleton.enabled)
                {
                    GameManager.Player.CurrentTutorial = Player.Tutorials.PurchaseAndResearch;
                }
                break;
            case 1:
                break;
        }
    }
}
