/*
 * On click, calls PromoteSoldier on the clan member menu handler.
 */
using UnityEngine;

public class ClanMemberPromoteAction : MonoBehaviour {
	public ClanMemberMenuHandler cma;

	void OnClick() {
		cma.PromoteSoldier();
	}
}
