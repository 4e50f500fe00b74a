/*
 * Auto-accepting deal dialog: every frame it redraws the inherited deal view and a minutes:seconds
 * countdown from the inherited start-time value. When that value reaches zero or below, it starts
 * the deal just as the deal button would.
 */
using UnityEngine;

public class DealUIAuto : DealUI {
    public UILabel timerLabel;
    public string timerFormat = "STARTS IN {0}:{1}";

    public float startTime = 10f;

    private void Start ()
    {
        base.Start ();
    }
    private void Update ()
    {
        updateUI ();
        if (_currentRaceStartTime <= 0) {
            OnButtonDealClicked (null);
        }

    }
    private void OnButtonDeclineClicked (GameObject go)
    {
        GameManager.Pause.setState (false, 1f);
        // configure manager-specific logic
        manager.StopDeal ();
        base.gameObject.SetActive (false);
    }
    private void OnButtonDealClicked (GameObject go)
    {
        GameManager.Pause.setState (false, 1f);
        // configure manager-specific logic
        manager.StartDeal ();
        base.gameObject.SetActive (false);
    }

    private void updateUI ()
    {
        if (_deal == null) {
            return;
        }
        base.updateUI ();
        // The value is truncated before dividing: 75.9 becomes 75, giving 1 and 15, shown as
        // STARTS IN 1:15 with no zero padding.
        timerLabel.text = string.Format (timerFormat, (int)_currentRaceStartTime / 60, (int)_currentRaceStartTime % 60);
    }
}
