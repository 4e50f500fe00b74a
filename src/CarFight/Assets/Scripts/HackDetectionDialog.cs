/*
 * Fills a suspension dialog with the local player's ID and name when the dialog receives data.
 * Update keeps the duration label current from the anti-cheat timer.
 */
using UnityEngine;

using System.Collections.Generic;

public class HackDetectionDialog : MonoBehaviour
{
    public Dialog dialog;
    public UILabel txtUserID;
    public UILabel txtNickname;
    public UILabel txtDescription;
    public UILabel txtDuration;
    void Update() 
    {
        //Show remaining ban time while a timer is running.
        if (AntiCheatManager.timer != null)
        {
            // Remaining time is truncated to whole seconds before formatting.
            txtDuration.text = Calculator.ToTimeFromSecToDay((int)AntiCheatManager.timer.remaining.TotalSeconds);
        }

    }

	void OnEnable()
	{
		// Paired with the removal in OnDisable, so the handler is attached only while this object
		// is enabled.
		dialog.OnSetDataEvent += OnSetData;
	}
	
	void OnDisable()
	{
		dialog.OnSetDataEvent -= OnSetData;
	}

	/// <summary>
	/// The data dictionary is ignored; the duration is cleared here and refilled by Update while a
	/// timer exists.
	/// </summary>
	void OnSetData(Dictionary<string, object> data)
	{
		txtUserID.text = PlayerLocalData.UniqueIdentifier;
        txtNickname.text = PlayerLocalData.Name;
        txtDescription.text = "Contact customer support. Your account has been suspended due to the detection of cheating.";
        txtDuration.text = string.Empty;
	}
}
