/*
 * On click, reloads the current clan through the server handler.
 */
using UnityEngine;

public class ClanRefreshAction : MonoBehaviour {
	public ClanServerHandler serverHandler;
	
	void OnClick() {
		serverHandler.loadClan();
	}
}
