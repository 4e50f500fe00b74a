/*
 * Runs a keyboard-and-joystick driving tutorial as a state machine. The current step is kept in
 * stepIndex, and LateUpdate advances it once per frame through checkSteps. From its starting value
 * of 14 the order is: intro dialog (14), drive off (0), turn right (1), turn left (2, then 15),
 * reach a waypoint (4–6), fill nitro (7–8), approach a second waypoint (9), spend nitro (10–11),
 * then fade out (12–13). The last step restores the car's recorded start pose and sets
 * OpponentTutorialManager to step 13. Waypoint trigger events are what move step 5 on and relocate
 * the waypoint during step 10.
 */
using UnityEngine;

[ExecuteInEditMode]
public class SteeringKeyboardTutorialManager : MonoBehaviour
{
	/// <summary>
	/// Radial progress sprite for the right turn. Its transform's up vector and rotation are also
	/// the reference heading that steps 1, 2 and 15 measure the car against.
	/// </summary>
	public UISprite steerRight;
	public UISprite steerRight2;
	public UISprite steerLeft;
	public TargetPoint waypoint;
	/// <summary>
	/// Must hold at least one element: step 8 reads element 0, and geRemotestPoint starts from
	/// element 0.
	/// </summary>
	public Transform[] waypointSpawnPoints;
	public Transform waypointSpawnPointAfterSteering;

	public UIPanel nitroButton;
	public GameObject arrowForNitro;
	public GameObject nitroprogressbar;

	/// <summary>
	/// Indices 0, 1, 2 and 6 are read, so the array needs at least seven entries.
	/// </summary>
	public TutorialDialogV2.Dialog[] dialogs;

	private Car _car;
	private Quaternion startRotation;
	private Vector3 startPosition;
	/// <summary>
	/// Position recorded when a steering step begins. The car is put back here whenever it turns
	/// past the allowed yaw range.
	/// </summary>
	private Vector3 beforSteeringPosition;
	private Quaternion donutPreviousRotation;
	/// <summary>
	/// Set once the joystick is seen released. A later press hides the current dialog and clears
	/// the flag again, so only a fresh press after a release counts.
	/// </summary>
	private bool joystickReleased = false;

	public float slowmoTimescale = 0.2f;

	/// <summary>
	/// 14 is the intro dialog step. -1 matches no case, so checkSteps becomes inert once the
	/// tutorial has handed over.
	/// </summary>
	private int stepIndex = 14;

	// Use this for initialization
	void Start()
	{
		// The start pose is captured here and restored at step 13.
		_car = GameManager.Player.car;

		startPosition = _car.transform.position;
		startRotation = _car.transform.rotation;

		UIFader.Singleton.playFadeOut();
		// Nitro stays unusable and hidden until steps 7 and 9 turn it back on.
		nitroButton.enabled = false;
		GameManager.Player.car.nitro.isActive = false;
		nitroprogressbar.SetActive(false);
		TopPanel.Singleton.nitroPerSecond = 0;

		waypoint.gameObject.SetActive(false);
		Events.instance.Raise(new PlayerActionManagerEvent(false));

		// The parent is first placed at the joystick area in world space, then lifted 200 units in
		// local space so the arrow sits above the stick.
		TutorialDialogV2.Singleton.arrows[0].transform.parent.position = Joystick.Singleton.GetAreaPosition();
		TutorialDialogV2.Singleton.arrows[0].transform.parent.localPosition += new Vector3(0, 200, 0);

		// The handler ignores its argument, so calling it with null applies the current layout to
		// both arrows once at start.
		OnControllPositionsChange(null);
	}

	void OnEnable()
	{
		Events.instance.AddListener<DonutEvent>(OnDonut);
		Events.instance.AddListener<OnTriggerEnterEvent>(OnTriggerEnterWaypoint);
		Events.instance.AddListener<CarUIControllPositionsChangedEvent>(OnControllPositionsChange);
	}


	void OnDisable()
	{
		Events.instance.RemoveListener<DonutEvent>(OnDonut);
		Events.instance.RemoveListener<OnTriggerEnterEvent>(OnTriggerEnterWaypoint);
		Events.instance.RemoveListener<CarUIControllPositionsChangedEvent>(OnControllPositionsChange);
	}

	void OnControllPositionsChange(CarUIControllPositionsChangedEvent e)
	{
		TutorialDialogV2.Singleton.arrows[0].transform.parent.position = Joystick.Singleton.GetAreaPosition();
		TutorialDialogV2.Singleton.arrows[0].transform.parent.localPosition += new Vector3(0, 200, 0);

		arrowForNitro.transform.parent.position = nitroButton.transform.position;
		arrowForNitro.transform.parent.localPosition += new Vector3(0, 300, 0);
	}

	void OnDonut(DonutEvent e)
	{

	}

	void OnTriggerEnterWaypoint(OnTriggerEnterEvent e)
	{
		// The root object is compared, so a collider on any child of the player car counts as the
		// car.
		if (e.other.transform.root.gameObject == GameManager.Player.car.gameObject)
		{
			// Reaching the first waypoint hides it, and step 6 then passes straight on to the
			// nitro steps.
			if (stepIndex == 5)
			{
				stepIndex = 6;
				waypoint.showArrow = false;
				waypoint.gameObject.SetActive(false);
			}
			else if (stepIndex == 10)
			{

				// During the nitro step, each touch sends the waypoint to the spawn point farthest
				// from the car.
				waypoint.transform.position = geRemotestPoint().position;
			}
		}
	}

	void LateUpdate()
	{
		// Step logic runs first so that the constraint choice below sees this frame's stepIndex.
		checkSteps();
		transform.position = _car.transform.position;

		// From step 4 upward (which includes 15), rotation is frozen while the enabled joystick is
		// untouched and freed while it is held. This overwrites any constraints checkSteps set
		// this frame.
		if (stepIndex >= 4)
		{
			if (Joystick.Singleton.enabled && !Joystick.Singleton._tapDown)
			{
				_car.m_rigidbody.constraints = RigidbodyConstraints.FreezeRotation;
			}
			else
				_car.m_rigidbody.constraints = RigidbodyConstraints.None;
		}
	}

	private Transform geRemotestPoint()
	{
		// The search starts from element 0 with maxDistance 0. Because the comparison is strict,
		// ties keep the earlier point: distances 10, 40, 40 select the second point.
		Transform farthest = waypointSpawnPoints[0];
		float maxDistance = 0;
		foreach (var point in waypointSpawnPoints)
		{
			float distance = Vector3.Distance(_car.transform.position, point.position);
			if (distance > maxDistance)
			{
				maxDistance = distance;
				farthest = point;
			}
		}

		return farthest;
	}

	void checkSteps()
	{
		switch (stepIndex)
		{
			case 0:
				_car.m_rigidbody.constraints = RigidbodyConstraints.FreezeRotation;

				steerRight.gameObject.SetActive(false);
				steerLeft.gameObject.SetActive(false);

				// Beyond 60 units from the start the step advances. Within 10 units the intro
				// dialog is applied. Between 10 and 60 neither happens.
				float xCheck = Vector3.Distance(startPosition, _car.transform.position);
				if (xCheck > 60)
				{
					stepIndex = 1;
					beforSteeringPosition = _car.transform.position;
				}
				else if (Vector3.Distance(startPosition, _car.transform.position) <= 10)
				{
					dialogs[0].applay();
				}

				if (Joystick.Singleton._tapDown || Input.GetKey("w"))
					dialogs[0].hide();
				break;
			case 1:
				// With X and Z position frozen, the car can only turn on the spot while the
				// steering steps run.
				_car.m_rigidbody.constraints = RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionZ;

				steerRight.gameObject.SetActive(true);

				// The dot product is clamped to 0..0.95, so any heading turned more than 90° away,
				// for example dot -0.3, is treated as 0. The result is then passed through
				// Calculator.Map and subtracted from 0.25.
				float dot = Vector3.Dot(_car.transform.forward, steerRight.transform.up);

				dot = Mathf.Clamp(dot, 0, 0.95f);
				dot = 0.25f - Calculator.Map(dot, 0, 0.95f, 0, 0.25f);

				steerRight.fillAmount = dot;

				// Unity reports yaw in 0..360, so both a right turn past 90 and any left turn that
				// wraps below 0 (for example 350) land here. The car's yaw is reset to 0 and it
				// returns to beforSteeringPosition.
				Vector3 angle2 = _car.transform.eulerAngles;
				if (angle2.y > 90)
				{
					Vector3 temp = _car.transform.eulerAngles;
					temp.y = 0;
					_car.transform.eulerAngles = temp;
					_car.transform.position = beforSteeringPosition;
				}

				// A fill below 0.005 ends the right-turn step and records the position that step
				// 15 returns the car to.
				if (dot < 0.005f)
				{
					Debug.Log(dot);
					stepIndex = 2;
					steerRight.gameObject.SetActive(false);
					beforSteeringPosition = _car.transform.position;
				}


				dialogs[1].applay();

				if (!joystickReleased)
				{
					if (!Joystick.Singleton._tapDown)
						joystickReleased = true;
				}
				else
				{
					if (Joystick.Singleton._tapDown)
					{
						dialogs[1].hide();
						joystickReleased = false;
					}
				}

				// On keyboard, pressing A or D dismisses the steering hint.
				if (Input.GetKey("a") || Input.GetKey("d"))
				{
					dialogs[1].hide();
				}

				break;
			case 2:
				steerLeft.gameObject.SetActive(true);

				// Yaw in 90..180 snaps to 90 and yaw in (180, 270] snaps to 270, so the car stays
				// within 0..90 or 270..360. For example, a yaw of 200 becomes 270.
				float angle = Quaternion.Angle(_car.transform.rotation, steerRight.transform.rotation);
				float xAngle = _car.transform.eulerAngles.y;

				if (_car.transform.eulerAngles.y >= 90 && _car.transform.eulerAngles.y <= 180)
				{
					Vector3 clampedRight = _car.transform.eulerAngles;
					clampedRight.y = 90;
					_car.transform.eulerAngles = clampedRight;
				}

				if (_car.transform.eulerAngles.y <= 270 && _car.transform.eulerAngles.y > 180)
				{
					Vector3 clampedLeft = _car.transform.eulerAngles;
					clampedLeft.y = 270;
					_car.transform.eulerAngles = clampedLeft;
				}

				// The angle to the sprite's rotation is clamped to 90..180 and mapped onto 0.5..0.
				// A fill below 0.005 moves the tutorial to step 15, not step 3.
				float dot2 = Quaternion.Angle(_car.transform.rotation, steerRight.transform.rotation);

				dot2 = Mathf.Clamp(dot2, 90, 180);
				dot2 = Calculator.Map(dot2, 90, 180, 0.5f, 0);
				steerLeft.fillAmount = dot2;

				if (dot2 < 0.005f)
				{
					stepIndex = 15;
					steerLeft.gameObject.SetActive(false);
				}
				break;
			case 3:
				steerLeft.gameObject.SetActive(false);
				break;


			case 4:
				// Runs for a single frame. It sets up the waypoint at the post-steering spawn
				// point, then waits in step 5 for the trigger handler.
				_car.m_rigidbody.constraints = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationZ;
				stepIndex = 5;
				waypoint.showArrow = true;
				waypoint.gameObject.SetActive(true);
				waypoint.transform.position = waypointSpawnPointAfterSteering.position;
				steerLeft.gameObject.SetActive(false);
				RaiseMissionText("Head towards the red arrow.");
				StuntXp.Singleton.PlayMessage(new StuntXp.Message(0, "GREAT!"));

				break;
			case 5:
				float distanceToTarget = Vector3.Distance(waypoint.transform.position, _car.transform.position);

				// The same release-then-press handshake as in step 1, here dismissing dialog 2.
				if (!joystickReleased)
				{
					if (!Joystick.Singleton._tapDown)
						joystickReleased = true;
				}
				else
				{
					if (Joystick.Singleton._tapDown)
					{
						dialogs[2].hide();
						joystickReleased = false;
					}
				}

				if (distanceToTarget < 70)
				{
				}
				break;
			case 6:
				stepIndex = 7;
				break;
			case 7:
				// The bar was hidden in Start, so the first pass shows it, fills nitro capacity to
				// its maximum and advances.
				if (!nitroprogressbar.activeSelf)
				{
					nitroprogressbar.SetActive(true);
					GameManager.Player.car.nitro.capacity = GameManager.Player.car.nitro.properties.maxCapacity;
					stepIndex = 8;
				}
				break;
			case 8:
				// The step waits until the top panel reports the nitro bar full.
				if (TopPanel.Singleton.nitroProgressBar >= 1)
				{
					waypoint.showArrow = true;
					waypoint.gameObject.SetActive(true);
					waypoint.transform.position = waypointSpawnPoints[0].position;
					stepIndex = 9;

					RaiseMissionText("Get to the next red arrow.");
				}
				break;
			case 9:
				// Within 80 units of the second waypoint, nitro is enabled and the hint arrow is
				// placed 300 local units above the button.
				if (Vector3.Distance(waypoint.transform.position, _car.transform.position) < 80)
				{
					nitroButton.alpha = 1;
					nitroButton.enabled = true;
					GameManager.Player.car.nitro.isActive = true;

					RaiseMissionText("Press the nitro button");
					stepIndex = 10;
					if (arrowForNitro != null)
					{
						arrowForNitro.transform.parent.position = nitroButton.transform.position;
						arrowForNitro.transform.parent.localPosition += new Vector3(0, 300, 0);
						arrowForNitro.SetActive(true);
					}
				}
				break;
			case 10:
				// Any drop below 1 means nitro is being spent. Until then, time slows by one
				// scaled frame per frame: from 1.0 at 60 fps, 1.0 − 0.0167 ≈ 0.983. It stops once
				// at or below slowmoTimescale, possibly slightly below it.
				if (TopPanel.Singleton.nitroProgressBar < 1)
				{
					stepIndex = 11;
					if (arrowForNitro != null)
					{
						arrowForNitro.SetActive(false);
					}

					StuntXp.Singleton.PlayMessage(new StuntXp.Message(0, "GREAT!"));
					waypoint.showArrow = false;
					waypoint.gameObject.SetActive(false);
				}
				else if (Time.timeScale > slowmoTimescale)
					Time.timeScale -= Time.deltaTime;

				break;
			case 11:
				// The tutorial waits until nitro is almost used up (10 % or less).
				if (TopPanel.Singleton.nitroProgressBar <= 0.1f)
				{
					stepIndex = 12;
				}
				break;
			case 12:
				// Fade and control-off start for a single frame; step 13 then waits for the fade
				// to finish.
				stepIndex = 13;
				UIFader.Singleton.playFadeIn(0);
				GameManager.Player.controlOff();
				waypoint.showArrow = false;
				break;
			case 13:
				// Behind the faded screen: clear the mission text, restore the start pose, zero
				// the velocities, reset the camera and player actions, then hand over.
				if (UIFader.Singleton.isFadeInCompleted)
				{
					RaiseMissionText(string.Empty, 0);

					_car.transform.position = startPosition;
					_car.transform.rotation = startRotation;
					_car.m_rigidbody.velocity = Vector3.zero;
					_car.m_rigidbody.angularVelocity = Vector3.zero;
					_car.GetComponent<CruiseCamera>().SetCameraBehindCar();

					Events.instance.Raise(new ResetPlayerActionManagerEvent());

					OpponentTutorialManager.Singleton.stepIndex = 13;
					stepIndex = -1;
				}
				break;
			case 14:
				steerRight.gameObject.SetActive(false);
				steerLeft.gameObject.SetActive(false);
				// The intro dialog is applied every frame until the TutorialDialogV2 component is
				// disabled; step 0 follows.
				dialogs[6].applay();

				if (!TutorialDialogV2.Singleton.enabled)
					stepIndex = 0;

				break;
			case 15:
				_car.m_rigidbody.constraints = RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionZ;

				float dot3 = Vector3.Dot(_car.transform.forward, steerRight.transform.up);

				// A left turn makes the dot product negative. It is clamped to -1..-0.05 before
				// the same map-and-subtract as in step 1. This step updates no sprite.
				dot3 = Mathf.Clamp(dot3, -1f, -0.05f);
				dot3 = 0.25f - Calculator.Map(dot3, -1f, -0.05f, 0, 0.25f);

				Vector3 angle3 = _car.transform.eulerAngles;
				// Yaw strictly between 200 and 270 snaps to 270 and the car returns to
				// beforSteeringPosition. For example, 250 becomes 270.
				if (angle3.y < 270)
				{

					if (_car.transform.eulerAngles.y > 200)
					{
						Vector3 temp = _car.transform.eulerAngles;
						temp.y = 270;
						_car.transform.eulerAngles = temp;
						_car.transform.position = beforSteeringPosition;
					}
				}

				if (dot3 < 0.005f)
				{
					Debug.Log(dot3);
					stepIndex = 4;
					beforSteeringPosition = _car.transform.position;
				}

				break;
		}
	}

	/// <summary>
	/// Every message animates. The default duration is 600; step 13 passes 0 with empty text to
	/// clear the display.
	/// </summary>
	void RaiseMissionText(string _text, float _duration = 600)
	{
		MissionTextEvent evt = new MissionTextEvent();
		evt.animate = true;
		evt.duration = _duration;
		evt.text = _text;
		Events.instance.Raise(evt);
	}
}
