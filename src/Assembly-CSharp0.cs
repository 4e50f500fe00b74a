/*
 * Holds the casual and season max-speed filter positions with their bounds, shows bad-connection
 * warnings and dialogs with per-context timers, and turns touch, gamepad or keyboard input into
 * car steering and drive inputs. AsyncManagerHelper takes its bounds from the AsyncManager on the
 * same GameObject and from the scene's PVPSeasonManager rank. BadConnectionWarning receives
 * BadConnectionWarningEvents from the Events bus and turns them into timers in Update. It shows
 * its warning object while any timer has run out, while offline mode is set, or while the network
 * is unavailable. CBController picks the active input device in LateUpdate, then in FixedUpdate
 * turns a held tap into a target yaw rate and motor, brake and gear inputs, sharing touch state
 * through static fields.
 */
using System;
using System.Collections.Generic;
using EVP;
using ZalreLia.Utilities;
using UnityEngine;
using Object = UnityEngine.Object;

public class AsyncManagerHelper : MonoBehaviour
{
	/// <summary>
	/// Casual position stored in PVPLocalData. A stored 0 counts as unset and reads as
	/// minAmplifier. Other stored values are returned as they are, while writes are clamped into
	/// minAmplifier..maxAmplifier.
	/// </summary>
	public float maxSpeedRangePosition
	{
		get
		{
			float position = PVPLocalData.Casual_MaxSpeedRangePosition;
			if (position == 0f)
			{
				position = minAmplifier;
			}
			return position;
		}
		set
		{
			value = Mathf.Clamp(value, minAmplifier, maxAmplifier);
			PVPLocalData.Casual_MaxSpeedRangePosition = value;
		}
	}

	/// <summary>
	/// Season variant of the position. A stored 0 also falls back to minAmplifier, and the result
	/// is clamped into the rank-based season range on reads as well as on writes. Example: a stored
	/// 0.9 with a season range of 0.2 to 0.6 reads as 0.6. With no PVPSeasonManager in the scene
	/// both bounds are 0, so reads always give 0 and writes store 0.
	/// </summary>
	public float season_maxSpeedRangePosition
	{
		get
		{
			float position = PVPLocalData.Season_MaxSpeedRangePosition;
			if (position == 0f)
			{
				position = minAmplifier;
			}
			if (position < season_minAmplifier)
			{
				position = season_minAmplifier;
			}
			if (position > season_maxAmplifier)
			{
				position = season_maxAmplifier;
			}
			return position;
		}
		set
		{
			value = Mathf.Clamp(value, season_minAmplifier, season_maxAmplifier);
			PVPLocalData.Season_MaxSpeedRangePosition = value;
		}
	}

	private PVPSeasonManager _pvpSeasonManager;

	/// <summary>
	/// Finds the scene's PVPSeasonManager on first use and caches it. Unity's null comparison also
	/// treats a destroyed object as null, so a removed manager is searched for again on the next
	/// access.
	/// </summary>
	public PVPSeasonManager pvpSeasonManager
	{
		get
		{
			if (_pvpSeasonManager == null)
			{
				_pvpSeasonManager = Object.FindObjectOfType<PVPSeasonManager>();
			}
			return _pvpSeasonManager;
		}
	}

	/// <summary>
	/// Lower season bound: the player's rank percent is shaped by season_minAmplifierCurve, then
	/// passed to Calculator.Map from 0..1 onto the current minAmplifier..maxAmplifier.
	/// </summary>
	public float season_minAmplifier
	{
		get
		{
			if (pvpSeasonManager == null)
			{
				return 0f;
			}
			// checkAmplifier must run before the Map call so it uses the AsyncManager's current
			// bounds rather than the serialized field values.
			checkAmplifier();
			float rankPositionInPercent = pvpSeasonManager.seasonRanks.rankPositionInPercent;
			rankPositionInPercent = season_minAmplifierCurve.Evaluate(rankPositionInPercent);
			return Calculator.Map(rankPositionInPercent, 0f, 1f, minAmplifier, maxAmplifier);
		}
	}

	public float season_maxAmplifier
	{
		get
		{
			// Searches the scene on every read instead of using the cached pvpSeasonManager, and
			// returns 0 when none exists.
			PVPSeasonManager objectOfType = Object.FindObjectOfType<PVPSeasonManager>();
			if (objectOfType == null)
			{
				return 0f;
			}
			checkAmplifier();
			float rankPositionInPercent = objectOfType.seasonRanks.rankPositionInPercent;
			rankPositionInPercent = season_maxAmplifierCurve.Evaluate(rankPositionInPercent);
			return Calculator.Map(rankPositionInPercent, 0f, 1f, minAmplifier, maxAmplifier);
		}
	}

	public float maxAmplifier = 1f;

	public float minAmplifier;

	public float steps = 0.01f;

	/// <summary>
	/// By default this curve gives 1 at every rank position, so the upper bound is Map of 1. The
	/// default min curve returns the rank position itself.
	/// </summary>
	public AnimationCurve season_maxAmplifierCurve = AnimationCurve.Linear(0f, 1f, 1f, 1f);

	public AnimationCurve season_minAmplifierCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);

	/// <summary>
	/// Copies bounds and step size from the AsyncManager's maxSpeedFilterOptions into these public
	/// fields. Both season bound getters call it, so reading either bound overwrites the fields.
	/// Requires an AsyncManager on this GameObject.
	/// </summary>
	public void checkAmplifier()
	{
		maxAmplifier = asyncManager.maxSpeedFilterOptions.maxAmplifier;
		minAmplifier = asyncManager.maxSpeedFilterOptions.minAmplifier;
		steps = asyncManager.maxSpeedFilterOptions.steps;
	}

	/// <summary>
	/// Calls GetComponent on every access; the result is not cached.
	/// </summary>
	public AsyncManager asyncManager => GetComponent<AsyncManager>();
}
public class BadConnectionShowDialogButton : MonoBehaviour
{
	public BadConnectionWarning warning;

	/// <summary>
	/// Raises the dialog at once instead of queuing it on DialogStackManager.
	/// </summary>
	private void OnClick()
	{
		Debug.Log("Internet Connection is " + Util.IsNetworkAvailable());
		Debug.LogError("BadConnectionShowDialogButton");
		warning.showFeedbackDialog(addToStack: false);
	}
}
public class BadConnectionWarning : MonoBehaviour
{
	private const string INTERNET_REACHABILITY_SENDER_ID = "internet_reachability";

	private const string SERVER_ERROR_SENDER_ID = "server_error";

	/// <summary>
	/// OnShowDialog hides the tutorial dialog whenever a dialog with the restart_app ID is shown.
	/// </summary>
	private UIShowDialogEvent restartAppDialog = new UIShowDialogEvent("restart_app", "An error has occured", "Please restart the app", string.Empty, string.Empty, buttonGoEnabled: true, "OK", buttonCancelEnabled: false, "Cancel", "main_menu");

	private UIShowDialogEvent internetReachabilityDialog = new UIShowDialogEvent("internet_reachability", "OOPS!", "YOU ARE NOT CONNECTED TO THE INTERNET.", string.Empty, string.Empty, buttonGoEnabled: true, "OK", buttonCancelEnabled: false);

	private UIShowDialogEvent retryingConnectionDialog = new UIShowDialogEvent("internet_reachability", "CONNECTING", "RESTORING CONNECTION TO DATABASE.", string.Empty, string.Empty, buttonGoEnabled: true, "OK", buttonCancelEnabled: false);

	/// <summary>
	/// All three connection dialogs share the internet_reachability ID. The server error dialog is
	/// told apart by the senderID that showFeedbackDialog sets before showing it, which
	/// OnDialogAction checks.
	/// </summary>
	private UIShowDialogEvent serverErrorDialog = new UIShowDialogEvent("internet_reachability", "SERVER ERROR", "RESTORING CONNECTION TO DATABASE.", string.Empty, string.Empty, buttonGoEnabled: true, "Retry", buttonCancelEnabled: true);

	public static BadConnectionWarning Singleton { get; private set; }

	/// <summary>
	/// While Util.IsNetworkAvailable reports no network, both reading and writing force the warning
	/// object on and _active to true, so setting Active to false has no effect offline.
	/// </summary>
	public bool Active
	{
		get
		{
			if (!Util.IsNetworkAvailable())
			{
				warning.SetActive(value: true);
				_active = true;
			}
			return _active;
		}
		set
		{
			if (!Util.IsNetworkAvailable())
			{
				value = true;
			}
			warning.SetActive(value);
			_active = value;
		}
	}

	/// <summary>
	/// Registers the singleton and hides the warning, unless the network is already down.
	/// </summary>
	private void Awake()
	{
		Singleton = this;
		Active = false;
	}

	private void Start()
	{
		Active = false;
	}

	/// <summary>
	/// Drops any event flagged before the last disable, so Update does not replay it after
	/// re-enabling.
	/// </summary>
	private void OnEnable()
	{
		isOnBadConnectionEvent = false;
		Events.instance.AddListener<BadConnectionWarningEvent>(OnBadConnectionEvent);
		Events.instance.AddListener<UIDialogActionEvent>(OnDialogAction);
		Events.instance.AddListener<UIShowDialogEvent>(OnShowDialog);
	}

	private void OnDisable()
	{
		Events.instance.RemoveListener<BadConnectionWarningEvent>(OnBadConnectionEvent);
		Events.instance.RemoveListener<UIDialogActionEvent>(OnDialogAction);
		Events.instance.RemoveListener<UIShowDialogEvent>(OnShowDialog);
	}

	/// <summary>
	/// Sets offline mode only once. While it stays set, Check returns true on every poll until
	/// OnDialogAction clears it.
	/// </summary>
	public void ShowOfflineFeedback()
	{
		if (!offlineModeIsActive)
		{
			offlineModeIsActive = true;
			Debug.LogError("ShowOfflineFeedback -> active = true");
			Active = true;
		}
	}

	/// <summary>
	/// Picks one of three dialogs. With no network it shows the reachability dialog and sets
	/// offline mode. With the network up and offline mode clear it shows the restoring-connection
	/// dialog. With the network up and offline mode set it shows the server error dialog with Retry
	/// and Cancel. addToStack false raises the dialog immediately; true passes it to
	/// DialogStackManager.
	/// </summary>
	public void showFeedbackDialog(bool addToStack = true)
	{
		if (!Util.IsNetworkAvailable())
		{
			if (!addToStack)
			{
				Events.instance.Raise(internetReachabilityDialog);
			}
			else
			{
				DialogStackManager.Singleton.AddDialogToStack(internetReachabilityDialog, false);
			}
			offlineModeIsActive = true;
		}
		else if (!offlineModeIsActive)
		{
			if (!addToStack)
			{
				Events.instance.Raise(retryingConnectionDialog);
			}
			else
			{
				DialogStackManager.Singleton.AddDialogToStack(retryingConnectionDialog, false);
			}
		}
		else
		{
			serverErrorDialog.senderID = "server_error";
			if (!addToStack)
			{
				Events.instance.Raise(serverErrorDialog);
			}
			else
			{
				DialogStackManager.Singleton.AddDialogToStack(serverErrorDialog, false);
			}
		}
	}

	public void OnDialogAction(UIDialogActionEvent e)
	{
		// Only a Confirm action on a dialog that has both the shared ID and the server_error
		// senderID reloads leaderboard data and leaves offline mode. The leaderboard reload is
		// skipped if no manager exists.
		if (e.sender.ID == "internet_reachability" && e.sender.senderID == "server_error" && e.action == UIDialogActionEvent.Action.Confirm)
		{
			if (LeaderboardDatabaseManager.Singleton != null)
			{
				LeaderboardDatabaseManager.Singleton.loadDataFromDatabase();
			}
			offlineModeIsActive = false;
		}
	}

	public void OnShowDialog(UIShowDialogEvent e)
	{
		if (e.ID == "restart_app" && TutorialDialogV2.Singleton != null)
		{
			TutorialDialogV2.Singleton.gameObject.SetActive(value: false);
		}
	}

	public GameObject warning;

	public UILabel debugLabel;

	private bool debug;

	/// <summary>
	/// Holds one timer per context string. AddDelayContext reuses existing entries, so the list
	/// grows only with distinct contexts until clearDelayList empties it.
	/// </summary>
	private List<DelayByContext> delayList = new List<DelayByContext>();

	private bool _active;

	private bool _waitingForResponse;

	private bool offlineModeIsActive;

	private bool isOnBadConnectionEvent;

	private BadConnectionWarningEvent bcwe;

	/// <summary>
	/// Called from the event bus and only records the event; Update does the work. If several
	/// events arrive before the next Update, only the last one becomes a timer, although any of
	/// them lacking a response sets _waitingForResponse.
	/// </summary>
	private void OnBadConnectionEvent(BadConnectionWarningEvent e)
	{
		if (!e.responceReceived)
		{
			_waitingForResponse = true;
		}
		isOnBadConnectionEvent = true;
		bcwe = e;
	}

	/// <summary>
	/// Each frame has two phases. First the pending event becomes a started or restarted timer.
	/// Then, while a response is awaited, the timers are polled and Active follows the result.
	/// </summary>
	private void Update()
	{
		if (isOnBadConnectionEvent)
		{
			isOnBadConnectionEvent = false;
			DelayByContext delayByContext = AddDelayContext(bcwe.context, bcwe.waitForSeconds);
			if (debug && debugLabel && bcwe.status != string.Empty)
			{
				debugLabel.text = debugLabel.text + "\n" + bcwe.context + ": " + bcwe.status;
			}
		}
		if (_waitingForResponse)
		{
			// Check may clear _waitingForResponse, and the debug label is wiped on that
			// transition.
			Active = Check();
			if (!_waitingForResponse && debug && debugLabel)
			{
				debugLabel.text = string.Empty;
			}
		}
	}

	/// <summary>
	/// Advances every timer by unscaled time. Waiting stays true while any timer has nonzero
	/// seconds, even after that timer has passed, so polling continues until each context is
	/// restarted with 0 seconds or the list is cleared. Returns true if any timer has run out, and
	/// always returns true while offline mode is set. An empty list gives false unless offline mode
	/// is set. Example: contexts a at 3 s and b at 0 s, after 4 s, give waiting true and passed
	/// true, so the warning shows.
	/// </summary>
	private bool Check()
	{
		bool waiting = false;
		bool passed = false;
		foreach (DelayByContext delay in delayList)
		{
			delay.update();
			if (delay.seconds != 0f)
			{
				waiting = true;
			}
			if (delay.isDelayPassed())
			{
				passed = true;
			}
		}
		_waitingForResponse = waiting;
		if (offlineModeIsActive)
		{
			return true;
		}
		return passed;
	}

	/// <summary>
	/// Restarts an existing context's timer with the new duration instead of adding a duplicate. A
	/// duration of 0 disarms that context, because update, isDelayPassed and isWaitingForDelay all
	/// treat 0 as inactive.
	/// </summary>
	private DelayByContext AddDelayContext(string context, float seconds)
	{
		foreach (DelayByContext delay in delayList)
		{
			if (context == delay.context)
			{
				delay.seconds = seconds;
				delay.timeSpent = 0f;
				return delay;
			}
		}
		DelayByContext delayByContext = new DelayByContext(seconds, context);
		delayList.Add(delayByContext);
		return delayByContext;
	}

	public void clearDelayList()
	{
		delayList.Clear();
	}

	[Serializable]
	public class DelayByContext
	{
		public float seconds;

		public string context;

		public float timeSpent;

		public DelayByContext(float seconds, string context)
		{
			this.seconds = seconds;
			this.context = context;
		}

		public void update()
		{
			if (seconds == 0f)
			{
				return;
			}
			// Unscaled time keeps the timer running even when Time.timeScale is 0.
			timeSpent += Time.unscaledDeltaTime;
		}

		public bool isWaitingForDelay()
		{
			// Zero seconds means no active delay, so both queries return false for it.
			return (seconds != 0f) ? (timeSpent < seconds) : false;
		}

		public bool isDelayPassed()
		{
			return (seconds != 0f) ? (timeSpent >= seconds) : false;
		}

		public string ToString()
		{
			if (seconds != 0f)
			{
				return "Bad Connection Delay: " + timeSpent + " / " + seconds + " | " + context + " (" + Time.timeSinceLevelLoad + ")";
			}
			return "Bad Connection Delay: " + context + " finished (" + Time.timeSinceLevelLoad + ")";
		}
	}
}
public class BuyFuelWithVideoController
{
	public void OnEnable()
	{
		Events.instance.AddListener<UIDialogActionEvent>(OnUIDialogAction);
	}

	public void OnDisable()
	{
		Events.instance.RemoveListener<UIDialogActionEvent>(OnUIDialogAction);
	}

	private void OnUIDialogAction(UIDialogActionEvent e)
	{
	}
}
/// <summary>
/// String constants nested by table and field. Defaults are kept as strings, so numbers appear as
/// "0" and unset text fields as empty strings.
/// </summary>
public class C
{
	public class TABLE
	{
		public class PLAYER
		{
			public const string NAME = "player";

			public class FIELD
			{
				public const string ID = "player_id";

				public const string NAME = "player_name";

				public const string CASH = "player_cash";

				public const string GOLD = "player_gold";

				public const string LEVEL = "player_level";

				public const string XP = "player_xp";

				public const string NITRO_CAR = "player_nitrocar";

				public const string NITRO_GARAGE = "player_nitrogarage";

				public const string WANTED = "player_wanted";

				public const string RESPECT = "player_respect";

				public const string GANG_UNLOCK = "player_gangunlock";

				public const string TUTORIAL_STAGE = "player_tutorial";

				public const string DEMO_STAGE = "player_demo";

				public const string WANTED_TIMER = "player_wanted_timer";

				public const string USED_FREE_WANTED_REMOVE = "player_used_free_wanted_remove";

				public const string GANG_NITRO_CAR = "player_gangnitrogarage";

				public const string JOYSTICK_CONTROL = "player_joystick";

				public const string STARS = "player_stars";

				public const string MISSION_TIMES = "player_missiontimes";
			}

			public class DEFAULT_VALUE
			{
				public const string NAME = "Anonymous";

				public const string CASH = "0";

				public const string GOLD = "0";

				public const string LEVEL = "0";

				public const string XP = "0";

				public const string WANTED = "0";

				public const string RESPECT = "0";

				public const string GANG_UNLOCK = "0";

				public const string TUTORIAL_STAGE = "0";

				public const string DEMO_STAGE = "";

				public const string JOYSTICK_CONTROL = "1";

				public const string NITRO_CAR = "";

				public const string NITRO_GARAGE = "";

				public const string WANTED_TIMER = "12/4/2013 4:46:07 PM";

				public const string USED_FREE_WANTED_REMOVE = "12/4/2013 4:46:07 PM";

				public const string GANG_NITRO_CAR = "";

				public const string STARS = "";

				public const string MISSION_TIMES = "";
			}
		}

		public class QUICK_RACE
		{
			public const string NAME = "quick_race";

			public class FIELD
			{
				public const string PLAYER_ID = "quick_race_player_id";

				public const string PLAYER_CAR = "quick_race_player_car";

				public const string PLAYER_CAR_LEVEL = "quick_race_player_car_level";

				public const string FINISH_TIME = "quick_race_finish_time";

				public const string QUICK_RACE_DATA = "quick_race_data";
			}
		}

		public class PLAYER_CAR
		{
			public const string NAME = "player_car";

			public class FIELD
			{
				public const string ID = "player_car_player_id";

				public const string CAR_NAME = "player_car_car_name";

				public const string CAR_DATA = "player_car_car_data";
			}
		}
	}
}
public class CBController : MGBaseClass
{
	public UISprite spriteVinger;

	/// <summary>
	/// Multiplied with Angle2 and the vehicle's steerAmplifierTouch to give the target yaw rate in
	/// sendInput.
	/// </summary>
	private float rotationAmplifier = 8f;

	private float _direction;

	private float _previewAngle;

	/// <summary>
	/// Speed threshold used by sendInput. In the reverseRequiresStop branch it is compared with the
	/// squared forward speed, so 0.2 there means about 0.45 units per second.
	/// </summary>
	private float GEARSPEEDMIN = 0.2f;

	[HideInInspector]
	public bool canControl;

	private Vector3 _carCenterPosition = Vector3.zero;

	private Camera _camera;

	private Vector3 tapWorldPosition = Vector3.zero;

	private Ray tapRay = default(Ray);

	private VehicleController _carControl;

	private bool brakeRelease;

	public static CBController Singleton { get; private set; }

	private CruiseCamera _cruiseCamera { get; set; }

	/// <summary>
	/// Resets through Singleton and is used by OnDisable and by the per-frame disabled checks. It
	/// clears the shared touch state and restores full yaw tracking speed but sends no vehicle
	/// input. Throws if no instance has set Singleton.
	/// </summary>
	public static void Reset()
	{
		Singleton._direction = 0f;
		Singleton._previewAngle = 0f;
		OnPress = false;
		Angle = 0f;
		rotation = Quaternion.Euler(Vector3.zero);
		Singleton._carCenterPosition = Vector3.zero;
		Singleton.currentAngularVelocitySpeed = Singleton.angularVelocitySpeed;
	}

	/// <summary>
	/// Halves the yaw tracking rate only when it is at full strength, so repeated hits during
	/// recovery do not stack. Update then lets the rate climb back.
	/// </summary>
	public void lossControlBySmash()
	{
		if (currentAngularVelocitySpeed >= angularVelocitySpeed)
		{
			currentAngularVelocitySpeed = angularVelocitySpeed * 0.5f;
		}
	}

	/// <summary>
	/// Unlike the static Reset, this also sends one input with OnPress cleared, so the car
	/// immediately gets the released-state brake and yaw damping.
	/// </summary>
	public void reset()
	{
		_direction = 0f;
		_previewAngle = 0f;
		OnPress = false;
		Angle = 0f;
		rotation = Quaternion.Euler(Vector3.zero);
		if (_carControl)
		{
			sendInput(_carControl, _carControl.reverseRequiresStop);
		}
		_carCenterPosition = Vector3.zero;
		currentAngularVelocitySpeed = angularVelocitySpeed;
	}

	private void Awake()
	{
		// The first instance wins; the static Reset always acts on that first instance.
		if (Singleton == null)
		{
			Singleton = this;
		}
	}

	private void Start()
	{
		_camera = Camera.main;
		_carControl = GetComponent<VehicleController>();
		_cruiseCamera = GetComponent<CruiseCamera>();
	}

	private void OnDisable()
	{
		Reset();
	}

	private float currentAngularVelocitySpeed;

	public bool isEnabled = true;

	private Tap tap0;

	public static bool OnPress = false;

	public static float Angle = 0f;

	public static float Angle2 = 0f;

	public static Quaternion rotation = Quaternion.identity;

	[HideInInspector]
	public Vector3 tapPosition;

	private bool ignoreFixedUpdatebyDesktopInput;

	private bool ignoreFixedUpdatebyGamepadInput;

	private float angularVelocitySpeed = 20f;

	private float angularVelocityAcceleration = 5f;

	private void Update()
	{
		// Recovers the yaw tracking rate each frame by adding 5 per second, growing it by 1.75
		// percent and capping it at 20. Example: after a smash to 10 with dt 0.02, the rate goes
		// to 10.1, then about 10.28.
		currentAngularVelocitySpeed += angularVelocityAcceleration * Time.deltaTime;
		currentAngularVelocitySpeed *= 1.0175f;
		currentAngularVelocitySpeed = Mathf.Clamp(currentAngularVelocitySpeed, 0f, angularVelocitySpeed);
		if (!base.enabled || GameManager.Player.joystickControl || !isEnabled)
		{
			Reset();
			return;
		}
	}

	private void FixedUpdate()
	{
		if (!base.enabled || GameManager.Player.joystickControl || !isEnabled)
		{
			Reset();
		}
		else
		{
			if (ignoreFixedUpdatebyGamepadInput || ignoreFixedUpdatebyDesktopInput)
			{
				return;
			}
			// Touch steering needs a held tap, control latched in LateUpdate, and the static
			// cruise camera state.
			if (tap0 != null && tap0.press && canControl && StaticCam)
			{
				OnPress = true;
				tapPosition = tap0.position;
				tapPosition.z = 0f;
				// Vector3.zero marks an uncomputed center. The car's screen point is measured once
				// per press, raised 15 pixels, and reused until Reset zeroes it, so the pivot does
				// not follow the car during the press.
				if (_carCenterPosition == Vector3.zero)
				{
					_carCenterPosition = _camera.WorldToScreenPoint(_carControl.centerOfMass.position);
					_carCenterPosition.y += 15f;
				}
				_carCenterPosition.z = 0f;
				spriteUpdate(tapPosition, _carCenterPosition);
				float y = calcAngle(tapPosition, _carCenterPosition);
				float x = 0f;
				Vector3 eulerAngles = _camera.transform.eulerAngles;
				// Angle stores the camera yaw minus the tap-to-car screen angle, read back through
				// eulerAngles so it lies within 0..360.
				rotation = Quaternion.Euler(x, eulerAngles.y + -y, 0f);
				Vector3 eulerAngles2 = rotation.eulerAngles;
				Angle = eulerAngles2.y;
				// Angle2 is the dot product of the car's right axis with the flattened direction
				// to a point 60 units along the tap ray. It ranges from -1 to 1 and is positive
				// when that point lies to the car's right; sendInput turns it into a yaw rate.
				tapRay = _camera.ScreenPointToRay(tapPosition);
				tapWorldPosition = tapRay.origin + tapRay.direction * 60f;
				tapWorldPosition.y = 0f;
				Vector3 position = base.transform.position;
				position.y = 0f;
				Angle2 = Vector3.Dot(base.transform.right, (tapWorldPosition - position).normalized);
			}
			else
			{
				tapPosition = Vector3.zero;
				Reset();
			}
			// Input is sent on every physics step while the camera is static, including after
			// Reset on release, which applies the released-state braking.
			if (StaticCam)
			{
				sendInput(_carControl, _carControl.reverseRequiresStop);
			}
		}
	}

	private bool hoveredObject
	{
		get
		{
			RaycastHit lastHit;
			// True only when UICamera has no hovered object and its raycast at the last touch
			// position hits nothing.
			return UICamera.hoveredObject == null && !UICamera.Raycast(UICamera.lastTouchPosition, out lastHit);
		}
	}

	private bool StaticCam => _cruiseCamera.state == CruiseCamera.State.Static;

	private void LateUpdate()
	{
		if (!base.enabled || GameManager.Player.joystickControl || !isEnabled)
		{
			Reset();
			return;
		}
		// Per-frame priority is the gamepad stick beyond 0.1 or Button1 first, then desktop axes
		// beyond 0.1, then touch. The ignore flags make FixedUpdate skip touch steering while
		// another device drives the car.
		Vector3 stick = new Vector3(InputManager.gamepad.Horizontal, InputManager.gamepad.Vertical, 0f);
		if ((Mathf.Abs(stick.magnitude) > 0.1f || InputManager.gamepad.Button1) && isEnabled && !GameManager.Player.joystickControl)
		{
			GamepadControl.instance.Update(_carControl);
			ignoreFixedUpdatebyGamepadInput = true;
		}
		else if ((Mathf.Abs(InputManager.desktop.Vertical) > 0.1f || Mathf.Abs(InputManager.desktop.Horizontal) > 0.1f) && isEnabled && !GameManager.Player.joystickControl)
		{
			DesktopControl.instance.Update(_carControl);
			ignoreFixedUpdatebyDesktopInput = true;
		}
		else
		{
			ignoreFixedUpdatebyGamepadInput = false;
			ignoreFixedUpdatebyDesktopInput = false;
			tap0 = InputManager.getTap(0);
			// canControl latches true once a held tap is over no UI and stays true until the tap
			// is released, even if the finger later moves over UI.
			if (tap0.press && !canControl && hoveredObject)
			{
				canControl = true;
			}
			else if (!tap0.press)
			{
				canControl = false;
			}
		}
	}

	/// <summary>
	/// Places the pointer sprite at the tap, rotated by calcAngle minus 90 degrees, then offsets
	/// it. Beyond 140 pixels from the car it moves 70 back along its own right axis. Otherwise it
	/// moves along the car-to-tap direction by 70 minus the distance. Example: at 50 pixels it
	/// moves 20 away from the car; at 100 it moves 30 toward it.
	/// </summary>
	private void spriteUpdate(Vector3 tapPosition, Vector3 carCenterPosition)
	{
		if (spriteVinger != null)
		{
			spriteVinger.transform.localPosition = tapPosition;
			spriteVinger.transform.eulerAngles = new Vector3(0f, 0f, calcAngle(tapPosition, carCenterPosition) - 90f);
			float distance = Vector3.Distance(tapPosition, carCenterPosition);
			if (distance > 140f)
			{
				spriteVinger.transform.localPosition += spriteVinger.transform.right * -70f;
				return;
			}
			spriteVinger.transform.localPosition += (tapPosition - carCenterPosition).normalized * (70f - distance);
		}
	}

	/// <summary>
	/// Sets OnPress and sends input, so the car accelerates and yaws toward the current Angle2
	/// without a touch.
	/// </summary>
	public void autoControl()
	{
		if (_carControl)
		{
			OnPress = true;
			sendInput(_carControl, _carControl.reverseRequiresStop);
		}
	}

	/// <summary>
	/// Converts OnPress into vehicle inputs. steerInput is written as 0, so turning comes only from
	/// setting the rigidbody's angular velocity. When pressed: full throttle, brake off, yaw rate
	/// eased toward -Angle2 times rotationAmplifier times steerAmplifierTouch, and handbrake from
	/// sideways slip. When released: brake 0.5 and yaw eased toward zero.
	/// </summary>
	public void sendInput(VehicleController _vehicleController, bool reverseRequiresStop)
	{
		float steerInput = 0f;
		float forwardInput = 0f;
		float reverseInput = 0f;
		float handbrakeInput = 0f;
		float forwardSpeed = Vector3.Dot(_vehicleController.m_rigidbody.velocity, _vehicleController.transform.forward);
		float sidewaysSpeed = Vector3.Dot(_vehicleController.m_rigidbody.velocity, _vehicleController.transform.right);
		float angularSpeed = _vehicleController.m_rigidbody.angularVelocity.magnitude;
		float forwardSpeedSqr = forwardSpeed * forwardSpeed;
		sidewaysSpeed *= sidewaysSpeed;
		float motorInput = 0f;
		float motorInput2 = 0f;
		if (OnPress)
		{
			forwardInput = 1f;
			Vector3 direction = base.transform.InverseTransformDirection(m_rigidbody.velocity.normalized);
			m_rigidbody.angularVelocity = Vector3.Lerp(m_rigidbody.angularVelocity, new Vector3(0f, -Angle2 * rotationAmplifier * _carControl.steerAmplifierTouch, 0f), Time.deltaTime * currentAngularVelocitySpeed);
			// direction.x is the sideways share of the normalized local velocity, which
			// Calculator.Map takes from 0.2..1 onto 0..0.9 for the handbrake.
			handbrakeInput = Calculator.Map(Mathf.Abs(direction.x), 0.2f, 1f, 0f, 0.9f);
			_vehicleController.brakeInput = 0f;
		}
		else
		{
			_vehicleController.brakeInput = 0.5f;
			m_rigidbody.angularVelocity = Vector3.Lerp(m_rigidbody.angularVelocity, Vector3.zero, Time.deltaTime * currentAngularVelocitySpeed);
		}
		// With reverseRequiresStop, the gear drops to neutral once the car is nearly stopped with
		// no throttle. brakeRelease then lets a throttle press choose a gear while the car is
		// slow, or while it moves with little sideways speed and spin.
		if (reverseRequiresStop)
		{
			if (forwardSpeedSqr < GEARSPEEDMIN && forwardInput == 0f && reverseInput == 0f)
			{
				brakeRelease = true;
				_vehicleController.gearInput = 0f;
			}
			if (brakeRelease)
			{
				if (forwardSpeedSqr < GEARSPEEDMIN)
				{
					if (reverseInput > 0f)
					{
						_vehicleController.gearInput = -1f;
					}
					if (forwardInput > 0f)
					{
						_vehicleController.gearInput = 1f;
					}
				}
				else if (sidewaysSpeed < GEARSPEEDMIN && angularSpeed < GEARSPEEDMIN)
				{
					if (forwardSpeed > 0f && _vehicleController.gearInput <= 0f && (forwardInput > 0f || reverseInput > 0f))
					{
						_vehicleController.gearInput = 1f;
					}
					if (forwardSpeed < 0f && _vehicleController.gearInput >= 0f && (forwardInput > 0f || reverseInput > 0f))
					{
						_vehicleController.gearInput = -1f;
					}
				}
			}
			// Motor input follows the selected gear direction, and any input on the opposite pedal
			// clears brakeRelease.
			if (_vehicleController.gearInput < 0f)
			{
				motorInput = reverseInput;
				motorInput2 = forwardInput;
			}
			else
			{
				motorInput = forwardInput;
				motorInput2 = reverseInput;
			}
			if (motorInput2 > 0f)
			{
				brakeRelease = false;
			}
		}
		else
		{
			// Without reverseRequiresStop, the gear is picked from forward speed and pedal values
			// on every call, and brakeRelease is always cleared.
			if (forwardSpeed > GEARSPEEDMIN)
			{
				_vehicleController.gearInput = 1f;
				motorInput = forwardInput;
				motorInput2 = reverseInput;
			}
			else if (forwardSpeed <= GEARSPEEDMIN && reverseInput > GEARSPEEDMIN)
			{
				_vehicleController.gearInput = -1f;
				motorInput = reverseInput;
				motorInput2 = 0f;
			}
			else if (forwardInput > GEARSPEEDMIN && reverseInput <= 0f)
			{
				_vehicleController.gearInput = 1f;
				motorInput = forwardInput;
				motorInput2 = 0f;
			}
			else if (forwardInput > GEARSPEEDMIN)
			{
				_vehicleController.gearInput = 1f;
			}
			else if (reverseInput > GEARSPEEDMIN)
			{
				_vehicleController.gearInput = -1f;
			}
			else
			{
				_vehicleController.gearInput = 0f;
			}
			brakeRelease = false;
		}
		_vehicleController.steerInput = steerInput;
		_vehicleController.motorInput = motorInput;
		_vehicleController.handbrakeInput = handbrakeInput;
	}

	private float getTwoDirectionAngle(float _angle)
	{
		if (InputManager.getTap(0).down)
		{
			if (_angle <= 360f && _angle >= 180f)
			{
				_direction = -1f;
			}
			else
			{
				_direction = 1f;
			}
			_previewAngle = _angle;
		}
		float angleDelta = _angle - _previewAngle;
		if (Mathf.Abs(angleDelta) > 190f)
		{
			_direction *= -1f;
		}
		_previewAngle = _angle;
		if (_direction < 0f)
		{
			_angle = -(360f - _angle);
		}
		return _angle;
	}

	/// <summary>
	/// Screen angle in degrees from _from to _to, computed with Atan2(x, y) and negated. It is 0
	/// when _to is straight above _from and -90 when _to is to the right.
	/// </summary>
	private float calcAngle(Vector3 _from, Vector3 _to)
	{
		Vector3 direction = _to - _from;
		float angle = Mathf.Rad2Deg * Mathf.Atan2(direction.x, direction.y);
		return -angle;
	}
}
