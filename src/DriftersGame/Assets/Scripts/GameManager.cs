/*
 * Holds scene-wide game settings and shared state behind a static Singleton that Awake assigns.
 * Most static accessors read through that Singleton, so they need an awake instance;
 * interfaceSettings alone returns null instead. Awake prepares notifications and the frame rate.
 * Start applies gravity, the UI control positions and play-time tracking, and Update drives the
 * static Pause each frame. When the app pauses, resumes or quits, NotificationController cancels
 * the local notifications it recorded and, when leaving the foreground, schedules new ones from
 * the fuel, challenge and delivery timers. The nested InterfaceSettings keeps the chosen control
 * slots in ObscuredPrefs.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;

public class GameManager : MonoBehaviour {
	public enum Mode {
		Cruise,
		Race,
		Garage
	};

	public static Player Player;
	public static PreviewSceneData previewSceneData = new PreviewSceneData();
	public static bool resetButtonEnabled = false;

	public Mode mode = Mode.Cruise;
	public float driftSensitivity = 1f;
	public float raceSpeedAmplifier = 3f;

	public int policeCharge = 200;

	public bool forceDefaultData = false;
	[HideInInspector]
	public bool usingDefaultData = false;

	public InterfaceSettings _interfaceSettings;

	public Texture2D defaultProfileImage;

	private bool _levelEnding;
	private bool _levelFailed;
	private bool _stopCops;

    public static bool disabledDelaysDuringTutorials = false;

	public static Pause Pause = new Pause();

	public Texture2D[] fakeProfileImages;

	public string imageContainerUrl = "https://storage.example/imagecontainer/";

	public string jsontest;

	/// <summary>
	/// Raises BeforLoadLevelEvent before the load is requested, so listeners run first; the int
	/// overload does the same for a build index.
	/// </summary>
	public static void LoadLevel(string _scene) {
		Events.instance.Raise(new BeforLoadLevelEvent());

		Application.LoadLevel( _scene );
	}

	public static void LoadLevel(int _index) {
		Events.instance.Raise(new BeforLoadLevelEvent());

		Application.LoadLevel( _index );
	}

	/// <summary>
	/// Linq takes the first image with exactly this name, so any later duplicates are never
	/// returned, and null comes back when nothing matches. Only a found image whose width is not
	/// 200 is passed to TextureScale.Bilinear.
	/// </summary>
	public Texture2D getFakeProfileImageByName(string _name) {

		Texture2D pic = fakeProfileImages.Where(i => i.name == _name).FirstOrDefault();

		if (pic != null && pic.width != 200)
			TextureScale.Bilinear(pic, 200, 200);
		return pic;
	}

	/// <summary>
	/// Wraps the index onto the array, e.g. index 7 with 5 images gives 7 % 5 = 2; this needs at
	/// least one image and a non-negative index.
	/// </summary>
	public string getFakeProfileImageNameByIndex(int index) {
		int totalPictures = fakeProfileImages.Length;
		index %= totalPictures;
		return fakeProfileImages[index].name;
	}

	/// <summary>
	/// Every read encodes the texture to PNG again and converts the bytes to a JSON string with
	/// LitJson, so each access costs a full encode.
	/// </summary>
	public string strDefaultProfileImage {
		get {
			byte[] bytes = defaultProfileImage.EncodeToPNG();
			string strPic = LitJson.JsonMapper.ToJson(bytes);
			return strPic;
		}
	}

	public static GameManager Singleton { get; private set; }

	/// <summary>
	/// These static wrappers read and write fields on the current Singleton, so they only work
	/// after some GameManager has run Awake, and they reflect the most recent one.
	/// </summary>
	public static bool levelEnding {
		get { return Singleton._levelEnding; }
		set { Singleton._levelEnding = value; }
	}

	public static bool levelFailed {
		get { return Singleton._levelFailed; }
		set { Singleton._levelFailed = value; }
	}

	public static bool stopCops {
		get { return Singleton._stopCops; }
		set { Singleton._stopCops = value; }
	}

	public static InterfaceSettings interfaceSettings {
		get {
			// Unlike the other static accessors, this one tolerates a missing instance and returns
			// null, so callers must check the result.
			if(Singleton == null) {
				return null;
			}

			return  Singleton._interfaceSettings;
		}
	}
	/// <summary>
	/// Parses the inspector string defaultRaceData into a new ServerRaceData on every read and
	/// forces userId to 0, so callers can change the result without touching the stored JSON.
	/// </summary>
	public static ServerRaceData DefaultRaceData {
		get {
			ServerRaceData data = LitJson.JsonMapper.ToObject<ServerRaceData>( Singleton.defaultRaceData );
			data.userId = 0;

			return data;
		}
	}

	public static float DriftSensitivity {
		get { return Singleton.driftSensitivity; }
	}

	public static float RaceSpeedAmplifier {
		get { return Singleton.raceSpeedAmplifier; }
	}

	private void Awake() {
		if( !Notifications.active ) {
			Notifications.Init();
		}

		if(Application.isEditor) {
			resetButtonEnabled = true;
		}

		// Set in Awake so that static accessors used from any Start in the scene find this
		// instance.
		Singleton = this;
		Application.targetFrameRate = 30;

		// lower texture size on high dpi devices to avoid memory problem on device
		if (Screen.dpi > 200 && SystemInfo.systemMemorySize > 1000) {
			// This applies only when dpi exceeds 200 and the reported system memory exceeds 1000
			// MB. A masterTextureLimit of 2 skips two mip levels, which is a quarter of the
			// resolution per side.
			QualitySettings.masterTextureLimit = 2;
		}
	}

	/// <summary>
	/// Start runs after every Awake, so interfaceSettings is non-null here, and setPositions can
	/// find the scene's NitroButton and Joystick.
	/// </summary>
	private void Start() {
		Pause.setState(false);

		Physics.gravity = gravity;

		interfaceSettings.setPositions();

		EventTrackingManager.FuseEventTracking.UpdatePlayTime();

        if(Player.CurrentTutorial == Player.Tutorials.PurchaseAndResearch && DelayManager.Singleton != null && !DelayManager.Singleton.ignoreAllDelays) { //Executed the first time the player enters garage
            // The flag records that GameManager itself turned delays off. The check that
            // ignoreAllDelays was false keeps the flag unset when delays were already being
            // ignored.
            disabledDelaysDuringTutorials = true;
            DelayManager.Singleton.ignoreAllDelays = true;
        }
	}

	/// <summary>
	/// Copied to Physics.gravity only in Start, so changing this field later has no effect until
	/// the next Start.
	/// </summary>
	public Vector3 gravity = new Vector3( 0, -20, 0 );

	#region For Testing
	public string defaultRaceData = string.Empty;
	#endregion

	/// <summary>
	/// Advances the shared static Pause once per frame from the active GameManager.
	/// </summary>
	void Update() {
		Pause.update();
	}

	public static Mode getMode() {
		return Singleton.mode;
	}

	/// <summary>
	/// Returns true only when obj is exactly the player's car GameObject. A missing Player or car
	/// is logged and treated as no match instead of throwing.
	/// </summary>
	public static bool IsPlayerGameObject( GameObject obj ) {
		if( Player == null ) {
			Debug.Log( "Player  is not set!!" );
			return false;
		}

		if( Player.car == null ) {
			Debug.Log( "Player car is not set!!" );
			return false;
		}

		if (Player.car.gameObject == obj)
			return true;

		return false;
	}
   
    void OnApplicationFocus(bool focusStatus)
    {
        Debug.LogError("OnApplicationFocus :" + focusStatus);
        
    }

	/// <summary>
	/// Remembers the last pause state so that OnApplicationQuit knows whether a pause has already
	/// scheduled notifications.
	/// </summary>
	bool isGamePaused;

    void OnApplicationPause(bool pauseStatus)
    {
		isGamePaused = pauseStatus;
		NotificationController(pauseStatus);
    }

    void OnApplicationQuit()
    {
		EventTrackingManager.FuseEventTracking.UpdatePlayTime();

		// A quit from the foreground had no pause to schedule the reminders, so they are scheduled
		// here. Quitting while paused skips this, which avoids scheduling them twice.
		if (isGamePaused == false)
		{			
			NotificationController(true);
		}
	 }

	/// <summary>
	/// Ids of the notifications scheduled so far, passed to CancelAllNotifications. The list is
	/// cleared only on resume.
	/// </summary>
	List<int> notifIds = new List<int>();

	/// <summary>
	/// Called with true when leaving the foreground (pause or quit) and with false on resume. Both
	/// branches cancel the recorded ids; the true branch then schedules reminders relative to
	/// DateTime.Now. Init is retried once, and the method returns quietly if notifications stay
	/// inactive.
	/// </summary>
	private void NotificationController(bool active)
    {
		if (!Notifications.active)
		{
			Notifications.Init();
			if (!Notifications.active)
			{
				return;
			}
		}

		if (!active)
		{
			Notifications.CancelAllNotifications(notifIds.ToArray());
			Debug.Log("Notifications.CancelAllNotifications: " + notifIds.Count);
			string s = " [ ";
			foreach (int t in notifIds)
			{
				s += t + ", ";
			}
			s += " ]";
			Debug.Log(s);
			notifIds.Clear();
		}
		else
		{
			// Cancelling first keeps a repeated pause from leaving the earlier reminders in place
			// next to the new ones.
			Notifications.CancelAllNotifications(notifIds.ToArray());

			// The reminder fires 20 seconds after the remaining fuel time, e.g. 300 remaining
			// seconds gives a notification 320 seconds from now, under the fixed id 2.
			if (FuelManager.Singleton.remainingSeconds > 0)
			{
				DateTime now = DateTime.Now;
				Notifications.ScheduleNotification( now.AddSeconds(FuelManager.Singleton.remainingSeconds + 20), "Fueled up and ready to go!", 2, string.Empty, string.Empty);
				notifIds.Add(2);
			}

			if(DailyChallengeManager.timer.remaining.TotalSeconds > 0)
			{
				// Exactly two current challenges selects the limit message instead of the
				// new-challenge one. Both fire 60 seconds after the challenge timer ends, with ids
				// 4 and 3.
				if(DailyChallengeManager.currentChallenges.Count == 2)
				{
					DateTime now = DateTime.Now;
					var time = now.Add(DailyChallengeManager.timer.remaining);
					Notifications.ScheduleNotification( time.AddSeconds(60), "The 3 challenge limit has been reached!", 4, string.Empty, string.Empty);
					notifIds.Add(4);
				} else {
					DateTime now = DateTime.Now;
					var time = now.Add(DailyChallengeManager.timer.remaining);
					Notifications.ScheduleNotification( time.AddSeconds(60), "New challenge received!", 3, string.Empty, string.Empty);
					notifIds.Add(3);
				}
			}

			if (DelayManager.Singleton != null && DelayManager.Singleton.delays.Count > 0)
			{
				// Delay notifications get ids 101, 102 and so on, in dictionary enumeration order.
				// The counter grows for every delay, including other kinds that schedule nothing,
				// so the ids can skip numbers.
				int i = 100;
				foreach (RealTimeDelay rtd in DelayManager.Singleton.delays.Values)
				{
					i++;
					Debug.LogError("RealTimeDelay :" + Newtonsoft.Json.JsonConvert.SerializeObject(rtd.data));
					if (rtd.data["ID"].ToString() == "Upgrade_Delay")
					{
						// The stored componentIndex is shown plus one, e.g. 2 becomes level 3.
						int _level = int.Parse(rtd.data["componentIndex"].ToString());
						_level+=1;
						string s = String.Format("{0} level {1} delivery completed for your {2}!",
							rtd.data["componentCategory"], _level.ToString(), rtd.data["carName"]);
						Debug.LogError("Upgrade_Delay :" + s);
						DateTime now = DateTime.Now;
						var time = now.Add(rtd.timer.remaining);
						Notifications.ScheduleNotification( time.AddSeconds(60), s, i, string.Empty, string.Empty);
						notifIds.Add(i);
					}
					else if (rtd.data["ID"].ToString() == "Buy_Car_Delay")
					{
						string s = String.Format("{0} {1} delivery completed!",
							rtd.data["carTier"], rtd.data["carName"]);
						Debug.LogError("Buy_Car_Delay :" + s);
						DateTime now = DateTime.Now;
						var time = now.Add(rtd.timer.remaining);
						Notifications.ScheduleNotification( time.AddSeconds(60), s, i, string.Empty, string.Empty);
						notifIds.Add(i);
					}
				}
			}
			// The weekly reminder under the fixed id 2222 is scheduled on every call that reaches
			// this branch, regardless of the timers above.
			Notifications.ScheduleNotification( System.DateTime.Now.AddDays(7), "Ready to hit the road again ?", 2222, "Week", string.Empty);
			notifIds.Add(2222);

		}
    }

    /// <summary>
    /// Plain field container. GameManager keeps one instance in the static previewSceneData field,
    /// so its values outlive scene loads.
    /// </summary>
    public class PreviewSceneData
    {
		[System.Serializable]
		public enum Challengers
		{
			None,
			Escaper,
			Chaser
		};

        public Challengers challengers;

        public ServerRaceData serverRaceData;
        public string SceneName = string.Empty;
		
        public Vector3 playerPosition = Vector3.zero;
        public Quaternion playerRotation = Quaternion.identity;
    }

	/// <summary>
	/// Serializable so that the slot arrays can be edited in the inspector, while the chosen
	/// indices live in ObscuredPrefs and persist across sessions.
	/// </summary>
	[System.Serializable]
	public class InterfaceSettings
	{
		public Vector3[] nitroPositions = new Vector3[] {
			new Vector3(80,110,0),
			new Vector3(80,310,0),
			new Vector3(80,610,0)
		};

		public Vector3[] joystickPositionsTablet = new Vector3[] {
			new Vector3(000,000,0),
			new Vector3(0,200,0),
			new Vector3(0,400,0)
		};
		public Vector3[] joystickPositionsPhone = new Vector3[] {
            new Vector3(000,000,0),
            new Vector3(0,200,0),
            new Vector3(0,400,0)
        };

		/// <summary>
		/// Every access goes to ObscuredPrefs with a default of slot 0, so compound updates such as
		/// += are a prefs read followed by a prefs write.
		/// </summary>
		public int nitroSelectedIndex {
			get {
				return ObscuredPrefs.GetInt("Nitro_Selected_Index", 0);
			}
			set {
                ObscuredPrefs.SetInt("Nitro_Selected_Index", value);
			}
		}
		public int joystickSelectedIndex {
			get {
				return ObscuredPrefs.GetInt("Joystick_Selected_Index", 0);
			}
			set {
                ObscuredPrefs.SetInt("Joystick_Selected_Index", value);
			}
		}

		/// <summary>
		/// Moves the first NitroButton and Joystick found in the scene to their saved slots,
		/// skipping any that are missing. It then raises CarUIControllPositionsChangedEvent even
		/// when neither was found.
		/// </summary>
		public void setPositions(){
			NitroButton nb = (NitroButton) GameObject.FindObjectOfType(typeof(NitroButton));
			if (nb) {
				nb.transform.localPosition = getNitroPosition();
			}

			Joystick j = (Joystick) GameObject.FindObjectOfType (typeof(Joystick));
			if (j) {
				j.transform.localPosition = getJoystickPosition ();
			}

			Events.instance.Raise(new CarUIControllPositionsChangedEvent());
		}

		/// <summary>
		/// Cycles forward with wrap-around, e.g. index 2 of 3 becomes 3 and then 3 % 3 = 0.
		/// </summary>
		public void nextNitroPosition(){
			nitroSelectedIndex += 1;
			nitroSelectedIndex %= nitroPositions.Length;
		}
		/// <summary>
		/// Wraps by the tablet array length, so the phone array needs at least as many slots,
		/// because getJoystickPosition may index it with this value.
		/// </summary>
		public void nextJoystickPosition(){
			joystickSelectedIndex += 1;
			joystickSelectedIndex %= joystickPositionsTablet.Length;
		}

		/// <summary>
		/// Steps back and wraps from -1 to the last slot, e.g. 0 with 3 slots becomes 2.
		/// </summary>
		public void backNitroPosition(){
			nitroSelectedIndex -= 1;
			if (nitroSelectedIndex < 0) {
				nitroSelectedIndex = nitroPositions.Length - 1;
			}
		}
		public void backJoystickPosition(){
			joystickSelectedIndex -= 1;
			if (joystickSelectedIndex < 0) {
				joystickSelectedIndex = joystickPositionsTablet.Length - 1;
			}
		}

		public Vector3 getNitroPosition(){
			return nitroPositions [nitroSelectedIndex];
		}

		/// <summary>
		/// A screen diagonal of 6 inches or more picks the tablet slots; smaller screens use the
		/// phone slot with the same index.
		/// </summary>
		public Vector3 getJoystickPosition(){
			return (Calculator.ScreenDiagonalInches >= 6f ) ? joystickPositionsTablet[joystickSelectedIndex] : joystickPositionsPhone[joystickSelectedIndex];
		}
	}
}
