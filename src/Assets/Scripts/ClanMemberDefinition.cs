/*
 * One member row in the clan panel. ClanInfoPanel.loadMembers fills the fields and calls
 * refreshUi, and it uses refresh as the mark flag when it sweeps out departed members. A click
 * opens the shared member menu, but only for members of the user's own current clan.
 */
using System;
using UnityEngine;

public class ClanMemberDefinition : MonoBehaviour{
	[Serializable]
	public class UI{
		public UILabel rankLabel = null,
						rankChangeLabel = null,
						levelLabel = null,
						nameLabel = null,
						accessLabel = null,
						donatedLabel = null,
						recievedLabel = null,
						respectLabel = null;
		public UISprite rankChangePositiveSprite = null,
						rankChangeNegativeSprite = null,
						leagueSprite = null;
		
		public Color rankChangePositiveColor = Color.green;

		public Color rankChangeNegativeColor = Color.red;
		
		/// <summary>
		/// access is 1-based: 1 is Leader, 2 Street Soldier and 3 Member; a value of 0 or above 3
		/// throws.
		/// </summary>
		public string[] accessLevels = new string[]{"Leader", "Street Soldier", "Member"}; 
	}
		
	public ClanServerHandler serverHandler = null;
	public GameObject memberMenu = null;

	public int id = 0;

	public int rank;
	public int rankChange = 0;
	public int access;
	public int level;
	
	public int donated = 0;
	public int recieved = 0;
	public int respect = 0;
	
	public string name;
	
	/// <summary>
	/// Set to true by each loadMembers pass that still finds this member; rows left false are
	/// destroyed.
	/// </summary>
	public bool refresh;
	
	public int clanId = 0;
	
	public UI ui = new UI();

	public void refreshUi(){
		ui.accessLabel.text = ui.accessLevels [access - 1];
		ui.donatedLabel.text = donated.ToString ();
		ui.levelLabel.text = level.ToString ();
		ui.nameLabel.text = name;
		ui.rankLabel.text = rank.ToString ();
		ui.recievedLabel.text = recieved.ToString ();
		ui.respectLabel.text = respect.ToString ();

		// A positive change shows the up sprite in the positive color; a negative one shows the
		// magnitude, e.g. -3 shows "3", in the negative color; zero hides all three.
		if (rankChange > 0) {	
			NGUITools.SetActive (ui.rankChangePositiveSprite.gameObject, true);
			NGUITools.SetActive (ui.rankChangeNegativeSprite.gameObject, false);
			NGUITools.SetActive (ui.rankChangeLabel.gameObject, true);
			ui.rankChangeLabel.text = rankChange.ToString ();
			ui.rankChangeLabel.color = ui.rankChangePositiveColor;
		} else if (rankChange < 0) {
			NGUITools.SetActive (ui.rankChangePositiveSprite.gameObject, false);
			NGUITools.SetActive (ui.rankChangeNegativeSprite.gameObject, true);
			NGUITools.SetActive (ui.rankChangeLabel.gameObject, true);
			ui.rankChangeLabel.text = (rankChange * -1).ToString ();
			ui.rankChangeLabel.color = ui.rankChangeNegativeColor;
		} else {
			NGUITools.SetActive (ui.rankChangePositiveSprite.gameObject, false);
			NGUITools.SetActive (ui.rankChangeNegativeSprite.gameObject, false);
			NGUITools.SetActive (ui.rankChangeLabel.gameObject, false);
		}
	}
	
	/// <summary>
	/// Passes the viewer's userAccess and this member's access to the menu, places it at the row,
	/// and calls SetState only after those fields are set.
	/// </summary>
	private void OnClick(){
		if (serverHandler.currentClan != null && serverHandler.currentClan.id == clanId){
			NGUITools.SetActive (memberMenu, true);
			ClanMemberMenuHandler cmm = memberMenu.GetComponent<ClanMemberMenuHandler> ();
			cmm.rank = serverHandler.currentClan.userAccess;
			cmm.memberId = id;
			cmm.memberRank = access;
			memberMenu.transform.position = transform.position;
			cmm.SetState ();
		}
	}
}
