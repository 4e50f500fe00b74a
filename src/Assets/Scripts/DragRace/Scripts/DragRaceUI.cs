/*
 * Shows the drag race HUD: the two racers' name cards, start and gear-shift feedback text, the rev
 * lights before launch, the race result, and the alpha of the HUD panels. Awake stores the
 * instance in Singleton, and the static methods go through it, so any of them called before Awake
 * either returns early or fails. DisplayStartLights sets the lights and records a light state.
 * DisplayShiftFeedback reads that stored state to pick its message. Each message goes to a
 * FeedbackMessages component, which hides it after the given duration.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DragRaceUI : MonoBehaviour
{
	/// <summary>
	/// Scene references for every panel, label and widget the static methods drive, grouped so they
	/// can be assigned in the Inspector.
	/// </summary>
	[Serializable]

	public class UI
	{
		public UIPanel throttleButtonPanel;
		public UIPanel trafficLightPanel;
		public UIPanel dashboardPanel;
		public UIPanel minimapPanel;
		public UIPanel timePanel;
		public UIPanel nitroPanel;
		public UIPanel gearPanel;
		public UIPanel firstPlayerPanel;
		public UIPanel secondPlayerPanel;
		public UIPanel centerPlayerPanel;
		public UIPanel pausePanel;

		/// <summary>
		/// Created here so the card references are never null, even before they are assigned.
		/// </summary>
		public PlayerInfoUI firstPlayerInfo = new PlayerInfoUI ();
		public PlayerInfoUI secondPlayerInfo = new PlayerInfoUI ();

		public FeedbackMessages shiftFeedbackMessage;
		public FeedbackMessages startFeedbackMessage;
		public FeedbackMessages raceResultFeedbackMessage;
		public GearLights gearLights;
		public GearShiftButton gearShiftHandle;

	}

	/// <summary>
	/// Label and sprite references for one racer's name card, filled in by refreshUI.
	/// </summary>
	[Serializable]
	public class PlayerInfoUI
	{
		public UILabel nameLabel;
		public UILabel gangNameLabel;
		public UISprite gangIconSprite;
		public UISprite leagueSprite;
		public UILabel leagueLabel;
		public UILabel carNameLabel;
		public UILabel carTierLabel;
	}

    /// <summary>
    /// Plain data shown on one racer's card; gangSymbol is an index into
    /// ClanServerHandler.GANG_ICON_LIST.
    /// </summary>
    [Serializable]
	public class PlayerInfo
	{
		public string name;
		public string gangName;
		public int gangSymbol;
		public string leagueSpriteName;
		public int league;
		public string carName;
		public string carTier;
	}

	/// <summary>
	/// Texts, colours and font sizes for the result and feedback messages.
	/// </summary>
	[Serializable]
	public class RaceFeedback
	{
		public string wonMessage;
		public string lostMessage;

		public Color wonColor;
		public Color lostColor;

		public ShiftFeedbackValues shiftFeedbackValues = new ShiftFeedbackValues ();
		public StartFeedbackValues startFeedbackValues = new StartFeedbackValues ();

		/// <summary>
		/// Passed to FeedbackMessages as a scale, used for both the start and shift messages.
		/// </summary>
		public float topMessageFontSize;
		public float raceResultFontSize;
	}

	/// <summary>
	/// Shift feedback settings; DisplayShiftFeedback uses only the colours and texts, and picks
	/// between them from the stored light state.
	/// </summary>
	[Serializable]
	public class ShiftFeedbackValues
	{
		[Serializable]
		public class ValuesForGear
		{
			public float perfectShift;
			public float perfectRange;
			public float goodRange;
		}
		public List <ValuesForGear> valuesPerGear = new List <ValuesForGear> ();
		public float lateTime = 0.5f;

		public Color earlyColor;
		public Color goodColor;
		public Color perfectColor;
		public Color lateColor;

		public string earlyShiftText = "EARLY SHIFT";
		public string goodShiftText = "GOOD SHIFT";
		public string perfectShiftText = "PERFECT SHIFT!";
		public string lateShiftText = "LATE SHIFT";
	}

	/// <summary>
	/// The start is judged against perfectStartValue as a tachometer fraction. With the defaults,
	/// 0.45 to 0.55 is perfect, 0.4 to 0.6 is good, and anything else is bad.
	/// </summary>
	[Serializable]
	public class StartFeedbackValues
	{
		public float perfectStartValue = 0.5f;
		public float perfectRangeValue = 0.05f;
		public float goodRangeValue = 0.1f;

		public Color badColor;
		public Color goodColor;
		public Color perfectColor;

		public string badStartText = "BAD START";
		public string goodStartText = "GOOD START";
		public string perfectStartText = "PERFECT START!";
	}
    
	public ClanServerHandler clanServerHandler;
	public UI ui= new UI ();
	public RaceFeedback raceFeedback = new RaceFeedback ();
	/// <summary>
	/// Seconds the start and shift messages stay on screen.
	/// </summary>
	public float feedbackLabelDisplayDuration;

    private Race race;

    private PlayerInfo firstPlayer = new PlayerInfo();
    private PlayerInfo secondPlayer = new PlayerInfo();

	public float horribleShiftValue = 0.5f;
	/// <summary>
	/// Set only by DisplayStartLights when it lights one to three blue lights; read by
	/// DisplayShiftFeedback.
	/// </summary>
	private GearLights.State gearLightsState;
	/// <summary>
	/// Adds up fixed-step time in OnDriveEvent while the needle sits at 97.5% or more; reset to
	/// zero on each shift.
	/// </summary>
	private float holdingGearTime;
	
	public static DragRaceUI Singleton{get;private set;}

    /// <summary>
    /// Copies both PlayerInfo records into their card labels. The league number is formatted with
    /// group separators, so 12345 shows as "12,345" in an English culture.
    /// </summary>
    public void refreshUI ()
    {
        ui.firstPlayerInfo.nameLabel.text = firstPlayer.name;
        ui.firstPlayerInfo.gangNameLabel.text = firstPlayer.gangName;
        ui.firstPlayerInfo.leagueLabel.text = string.Format ("{0:n0}", firstPlayer.league);
        ui.firstPlayerInfo.carNameLabel.text = firstPlayer.carName;
        ui.firstPlayerInfo.carTierLabel.text = firstPlayer.carTier;
        // A racer with no gang name gets the icon object hidden rather than a sprite lookup. A
        // gang name also requires gangSymbol to be a valid index into GANG_ICON_LIST.
        if (firstPlayer.gangName != null && firstPlayer.gangName != string.Empty)
        {
            ui.firstPlayerInfo.gangIconSprite.spriteName = ClanServerHandler.GANG_ICON_LIST[firstPlayer.gangSymbol];
        }
        else
        {
            NGUITools.SetActive(ui.firstPlayerInfo.gangIconSprite.gameObject, false);
        }

        ui.secondPlayerInfo.nameLabel.text = secondPlayer.name;
        ui.secondPlayerInfo.gangNameLabel.text = secondPlayer.gangName;
        ui.secondPlayerInfo.leagueLabel.text = string.Format ("{0:n0}", secondPlayer.league);
        ui.secondPlayerInfo.carNameLabel.text = secondPlayer.carName;
        ui.secondPlayerInfo.carTierLabel.text = secondPlayer.carTier;


        if (secondPlayer.gangName != null && secondPlayer.gangName != string.Empty)
        {
            ui.secondPlayerInfo.gangIconSprite.spriteName = ClanServerHandler.GANG_ICON_LIST[secondPlayer.gangSymbol];
        }
        else
        {
            NGUITools.SetActive(ui.secondPlayerInfo.gangIconSprite.gameObject, false);
        }
        
    }

    private void GetPlayersInfo ()
    {

    }

	public static void DisplayPlayersInfo (bool _value, Race _race)
	{

	}

	public static void DisplayShiftLights ()
	{
		
	}

	/// <summary>
	/// Picks the shift message from gearLightsState: Off or one light is early, two or three lights
	/// are good, GearNow is perfect, GearLate is late. Any other state shows nothing.
	/// </summary>
	public static void DisplayShiftFeedback ()
	{
		if (Singleton == null) 
		{
			return;
    	}

		Singleton.holdingGearTime = 0;
		float _size = Singleton.raceFeedback.topMessageFontSize;
		float _duration = Singleton.feedbackLabelDisplayDuration;
		print ("========================\n" + Tachometer.positionInPercent);

		if(Singleton.gearLightsState == GearLights.State.Off || Singleton.gearLightsState == GearLights.State.GearSoon1)
		{
			// Early
			string _message = Singleton.raceFeedback.shiftFeedbackValues.earlyShiftText;
			Color _color = Singleton.raceFeedback.shiftFeedbackValues.earlyColor;
			Singleton.ui.shiftFeedbackMessage.DisplayMessage (_message, _size, _duration, _color);
		}
		else if(Singleton.gearLightsState == GearLights.State.GearSoon2 || 
			    Singleton.gearLightsState == GearLights.State.GearSoon3)
		{
			// Good

			string _message = Singleton.raceFeedback.shiftFeedbackValues.goodShiftText;
			Color _color = Singleton.raceFeedback.shiftFeedbackValues.goodColor;
			Singleton.ui.shiftFeedbackMessage.DisplayMessage (_message, _size, _duration, _color);
		}
		else if(Singleton.gearLightsState == GearLights.State.GearNow)
		{
			// Perfect
			string _message = Singleton.raceFeedback.shiftFeedbackValues.perfectShiftText;
			Color _color = Singleton.raceFeedback.shiftFeedbackValues.perfectColor;
			Singleton.ui.shiftFeedbackMessage.DisplayMessage (_message, _size, _duration, _color);
		}
		else if(Singleton.gearLightsState == GearLights.State.GearLate)
		{
			// Late
			string _message = Singleton.raceFeedback.shiftFeedbackValues.lateShiftText;
			Color _color = Singleton.raceFeedback.shiftFeedbackValues.lateColor;
			Singleton.ui.shiftFeedbackMessage.DisplayMessage (_message, _size, _duration, _color);
		}
	}

	public static void DisplayStartFeedback ()
	{
		if (Singleton == null) 
		{
			return;
		}

		float _value;

		// A reading of exactly 0 is treated as 0.9, which with the default values falls outside
		// the good range and shows a bad start.
		if(Tachometer.positionInPercent == 0)
		{
			_value = 0.9f;
		}
		else
		{
			_value = Tachometer.positionInPercent;
		}

		print ("Start " + _value);

		float _duration = Singleton.feedbackLabelDisplayDuration;
		float _size = Singleton.raceFeedback.topMessageFontSize;

		// The perfect band is tested first because it lies inside the wider good band; both are
		// centred on perfectStartValue.
		if(_value >= Singleton.raceFeedback.startFeedbackValues.perfectStartValue - Singleton.raceFeedback.startFeedbackValues.perfectRangeValue &&
		   _value <= Singleton.raceFeedback.startFeedbackValues.perfectStartValue + Singleton.raceFeedback.startFeedbackValues.perfectRangeValue)
		{
			string _message = Singleton.raceFeedback.startFeedbackValues.perfectStartText;
			Color _color = Singleton.raceFeedback.startFeedbackValues.perfectColor;
			Singleton.ui.startFeedbackMessage.DisplayMessage (_message, _size, _duration, _color);
		}
		else if(_value >= Singleton.raceFeedback.startFeedbackValues.perfectStartValue - Singleton.raceFeedback.startFeedbackValues.goodRangeValue &&
			    _value <= Singleton.raceFeedback.startFeedbackValues.perfectStartValue + Singleton.raceFeedback.startFeedbackValues.goodRangeValue)
		{
			string _message = Singleton.raceFeedback.startFeedbackValues.goodStartText;
			Color _color = Singleton.raceFeedback.startFeedbackValues.goodColor;
			Singleton.ui.startFeedbackMessage.DisplayMessage (_message, _size, _duration, _color);
		}
		else
		{
			string _message = Singleton.raceFeedback.startFeedbackValues.badStartText;
			Color _color = Singleton.raceFeedback.startFeedbackValues.badColor;
			Singleton.ui.startFeedbackMessage.DisplayMessage (_message, _size, _duration, _color);
		}
	}

	/// <summary>
	/// Hides the gear shift handle, lets the tachometer angle fall freely, and shows rev lights for
	/// the current needle position. The lights below the good band are split into thirds. With the
	/// defaults, blueLightsRange = 0.5 - 0.1 = 0.4, so 0.2 lands in the second third (0.133 to
	/// 0.267) and gets two lights.
	/// </summary>
	public static void DisplayStartLights ()
	{
		if (Singleton == null) 
		{
			return;
    	}

		Singleton.ui.gearShiftHandle.setActive (false);
		Tachometer.LimitAngleDecrease = false;
		float _value;

		if(Tachometer.positionInPercent == 0)
		{
			_value = 0.9f;
		}
		else
		{
			_value = Tachometer.positionInPercent;
		}

		float _perfectVal = Singleton.raceFeedback.startFeedbackValues.perfectStartValue;
		float _perfectRange = Singleton.raceFeedback.startFeedbackValues.perfectRangeValue;
		float _goodRange = Singleton.raceFeedback.startFeedbackValues.goodRangeValue;

		float _blueLightsRange = _perfectVal - _goodRange ;
		float _singleLightRange =   _blueLightsRange/ 3f;
		float _doubleLightRange = _singleLightRange* 2;


		// Clears the lights first so only the branch chosen below decides what is shown.
		Singleton.ui.gearLights.SetState(GearLights.State.Off);

		// The test is inclusive, so a value of exactly 0.4 with the defaults takes three blue
		// lights rather than RevGood.
		if(_value <= _blueLightsRange) // Blue lights
		{
			if(_value < _singleLightRange)
			{
				Singleton.ui.gearLights.SetState(GearLights.State.RevSoon1);
				Singleton.gearLightsState = GearLights.State.RevSoon1;
			}
			else if(_value < _doubleLightRange)
			{
				Singleton.ui.gearLights.SetState(GearLights.State.RevSoon2);
				Singleton.gearLightsState = GearLights.State.RevSoon2;
			}
			else
			{
				Singleton.ui.gearLights.SetState(GearLights.State.RevSoon3);
				Singleton.gearLightsState = GearLights.State.RevSoon3;
			}
		}
		else if (_value >=_perfectVal-_perfectRange && _value<= _perfectVal+_perfectRange)
		{
			Singleton.ui.gearLights.SetState(GearLights.State.RevNow); 
		}
		else if(_value >= _blueLightsRange && _value <=_blueLightsRange + 2 * _goodRange)
		{
			Singleton.ui.gearLights.SetState(GearLights.State.RevGood);
		}
		else // Late
		{
			Singleton.ui.gearLights.SetState(GearLights.State.RevLate);
		}
	}

	/// <summary>
	/// Does nothing until race is set. When _value is true, it shows the win or lose text for 4
	/// seconds. When false, it replaces the message with an empty one lasting 0 seconds, which
	/// FeedbackMessages removes on its next Update.
	/// </summary>
	public static void DisplayResult (bool _value, bool won)
	{
		if (Singleton == null)
        {
			return;
        }

		if (Singleton.race == null)
        {
			return;
        }

        float _size = Singleton.raceFeedback.raceResultFontSize;

        if (_value)
        {
			string _message = Singleton.raceFeedback.wonMessage;
			Color _color = Singleton.raceFeedback.wonColor;

			if (!won)
            {
				_message = Singleton.raceFeedback.lostMessage;
				_color = Singleton.raceFeedback.lostColor;
			}

			Singleton.ui.raceResultFeedbackMessage.DisplayMessage (_message, _size, 4, _color);
		}
        else
        {
			Singleton.ui.raceResultFeedbackMessage.DisplayMessage (string.Empty, _size, 0, Color.white);
		}

	}

	/// <summary>
	/// Deactivates only the race result message object; the start and shift messages are left as
	/// they are.
	/// </summary>
	public static void hideFeedbackMessages ()
	{
		NGUITools.SetActive (Singleton.ui.raceResultFeedbackMessage.gameObject, false);
	}

	/// <summary>
	/// Shows or hides the HUD panels through alpha alone, so they stay active. The throttle button
	/// panel is set to 1 in both branches.
	/// </summary>
	public static void ToggleGUIAlpha (bool _value)
	{
		if (_value)
		{
			Singleton.ui.dashboardPanel.alpha = 1;
			Singleton.ui.minimapPanel.alpha = 1;
			Singleton.ui.timePanel.alpha = 1;
			Singleton.ui.nitroPanel.alpha = 1;
			Singleton.ui.trafficLightPanel.alpha = 1;
			Singleton.ui.pausePanel.alpha = 1;
			Singleton.ui.throttleButtonPanel.alpha = 1;
			Singleton.ui.gearPanel.alpha = 1;
		}
		else
		{
			Singleton.ui.dashboardPanel.alpha = 0;
			Singleton.ui.minimapPanel.alpha = 0;
			Singleton.ui.timePanel.alpha = 0;
			Singleton.ui.nitroPanel.alpha = 0;
			Singleton.ui.trafficLightPanel.alpha = 0;
			Singleton.ui.gearPanel.alpha = 0;
			Singleton.ui.pausePanel.alpha = 0;
			Singleton.ui.throttleButtonPanel.alpha = 1;
		}
	}

	#region Monobehaviour Methods
	/// <summary>
	/// Hides both name cards. If no ClanServerHandler was assigned, it finds one in the scene
	/// before asking it to load the clan.
	/// </summary>
	void Start()
	{
		
		ui.firstPlayerPanel.alpha = 0;
		ui.secondPlayerPanel.alpha = 0;

		if (clanServerHandler == null) 
		{
			clanServerHandler = (ClanServerHandler) GameObject.FindObjectOfType(typeof(ClanServerHandler));
		}

		clanServerHandler.loadClan();
	}

	void OnDriveEvent()
	{
		if (Tachometer.positionInPercent >= .975f) 
		{
			Singleton.holdingGearTime += Time.fixedDeltaTime;
		}
	}

	/// <summary>
	/// Runs before Start on this object and makes the static methods usable.
	/// </summary>
	void Awake()
	{
		Singleton = this;
	}
	#endregion
}
