/*
 * Base for mission controllers: it holds the top panel reference and tutorial step fields that are
 * hidden from the inspector.
 */
using UnityEngine;

public class MissionController : MonoBehaviour {

    public TopPanel topPanel;

    [HideInInspector]
    public bool tutorialNextStep;
    [HideInInspector]
    public int tutorialStep = -1;
}
