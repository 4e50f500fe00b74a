/*
 * On click, returns the info panel to the player's own clan, toggles, and redraws from the
 * handler's currentClan.
 */
using UnityEngine;

public class ClanRestoreToSelfAction : MonoBehaviour {
	public ClanInfoPanel clanOverview;
	public ClanToggler toggler;
	
	void OnClick(){
		clanOverview.mode = ClanInfoPanel.View.Self;
		clanOverview.viewedClan = null;
		clanOverview.refreshEnabled = true;
		toggler.toggleNow();
		clanOverview.refreshUi(clanOverview.serverHandler.currentClan);
	}
}
