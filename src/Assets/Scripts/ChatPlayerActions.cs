/*
 * Player action control that hides itself unless the viewer's clan access is 2 or lower and the
 * server's "clan/check/{id}" reply is "0". It also opens the invite dialog with this player's id.
 */
using UnityEngine;

public class ChatPlayerActions : MonoBehaviour{
	public int playerId = 0;
	
	public MessageServerHandler serverHandler = null;
	public ClanServerHandler cServerHandler = null;
	
	public GameObject inviteMessageDialog = null; 
	
	public void checkPlayer(){
		if (cServerHandler.currentClan == null || cServerHandler.currentClan.userAccess > 2)
			NGUITools.SetActive(gameObject, false);
		else
			serverHandler.sendServerRequest ("clan/check/" + playerId, checkCallback);
	}
	
	public void checkCallback(WWW www){
		// Any reply other than "0", including an empty one, hides the actions.
		if (www.text != "0")
			NGUITools.SetActive(gameObject, false);
	}
	
	public void showInviteDialog(){
		NGUITools.SetActive (inviteMessageDialog, true);
		inviteMessageDialog.GetComponent<ChatMessageDefinition>().userId = playerId;
	}
}
