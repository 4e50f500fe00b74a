/*
 * In the garage, if a deal is still pending, shows a "DEAL FAILED" notification that names the
 * investment as the fine. It then waits for player data from the server. On the first load it
 * waits one second, sets cash to the loaded cash minus the investment (floored at zero) and clears
 * the deal and its state.
 */
using UnityEngine;
using System.Collections;

public class GarageDealNotificationController : MonoBehaviour {
	
	public Camera _UICamera;
	public GameObject notificationUIPrefab;
	private NotificationUI _notificationUI;
	public TopPanel topPanel;
	public UserServerHandler userServerHandler;
	private bool substracted;

	void Start () {

		if (TraffickingManager.Deal == null)
			return;
		
		if(notificationUIPrefab && _UICamera)
		{
			GameObject go = GameObject.Instantiate(notificationUIPrefab, _UICamera.transform.position, _UICamera.transform.rotation) as GameObject;
			_notificationUI = go.GetComponent<NotificationUI>();
			_notificationUI.transform.parent = _UICamera.transform;
			_notificationUI.transform.localScale = Vector3.one;
			_notificationUI.gameObject.SetActive(false);
		}
		
		// The notification is shown only when the prefab and camera were assigned and the instance
		// was created just above.
		_notificationUI.show(
			"DEAL FAILED!",
			string.Empty + TraffickingManager.Deal.investment + ",- fine",
			"error",
			true
			);
	    

		userServerHandler.PlayerDataLoaded+=userServerHandler_PlayerDataLoaded;


	}

	void userServerHandler_PlayerDataLoaded (UserServerHandler.PlayerData pd)
	{
		// The latch charges the fine once, even if player data loads several times.
		if(!substracted)
		{
			substracted=true;

			StartCoroutine(waitForUpdate(pd));
		}
	}

	IEnumerator waitForUpdate(UserServerHandler.PlayerData pd)
	{
		yield return new WaitForSeconds (1);
		
		// Example: loaded cash 300 and investment 500 give 0, not -200.
		GameManager.Player.cash = (int)Mathf.Max (0, pd.cash - TraffickingManager.Deal.investment);       
		
		TraffickingManager.Deal = null;
		TraffickingManager.state = TraffickingManager.State.NoDeal;

		yield return null;
	}
	
}
