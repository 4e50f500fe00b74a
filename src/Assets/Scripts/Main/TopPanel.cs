/*
 * Drives the top HUD. It mirrors player name, car details, stars and destruction points into NGUI
 * labels, and turns drift and donut events into an XP total and pooled floating popups. Start
 * fills the labels from the player, builds the popup pools through UILevel.load, then refreshes;
 * after that, Update refreshes the level display every frame. Other scripts reach the panel
 * through the static Singleton, which UILevel also reads for its enable flags and the XP total.
 */
using UnityEngine;
using System.Collections;

public class TopPanel : MonoBehaviour {

	[System.Serializable]
	public class TopPanelSettings{
		public UIElements ui = new UIElements();
		public Formatting formats = new Formatting();
	}
	[System.Serializable]
	public class UIElements{
		public UILabel username;
		public UILabel cashLabel;
		public UILabel goldLabel;
		public UILabel carNameLabel;
		public UILabel carTierLabel;
		public UILabel carPowerLabel;
		public UILabel levelLabel;
		public UILabel health;

		public UILabel starLabel;
		public UILabel starTitleLabel;
		public UISprite starFillSprite;
		public ProgressBar levelProgress;

		public UILevel level;

		public GameObject trackingTargetParent;
		public UISprite homeIcon;

		public UILabel titleLabel;
		public UILabel destructionLabel;
	}
	[System.Serializable]
	public class UILevel{
		public UILabel label;
		public UISprite progressBar;
		public UISprite bg;
		public Color bgColor = Color.black;

		public GameObject earnXPPrefab;
		public GameObject earnDPPrefab;

		ArrayList earnXPBuffer = new ArrayList();
		int _earnXPBufferIndex = 0;
		/// <summary>
		/// Wraps to 0 at the pool size: index 19 becomes 20 and then 0. With more than 20 popups in
		/// flight, the oldest one is reused.
		/// </summary>
		void nextEarnXPBuffer(){
			_earnXPBufferIndex++;
			if (_earnXPBufferIndex >= earnXPBuffer.Count) _earnXPBufferIndex = 0;
		}
		UIEarnXP currentEarnXPBuffer {
			get{ 
				// Null until load has filled the pool, or when no prefab was set.
				if (earnXPBuffer.Count == 0) return null;
				return (UIEarnXP)earnXPBuffer [_earnXPBufferIndex];
			}
		}
		ArrayList earnDPBuffer = new ArrayList();
		int _earnDPBufferIndex = 0;
		void nextEarnDPBuffer(){
			_earnDPBufferIndex++;
			if (_earnDPBufferIndex >= earnDPBuffer.Count) _earnDPBufferIndex = 0;
		}
		UIEarnXP currentEarnDPBuffer {
			get{ 
				if (earnDPBuffer.Count == 0) return null;
				return (UIEarnXP)earnDPBuffer [_earnDPBufferIndex];
			}
		}
		/// <summary>
		/// Each popup is parented beside the level label, doubled in scale and left inactive. A
		/// missing prefab leaves that pool empty, and addXP then skips its popup.
		/// </summary>
		public void load(){
			GameObject g;
			if (earnDPPrefab != null) {
				for (int i = 0; i < 20; i++) {
					g = (GameObject)Instantiate (earnDPPrefab, Vector3.zero, Quaternion.identity);
					g.transform.parent = label.transform.parent;
					g.transform.localPosition = label.transform.localPosition;
					g.transform.localRotation = label.transform.localRotation;
					g.transform.localScale = Vector3.one * 2;
					UIEarnXP ui = g.GetComponent<UIEarnXP> ();
					ui.uiLevel = this;
					ui.setActive = false;
					earnDPBuffer.Add (ui);
				}
			}
			if (earnXPPrefab != null) {
				for (int i = 0; i < 20; i++) {
					g = (GameObject)Instantiate (earnXPPrefab, Vector3.zero, Quaternion.identity);
					g.transform.parent = label.transform.parent;
					g.transform.localPosition = label.transform.localPosition;
					g.transform.localRotation = label.transform.localRotation;
					g.transform.localScale = Vector3.one * 2;
					UIEarnXP ui = g.GetComponent<UIEarnXP> ();
					ui.uiLevel = this;
					ui.setActive = false;
					earnXPBuffer.Add (ui);
				}
			}
		}

		public UILevelUP uiLevelUp;
		/// <summary>
		/// Values of zero or less are ignored. With addDestruction true, only a destruction popup
		/// is shown (when enableDP is set) and XP is untouched. With false, enableXP and xpFull
		/// gate adding the value to totalXp and showing an XP popup.
		/// </summary>
		public void addXP(int value,bool addDestruction = true){
			if (value <= 0)
				return;
			if (addDestruction && TopPanel.Singleton.enableDP) {
				if (currentEarnDPBuffer != null) {
					currentEarnDPBuffer.transform.parent = label.transform.parent;
					currentEarnDPBuffer.transform.localPosition = label.transform.localPosition;
					currentEarnDPBuffer.transform.localRotation = label.transform.localRotation;
					currentEarnDPBuffer.transform.localScale = Vector3.one * 2;
					currentEarnDPBuffer.XP = value;
					currentEarnDPBuffer.uiLevel = this;
					currentEarnDPBuffer.setActive = true;	
					nextEarnDPBuffer ();
				}
			}
			if (addDestruction)
				return;
			
			if (!TopPanel.Singleton.enableXP)
				return;

			if (TopPanel.Singleton.xpFull)
				return;
			TopPanel.Singleton.totalXp += value;

			// Unlike the destruction popup, this one keeps the parent it got in load.
			if (currentEarnXPBuffer != null) {
				
				currentEarnXPBuffer.transform.localPosition = label.transform.localPosition;
				currentEarnXPBuffer.transform.localRotation = label.transform.localRotation;
				currentEarnXPBuffer.transform.localScale = Vector3.one * 2;
				currentEarnXPBuffer.XP = value;
				currentEarnXPBuffer.uiLevel = this;
				currentEarnXPBuffer.setActive = true;	
				nextEarnXPBuffer ();
			}
		}
		/// <summary>
		/// The fill comes from Calculator.Map of the car's nitro capacity against 0 to getXPRatio()
		/// and 0 to 1. Because TopPanel.Update calls this, XpGained fires with the player's level
		/// every frame.
		/// </summary>
		public void refreshUI(){
			if (label != null)
				label.text = GameManager.Player.level.ToString ();
			if (progressBar != null && GameManager.Player.car != null && GameManager.Player.car.nitro != null)
				progressBar.fillAmount = Calculator.Map (GameManager.Player.car.nitro.capacity, 0, getXPRatio (), 0, 1);

			if (TopPanel.Singleton != null)
				if (TopPanel.Singleton.XpGained != null)
					TopPanel.Singleton.XpGained (GameManager.Player.level);
		}
		public void update(){
			if (bg != null) {
				// Blends bg a deltaTime-sized fraction of the way toward bgColor each frame, so
				// the colour eases instead of snapping.
				bg.color = Color.Lerp (bg.color, bgColor, Time.deltaTime * 1);
			}
		}
		public int getXPRatio(){
			return GameManager.Player.car.nitro.properties.maxCapacity;
		}
	}
	[System.Serializable]
	public class Formatting
	{
		public bool shortenCash = false;

		public int maxStars = 20;
	}

    public static TopPanel Singleton { get; private set; }
	
    public Player player;

	public TopPanelSettings settings = new TopPanelSettings();

	/// <summary>
	/// Raised by UILevel.refreshUI with the player's level.
	/// </summary>
	public event XpEvent XpGained ;

	public int totalXp = 0;
    public bool enableXP = true;
   
    [HideInInspector]
	public bool xpFull = false;
    public bool enableDP = true;

   public delegate void XpEvent(int value);

	public GameObject cashEarnPrefab;
	
	int cash;
	int gold;
	int stars;

	string _name;

	public int playerStartXp;
	public int playerStartLevel;

    int destructionPoints = 0;
    public int nitroPerSecond = 1;

    int destructionPointsDisplay = 0;

	string carName;
	string carTier;
	int carPerformance;

	float currentNitroRegen;

	/// <summary>
	/// Adds to the player's cash and spawns a floating popup with the amount, placed at the cash
	/// label when that label is set.
	/// </summary>
	public void addCash(int value){
		if (value <= 0)
			return;

		GameManager.Player.cash += value;	
		if (cashEarnPrefab != null) {
			GameObject g = (GameObject)Instantiate (cashEarnPrefab, Vector3.zero, Quaternion.identity);
			if (settings.ui.cashLabel != null) {
				Debug.LogError ("settings.ui.cashLabel = null");
				g.transform.parent = settings.ui.cashLabel.transform.parent;
				g.transform.localPosition = settings.ui.cashLabel.transform.localPosition;
				g.transform.localRotation = settings.ui.cashLabel.transform.localRotation;
			}

			g.transform.localScale = Vector3.one;
			UIEarnCash ui = g.GetComponent<UIEarnCash> ();
			ui.Cash = value;
		}
	}
    /// <summary>
    /// Resets player XP, xpFull and the level bar only when xpFull is set, and returns whether it
    /// did. resetNitroProgressBar does the same without the check.
    /// </summary>
    public bool AquireLevel()
    {
        if (!xpFull)
            return false;

        GameManager.Player.xp = 0;
        xpFull = false;
        settings.ui.level.progressBar.fillAmount = 0;
        return true;
    }

    public float nitroProgressBar
    {
        get
        {
            return settings.ui.level.progressBar.fillAmount;
        }
    }

    public void resetNitroProgressBar()
    {
        GameManager.Player.xp = 0;
        xpFull = false;
        settings.ui.level.progressBar.fillAmount = 0;
    }

	/// <summary>
	/// Only the first instance becomes Singleton, and the player's XP and level at this point are
	/// stored on that Singleton as the starting values.
	/// </summary>
	void Awake () {
        if (Singleton == null)
        {
            Singleton = this;
        }

		if (GameManager.Player != null) {
			Singleton.playerStartXp = GameManager.Player.xp;
			Singleton.playerStartLevel = GameManager.Player.level;
		}		
	}
	
	/// <summary>
	/// Needs player assigned, which Start does before calling this.
	/// </summary>
	public void loadFromPlayer(){		
		Name = PlayerLocalData.Name;
		if (player.car != null) {
			CarPerformance = player.car.getHP ();
			CarTier = player.car.tier.ToString ();
		}
	}

    public int DestructionPoints
    {
        get { return destructionPoints; }
        set
        {
            destructionPoints = value;
        }
    }
    public int DestructionPointsDisplay
    {
        get
        {
                return destructionPointsDisplay;
        }
        set
        {
            if (settings.ui.destructionLabel != null)
            {
                // The label shows ten times the value, and the bar gains only increases. E.g.
                // going from 5 to 8 adds 3, while going from 8 to 3 adds nothing.
                settings.ui.destructionLabel.text = (value * 10).ToString();
            }
            if (DestructionBar.Singleton != null)
            {
                DestructionBar.Singleton.Value += value <= destructionPointsDisplay ? 0 : value - destructionPointsDisplay;
            }
            destructionPointsDisplay = value;
            
        }
    }
	public string CarType{
		get{ return player.car.type.ToString();}
	}
	/// <summary>
	/// Divides by 1000 up to twice and rounds to one decimal: 1,234,567 gives "1.2 M", 1500 gives
	/// "1.5 K", and 999 stays "999".
	/// </summary>
	public static string ShortenCash (int value){
		float v = value;
		string tag = string.Empty;
		if (v >= 1000) {
			v /= 1000;
			tag = " K";
		}
		if (v >= 1000) {
			v /= 1000;
			tag = " M";
		}
		v = Mathf.Round (v * 10) / 10;
		return v + tag;
	}
	public string Name {
		get { return _name; }
		set {
			if (settings.ui.username)
				settings.ui.username.text = value;
            _name = value;
		}
	}

	public string CarName {
		get { return carName; }
		set {
			if (settings.ui.carNameLabel)
				settings.ui.carNameLabel.text = value;
			carName = value;
		}
	}
	public string CarTier {
		get { return carTier; }
		set { 
			// The label shows the tier text minus its first character, so value must be non-empty
			// or Substring throws.
			if (settings.ui.carTierLabel != null)
				settings.ui.carTierLabel.text = value.Substring(1);
			carTier = value;
		}
	}
	public int CarPerformance {
		get { return carPerformance; }
		set {
			if (settings.ui.carPowerLabel != null)
				settings.ui.carPowerLabel.text = value.ToString(); 
			carPerformance = value;
		}
	}

	void Update () {
		settings.ui.level.refreshUI ();

        if (settings.ui.level != null)
            settings.ui.level.update();
	}

	public int getXPRatio(){
		return GameManager.Player.car.nitro.properties.maxCapacity;
	}
	/// <summary>
	/// Order matters: the player must be set before loadFromPlayer, and popups need the pools that
	/// load builds.
	/// </summary>
	void Start () {
		if (player == null)
			player = GameManager.Player;
			
		loadFromPlayer ();
		
		settings.ui.level.load();
		refreshUI ();
	}
	public void refreshUI(){
        if (settings.ui.level != null)
            settings.ui.level.refreshUI();
		
		if (settings.ui.starTitleLabel)
			settings.ui.starTitleLabel.text = StarManager.Singleton.currentStarTitle.name.ToUpper();
		if (settings.ui.starLabel)
			settings.ui.starLabel.text = StarManager.Singleton.getTotalAchievedStars ().ToString();
	}
    #region Destruction
    void OnEnable()
    {
        // Paired with OnDisable, so a disabled panel receives no drift or donut events.
        Events.instance.AddListener<DriftEvent>(onDrift);
        Events.instance.AddListener<DonutEvent>(onDonut);
    }

    void OnDisable()
    {
        Events.instance.RemoveListener<DriftEvent>(onDrift);
        Events.instance.RemoveListener<DonutEvent>(onDonut);

    }
    void onDrift(DriftEvent e)
    {
        // Passing false routes the value to the XP path rather than the destruction popup.
        settings.ui.level.addXP(e.drift.xp, false);
        refreshUI();
    }
    void onDonut(DonutEvent e)
    {
        settings.ui.level.addXP(e.donut.xp, false);
        refreshUI();
    }
    #endregion
}
