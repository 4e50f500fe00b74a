/*
 * Each time the object is enabled, calls loadClan and hands currentClan to the collector.
 */
using UnityEngine;

public class ClanLoadActionOnEnable : MonoBehaviour {
	public ClanInfoCollector clanInfo;
	public ClanServerHandler clanServerHandler;
	
	void OnEnable(){
		clanServerHandler.loadClan();
		clanInfo.setClanInfo(clanServerHandler.currentClan);
	}
}
