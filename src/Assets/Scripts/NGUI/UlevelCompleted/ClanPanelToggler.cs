/*
 * Shows either the no-clan panel or the clan panel, depending on whether the clan is null. This
 * happens on each ClanLoaded event from the server handler, or on demand through toggleNow, which
 * uses the handler's currentClan.
 */
using UnityEngine;

public class ClanPanelToggler : MonoBehaviour {
		
	public ClanServerHandler serverHandler;
	public GameObject noClanPanel;
	public GameObject clanPanel;

	void Start () {
		serverHandler.ClanLoaded+=clanLoadedHandler;
		
	}
	
	void clanLoadedHandler (SrvClan clan) {
		toggle(clan);
	}
	
	
	void toggle (SrvClan clan) {
		if (clan==null) {
			NGUITools.SetActive(noClanPanel,true);
			NGUITools.SetActive(clanPanel,false);
		} else {
			NGUITools.SetActive(noClanPanel,false);
			NGUITools.SetActive(clanPanel,true);
		}
		
	}
	
	public void toggleNow () {
		toggle(serverHandler.currentClan);
	}
}
