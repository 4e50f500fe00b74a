/*
 * One row in the clan list: ClanListManager assigns clan and calls refreshUi, and a click hands
 * the clan back to the list manager's ViewClan.
 */
using System;
using UnityEngine;

public class ClanDefinition : MonoBehaviour{
	[Serializable]
	public class UI{
		public UILabel nameLabel = null;
		public UILabel typeLabel = null;
		public UILabel memberLabel = null;
		public UILabel respectLabel = null;
		public UISprite symbolSprite = null;
		
		public string[] types = new string[]{"Anyone can join", "Invite only"};
		public string memberFormat = "{0}/{1}";
	}
		
	public ClanServerHandler serverHandler = null;
	public ClanListManager listManager = null;
	
	[SerializeField]
	public SrvClan clan = null;
	
	public UI ui = new UI();
	
	public int membersMax = 50;
	
	public void refreshUi(){
		ui.nameLabel.text = clan.name;
		// clan.type indexes types (0 open, 1 invite only), and symbolId indexes GANG_ICON_LIST;
		// membersMax is a fixed display cap, e.g. "12/50".
		ui.typeLabel.text = ui.types[clan.type];
		ui.memberLabel.text = string.Format(ui.memberFormat, clan.memberCount, membersMax);
		ui.respectLabel.text = clan.totalRespect.ToString ();
		ui.symbolSprite.spriteName = ClanServerHandler.GANG_ICON_LIST[clan.symbolId];
	}

	private void OnClick(){
		listManager.ViewClan (clan);
	}
}
