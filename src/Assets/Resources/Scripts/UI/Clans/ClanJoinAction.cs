/*
 * On click, joins the viewed clan or asks to join it, depending on its type.
 */
using UnityEngine;

public class ClanJoinAction : MonoBehaviour {
	public ClanInfoPanel detailsPanel;
	public ClanServerHandler clanServerHandler;
	public MessageServerHandler messageServerHandler;
	public string joinRequestMessage = "Please accept me intop your gang";
	
	void OnClick() {
		// Type 0 joins at once by clan id, type 1 sends joinRequestMessage to the clan instead,
		// and any other type does nothing.
		switch ( detailsPanel.viewedClan.type ) {
			case 0:
				clanServerHandler.joinClan( detailsPanel.viewedClan.id );
				break;
			case 1:
				messageServerHandler.sendRequestMessage( joinRequestMessage, detailsPanel.viewedClan.id );
				break;
		}
	}
}
