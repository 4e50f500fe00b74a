/*
 * Shows a clan's name and icon (symbolId indexes GANG_ICON_LIST); a null clan leaves the widgets
 * unchanged.
 */
using UnityEngine;

public class ClanInfoCollector : MonoBehaviour {
	public UILabel clanName=null;
		
	public UISprite clanSymbol=null;
	
	public void setClanInfo(SrvClan clan){
		if (clan == null)
			return;
		clanName.text = clan.name;
		clanSymbol.spriteName = ClanServerHandler.GANG_ICON_LIST[clan.symbolId];
	}
}
