/*
 * Raises a missing-network dialog whenever the shop is enabled without a connection, and listens
 * for dialog actions only while enabled.
 */
using UnityEngine;
using ZalreLia.Utilities;

public class MainShopUI : MonoBehaviour
{
	UIShowDialogEvent InternetReachabilityDialog = new UIShowDialogEvent(
		"internet_reachability",
		"OOPS!",
		"YOU ARE NOT CONNECTED TO THE INTERNET. RECONNECT TO PLAY PVP RACES OR PLAY CAMPAIGN MISSIONS OFFLINE.",
		string.Empty, 
		string.Empty,
		true, "OK!", true, string.Empty, string.Empty, 0f, true);

	void OnEnable()
	{
		Events.instance.AddListener<UIDialogActionEvent>(OnDialogAction);
		//if no network, notify
		if(!Util.IsNetworkAvailable())
		{
			Debug.LogError("No Network Connection!!");
			Events.instance.Raise(InternetReachabilityDialog);
			return;
		}
	}
	
	void OnDisable()
	{
		Events.instance.RemoveListener<UIDialogActionEvent>(OnDialogAction);
	}

	void OnDialogAction(UIDialogActionEvent e)
	{
		if(e.sender.ID == "internet_reachability")
		{
			// Only Cancel on the internet_reachability dialog closes the shop and raises a
			// redirect to main; other actions and dialogs are ignored.
			if(e.action == UIDialogActionEvent.Action.Cancel)
			{
				NGUITools.SetActive(this.gameObject, false);
				Events.instance.Raise(new RedirectEvent("main", true, false));
			}
		}
	}
}
