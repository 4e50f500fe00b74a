/*
 * Fills one message row in a list from its Message and Type, and sends row clicks and accepts to
 * the message server handler. The list manager sets message, type, serverHandler and
 * playerMenuPrefab before calling refreshUI, because refreshUI reads all of them. refreshUI also
 * hands the sender's ids to the row's player-menu caller and hides the shared player menu.
 */
using System;
using UnityEngine;

using System.Xml.Serialization;



public class MessageDefinition : MonoBehaviour {

	[SerializeField]
	public UI ui = new UI();
	
	public int id;
	
	public MessageServerHandler serverHandler;
	public Type type;
	public Message message;
	
	public MessagePlayerMenu playerMenuPrefab;
	
	public string msgTimeFormat = "{0}h {1}m ago";
	
	public void refreshUI () {
		ui.nameLabel.text = message.playerName;
		ui.gangLabel.text = message.playerGang;
		
		// The gang icon is set only for a positive gang id, and the symbol indexes GANG_ICON_LIST.
		// Otherwise the sprite keeps its prefab value.
		if (message.playerGangId > 0) {
			ui.gangSprite.spriteName = ClanServerHandler.GANG_ICON_LIST[message.playerGangSymbol];
		}
		ui.messageLabel.text = message.text;
		
		// created is parsed and measured from 1970-01-01. The label shows whole TotalHours and the
		// 0–59 minute part, so a span of 50h 5m gives "50h 5m ago".
		TimeSpan lCreatedDate = Convert.ToDateTime( message.created ) - new DateTime(1970,1,1);
		ui.timeLabel.text = string.Format(this.msgTimeFormat,(int)lCreatedDate.TotalHours,lCreatedDate.Minutes);
	
		// Text hides both buttons, Invite shows only join, and Request shows only accept.
		switch (type) {
		case Type.Text:
			NGUITools.SetActive(ui.joinButton.gameObject,false);
			NGUITools.SetActive(ui.acceptButton.gameObject,false);
			break;
		case Type.Invite:
			NGUITools.SetActive(ui.joinButton.gameObject,true);
			NGUITools.SetActive(ui.acceptButton.gameObject,false);
			break;
		case Type.Request:
			NGUITools.SetActive(ui.joinButton.gameObject,false);
			NGUITools.SetActive(ui.acceptButton.gameObject,true);
			break;
		}
		
		// The caller in a child object receives the sender's ids so that clicking it opens the
		// player menu for that sender.
		MessagePlayerMenuCaller mpmc = GetComponentInChildren<MessagePlayerMenuCaller>();
		mpmc.playerId = message.senderId;
		mpmc.playerGangId = message.playerGangId;
		mpmc.playerMenuPrefab = this.playerMenuPrefab;
	
		
		// The shared player menu is hidden whenever a row refreshes.
		NGUITools.SetActive(playerMenuPrefab.gameObject,false);
		
	}
	
	internal void Accept () {
		this.serverHandler.acceptMessage(message.id);
	}
	
	/// <summary>
	/// Clicking the row asks the handler to open this message.
	/// </summary>
	private void OnClick () {
		this.serverHandler.openMessage(message);
	}
	
	[Serializable]
	public class UI {
		public UILabel nameLabel;		
		public UILabel gangLabel;
		public UILabel messageLabel;
		public UILabel timeLabel;
		
		public UIButton joinButton;
		public UIButton acceptButton;

		public UISprite leagueSprite;
		public UISprite gangSprite;
	}
	
	/// <summary>
	/// The list manager maps server message types 1, 2 and 3 to these values in order.
	/// </summary>
	public enum Type {
		Text,
		Invite,
		Request
	}
}
