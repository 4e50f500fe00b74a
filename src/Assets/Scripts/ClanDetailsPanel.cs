/*
 * Subscribes to ClanDetailsLoaded in Start and copies each clan's name, description, symbol id as
 * text, id and type; null clans are ignored.
 */
using UnityEngine;

public class ClanDetailsPanel : MonoBehaviour {
	public ClanServerHandler serverHandler=null;
	
	public UILabel clanName = null,
					clanDescription = null;
	
	public UILabel clanSymbol = null;

	public int clanId = 0;
	public int clanType = 0;
	
	void Start () {
			serverHandler.ClanDetailsLoaded += clanLoadedHandler;
	}

	private void clanLoadedHandler(SrvClan clan){
		if (clan == null)
			return;
		clanName.text = clan.name;
		clanDescription.text = clan.description;
		clanSymbol.text = clan.symbolId.ToString();
		clanId = clan.id;
		clanType = clan.type;
	}
}
