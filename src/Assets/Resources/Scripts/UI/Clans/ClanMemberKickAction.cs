/*
 * On click, calls Kick on the clan member menu handler.
 */
using UnityEngine;

public class ClanMemberKickAction : MonoBehaviour {
	public ClanMemberMenuHandler cma;
	
	void OnClick(){
		cma.Kick();
	}
}
