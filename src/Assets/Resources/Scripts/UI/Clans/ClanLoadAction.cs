/*
 * On click, calls loadClan and then hands currentClan to the info collector.
 */
using UnityEngine;

public class ClanLoadAction : MonoBehaviour {
	public ClanInfoCollector clanInfo;
	public ClanServerHandler clanServerHandler;
	
	void OnClick(){
		clanServerHandler.loadClan();
		clanInfo.setClanInfo(clanServerHandler.currentClan);
	}
}
