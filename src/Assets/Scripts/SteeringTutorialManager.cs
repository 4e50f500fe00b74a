/*
 * Runs a circle-based steering tutorial with the same stepIndex state machine, driven once per
 * frame by LateUpdate through checkSteps. LateUpdate also turns a marker, fullCircleCenter, to
 * follow the car's yaw. Steering is taught by bringing that marker's first child to within 0.5
 * units of the left and right circle markers' first children, then the center circle's. After
 * that, steps 4–14 run the waypoint, nitro and fade-out sequence, ending with the car back at its
 * start pose and OpponentTutorialManager set to step 13.
 */
using UnityEngine;

[ExecuteInEditMode]
public class SteeringTutorialManager : MonoBehaviour
{
	/// <summary>
	/// Start marker, shown during step 0 only while CBController reports control is unavailable.
	/// </summary>
	public UnityEngine.Transform start;
	/// <summary>
	/// Rotated each frame to the car's yaw. Its first child is the point tested against the circle
	/// markers' first children.
	/// </summary>
	public UnityEngine.Transform fullCircleCenter;
	public UnityEngine.Transform circleLeft;
	public UnityEngine.Transform circleRight;
	public UnityEngine.Transform circleCenter;
	public TargetPoint waypoint;
	public Transform[] waypointSpawnPoints;
	public Transform waypointSpawnPointAfterSteering;

	public UIPanel nitroButton;
	public GameObject arrowForNitro;
	public GameObject nitroprogressbar;

	public TutorialDialogV2.Dialog[] dialogs;

	private Car _car;
	private Quaternion startRotation;
	private Vector3 startPosition;
	/// <summary>
	/// The step to enter once both side circles are reached: 2 or 3, whichever circle was reached
	/// last. If both are reached in the same frame, the right circle is checked second, so 3 wins.
	/// </summary>
	private int nextIndex;

	public float slowmoTimescale = 0.2f;

	/// <summary>
	/// 14 is the intro dialog step; -1, set at handover, matches no case.
	/// </summary>
	private int stepIndex = 14;

	/// <summary>
	/// Each flag starts true and is only ever cleared, when its circle is reached. A reached circle
	/// is hidden and never tested again.
	/// </summary>
	bool checkLeft = true;
	bool checkRight = true;

	// Use this for initialization
	void Start()
	{
		
		_car = GameManager.Player.car;

		startPosition = _car.transform.position;
		startRotation = _car.transform.rotation;

		UIFader.Singleton.playFadeOut();
		nitroButton.enabled = false;
		GameManager.Player.car.nitro.isActive = false;
		nitroprogressbar.SetActive(false);
		TopPanel.Singleton.nitroPerSecond = 0;

		waypoint.gameObject.SetActive(false);
		Events.instance.Raise(new PlayerActionManagerEvent(false));
	}

	void OnEnable()
	{
		Events.instance.AddListener<DonutEvent>(OnDonut);
		Events.instance.AddListener<OnTriggerEnterEvent>(OnTriggerEnterWaypoint);
	}

	void OnDisable()
	{
		Events.instance.RemoveListener<DonutEvent>(OnDonut);
		Events.instance.RemoveListener<OnTriggerEnterEvent>(OnTriggerEnterWaypoint);
	}

	void OnDonut(DonutEvent e)
	{

	}

	void OnTriggerEnterWaypoint(OnTriggerEnterEvent e)
	{
		// A collider on any child of the player car counts, because the root object is compared.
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

				// During the nitro step, the waypoint jumps to the spawn point farthest from the
				// car each time it is touched.
				waypoint.transform.position = geRemotestPoint().position;
			}
		}
	}

	void LateUpdate()
	{
		checkSteps();
		transform.position = _car.transform.position;

		// For steps 4 and up, rotation is frozen while the enabled joystick is untouched and freed
		// while it is held. This overrides constraints set in checkSteps this frame.
		if (stepIndex >= 4)
		{
			if (Joystick.Singleton.enabled && !Joystick.Singleton._tapDown)
			{
				_car.m_rigidbody.constraints = RigidbodyConstraints.FreezeRotation;
			}
			else
				_car.m_rigidbody.constraints = RigidbodyConstraints.None;
		}

		// Only yaw is copied: a car at pitch 10 and yaw 45 gives the marker (0, 45, 0).
		fullCircleCenter.eulerAngles = _car.transform.eulerAngles.y * Vector3.up;
	}

	private Transform geRemotestPoint()
	{
		// Starting from element 0, strict comparison keeps the earlier point on ties; the array
		// must not be empty.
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


				start.gameObject.SetActive(!CBController.Singleton.canControl);
				fullCircleCenter.gameObject.SetActive(false);
				circleLeft.gameObject.SetActive(false);
				circleRight.gameObject.SetActive(false);
				circleCenter.gameObject.SetActive(false);

				float xCheck = Vector3.Distance(startPosition, _car.transform.position);
				// Moving more than 60 units from the start begins steering. Within 10 units the
				// intro dialog is applied.
				if (xCheck > 60)
				{
					stepIndex = 1;
				}
				else if (Vector3.Distance(startPosition, _car.transform.position) <= 10)
				{
					dialogs[0].applay();
				}

				break;
			case 1:
				// Position is frozen so the car turns in place, swinging the yaw-following marker
				// toward the circles.
				_car.m_rigidbody.constraints = RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionZ;

				start.gameObject.SetActive(false);
				fullCircleCenter.gameObject.SetActive(true);
				circleLeft.gameObject.SetActive(checkLeft);
				circleRight.gameObject.SetActive(checkRight);
				circleCenter.gameObject.SetActive(false);
				// 0.5 is the world-space distance between the two child points that counts as
				// touching.
				if (checkLeft && Vector3.Distance(fullCircleCenter.GetChild(0).position, circleLeft.GetChild(0).position) < 0.5f)
				{
					nextIndex = 2;
					checkLeft = false;
				}

				if (checkRight && Vector3.Distance(fullCircleCenter.GetChild(0).position, circleRight.GetChild(0).position) < 0.5f)
				{
					nextIndex = 3;
					checkRight = false;
				}

				dialogs[1].applay();

				// The step advances only after both sides are done, via nextIndex.
				if (!checkRight && !checkLeft)
				{
					stepIndex = nextIndex;
				}

				break;
			case 2:
				circleLeft.gameObject.SetActive(false);
				circleRight.gameObject.SetActive(false);
				circleCenter.gameObject.SetActive(true);

				// Steps 2 and 3 behave the same way: touching the center circle moves on to step
				// 4.
				if (Vector3.Distance(fullCircleCenter.GetChild(0).position, circleCenter.GetChild(0).position) < 0.5f)
				{
					stepIndex = 4;
				}
				break;
			case 3:
				circleLeft.gameObject.SetActive(false);
				circleRight.gameObject.SetActive(false);
				circleCenter.gameObject.SetActive(true);

				if (Vector3.Distance(fullCircleCenter.GetChild(0).position, circleCenter.GetChild(0).position) < 0.5f)
				{
					stepIndex = 4;
				}
				break;
			case 4:
				// Runs for one frame: hides the steering markers and shows the first waypoint,
				// which the trigger handler watches for in step 5.
				fullCircleCenter.gameObject.SetActive(false);
				circleCenter.gameObject.SetActive(false);
				_car.m_rigidbody.constraints = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationZ;
				stepIndex = 5;
				waypoint.showArrow = true;
				waypoint.gameObject.SetActive(true);
				waypoint.transform.position = waypointSpawnPointAfterSteering.position;
				RaiseMissionText("Head towards the red arrow.");
				StuntXp.Singleton.PlayMessage(new StuntXp.Message(0, "GREAT!"));
				break;
			case 5:
				float distanceToTarget = Vector3.Distance(waypoint.transform.position, _car.transform.position);
				if (distanceToTarget < 70)
				{
				}
				break;
			case 6:
				stepIndex = 7;
				break;
			case 7:
				// The bar was hidden in Start, so the first pass shows it, fills nitro to capacity
				// and advances.
				if (!nitroprogressbar.activeSelf)
				{
					nitroprogressbar.SetActive(true);
					GameManager.Player.car.nitro.capacity = GameManager.Player.car.nitro.properties.maxCapacity;
					stepIndex = 8;
				}
				break;
			case 8:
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
				// Within 80 units, nitro and its button are enabled and the arrow is shown at its
				// scene position.
				if (Vector3.Distance(waypoint.transform.position, _car.transform.position) < 80)
				{
					nitroButton.alpha = 1;
					nitroButton.enabled = true;
					GameManager.Player.car.nitro.isActive = true;

					RaiseMissionText("Press the nitro button");
					stepIndex = 10;
					if (arrowForNitro != null)
						arrowForNitro.SetActive(true);
				}
				break;
			case 10:
				// A bar below 1 means nitro is in use. Until then, time scale shrinks by each
				// scaled frame's deltaTime down to about slowmoTimescale.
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
				// Waits until at most 10 % of the nitro bar remains.
				if (TopPanel.Singleton.nitroProgressBar <= 0.1f)
				{
					stepIndex = 12;
				}
				break;
			case 12:
				stepIndex = 13;
				UIFader.Singleton.playFadeIn(0);
				GameManager.Player.controlOff();
				waypoint.showArrow = false;
				break;
			case 13:
				// After the fade completes, the start pose is restored, velocities are zeroed, the
				// camera and player actions are reset, and control passes to
				// OpponentTutorialManager.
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
				// The intro dialog is reapplied every frame until the TutorialDialogV2 component
				// is disabled.
				dialogs[6].applay();

				if (!TutorialDialogV2.Singleton.enabled)
					stepIndex = 0;

				break;
		}
	}

	/// <summary>
	/// Messages always animate and last 600 by default; an empty text with duration 0 clears the
	/// display.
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
