/*
 * Shows its GameObject only when the user's clan access value is no greater than minimumRank's
 * enum value plus one.
 */
using UnityEngine;

public class ClanRankChecker : MonoBehaviour {
	
	public ClanServerHandler serverHandler;
	
	public ClanRank minimumRank;
	
	
	
	public void CheckRank () {
		// For example, a minimumRank with value 1 keeps the object shown for access 1 or 2, and
		// hides it for access 3.
		if (serverHandler.currentClan.userAccess > (int)minimumRank+1) {
				NGUITools.SetActive(gameObject,false);
		} else { 
			NGUITools.SetActive(gameObject,true);
		}
	}
}
