/*
 * Runs the opponent-takedown tutorial in a driving scene as a step machine checked in LateUpdate.
 * The flow goes from a fade-out, through filling the destruction bar and a hyper mode delay, to
 * spawning an opponent ahead of the player and waiting for its death. Callbacks write the same
 * stepIndex: the opponent's OnDeath starts a delay toward the heads-up step, and the mission
 * result UI events move it to 10 and then 8, where the next tutorial is set. stepIndex starts at
 * -1, which matches no case, so nothing runs until it is set to 0, or to 13 to wait fadingOutDelay
 * first.
 */
using UnityEngine;

public class OpponentTutorialManager : MonoBehaviour
{
    public GameObject destructionbar;
    private Transform playerCarTransform;
    public AITutorial opponent;
    public GameObject breakables;
    public Transform start;
    public float carMaxSpeed = 15;
    public TargetPoint waypoint;
    public Transform[] waypointSpawnPoints;

    /// <summary>
    /// Shared by checkSteps and the event callbacks; values outside the cases leave the machine
    /// idle.
    /// </summary>
    public int stepIndex = -1;
    public float delayAfterTakingDownOpponent = 3f;
    public float delayAfterActivatingHyperMode = 3f;
    
    public TutorialDialogV2.Dialog[] dialogs;
    public static OpponentTutorialManager Singleton { get; private set; }

    private bool FTUEDestructionMeterFillEvent;
    private bool FTUETakeDownOpponentEvent;
    private bool FTUEHeadsUpEvent;
    private bool FTUENavToMainEvent;
    /// <summary>
    /// Time.time at which the takedown prompt closed; step 7 reports the seconds since then.
    /// </summary>
    private float FTUETakeDownOpponentEventTriggerTime;

    /// <summary>
    /// Reused by steps 9, 11 and 13; steps 11 and 13 reset it to 0 when they finish.
    /// </summary>
    private float timePassed;
    public float fadingOutDelay = 1f;

    private void Awake()
    {
        Singleton = this;
    }

    private void Start()
    {
        // The player's minimum health is raised for the tutorial, and step 6 sets it back to 0
        // once the opponent is down.
        Events.instance.Raise(new SetPlayerMinHealthEvent(0.1f));
        playerCarTransform = GameManager.Player.car.transform;
        breakables.SetActive(false);
        start.gameObject.SetActive(false);
        destructionbar.SetActive(false);
    }

    private void OnEnable()
    {
        // The opponent's death drives the flow to step 9, while the player's death only turns
        // controls off.
        opponent.GetComponent<DamageFeedbackController>().OnDeath += OnDeath;
        GameManager.Player.car.GetComponent<DamageFeedbackController>().OnDeath += OnPlayerDeath;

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
        // The result screen parks the machine at the empty step 10 only while OpponentTakedown is
        // the current tutorial.
        if (GameManager.Player.CurrentTutorial == Player.Tutorials.OpponentTakedown)
        {
            stepIndex = 10;
        }

        Debug.Log("<color=green>Unity Event</color> FTUE -Intro_Mission_Complete");
    }

    private void OnAnimationFinished(MissionResultUIAnimationFinishedEvent e)
    {
        // Once the result animation ends, step 10 moves to step 8, which shows the final dialog.
        if(stepIndex == 10)
        {
            stepIndex = 8;
        }
    }

    private void OnDeath()
    {
        // timePassed is 0 here if step 11 completed, so step 9 waits the full
        // delayAfterTakingDownOpponent before step 6.
        stepIndex = 9;
        StuntXp.Singleton.PlayMessage(new StuntXp.Message(0, "GREAT!"));
        // Releases the hyper mode timer hold set in step 4.
        GameManager.Player.car.hyperMode.holdTimer = false;
    }

    private void OnPlayerDeath()
    {
        GameManager.Player.controlOff();
    }

    void LateUpdate()
    {
        checkSteps();
        // The manager follows the player car each frame, after the step logic has run.
        transform.position = playerCarTransform.position;

        // While any step is running, the car's rotation is frozen on all three axes when the
        // joystick is enabled but not tapped, and is free otherwise.
        if (stepIndex > -1)
        {
            if (Joystick.Singleton.enabled && !Joystick.Singleton._tapDown)
            {
                GameManager.Player.car.m_rigidbody.constraints =   RigidbodyConstraints.FreezeRotationZ  | RigidbodyConstraints.FreezeRotationY | RigidbodyConstraints.FreezeRotationX;

            }

            else
            {
                GameManager.Player.car.m_rigidbody.constraints = RigidbodyConstraints.None;
            }
        }
    }

    /// <summary>
    /// Returns the spawn point farthest from the player car. For example, at distances 10, 40 and
    /// 25, maxDistance goes 10 then 40, so the second point wins. Ties keep the earlier point, and
    /// element 0 is the fallback, so the array needs at least one entry.
    /// </summary>
    private Transform geRemotestPoint()
    {
        Transform result = waypointSpawnPoints[0];
        float maxDistance = 0;
        foreach (Transform spawnPoint in waypointSpawnPoints)
        {
            float distance = Vector3.Distance(playerCarTransform.position, spawnPoint.position);

            if (distance > maxDistance)
            {
                maxDistance = distance;
                result = spawnPoint;
            }
        }

        return result;
    }

    private void checkSteps()
    {
        switch (stepIndex)
        {
            // A one-frame setup: starts the fade, shows the breakables and destruction bar, and
            // hides the waypoint until an opponent exists.
            case 0:
                UIFader.Singleton.playFadeOut();
                stepIndex = 1;
                breakables.SetActive(true);
                destructionbar.SetActive(true);
                waypoint.showArrow = false;
                waypoint.gameObject.SetActive(false);
                break;
            case 1:
                // Waits for the fade to complete before the first dialog appears and control
                // returns to the player.
                if (UIFader.Singleton.isFadeOutCompleted)
                {
                    dialogs[0].applay();
                    stepIndex = 2;
                    GameManager.Player.controlOn();
                    Events.instance.Raise(new PlayerActionManagerEvent(true));
                }
                break;
            case 2:
                if (!FTUEDestructionMeterFillEvent)
                {
                    FTUEDestructionMeterFillEvent = true;
                    RGAnalytics.SendEvent("FTUE", "Next6", string.Empty, "Filling_Destruction_Meter", string.Empty,
                    string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty,
                    string.Empty, string.Empty, string.Empty);
                }
                // Only full throttle, with motorInput exactly 1, moves on to step 4.
                if (GameManager.Player.car.vehicleController.motorInput == 1)
                {
                    start.gameObject.SetActive(false);
                    stepIndex = 4;
                }
                break;
            case 4:
                // A bar value of 100 or more holds the hyper mode timer and starts the step 11
                // delay from 0.
                if (DestructionBar.Singleton.Value >= 100)
                {
                    GameManager.Player.car.hyperMode.holdTimer = true;
                    timePassed = 0;
                    stepIndex = 11;
                    StuntXp.Singleton.PlayMessage(new StuntXp.Message(0, "GREAT!"));

                }
                break;
            case 5:
                // Step 5 only records, once, that the takedown prompt closed and when; it is left
                // through OnDeath.
                if (!TutorialDialogV2.Singleton.enabled && !FTUETakeDownOpponentEvent)
                {
                    FTUETakeDownOpponentEvent = true;
                    RGAnalytics.SendEvent("FTUE", "Next7", string.Empty, "Take_Down_Opp", string.Empty,
                    string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty,
                    string.Empty, string.Empty, string.Empty);
                    FTUETakeDownOpponentEventTriggerTime = Time.time;
                }
                break;
            case 6:
                dialogs[3].applay();
                stepIndex = 7;
                waypoint.showArrow = false;
                ChaseSpawnManager.Singleton.forceSpawn = true;
                Events.instance.Raise(new SetPlayerMinHealthEvent(0));
                break;
            case 7:
                if (!TutorialDialogV2.Singleton.enabled && !FTUEHeadsUpEvent)
                {
                    FTUEHeadsUpEvent = true;
                    // The first value is the whole seconds since step 5, rounded up; for example,
                    // 4.2 s is sent as 5.
                    RGAnalytics.SendEvent("FTUE", "Next8", Mathf.CeilToInt(Time.time - FTUETakeDownOpponentEventTriggerTime).ToString(), "Heads_Up", string.Empty,
                    string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty,
                    string.Empty, string.Empty, string.Empty);
                }
                break;
            case 8:
                dialogs[4].applay();
                if (!TutorialDialogV2.Singleton.enabled)
                {
                    // Closing the last dialog hands over to PrisonEscape only if OpponentTakedown
                    // is still current; stepIndex stays 8.
                    if (GameManager.Player.CurrentTutorial == Player.Tutorials.OpponentTakedown)
                    {
                        GameManager.Player.CurrentTutorial = Player.Tutorials.PrisonEscape;
                    }
                }
                break;
            case 9:
                timePassed += Time.deltaTime;
                if (timePassed >= delayAfterTakingDownOpponent)
                {
                    stepIndex = 6;
                }
                break;
            // Waits here until OnAnimationFinished moves the flow to step 8.
            case 10:
                
                break;
            case 11:
                timePassed += Time.deltaTime;
                if(timePassed >= delayAfterActivatingHyperMode)
                {
                    stepIndex = 12;
                    timePassed = 0;
                }
                break;
            case 12:
                dialogs[2].applay();
                // Retries every frame until a spawn point is found in front of the car. The
                // opponent is then placed and shown there, becomes the waypoint's tracked target,
                // and the flow waits at step 5.
                SpawnPointManager.SpawnPoint point = SpawnPointManager.Singleton.findInFrontOfCar(string.Empty, 900f);
                if (point != null)
                {
                    stepIndex = 5;

                    opponent.transform.position = point.position;
                    opponent.transform.forward = point.direction;
                    opponent.startPoint = point.parent;
                    opponent.gameObject.SetActive(true);
                    GameManager.Player.car.vehicleController.setInitialMaxSpeed(31);
                    waypoint.trackingTarget.target = opponent.transform;
                    waypoint.showArrow = true;
                    playerCarTransform.GetComponent<CruiseChaseController>().switchSceneOnCrash = false;
                }
                break;
            case 13:
                // Optional lead-in that waits fadingOutDelay before the setup in step 0.
                timePassed += Time.deltaTime;
                if (timePassed >= fadingOutDelay)
                {
                    stepIndex = 0;
                    timePassed = 0;
                }
                break;
            default:
                break;
        }
    }

}
