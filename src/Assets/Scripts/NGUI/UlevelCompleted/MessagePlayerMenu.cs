/*
 * A popup menu for a player, filled by MessagePlayerMenuCaller with playerId and gangId. refreshUI
 * shows either an invite button or a view-gang button. Invite and ViewGang send a request through
 * the matching server handler and hide the menu.
 */
using UnityEngine;

public class MessagePlayerMenu : MonoBehaviour {
	
	public ClanServerHandler cServerHandler;
	public MessageServerHandler serverHandler;
	
	public int playerId;
	public int gangId;
	
	[SerializeField]
	public UI ui = new UI();
	
	public void refreshUI () {
		// Invite is offered only when the target has gang id 0 and the user is in a clan with
		// userAccess below 3. In every other case view-gang is shown.
		if (gangId==0 && cServerHandler.currentClan!=null && cServerHandler.currentClan.userAccess<3) {
			NGUITools.SetActive(ui.inviteButton.gameObject,true);
			NGUITools.SetActive(ui.viewGangButton.gameObject,false);
		} else {
			NGUITools.SetActive(ui.inviteButton.gameObject,false);
			NGUITools.SetActive(ui.viewGangButton.gameObject,true);
		}
	}
	
	public void Invite () {
		// Sends the fixed invite text to playerId.
		serverHandler.sendInviteMessage("Join my gang!", playerId);
		NGUITools.SetActive(this.gameObject,false);
	}
	public void ViewGang () {
		cServerHandler.getClanInfo(gangId);
		NGUITools.SetActive(this.gameObject,false);
	}
	
	[System.Serializable]
	public class UI {
		
		public UIButton inviteButton;
		public UIButton viewGangButton;
	}
}
