/*
 * On click, asks the clan server handler to leave the current clan.
 */
using UnityEngine;

public class ClanLeaveAction : MonoBehaviour {
	public ClanServerHandler clanServerHandler;
	
	void OnClick() {
		clanServerHandler.leaveClan();
	}
}
