/*
 * Popup for a chat participant. refreshUI shows their name and asks the server about their clan.
 * checkCallback then shows a view-clan button, an invite button, or neither. A tap on anything not
 * tagged Joystick closes the popup.
 */
using UnityEngine;
using System;

public class ChatMenu : MonoBehaviour
{

	[Serializable]
	public class UI
	{
		public UILabel nameLabel;
		public UIButton inviteButton;
		public UIButton gangButton;
	}
	public ChatMenu.UI ui = new ChatMenu.UI();
	public MessageServerHandler serverHandler;
	public ClanServerHandler cServerHandler;
	public ClanListManager listManager;
	public int playerId;
	public int clanId;
	public string playerName;
	
	public string inviteMessage = "You have been invited to join a gang";
	
	public void refreshUI()
	{
		ui.nameLabel.text = playerName;
		serverHandler.sendServerRequest("clan/check/"+playerId,checkCallback);
	}
	
	public void checkCallback(WWW www)
	{
		// Any reply but "0" is read as the player's clan ID; e.g. "42" shows the gang button and
		// stores 42.
		if(www.text != "0")
		{
			NGUITools.SetActive(ui.inviteButton.gameObject,false);
			NGUITools.SetActive(ui.gangButton.gameObject,true);
			clanId = int.Parse(www.text);
		}
		else if(cServerHandler.currentClan != null && cServerHandler.currentClan.userAccess < 3)
		{
			// Invite appears only when the player has no clan and the local user's current clan
			// gives userAccess below 3.
			NGUITools.SetActive(ui.inviteButton.gameObject,true);
			NGUITools.SetActive(ui.gangButton.gameObject,false);
		}
		else
		{
			NGUITools.SetActive(ui.inviteButton.gameObject,false);
			NGUITools.SetActive(ui.gangButton.gameObject,false);
		}
	}
	
	public void Invite()
	{
		serverHandler.sendInviteMessage(inviteMessage, playerId);
	}
	
	public void ViewGang()
	{
		listManager.ViewClan(clanId);
	}
	
	void LateUpdate()
	{
		Tap tap = InputManager.getTap(0);
		if(tap.down && tap.getHitsWithTag("Joystick").Length == 0)
			NGUITools.SetActive(this.gameObject,false);
	}
}
