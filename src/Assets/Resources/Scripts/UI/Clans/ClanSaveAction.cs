/*
 * Holds references to a clan info collector and a clan server handler, set in the inspector.
 */
using UnityEngine;

public class ClanSaveAction : MonoBehaviour {
	public ClanInfoCollector clanInfo;
	public ClanServerHandler clanServerHandler;
	
	void OnClick(){
		
	}
}
