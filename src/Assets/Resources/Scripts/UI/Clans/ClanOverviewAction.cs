/*
 * Switches the clan info panel between showing the player's own clan and otherClan, or joins the
 * viewed clan.
 */
using UnityEngine;

public class ClanOverviewAction : MonoBehaviour {
	public enum Action {
		ModeSelf,
		ModeOther,
		Join
	}
	
	public ClanInfoPanel clanOverview;
	
	public ClanOverviewAction.Action action;
	public SrvClan otherClan;
	
	void OnClick() {
		switch ( action ) {
			case Action.ModeSelf:
			 	// Own view clears the viewed clan and turns refresh on; other view shows otherClan
			 	// with refresh off, so refreshes do not replace it.
			 	clanOverview.mode = ClanInfoPanel.View.Self;
				clanOverview.viewedClan = null;
				clanOverview.refreshEnabled = true;
				break;
			
			case Action.ModeOther:
				clanOverview.mode = ClanInfoPanel.View.Other;
				clanOverview.viewedClan = otherClan;
				clanOverview.refreshEnabled = false;
				break;
			
			case Action.Join:
				clanOverview.joinViewedClan();
				break;
		}
	}
}
