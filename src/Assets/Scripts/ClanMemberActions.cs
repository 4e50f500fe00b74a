/*
 * Member-menu button: a click calls the ClanMemberMenuHandler method that matches the chosen
 * action, which defaults to PromoteSoldier.
 */
using UnityEngine;

public class ClanMemberActions : MonoBehaviour{
	public ClanMemberMenuHandler menu;
	
	public enum Actions{
		PromoteLeader,
		PromoteSoldier,
		Demote,
		Kick
	}
	
	public Actions action = Actions.PromoteSoldier;

	private void OnClick(){
		switch (action) {
		case Actions.PromoteSoldier:
			menu.PromoteSoldier();	
			break;
		case Actions.PromoteLeader:
			menu.PromoteLeader();
			break;
		case Actions.Demote:
			menu.Demote();
			break;
		case Actions.Kick:
			menu.Kick();
			break;
		}
	}
}
