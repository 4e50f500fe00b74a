/*
 * Marks where a car sits in the garage. Awake hides every child and publishes this instance as
 * Singleton, and targetPosition is its world position. An ad callback adds the reported quantity
 * to the player's gold only when the request did not fail and the reward should be released,
 * logging any exception instead of throwing.
 */
using ZalreLia.AdMediation;
using ZalreLia.Utilities;
using System;
using UnityEngine;

public class CarGarageSpawnPoint : MonoBehaviour
{
	public static CarGarageSpawnPoint Singleton { get; private set; }

	public Vector3 offset = Vector3.zero;

	void Awake ()
	{
		foreach (Transform child in transform)
			child.gameObject.SetActive (false);

		Singleton = this;
		if (GameManager.Player.CurrentTutorial != Player.Tutorials.Completed) {
			Debug.Log ("<color=green>Unity Event</color> FTUE -Main_Nav");
		}

	}

	#region Getters

	public Vector3 targetPosition {
		get {
			return transform.position;
		}
	}

	#endregion

	void OnGUI(){
		
	}

	void onAdGoldCompletion (AdRequestInfo reqInfo)
	{
		try {
			ZalreLiaLogs.Log ($"onAdCashCompletion reqInfo.IsRequestFailed :- {reqInfo.IsRequestFailed}  reqInfo.ShouldReleaseReward :- {reqInfo.ShouldReleaseReward}");
			if (!reqInfo.IsRequestFailed && reqInfo.ShouldReleaseReward) {
				GameManager.Player.gold = GameManager.Player.gold + reqInfo.Quantity;

				ZalreLiaLogs.Log ("on ad complete number of coins " + reqInfo.Quantity);
			} else {
				ZalreLiaLogs.Log ("Failure on video ads");
			}
		} catch (Exception e) {
			ZalreLiaLogs.Log (e.Message);
		}
	}
}
