/*
 * Runs a first-time driving tutorial as a per-frame state machine on stepIndex. The machine starts
 * at 14 and moves through an intro dialog, driving straight, a right turn, a left turn, a turn
 * back to straight, a waypoint run and a nitro lesson, then fades out and resets the car.
 * LateUpdate calls checkSteps every frame, while trigger-enter events from the player car finish
 * step 5 and move the waypoint during step 10. Start must capture the car's pose so step 13 can
 * restore it. Step 13 then sets OpponentTutorialManager's stepIndex to 13 and parks this one at
 * -1, which matches no case.
 */
using UnityEngine;


public class SteeringJoystickTutorialManager : MonoBehaviour
{
	public UISprite steerRight;
	public UISprite steerRight2;
	public UISprite steerLeft;
	public TargetPoint waypoint;
	public Transform[] waypointSpawnPoints;
	public Transform waypointSpawnPointAfterSteering;
	public UIPanel nitroButton;
	public GameObject arrowForNitro;
	public GameObject nitroprogressbar;
	/// <summary>
	/// Indexed directly: 0 is the hold-stick prompt, 1 the left/right prompt, 2 is hidden in step
	/// 5, and 6 is the intro, so the array needs at least seven entries.
	/// </summary>
	public TutorialDialogV2.Dialog[] dialogs;
	private Car _car;
	private Quaternion startRotation;
	private Vector3 startPosition;
	/// <summary>
	/// Pose to snap back to when a steering step over-rotates, refreshed each time a steering step
	/// completes.
	/// </summary>
	private Vector3 beforSteeringPosition;
	/// <summary>
	/// Starts at 14 so the intro dialog runs before any driving step.
	/// </summary>
	private int stepIndex = 14;
	private Quaternion donutPreviousRotation;
	/// <summary>
	/// Shared by steps 1 and 5: a dialog hides only after the stick has been released and then
	/// pressed again.
	/// </summary>
	private bool joystickReleased;
	private bool FTUERaceStartIntroEvent;
	private bool FTUEHoldControlStickOKEvent;
	private bool FTUEPressJoystickEvent;
	private bool FTUEJoystickLeftRightOKEvent;
	private bool FTUELeftTurnEvent;
	private bool FTUERightTurnEvent;
	public float slowmoTimescale = 0.2f;

	private void Start()
	{
		_car = GameManager.Player.car;
		// Saved so step 13 can put the car back where the tutorial began.
		startPosition = _car.transform.position;
		startRotation = _car.transform.rotation;
		UIFader.Singleton.playFadeOut();
		nitroButton.enabled = false;
		GameManager.Player.car.nitro.isActive = false;
		nitroprogressbar.SetActive(false);
		TopPanel.Singleton.nitroPerSecond = 0;
		waypoint.gameObject.SetActive(false);
		Events.instance.Raise(new PlayerActionManagerEvent(false));
		// Called once with null so the arrows are placed before any layout-change event arrives.
		OnControllPositionsChange(null);
		Debug.Log("<color=green>Unity Event</color> FTUE-Intro_Race_Start");
	}

	private void OnEnable()
	{
		// OnEnable runs before Start, so these handlers read GameManager.Player.car rather than
		// _car.
		Events.instance.AddListener<DonutEvent>(OnDonut);
		Events.instance.AddListener<OnTriggerEnterEvent>(OnTriggerEnterWaypoint);
		Events.instance.AddListener<CarUIControllPositionsChangedEvent>(OnControllPositionsChange);
	}

	private void OnDisable()
	{
		Events.instance.RemoveListener<DonutEvent>(OnDonut);
		Events.instance.RemoveListener<OnTriggerEnterEvent>(OnTriggerEnterWaypoint);
		Events.instance.RemoveListener<CarUIControllPositionsChangedEvent>(OnControllPositionsChange);
	}

	private void OnControllPositionsChange(CarUIControllPositionsChangedEvent e)
	{
		// Moves the parent of the tutorial arrow onto the joystick area, then lifts it 200 units
		// in local space so it sits above the stick.
		TutorialDialogV2.Singleton.arrows[0].transform.parent.position = Joystick.Singleton.GetAreaPosition();
		TutorialDialogV2.Singleton.arrows[0].transform.parent.localPosition += new Vector3(0f, 200f, 0f);
		arrowForNitro.transform.parent.position = nitroButton.transform.position;
		arrowForNitro.transform.parent.localPosition += new Vector3(0f, 300f, 0f);
	}

	private void OnDonut(DonutEvent e)
	{
	}

	private void OnTriggerEnterWaypoint(OnTriggerEnterEvent e)
	{
		// Only the player's car counts, matched through its root object so child colliders also
		// qualify.
		if (e.other.transform.root.gameObject == GameManager.Player.car.gameObject)
		{
			if (stepIndex == 5)
			{
				stepIndex = 6;
				waypoint.showArrow = false;
				waypoint.gameObject.SetActive(false);
			}
			else if (stepIndex == 10)
			{
				// During the nitro step each touch sends the waypoint to the spawn point farthest
				// from the car, keeping a target ahead.
				waypoint.transform.position = geRemotestPoint().position;
			}
		}
	}

	private void LateUpdate()
	{
		checkSteps();
		transform.position = _car.transform.position;
		// This also holds for steps 14 and 15, so the constraints it sets override those
		// checkSteps just applied in those steps.
		if (stepIndex >= 4)
		{
			// While the stick is idle rotation is frozen, so the car can't spin when the player
			// isn't steering.
			if (Joystick.Singleton.enabled && !Joystick.Singleton._tapDown)
			{
				_car.m_rigidbody.constraints = RigidbodyConstraints.FreezeRotation;
			}
			else
			{
				_car.m_rigidbody.constraints = RigidbodyConstraints.None;
			}
		}
	}

	/// <summary>
	/// Returns the spawn point farthest from the car; ties keep the earlier entry, e.g. distances
	/// 10, 40, 40 return the second. An empty array throws at index 0.
	/// </summary>
	private Transform geRemotestPoint()
	{
		Transform result = waypointSpawnPoints[0];
		float farthestDistance = 0f;
		foreach (Transform spawnPoint in waypointSpawnPoints)
		{
			float distance = Vector3.Distance(_car.transform.position, spawnPoint.position);
			if (distance > farthestDistance)
			{
				farthestDistance = distance;
				result = spawnPoint;
			}
		}
		return result;
	}

	private void checkSteps()
	{
		switch (stepIndex)
		{
			case 0:
			{
				// Frozen rotation forces a straight line, so this step only teaches moving
				// forward.
				_car.m_rigidbody.constraints = RigidbodyConstraints.FreezeRotation;
				steerRight.gameObject.SetActive(false);
				steerLeft.gameObject.SetActive(false);
				steerRight2.gameObject.SetActive(false);
				float distanceFromStart = Vector3.Distance(startPosition, _car.transform.position);
				// Past 60 units from the start the right-turn lesson begins, from the position
				// recorded here.
				if (distanceFromStart > 60f)
				{
					stepIndex = 1;
					beforSteeringPosition = _car.transform.position;
				}
				else if (!(Vector3.Distance(startPosition, _car.transform.position) > 10f))
				{
					dialogs[0].applay();
				}
				if (!TutorialDialogV2.Singleton.enabled && !FTUEHoldControlStickOKEvent)
				{
					FTUEHoldControlStickOKEvent = true;
					RGAnalytics.SendEvent("FTUE", "Next4", string.Empty, "Control_Stick", string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
				}
				if (Joystick.Singleton._tapDown)
				{
					dialogs[0].hide();
					if (!FTUEPressJoystickEvent)
					{
						FTUEPressJoystickEvent = true;
						RGAnalytics.SendEvent("FTUE", "Press_Joystick", string.Empty, "0", string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
					}
				}
				break;
			}
			case 1:
			{
				// Freezing X and Z position keeps the car turning on the spot while it learns to
				// steer.
				_car.m_rigidbody.constraints = RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionZ;
				steerRight.gameObject.SetActive(true);
				// The dot product is clamped to 0..0.95, mapped from 0..0.95 onto 0..0.25 and
				// subtracted from 0.25, so the fill drains as the car's forward lines up with the
				// sprite's up axis.
				float steerRightFill = Vector3.Dot(_car.transform.forward, steerRight.transform.up);
				steerRightFill = Mathf.Clamp(steerRightFill, 0f, 0.95f);
				steerRightFill = 0.25f - Calculator.Map(steerRightFill, 0f, 0.95f, 0f, 0.25f);
				steerRight.fillAmount = steerRightFill;
				Vector3 carAngles = _car.transform.eulerAngles;
				// Euler yaw runs 0..360, so a left turn from 0 (e.g. 350) also counts as past 90;
				// the car is then snapped back to yaw 0 at the saved position.
				if (carAngles.y > 90f)
				{
					Vector3 resetAngles = _car.transform.eulerAngles;
					resetAngles.y = 0f;
					_car.transform.eulerAngles = resetAngles;
					_car.transform.position = beforSteeringPosition;
				}
				// Below 0.005 the right turn counts as done and the left-turn step begins.
				if (steerRightFill < 0.005f)
				{
					Debug.Log(steerRightFill);
					stepIndex = 2;
					steerRight.gameObject.SetActive(false);
					beforSteeringPosition = _car.transform.position;
				}
				dialogs[1].applay();
				if (!TutorialDialogV2.Singleton.enabled && !FTUEJoystickLeftRightOKEvent)
				{
					FTUEJoystickLeftRightOKEvent = true;
					RGAnalytics.SendEvent("FTUE", "Next5", string.Empty, "Joystick_Left_Right", string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
				}
				if (!joystickReleased)
				{
					if (!Joystick.Singleton._tapDown)
					{
						joystickReleased = true;
					}
				}
				else if (Joystick.Singleton._tapDown)
				{
					dialogs[1].hide();
					joystickReleased = false;
				}
				Debug.Log("<color=green>Unity Event</color> FTUE-Move_Right");
				break;
			}
			case 2:
			{
				if (!FTUERightTurnEvent)
				{
					FTUERightTurnEvent = true;
					RGAnalytics.SendEvent("FTUE", "Move_Right", string.Empty, "0", string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
				}
				steerLeft.gameObject.SetActive(true);
				float steerLeftFill;
				Vector3 carAngles = _car.transform.eulerAngles;
				// Yaw from 90 to 180 is pinned to 90 and yaw above 180 up to 270 to 270, keeping
				// the car out of the rear half while it swings left.
				if (carAngles.y >= 90f)
				{
					carAngles = _car.transform.eulerAngles;
					if (carAngles.y <= 180f)
					{
						carAngles = _car.transform.eulerAngles;
						carAngles.y = 90f;
						_car.transform.eulerAngles = carAngles;
					}
				}
				carAngles = _car.transform.eulerAngles;
				if (carAngles.y <= 270f)
				{
					carAngles = _car.transform.eulerAngles;
					if (carAngles.y > 180f)
					{
						carAngles = _car.transform.eulerAngles;
						carAngles.y = 270f;
						_car.transform.eulerAngles = carAngles;
					}
				}
				// Quaternion.Angle gives 0..180 degrees; clamped to 90..180 and mapped onto
				// 0.5..0, the fill empties as the car turns to face opposite the right-turn
				// sprite.
				steerLeftFill = Quaternion.Angle(_car.transform.rotation, steerRight.transform.rotation);
				steerLeftFill = Mathf.Clamp(steerLeftFill, 90f, 180f);
				steerLeftFill = Calculator.Map(steerLeftFill, 90f, 180f, 0.5f, 0f);
				steerLeft.fillAmount = steerLeftFill;
				if (steerLeftFill < 0.005f)
				{
					// Goes to step 15, which steers the car back toward straight ahead.
					stepIndex = 15;
					steerLeft.gameObject.SetActive(false);
					if (!FTUELeftTurnEvent)
					{
						FTUELeftTurnEvent = true;
						RGAnalytics.SendEvent("FTUE", "Move_Left", string.Empty, "0", string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
					}
				}
				Debug.Log("<color=green>Unity Event</color> FTUE-Move_Left");
				break;
			}
			case 3:
				steerLeft.gameObject.SetActive(false);
				break;
			case 4:
				_car.m_rigidbody.constraints = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationZ;
				stepIndex = 5;
				waypoint.showArrow = true;
				waypoint.gameObject.SetActive(true);
				waypoint.transform.position = waypointSpawnPointAfterSteering.position;
				steerLeft.gameObject.SetActive(false);
				// The default duration of 600 keeps this text up until the next call replaces it.
				RaiseMissionText("Head towards the red arrow.");
				StuntXp.Singleton.PlayMessage(new StuntXp.Message(0, "GREAT!"));
				break;
			case 5:
			{
				// Step 5 ends only in OnTriggerEnterWaypoint, when the car reaches the waypoint;
				// this only hides the dialog.
				if (!joystickReleased)
				{
					if (!Joystick.Singleton._tapDown)
					{
						joystickReleased = true;
					}
				}
				else if (Joystick.Singleton._tapDown)
				{
					dialogs[2].hide();
					joystickReleased = false;
				}
				break;
			}
			case 6:
				stepIndex = 7;
				break;
			case 7:
				// The bar was hidden in Start, so this branch runs once and fills nitro to full
				// capacity.
				if (!nitroprogressbar.activeSelf)
				{
					nitroprogressbar.SetActive(true);
					GameManager.Player.car.nitro.capacity = GameManager.Player.car.nitro.properties.maxCapacity;
					stepIndex = 8;
				}
				break;
			case 8:
				if (TopPanel.Singleton.nitroProgressBar >= 1f)
				{
					waypoint.showArrow = true;
					waypoint.gameObject.SetActive(true);
					waypoint.transform.position = waypointSpawnPoints[0].position;
					stepIndex = 9;
					RaiseMissionText("Get to the next red arrow.");
				}
				break;
			case 9:
				// Within 80 units of the waypoint, nitro is unlocked and the button is pointed
				// out.
				if (Vector3.Distance(waypoint.transform.position, _car.transform.position) < 80f)
				{
					nitroButton.alpha = 1f;
					nitroButton.enabled = true;
					GameManager.Player.car.nitro.isActive = true;
					RaiseMissionText("Press the nitro button");
					stepIndex = 10;
					if (arrowForNitro != null)
					{
						arrowForNitro.transform.parent.position = nitroButton.transform.position;
						arrowForNitro.transform.parent.localPosition += new Vector3(0f, 300f, 0f);
						arrowForNitro.SetActive(true);
					}
					Debug.Log("<color=green>Unity Event</color> FTUE-Nitro_Button");
				}
				break;
			case 10:
				// A progress value below 1 means nitro has begun to drain, which is taken as the
				// button being pressed; normal time is then restored.
				if (TopPanel.Singleton.nitroProgressBar < 1f)
				{
					stepIndex = 11;
					if (arrowForNitro != null)
					{
						arrowForNitro.SetActive(false);
					}
					StuntXp.Singleton.PlayMessage(new StuntXp.Message(0, "GREAT!"));
					waypoint.showArrow = false;
					waypoint.gameObject.SetActive(false);
					RGAnalytics.SendEvent("FTUE", "Nitro_Button", string.Empty, "0", string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
					Time.timeScale = 1f;
				}
				else if (Time.timeScale > slowmoTimescale)
				{
					// Time.deltaTime is itself scaled, so each frame's cut shrinks as the game
					// slows, and the last cut can go slightly below slowmoTimescale.
					Time.timeScale -= Time.deltaTime;
				}
				break;
			case 11:
				// Waits until nitro is nearly used up before ending the lesson.
				if (TopPanel.Singleton.nitroProgressBar <= 0.1f)
				{
					stepIndex = 12;
				}
				break;
			case 12:
				stepIndex = 13;
				// Fades in and cuts player control so the reset in step 13 happens behind the
				// fader.
				UIFader.Singleton.playFadeIn(0f);
				GameManager.Player.controlOff();
				waypoint.showArrow = false;
				break;
			case 13:
				// Waits for the fade, then restores the start pose and clears both velocities so
				// the car doesn't keep its previous motion.
				if (UIFader.Singleton.isFadeInCompleted)
				{
					RaiseMissionText(string.Empty, 0f);
					_car.transform.position = startPosition;
					_car.transform.rotation = startRotation;
					_car.m_rigidbody.velocity = Vector3.zero;
					_car.m_rigidbody.angularVelocity = Vector3.zero;
					_car.GetComponent<CruiseCamera>().SetCameraBehindCar();
					Events.instance.Raise(new ResetPlayerActionManagerEvent());
					OpponentTutorialManager.Singleton.stepIndex = 13;
					// -1 matches no case, so checkSteps does nothing from here on.
					stepIndex = -1;
				}
				break;
			case 14:
				steerRight.gameObject.SetActive(false);
				steerLeft.gameObject.SetActive(false);
				dialogs[6].applay();
				if (!FTUERaceStartIntroEvent)
				{
					FTUERaceStartIntroEvent = true;
				}
				// The intro dialog counts as dismissed once the dialog component is disabled.
				if (!TutorialDialogV2.Singleton.enabled)
				{
					RGAnalytics.SendEvent("FTUE", "Next3", string.Empty, "Become_Street_Racer", string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
					stepIndex = 0;
				}
				break;
			case 15:
			{
				_car.m_rigidbody.constraints = RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionZ;
				steerRight2.gameObject.SetActive(true);
				// Reads the same steerRight axis as step 1, but with the dot product clamped to
				// -1..-0.05, so the fill is measured while the car still faces away from that
				// axis.
				float steerRight2Fill = Vector3.Dot(_car.transform.forward, steerRight.transform.up);
				steerRight2Fill = Mathf.Clamp(steerRight2Fill, -1f, -0.05f);
				steerRight2Fill = 0.25f - Calculator.Map(steerRight2Fill, -1f, -0.05f, 0f, 0.25f);
				steerRight2.fillAmount = steerRight2Fill;
				// Yaw between 200 and 270 means the car has swung too far left; it is pinned to
				// 270 and put back at the saved position.
				if (_car.transform.eulerAngles.y < 270f)
				{
					Vector3 carAngles = _car.transform.eulerAngles;
					if (carAngles.y > 200f)
					{
						Vector3 resetAngles = _car.transform.eulerAngles;
						resetAngles.y = 270f;
						_car.transform.eulerAngles = resetAngles;
						_car.transform.position = beforSteeringPosition;
					}
				}
				if (steerRight2Fill < 0.005f)
				{
					Debug.Log(steerRight2Fill);
					stepIndex = 4;
					steerRight2.gameObject.SetActive(false);
					RGAnalytics.SendEvent("FTUE", "Straight_Direction", string.Empty, "0", string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
					beforSteeringPosition = _car.transform.position;
				}
				break;
			}
		}
	}

	/// <summary>
	/// Duration defaults to 600; step 13 passes empty text and 0 to clear the mission line.
	/// </summary>
	private void RaiseMissionText(string _text, float _duration = 600f)
	{
		MissionTextEvent missionTextEvent = new MissionTextEvent();
		missionTextEvent.animate = true;
		missionTextEvent.duration = _duration;
		missionTextEvent.text = _text;
		Events.instance.Raise(missionTextEvent);
	}
}
