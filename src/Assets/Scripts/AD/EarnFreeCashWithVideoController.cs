/*
 * Raises a configured dialog event on request and, while enabled, watches dialog actions to
 * remember which dialog confirmed the free-cash offer. A start time in seconds is kept in obscured
 * player prefs across sessions.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class EarnFreeCashWithVideoController: MonoBehaviour
{
    public static EarnFreeCashWithVideoController Singleton { get; private set; }

    //Dialog to show
    public UIShowDialogEvent dialog;

    //Dialog that calls this service
    private Dialog senderDialog;

    //Should we wait this time to show another advertisment
    public int TimeToNextAdInMinutes = 5;

    public int StartTimeInSec
    {
        // Reads -1 when no start time has been stored yet.
        get { return ObscuredPrefs.GetInt("Tapjoy_Menu_Ads_Starttime", -1); }
        set { ObscuredPrefs.SetInt("Tapjoy_Menu_Ads_Starttime", value); }
    }

    public void ShowDialog()
    {
        Events.instance.Raise(dialog);
    }

	void Awake ()
	{
	    Singleton = this;
	    // Starts disabled, so the listener in OnEnable is not registered until something enables
	    // the component.
	    enabled = false;
	}
	void Start ()
	{

	}

    void check()
    {

    }
    void OnEnable()
    {
        Events.instance.AddListener<UIDialogActionEvent>(OnUIDialogAction);
    }

    void OnDisable()
    {
        Events.instance.RemoveListener<UIDialogActionEvent>(OnUIDialogAction);
    }

    void OnUIDialogAction(UIDialogActionEvent e)
    {
        // Matches only a Confirm action from the dialog with ID "get_free_cash" whose senderID
        // equals the one in the configured show event.
        if (e.sender.ID == "get_free_cash" && e.sender.senderID == dialog.senderID && e.action == UIDialogActionEvent.Action.Confirm)
        {
            senderDialog = e.sender;
        }
    }
}
