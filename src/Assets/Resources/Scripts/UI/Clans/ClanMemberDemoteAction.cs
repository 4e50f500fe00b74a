/*
 * On click, calls Demote on the clan member menu handler.
 */
using UnityEngine;

public class ClanMemberDemoteAction : MonoBehaviour {
	public ClanMemberMenuHandler cma;
	
	void OnClick(){
		cma.Demote();
	}
}
