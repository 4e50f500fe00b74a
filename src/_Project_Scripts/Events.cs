/*
 * Defines the game's event payload classes, each derived from GameEvent, so that one object can
 * carry everything a sender wants to report or request. Most are plain data holders: constructors
 * copy their arguments into public fields, and field initializers supply defaults for anything not
 * passed. Classes marked System.Serializable can have their public fields edited in the Unity
 * Inspector, which is why several have no constructor and rely only on initializers. A few
 * constructors do more than copy. MissionResultUIAnimationFinishedEvent can start ads,
 * StartRaceEvent writes a log line, and one ComponentCategorySelectedEvent overload reads the
 * current player's car.
 */
using UnityEngine;
using System.Collections.Generic;


/// <summary>
/// Carries a time value that must be supplied when the event is built, because the only constructor
/// takes it as an argument.
/// </summary>
public class TimerCriticalEvent : GameEvent
{
    public float time = 0;
    
    public TimerCriticalEvent(float time)
    {
        this.time = time;
    }
}

/// <summary>
/// Has no constructor, so a new instance starts with time 0, countdown on and a threshold of 20
/// until a sender or the Inspector changes these fields.
/// </summary>
[System.Serializable]
public class TimerStartEvent : GameEvent
{
    public float time = 0;
    public bool countDown = true;
    public float criticalThreshold = 20;
}

[System.Serializable]
public class TimerStopEvent : GameEvent
{
    /// <summary>
    /// Defaults to true, so stopping the timer also asks for it to be hidden unless the sender
    /// clears this flag.
    /// </summary>
    public bool hide = true;
}

/// <summary>
/// The field initializer is always overwritten, because the only constructor requires the show
/// flag.
/// </summary>
public class ShowHideHealthBarEvent : GameEvent 
{
	public bool show = true;
	public ShowHideHealthBarEvent(bool show)
	{
		this.show = show;
	}
}

[System.Serializable]
public class PlayerControleEvent : GameEvent
{
    /// <summary>
    /// Has no initializer, so it is false on a new instance; together with autoControl, a freshly
    /// created event carries both flags off.
    /// </summary>
    public bool enable;
    public bool autoControl = false;
}

[System.Serializable]
public class EventPlayerJumpEvent : GameEvent
{
    public int to = -1;

    /// <summary>
    /// Minus one is the default both here and in the field, so new EventPlayerJumpEvent() and new
    /// EventPlayerJumpEvent(-1) carry the same value.
    /// </summary>
    public EventPlayerJumpEvent(int to = -1)
    {
        this.to = to;
    }
}


[System.Serializable]
public class SpawnChasersEvent : GameEvent
{
    /// <summary>
    /// Starts as an empty string and a count of 1, so an unconfigured event carries one car with no
    /// type name.
    /// </summary>
    public string carType = string.Empty;
    public int count = 1;
}

[System.Serializable]
public class StopChasersEvent : GameEvent
{
    public bool withExplosion = false;
}

[System.Serializable]
public class AIEscaperManuallyPlaceableEvent : GameEvent
{
    public bool attackOnStart = false;
    public bool enable = true;
    /// <summary>
    /// Initialized to an empty list, so code iterating a new instance sees zero entries rather than
    /// a null reference.
    /// </summary>
    public List<AIEscaperManuallyPlaceable> list = new List<AIEscaperManuallyPlaceable>();
}

[System.Serializable]
public class TargetPointEvent : GameEvent
{
	public TargetPoint target;
    public bool enable = false;
    public bool hideByOnTrigger = false;
    /// <summary>
    /// Holds a reference to a scene object; it stays null unless it is assigned in the Inspector or
    /// by the sender.
    /// </summary>
    public GameObject HideIfThisCarIsDestroyd = null;
}

[System.Serializable]
public class TargetPointGroupEvent : GameEvent
{
    public TargetPointGroup targetPointGroup;
    /// <summary>
    /// Nests TargetPointEvent entries, so one group event can carry the target, enable flag and
    /// hide options for each point in the group.
    /// </summary>
    public List<TargetPointEvent> list = new List<TargetPointEvent>();
}

[System.Serializable]
public class DealDamageEvent : GameEvent
{
    public enum Type { Chaser, Escaper, Player, Target }
    /// <summary>
    /// The target category defaults to Player, and the damage value defaults to 10 with
    /// damageInPercents set.
    /// </summary>
    public Type type = Type.Player;
    public float damage = 10;
    public bool damageInPercents = true;
    /// <summary>
    /// The explicit targets list starts empty; it is carried alongside type, and this class does
    /// not decide which of the two a receiver uses.
    /// </summary>
    public List<HealthController> targets = new List<HealthController>();
}

[System.Serializable]
public class TargetPointReachedEvent : GameEvent 
{
	public TargetPoint target;
}

[System.Serializable]
public class OnTriggerEnterEvent : GameEvent
{
    public GameObject sender;
    public Collider other;

    /// <summary>
    /// The collider comes first and the sender second, the reverse of the field order above, so
    /// callers must pass the arguments in this order.
    /// </summary>
    public OnTriggerEnterEvent(Collider other, GameObject sender)
    {
        this.other = other;
        this.sender = sender;
    }
}

[System.Serializable]
public class MissionResultUIEvent : GameEvent
{
    public MissionResultUI.Result result;
}

[System.Serializable]
public class MissionResultUIShownEvent : GameEvent
{
    public bool success = true;

    /// <summary>
    /// The parameter defaults to true, so new MissionResultUIShownEvent() reports success unless
    /// false is passed.
    /// </summary>
    public MissionResultUIShownEvent(bool _success = true)
    {
        success = _success;
    }
}

[System.Serializable]
public class MissionResultUIAnimationFinishedEvent : GameEvent
{
    public MissionResultUIAnimationFinishedEvent()
    {
        // Constructing this event has side effects. When AdsManager reports that ads may show this
        // session, it logs a message and calls the ad mediation manager; otherwise the constructor
        // does nothing.
        if (AdsManager.GetisAdShowLaunchSession())
        {
            Debug.Log("Race end ad");

            // Preload the ad if available
            ZalreLia.AdMediation.RGAdMediationManager.PreloadInterstitialAd(("Race_End"));

            // Play the video if available
            ZalreLia.AdMediation.RGAdMediationManager.ShowVideoAd(("Race_End"));
        }
    }
}

[System.Serializable]
public class MissionPreviewUIEvent : GameEvent
{
    public MissionPreviewUI missionPreviewUI;
    public MissionPreviewUI.MissionInfo missionInfo;
    public bool usePause = true;
    public bool hasStars = true;
    /// <summary>
    /// The payout is an int kept separately from missionInfo.prize, which is a string, so the two
    /// values are not linked by this class.
    /// </summary>
    public int payout = 1000;

    /// <summary>
    /// Each event builds its own MissionInfo filled with placeholder text, so a new event never
    /// carries a null missionInfo.
    /// </summary>
    public MissionPreviewUIEvent()
    {
        missionInfo = new MissionPreviewUI.MissionInfo();
        missionInfo.sceneName = string.Empty;
        missionInfo.spriteName = string.Empty;
        missionInfo.name = "Mission name";
        missionInfo.description = "Your mission description here ";
        // The time and prize are stored as text, exactly as written here; nothing in this class
        // parses or checks them.
        missionInfo.timeToBeat = "00:25:00";
        missionInfo.prize = "6500";
    }
}

[System.Serializable]
public class MissionTextEvent : GameEvent
{
    public bool animate = false;
    public string text = "Your mission description here";
    /// <summary>
    /// The duration defaults to 3; animate is off and the text is a placeholder until the event is
    /// configured.
    /// </summary>
    public float duration = 3;
}

[System.Serializable]
public class WinEvent : GameEvent
{
    public string levelName;
    public string levelOption;

    /// <summary>
    /// Both strings are stored as passed, with no check for null or empty values.
    /// </summary>
    public WinEvent(string _levelName, string _levelOption)
    {
        levelName = _levelName;
        levelOption = _levelOption;
    }
}

[System.Serializable]
public class LoseEvent : GameEvent
{
    public string levelName;
    public string levelOption;
    public int position = -1;

    /// <summary>
    /// The position is optional and stays -1 when a caller supplies only the level name and option.
    /// </summary>
    public LoseEvent(string _levelName, string _levelOption, int _position = -1)
    {
        levelName = _levelName;
        levelOption = _levelOption;
        position = _position;
    }
}

[System.Serializable]
public class DonutEvent : GameEvent
{
    /// <summary>
    /// Wraps a single value of the nested Donut type declared inside
    /// PlayerActionManager.DonutDriftAction; DriftEvent below does the same for Drift.
    /// </summary>
    public PlayerActionManager.DonutDriftAction.Donut donut;

    public DonutEvent(PlayerActionManager.DonutDriftAction.Donut _donut)
    {
        donut = _donut;
    }
}

[System.Serializable]
public class DriftEvent : GameEvent
{
    public PlayerActionManager.DonutDriftAction.Drift drift;

    public DriftEvent(PlayerActionManager.DonutDriftAction.Drift _drift)
    {
        drift = _drift;
    }
}

[System.Serializable]
public class AIBossFinishEvent : GameEvent
{
    /// <summary>
    /// Holds the AIBoss instance passed to the constructor, so receivers can tell which boss
    /// produced the event.
    /// </summary>
    public AIBoss sender;

    public AIBossFinishEvent(AIBoss _sender)
    {
        sender = _sender;
    }
}

[System.Serializable]
public class BossResultUIShownEvent : GameEvent
{
    public BossResultUIShownEvent() { }
}

[System.Serializable]
public class ComponentUpgradeEvent : GameEvent
{
    public string carName;
    public string componentCategory;
    public int componentIndex;
    public CarComponent component;

    /// <summary>
    /// The car and category are identified by name strings, while the component is passed both as
    /// an index and as a CarComponent reference.
    /// </summary>
    public ComponentUpgradeEvent(string _carName, string _componentCategory, int _componentIndex, CarComponent _component)
    {
        carName = _carName;
        componentCategory = _componentCategory;
        componentIndex = _componentIndex;
        component = _component;
    }
}

[System.Serializable]
public class BuyCarEvent : GameEvent
{
    public Car sender;

    public BuyCarEvent(Car _sender)
    {
        sender = _sender;
    }
}

[System.Serializable]
public class CarOfferEvent : GameEvent
{
    public string carName;
    public int offerInPercent;
    public int seconds;

    /// <summary>
    /// The discount and duration are whole numbers: offerInPercent is an int percentage, and
    /// seconds is an int count.
    /// </summary>
    public CarOfferEvent(string carName, int offerInPercent, int seconds)
    {
        this.carName = carName;
        this.offerInPercent = offerInPercent;
        this.seconds = seconds;
    }
}

[System.Serializable]
public class CarSelectedEvent : GameEvent
{
    public Car car;

    public CarSelectedEvent(Car _car)
    {
        car = _car;
    }
}
//  UIDialog events
//  Confirm - sent when the user confirms the action. For instance, user click yes, OK, sure or similar
//  Cancel - sent when the user cancel the dialog. For instance, user click no, cancel or similar
//  ButtonClick - sent when any of the configured button is clicked

[System.Serializable]
public class UIDialogActionEvent : GameEvent
{
    public enum Action { Confirm, Cancel }
    public Action action;
    public Dialog sender;

    /// <summary>
    /// The sender comes first and the action second, which differs from the field order above.
    /// </summary>
    public UIDialogActionEvent(Dialog _sender, Action _action)
    {
        action = _action;
        sender = _sender;
    }
}

[System.Serializable]
public class UIDialogButtonClickEvent : GameEvent
{
    public DialogButton dialogButton;
    public Dialog sender;

    /// <summary>
    /// As with the action event, the dialog comes first, followed by the button that was clicked.
    /// </summary>
    public UIDialogButtonClickEvent(Dialog _sender, DialogButton _dialogButton)
    {
        dialogButton = _dialogButton;
        sender = _sender;
    }
}

[System.Serializable]
public class UIShowDialogEvent : GameEvent
{
    /// <summary>
    /// Starts as an empty string, as senderID and contentID do, while title, text and the other
    /// strings start as null when the parameterless constructor is used.
    /// </summary>
    public string ID = string.Empty;
    public string title;
    public string text;
    public string characterSprite;
    public string characterName;
    public string buttonGoText;
    public string buttonCancelText;
    /// <summary>
    /// These field defaults are false, but both parameterized constructors default buttonGoEnabled
    /// to true. So new UIShowDialogEvent() and a parameterized call differ unless the flag is
    /// passed explicitly.
    /// </summary>
    public bool buttonGoEnabled = false;
    public bool buttonCancelEnabled = false;
    public string senderID = string.Empty;
    public string contentID = string.Empty;
    public string goToPage = "main_menu";
    public float hideDelay = 0;
    public bool autoHide = true;
    public string goToScene = string.Empty;
    public Action goAction;
    /// <summary>
    /// Written as System.Action because the file does not import the System namespace. The
    /// unqualified Action on the line above therefore names a different type, not a delegate.
    /// </summary>
    public System.Action action;
    public Dictionary<string, object> data;

    /// <summary>
    /// Leaves every field at its initializer. GetClone relies on this constructor before copying
    /// the fields one by one.
    /// </summary>
    public UIShowDialogEvent()
    {
        
    }

    /// <summary>
    /// Does not set senderID, contentID, goToScene, goAction, action or data. Overloads are chosen
    /// by argument types: five strings pick this constructor, while a sixth string cannot convert
    /// to bool, so it selects the next one.
    /// </summary>
    public UIShowDialogEvent(string ID, string title, string text, string characterSprite, string characterName, bool buttonGoEnabled = true, string buttonGoText = "Go!", bool buttonCancelEnabled = false, string buttonCancelText = "Cancel", string goToPage = "main_menu", float hideDelay = 0, bool autoHide = true)
    {
        this.ID = ID;
        this.title = title;
        this.text = text;
        this.characterSprite = characterSprite;
        this.characterName = characterName;
        this.buttonGoText = buttonGoText;
        this.buttonCancelText = buttonCancelText;
        this.buttonGoEnabled = buttonGoEnabled;
        this.buttonCancelEnabled = buttonCancelEnabled;
        this.goToPage = goToPage;
        this.hideDelay = hideDelay;
        this.autoHide = autoHide;
    }

    /// <summary>
    /// Identical to the previous constructor except for senderID in second position. For example,
    /// new UIShowDialogEvent("id", "from", "t", "x", "s", "n") sets senderID to "from" and title to
    /// "t".
    /// </summary>
    public UIShowDialogEvent(string ID, string senderID, string title, string text, string characterSprite, string characterName, bool buttonGoEnabled = true, string buttonGoText = "Go!", bool buttonCancelEnabled = false, string buttonCancelText = "Cancel", string goToPage = "main_menu", float hideDelay = 0, bool autoHide = true)
    {
        this.ID = ID;
        this.senderID = senderID;
        this.title = title;
        this.text = text;
        this.characterSprite = characterSprite;
        this.characterName = characterName;
        this.buttonGoText = buttonGoText;
        this.buttonCancelText = buttonCancelText;
        this.buttonGoEnabled = buttonGoEnabled;
        this.buttonCancelEnabled = buttonCancelEnabled;
        this.goToPage = goToPage;
        this.hideDelay = hideDelay;
        this.autoHide = autoHide;
    }

    /// <summary>
    /// Produces a shallow copy. Strings and flags are copied by value or are immutable, but
    /// goAction, action and data end up referencing the same objects as the original.
    /// </summary>
    public UIShowDialogEvent GetClone()
    {
        UIShowDialogEvent evt = new UIShowDialogEvent();

        evt.ID = ID;
        evt.senderID = senderID;
        evt.title = title;
        evt.text = text;
        evt.characterSprite = characterSprite;
        evt.characterName = characterName;
        evt.buttonGoText = buttonGoText;
        evt.buttonCancelText = buttonCancelText;
        evt.buttonGoEnabled = buttonGoEnabled;
        evt.buttonCancelEnabled = buttonCancelEnabled;
        evt.goToPage = goToPage;
        evt.hideDelay = hideDelay;
        evt.autoHide = autoHide;
        evt.contentID = contentID;
        evt.goToScene = goToScene;
        evt.goAction = goAction;
        evt.action = action;
        // Both events now share one dictionary, so adding or removing keys through either event is
        // visible through the other.
        evt.data = data;

        return evt;
    }
}

[System.Serializable]
public class UIHideDialogEvent : GameEvent
{
    public string ID = string.Empty;

    /// <summary>
    /// The ID is optional; when it is omitted, the event carries an empty string.
    /// </summary>
    public UIHideDialogEvent(string ID = "")
    {
        this.ID = ID;
    }
}

[System.Serializable]
public class UIShowCharacterEvent : GameEvent
{
    public string characterName = string.Empty;
    public string characterSprite = string.Empty;
    public bool revertRotation = false;

    /// <summary>
    /// Both strings are required, and revertRotation is optional with a default of false.
    /// </summary>
    public UIShowCharacterEvent(string characterName, string characterSprite, bool revertRotation = false)
    {
        this.characterName = characterName;
        this.characterSprite = characterSprite;
        this.revertRotation = revertRotation;
    }

}

[System.Serializable]
public class UIHideCharacterEvent : GameEvent 
{
	
}

/// <summary>
/// Carries a subset of UIShowDialogEvent's fields, without senderID, contentID, goToScene, action
/// or data, and with the same false-versus-true default mismatch for the button flags.
/// </summary>
[System.Serializable]
public class UIUpdateDialogDataEvent : GameEvent
{
    public string ID = string.Empty;
    public string title;
    public string text;
    public string characterSprite;
    public string characterName;
    public string buttonGoText;
    public string buttonCancelText;
    public bool buttonGoEnabled = false;
    public bool buttonCancelEnabled = false;
    public string goToPage = "main_menu";
    public float hideDelay = 0;
    public bool autoHide = true;
    public Action goAction;

    public UIUpdateDialogDataEvent()
    {

    }

    public UIUpdateDialogDataEvent(string ID, string title, string text, string characterSprite, string characterName, bool buttonGoEnabled = true, string buttonGoText = "Go!", bool buttonCancelEnabled = false, string buttonCancelText = "Cancel", string goToPage = "main_menu", float hideDelay = 0, bool autoHide = true)
    {
        this.ID = ID;
        this.title = title;
        this.text = text;
        this.characterSprite = characterSprite;
        this.characterName = characterName;
        this.buttonGoText = buttonGoText;
        this.buttonCancelText = buttonCancelText;
        this.buttonGoEnabled = buttonGoEnabled;
        this.buttonCancelEnabled = buttonCancelEnabled;
        this.goToPage = goToPage;
        this.hideDelay = hideDelay;
        this.autoHide = autoHide;
    }
}

[System.Serializable]
public class UICountDownEvent : GameEvent
{
    public enum Action { Show, Hide }
    public Action action;

    /// <summary>
    /// The action is required, so every instance states whether to show or hide.
    /// </summary>
    public UICountDownEvent(Action _action)
    {
        action = _action;
    }
}

[System.Serializable]
public class UICountDownEndEvent : GameEvent
{

}

[System.Serializable]
public class UIFaderFadeOutCompletedEvent : GameEvent
{
    
}

[System.Serializable]
public class StartRaceEvent : GameEvent
{
    public StartRaceEvent()
    {
        // Creates four objects and does not keep them. Any work done by their constructors runs
        // each time this event is created, and then a start message is logged.
        CarDealerManager CAR = new CarDealerManager();
        MissionPreviewUI.MissionInfo INFO = new MissionPreviewUI.MissionInfo();
        LevelData LVL = new LevelData();
        EventTrackingManager ETM = new EventTrackingManager();
        // The color tag is Unity rich-text markup, so the console shows "Unity Event" in green.
        Debug.Log("<color=green>Unity Event</color> Mission_Start");
    }
}

[System.Serializable]
public class OnRaceEndEvent : GameEvent
{
    public enum State { OnWin, OnLose, OnEnd }
    public State state = State.OnEnd;

    /// <summary>
    /// Defaults to OnEnd, so new OnRaceEndEvent() reports neither a win nor a loss.
    /// </summary>
    public OnRaceEndEvent(State _state = State.OnEnd)
    {
        state = _state;
    }


}

[System.Serializable]
public class UIShowReceResultEvent : GameEvent {}

[System.Serializable]
public class SetLapCountEvent : GameEvent
{
    /// <summary>
    /// Defaults to one lap until it is set in the Inspector or by the sender.
    /// </summary>
    public int lapCount = 1;
}

[System.Serializable]
public class NitroStartEvent : GameEvent
{
    public Nitro sender;

    /// <summary>
    /// Stores the Nitro component that raised the event; NitroStopEvent and NitroFullEvent below
    /// follow the same pattern.
    /// </summary>
    public NitroStartEvent(Nitro _sender)
    {
        sender = _sender;
    }
}

[System.Serializable]
public class NitroStopEvent : GameEvent
{
    public Nitro sender;

    public NitroStopEvent(Nitro _sender)
    {
        sender = _sender;
    }
}

[System.Serializable]
public class NitroFullEvent : GameEvent
{
    public Nitro sender;

    public NitroFullEvent(Nitro _sender)
    {
        sender = _sender;
    }
}

[System.Serializable]
public class PlayerAddNitroEvent : GameEvent
{
    public float value = 0;

    /// <summary>
    /// The amount is passed as a float; this class applies no sign or range check.
    /// </summary>
    public PlayerAddNitroEvent(float _value)
    {
        value = _value;
    }
}

[System.Serializable]
public class StopAIBossesEvent : GameEvent
{
    public enum Option { All, Target }
    /// <summary>
    /// Defaults to All, with an empty targets list, so a new event carries no specific bosses.
    /// </summary>
    public Option option = Option.All;
    public List<AIBoss> targets = new List<AIBoss>();
}

[System.Serializable]
public class AudioFaderEvent : GameEvent
{
    public enum Option { FadeIn, FadeOut }
    public Option option;
    /// <summary>
    /// Has no initializer, so it is 0 unless it is set; option defaults to the first enum member,
    /// FadeIn.
    /// </summary>
    public float waitForSeconds;

}

[System.Serializable]
public class ChangeLanguageEvent : GameEvent { }

[System.Serializable]
public class ShowAdsEvent : GameEvent
{
    public enum Type { Video, Offers, Default }
    public Type type = Type.Default;

    /// <summary>
    /// Defaults to the Default type when no argument is given.
    /// </summary>
    public ShowAdsEvent(Type _type = Type.Default)
    {
        type = _type;
    }
}

[System.Serializable]
public class AdsDebugSendInfoEvent : GameEvent
{
    public string activeAdd;
    public string debugMSG;

    /// <summary>
    /// Both values are free-form strings passed straight through.
    /// </summary>
    public AdsDebugSendInfoEvent(string _activeAdd, string _debugMSG)
    {
        activeAdd = _activeAdd;
        debugMSG = _debugMSG;
    }
}

[System.Serializable]
public class TweenMainCamCompleteEvent : GameEvent {}

[System.Serializable]
public class TriggerMPButtonEvent : GameEvent { }

[System.Serializable]
public class FuelChangeEvent : GameEvent { }

[System.Serializable]
public class FuelTimeTicksEvent : GameEvent { }

[System.Serializable]
public class FuelUsedEvent : GameEvent
{
    public GameObject usedByObject;
    public int usedAmount;

    /// <summary>
    /// The amount comes first and the user object second; the object is optional and is null when
    /// it is omitted.
    /// </summary>
    public FuelUsedEvent(int _usedAmount, GameObject _usedByObject = null)
    {
        usedByObject = _usedByObject;
        usedAmount = _usedAmount;
    }
}

[System.Serializable]
public class RankUpEvent : GameEvent
{
    public StarManager.StarTitle starTitle;

    public RankUpEvent(StarManager.StarTitle _starTitle)
    {
        starTitle = _starTitle;
    }
}

[System.Serializable]
public class RealTimeDelayComplitedEvent : GameEvent
{
    public RealTimeDelay sender;
    
    /// <summary>
    /// Holds the RealTimeDelay that finished; the tick event below carries the same kind of sender
    /// on each tick.
    /// </summary>
    public RealTimeDelayComplitedEvent(RealTimeDelay sender)
    {
        this.sender = sender;
    }
}

[System.Serializable]
public class RealTimeDelayTickEvent : GameEvent
{
    public RealTimeDelay sender;

    public RealTimeDelayTickEvent(RealTimeDelay sender)
    {
        this.sender = sender;
    }
}

[System.Serializable]
public class UIInfoBoxItemClickEvent : GameEvent
{
    public UIInfoBoxItem sender;

    public UIInfoBoxItemClickEvent(UIInfoBoxItem sender)
    {
        this.sender = sender;
    }
}

[System.Serializable]
public class ShowSkipBuyCarDelayDialogEvent : GameEvent
{
    public string realTimeDelayID;

    /// <summary>
    /// Identifies the delay by its ID string rather than by object reference, unlike the
    /// RealTimeDelay events above.
    /// </summary>
    public ShowSkipBuyCarDelayDialogEvent(string realTimeDelayID)
    {
        this.realTimeDelayID = realTimeDelayID;
    }
}

[System.Serializable]
public class ShowSkipUpgradeDelayDialogEvent : GameEvent
{
    public string realTimeDelayID;

    public ShowSkipUpgradeDelayDialogEvent(string realTimeDelayID)
    {
        this.realTimeDelayID = realTimeDelayID;
    }
}

[System.Serializable]
public class OutOfResourceEvent : GameEvent 
{
    public Currency currency = Currency.Gold;

    /// <summary>
    /// The currency defaults to Gold when no argument is passed.
    /// </summary>
    public OutOfResourceEvent(Currency _currency = Currency.Gold)
    {
        currency = _currency;
    }
}

[System.Serializable]
public class HintEnterEvent : GameEvent 
{
    public HintManager.CheckHints sender;

    public HintEnterEvent(HintManager.CheckHints sender)
    {
        this.sender = sender;
    }
}

[System.Serializable]
public class ShowUIModalEvent : GameEvent 
{
    public float opacity = 0.1f;

    /// <summary>
    /// Defaults to 0.1 both in the field and in the parameter.
    /// </summary>
    public ShowUIModalEvent(float opacity = 0.1f)
    {
        this.opacity = opacity;
    }
}

[System.Serializable]
public class HideUIModalEvent : GameEvent { }

[System.Serializable]
public class ResetPlayerActionManagerEvent : GameEvent { }

[System.Serializable]
public class PlayerActionManagerEvent : GameEvent 
{
    public bool isActive;

    public PlayerActionManagerEvent(bool _isActive)
    {
        isActive = _isActive;
    }
}

[System.Serializable]
public class SetPlayerMinHealthEvent : GameEvent 
{
    public float minHealthInPercent = 0;

    /// <summary>
    /// The value is required and stored as given, with no clamping to a percentage range.
    /// </summary>
    public SetPlayerMinHealthEvent(float minHealthInPercent)
    {
        this.minHealthInPercent = minHealthInPercent;
    }
}

[System.Serializable]
public class EarnFreeCashEvent : GameEvent 
{
    public int cash = 0;

    /// <summary>
    /// Stores the amount as an int; this class applies no validation.
    /// </summary>
    public EarnFreeCashEvent(int cash)
    {
        this.cash = cash;
    }
}

[System.Serializable]
public class CashValueChangedEvent : GameEvent {}

[System.Serializable]
public class AddCashEvent : GameEvent 
{
    public int value;

    public AddCashEvent(int _value)
    {
        value = _value;
    }
}

[System.Serializable]
public class RefillFreeFuelEvent : GameEvent { }

[System.Serializable]
public class CarTierUnlockedEvent : GameEvent 
{
    public CarTierLock carTierLock;

    public CarTierUnlockedEvent(CarTierLock carTierLock)
    {
        this.carTierLock = carTierLock;
    }
}

[System.Serializable]
public class SelectComponentCategoryEvent : GameEvent
{
    public string category = string.Empty;

    public SelectComponentCategoryEvent(string category)
    {
        this.category = category;
    }
}

[System.Serializable]
public class CheckHintsEvent : GameEvent
{
	public HintType type = HintType.None;

	/// <summary>
	/// The field default of HintType.None is always replaced, because the only constructor requires
	/// a type.
	/// </summary>
	public CheckHintsEvent(HintType _type)
	{
		type = _type;
	}
}

[System.Serializable]
public class AddResearchPointsEvent : GameEvent
{
    public int points = 0;

    public AddResearchPointsEvent(int _points)
    {
        points = _points;
    }
}

[System.Serializable]
public class ResearchTopicCompletedEvent : GameEvent
{
    public ResearchTopic topic;

    public ResearchTopicCompletedEvent(ResearchTopic _topic)
    {
        topic = _topic;
    }
}

[System.Serializable]
public class ExchangeGoldToResearchPointsEvent : GameEvent
{
    public int points = 0;
    public string componentCategory;
    public string componentLevel;

    /// <summary>
    /// The points are an int, while the category and level are both kept as strings.
    /// </summary>
    public ExchangeGoldToResearchPointsEvent(int _points, string _componentCategory, string _componentLevel)
    {
        points = _points;
        componentCategory = _componentCategory;
        componentLevel = _componentLevel;
    }
}

[System.Serializable]
public class FillResearchPointsEvent : GameEvent
{
    public ResearchTopicNode sender;

    public FillResearchPointsEvent(ResearchTopicNode _sender)
    {
        sender = _sender;
    }
}

[System.Serializable]
public class ResetResearchPointsEvent : GameEvent { }

[System.Serializable]
public class ResearchPointsChangedEvent : GameEvent { }

[System.Serializable]
public class RefreshAllUITopicItemsEvent : GameEvent { }

[System.Serializable]
public class ShowUIResearchTreeViewEvent : GameEvent
{
    public ResearchTopicNode selectedTopicNode;

    /// <summary>
    /// The node is optional; null means no topic is selected. The update event below follows the
    /// same rule.
    /// </summary>
    public ShowUIResearchTreeViewEvent(ResearchTopicNode _selectedTopicNode = null)
    {
        selectedTopicNode = _selectedTopicNode;
    }
}

[System.Serializable]
public class UpdateUIResearchTreeViewEvent : GameEvent 
{
    public ResearchTopicNode selectedTopicNode;

    public UpdateUIResearchTreeViewEvent(ResearchTopicNode _selectedTopicNode = null)
    {
        selectedTopicNode = _selectedTopicNode;
    }
}

[System.Serializable]
public class HideUIResearchTreeViewEvent : GameEvent { }

[System.Serializable]
public class UIResearchTreeViewSetDragActiveEvent : GameEvent
{
    public bool isActive;

    public UIResearchTreeViewSetDragActiveEvent(bool _isActive)
    {
        isActive = _isActive;
    }
}

[System.Serializable]
public class SwitchTreeUIResearchTreeViewEvent : GameEvent
{
    public ResearchTopicTree topicTree;
    public bool enableBackBtn;

    /// <summary>
    /// The back button flag defaults to true when only the tree is passed.
    /// </summary>
    public SwitchTreeUIResearchTreeViewEvent(ResearchTopicTree _topicTree, bool _enableBackBtn = true)
    {
        topicTree = _topicTree;
        enableBackBtn = _enableBackBtn;
    }
}

[System.Serializable]
public class NoticeUITopicItemEvent : GameEvent
{
    public ResearchTopicNode selectedTopicNode;

    public NoticeUITopicItemEvent(ResearchTopicNode _selectedTopicNode)
    {
        selectedTopicNode = _selectedTopicNode;
    }
}

[System.Serializable]
public class SpawnAsyncAIEvent : GameEvent
{
    public List<WARaceRecordData> raceRecordItems;

    public SpawnAsyncAIEvent(List<WARaceRecordData> _raceRecordItems)
    {
        // Keeps the caller's list reference, so later changes to that list are visible through
        // this event.
        raceRecordItems = _raceRecordItems;
    }
}

[System.Serializable]
public class SetPlayerNameEvent : GameEvent
{
    public string name;

    public SetPlayerNameEvent(string _name)
    {
        name = _name;
    }
}

[System.Serializable]
public class ComponentCategorySelectedEvent : GameEvent
{
    public Car car;
    public string category = string.Empty;
    public bool showMaxValues;

    /// <summary>
    /// Reads GameManager.Player.car at construction time, so GameManager.Player must already be
    /// set. The event keeps that car even if the player's car changes later, and it leaves
    /// showMaxValues false.
    /// </summary>
    public ComponentCategorySelectedEvent(string _category) : this(GameManager.Player.car, _category, false) { }
    public ComponentCategorySelectedEvent(Car car, string _category, bool showMaxValues)
    {
        this.car = car;
        category = _category;
        this.showMaxValues = showMaxValues;
    }
}

[System.Serializable]
public class RefreshUpgradeUIEvent : GameEvent { }

[System.Serializable]
public class RefreshUpgradeSlotEvent : GameEvent 
{
    public string category = string.Empty;

    public RefreshUpgradeSlotEvent(string category)
    {
        this.category = category;
    }
}

[System.Serializable]
public class GoldValueChangedEvent : GameEvent 
{
    public int change = 0;

    public GoldValueChangedEvent(int change = 0)
    {
        this.change = change;
    }
}

[System.Serializable]
public class CarSkinPurchasedEvent : GameEvent 
{
    public CarSkin skin;

    public CarSkinPurchasedEvent(CarSkin skin)
    {
        this.skin = skin;
    }
}

public class RedirectEvent : GameEvent
{
    public string page = string.Empty;
    public bool goToPreviousPage = false;
    public bool canSelectNextNotPurchasedCar = false;

    /// <summary>
    /// Only the page name is required; both options default to false.
    /// </summary>
    public RedirectEvent(string page, bool goToPreviousPage = false, bool canSelectNextNotPurchasedCar = false)
    {
        this.page = page;
        this.goToPreviousPage = goToPreviousPage;
        this.canSelectNextNotPurchasedCar = canSelectNextNotPurchasedCar;
    }
}

public class AfterRedirectEvent : GameEvent
{
    public string page = string.Empty;
    public bool goToPreviousPage = false;
    public bool canSelectNextNotPurchasedCar = false;

    public List<RedirectUIManager.Page> previousPages = new List<RedirectUIManager.Page>();

    public AfterRedirectEvent(string page, List<RedirectUIManager.Page> previousPages, bool goToPreviousPage = false, bool canSelectNextNotPurchasedCar = false)
    {
        this.page = page;
        this.goToPreviousPage = goToPreviousPage;
        // Replaces the initialized empty list with the caller's reference, so passing null leaves
        // previousPages null, and the list is shared with the caller.
        this.previousPages = previousPages;
        this.canSelectNextNotPurchasedCar = canSelectNextNotPurchasedCar;
    }
}
public class SendDailyChallengeDataEvent : GameEvent
{
    public Dictionary<string,object> data = null;
    public bool isNew = false;
    /// <summary>
    /// No constructor sets isCompleted, so it stays false unless it is assigned after construction.
    /// </summary>
    public bool isCompleted = false;

    public SendDailyChallengeDataEvent(Dictionary<string, object> _data, bool isNew = false)
    {
        data = _data;
        this.isNew = isNew;
    }
}

public class MGMapMarkerSelectEvent: GameEvent
{
    public MGMapMarker sender;

    public MGMapMarkerSelectEvent(MGMapMarker _sender)
    {
        sender = _sender;
    }
}

public class TutorialStepCompletedEvent : GameEvent
{
    public bool hideCharacter = false;

    public TutorialStepCompletedEvent(bool hideCharacter = false)
    {
        this.hideCharacter = hideCharacter;
    }
}

public class TutorialCompletedEvent : GameEvent
{
    public Player.Tutorials completedTutorial;

    /// <summary>
    /// Records which entry of Player.Tutorials was completed.
    /// </summary>
    public TutorialCompletedEvent(Player.Tutorials completedTutorial)
    {
        this.completedTutorial = completedTutorial;
    }
}


public class FacebookTriggerLoginEvent : GameEvent
{

    /// <summary>
    /// Use this event to trigger Facebook Login.
    /// </summary>
}

public class FacebookTriggerLogoutEvent : GameEvent
{

    /// <summary>
    /// Use this event to trigger Facebook Logout.
    /// </summary>
}

/// <summary>
/// These three events carry no data; the event type alone is the message.
/// </summary>
public class TriggerSlowmotionEvent : GameEvent { }
public class BeforLoadLevelEvent : GameEvent { }
public class RestartLevelEvent : GameEvent { }

public class ShowOnlineActivityEvent : GameEvent
{
    public OnlineActivityNotification activityNotification;

    public ShowOnlineActivityEvent(OnlineActivityNotification _activityNotification)
    {
        activityNotification = _activityNotification;
    }
}

public class WheelOfFortuneSpinFinishedEvent : GameEvent { }
public class WheelOfFortuneCompletedEvent : GameEvent { }

public class PVPModeSwitchEvent : GameEvent { }
public class PVPSeasonStartEvent : GameEvent { }

public class FuseAdAvailabilityResponseEvent : GameEvent
{
    public FuseZone zone;
	public bool adAvailable;
	public FuseMisc.FuseError error;
    /// <summary>
    /// Bundles the zone, the availability flag and the error value, all passed straight through.
    /// </summary>
    public FuseAdAvailabilityResponseEvent(FuseZone _zone, bool _adAvailable, FuseMisc.FuseError _error)
    {
        zone = _zone;
		adAvailable = _adAvailable;
		error = _error;
    }
}
public class FuseAdWillCloseEvent : GameEvent
{
    public FuseZone zone;

    public FuseAdWillCloseEvent(FuseZone _zone)
    {
        zone = _zone;
    }
}

public class FuseAdFailedToDisplayEvent : GameEvent
{
    public FuseZone zone;

    public FuseAdFailedToDisplayEvent(FuseZone _zone)
    {
        zone = _zone;
    }
}

public class FuseAdDidShowEvent : GameEvent
{
    public FuseZone zone;
    public int networkId;
    public int mediaType;

    /// <summary>
    /// The network and media identifiers are stored as the raw ints passed in.
    /// </summary>
    public FuseAdDidShowEvent(FuseZone _zone, int _networkId, int _mediaType)
    {
        zone = _zone;
        networkId = _networkId;
        mediaType = _mediaType;
    }
}

public class FuseIAPOfferAcceptedWithObjectEvent : GameEvent
{
    public FuseZone zone;
    public FuseMisc.IAPOfferInfo iapOfferInfo;

    public FuseIAPOfferAcceptedWithObjectEvent(FuseZone _zone, FuseMisc.IAPOfferInfo _iapOfferInfo)
    {
        zone = _zone;
        iapOfferInfo = _iapOfferInfo;
    }
}

public class FuseRewardedAdCompletedWithObjectEvent : GameEvent
{
    public FuseZone zone;
    public FuseMisc.RewardedInfo rewardedInfo;

    public FuseRewardedAdCompletedWithObjectEvent(FuseZone _zone, FuseMisc.RewardedInfo _rewardedInfo)
    {
        zone = _zone;
        rewardedInfo = _rewardedInfo;
    }
}

public class CarUIControllPositionsChangedEvent : GameEvent { }
// GameServices
public class BadConnectionWarningEvent : GameEvent
{
    public float waitForSeconds;
    public bool responceReceived = false;
    public string context;
    public string status;

    /// <summary>
    /// Used for the warning case: responceReceived stays false, and status defaults to an empty
    /// string.
    /// </summary>
    public BadConnectionWarningEvent(float waitForSeconds, string context, string status = "")
    {
        this.waitForSeconds = waitForSeconds;
        this.context = context;
        this.status = status;
    }

    /// <summary>
    /// Used once a response arrives: it sets responceReceived and leaves waitForSeconds at 0 and
    /// status null, because the field has no initializer.
    /// </summary>
    public BadConnectionWarningEvent(string context)
    {
        this.responceReceived = true;
        this.context = context;
    }
}

public class StoreKitProductsReceivedEvent : GameEvent
{
}

public class LeaderoardFBEvent : GameEvent
{
    public List<string> ids = new List<string>();

	/// <summary>
	/// Replaces the initialized empty list with the caller's reference, so passing null leaves ids
	/// null.
	/// </summary>
	public LeaderoardFBEvent(List<string> ids)
    {
        this.ids = ids;
    }
}
