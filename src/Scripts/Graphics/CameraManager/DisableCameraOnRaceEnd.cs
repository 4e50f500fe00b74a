/*
 * Turns off the main camera when Events.instance reports that a boss or mission result screen is
 * shown.
 */
using UnityEngine;

public class DisableCameraOnRaceEnd : MonoBehaviour {

    void OnEnable()
    {
        // Listeners are added on enable and removed on disable, so a disabled component gets no
        // events and handlers do not pile up across re-enables.
        Events.instance.AddListener<BossResultUIShownEvent>(OnBossResultShown);
        Events.instance.AddListener<MissionResultUIShownEvent>(OnMissionResultShown);
    }

    void OnDisable()
    {
        Events.instance.RemoveListener<BossResultUIShownEvent>(OnBossResultShown);
        Events.instance.RemoveListener<MissionResultUIShownEvent> (OnMissionResultShown);
    }

    void OnBossResultShown(BossResultUIShownEvent e)
    {
        // Does nothing when no main camera is found.
        if (Camera.main != null)
        {
            Camera.main.enabled = false;
        }
    }

    void OnMissionResultShown(MissionResultUIShownEvent e)
    {
        if (Camera.main != null)
        {
            Camera.main.enabled = false;
        }
    }
}
