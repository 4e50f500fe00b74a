/*
 * Builds a clan member's action menu. SetState compares the viewer's rank with the member's to
 * show or hide buttons, then resizes the background. The button handlers send rank changes or
 * kicks for memberId through serverHandler. rank and memberRank must be set before SetState runs.
 */
using UnityEngine;

public class ClanMemberMenuHandler : MonoBehaviour {

	public ClanServerHandler serverHandler;
	public int memberId=0;
	public int memberRank=0;
	
	public GameObject promoteSoldierButton, promoteLeaderButton,promoteConfirm,demoteButton,kickButton;
	public UIGrid grid;
	public UISprite backgound;
	
	public int rank;
	
	public float bgMinHeight=42f, bgHeightPerButton=52f;

	
	public void PromoteSoldier () {
		serverHandler.setRank(memberId,2);
		
	}
	public void PromoteLeader () {
		serverHandler.setRank(memberId,1);
	}
	
	public void Demote () {
		// Demote asks for the next rank number; for example, memberRank 2 sends 3.
		serverHandler.setRank(memberId,this.memberRank+1);
	}
	public void Kick () {
		serverHandler.kickMember(memberId);
	}


	public void SetState () {
		int buttons = 1;//close button
		
		
		
		// Hides the whole menu when the viewer's rank number is not below the member's, but the
		// button setup below still runs.
		if (this.rank >= this.memberRank) {
			NGUITools.SetActive(this.gameObject,false);
		}
		
		
		if (this.rank==2 || this.memberRank == 3) {
			NGUITools.SetActive(this.demoteButton,false);
		} else { 
			NGUITools.SetActive(this.demoteButton,true);
			buttons++;
		}
		
		if (this.rank < 3 && this.memberRank > 2) {
			NGUITools.SetActive(this.promoteSoldierButton,true);
			buttons++;
		} else {
			NGUITools.SetActive(this.promoteSoldierButton,false);
		}
		
		if (this.rank == 1 && this.memberRank > 1) {
			NGUITools.SetActive(this.promoteLeaderButton,true);
			buttons++;
		} else {
			NGUITools.SetActive(this.promoteLeaderButton,false);
		}
		
		
		this.grid.Reposition();
			
		// With the default values, rank 1 and memberRank 3 show both promote buttons but not
		// demote, so buttons is 3 and the height is 42+52*3=198.
		this.backgound.transform.localScale = new Vector3 (this.backgound.transform.localScale.x,this.bgMinHeight + this.bgHeightPerButton * buttons,this.backgound.transform.localScale.z);
	}
}
