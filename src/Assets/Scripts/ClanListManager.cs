/*
 * Fills the grid with one ClanDefinition row per clan on ClanListLoaded. It switches to
 * clanOverview in Other mode either from a row click, through ViewClan(SrvClan), or after
 * ViewClan(int) requests details and ClanDetailsLoaded fires.
 */
using System.Collections.Generic;
using UnityEngine;

public class ClanListManager : MonoBehaviour{
	public GameObject clanDisplay=null;
	public GameObject grid=null;
	
	public ClanServerHandler serverHandler = null;
	
	public ClanInfoPanel clanOverview = null;
	
	public GameObject myClan = null;
	
	public GameObject clanSearch = null;
	
	public GameObject clanEditor = null;
	
	void Start () {
		serverHandler.ClanListLoaded += new ClanServerHandler.ClanListServerEvent(serverHandler_ClanListLoaded);
		serverHandler.ClanDetailsLoaded += new ClanServerHandler.ClanServerEvent(serverHandler_ClanDetailsLoaded);
	}
	
	/// <summary>
	/// The grid is emptied even when the list is null, so null clears the display; null entries are
	/// skipped.
	/// </summary>
	private void serverHandler_ClanListLoaded (List<SrvClan> clanList){
		while (grid.transform.childCount > 0) {
			GameObject go = grid.transform.GetChild(0).gameObject;
			NGUITools.DestroyImmediate(go);
			NGUITools.Destroy(go);
		}
		if (clanList == null)
			return; 
		foreach (SrvClan clan in clanList){
			if (clan == null)
				continue;
			
			// The row is configured on a template instance before AddChild copies it, and the
			// template is then destroyed.
			GameObject go = Instantiate (clanDisplay) as GameObject;
			ClanDefinition clanDef = go.GetComponent<ClanDefinition>();
			clanDef.clan = clan;
			clanDef.refreshUi ();
			clanDef.listManager = this;
			clanDef.serverHandler = serverHandler;
			NGUITools.AddChild(grid, go);
			Destroy (go);
		}
		grid.GetComponent<UIGrid>().Reposition ();
	}
	
	/// <summary>
	/// Polling is turned off so the view is not replaced by the user's own clan, and mode is set
	/// before activation so a first Awake draws this clan.
	/// </summary>
	public void ViewClan(SrvClan srvClan){
		clanOverview.mode = ClanInfoPanel.View.Other;
		clanOverview.refreshEnabled = false;
		clanOverview.viewedClan = srvClan;
		NGUITools.SetActive (clanOverview.gameObject, true);
		NGUITools.SetActive (clanSearch, false);
		NGUITools.SetActive (myClan, true);
		NGUITools.SetActive (clanEditor, false);
		
		clanOverview.refreshUi (srvClan);
		// refreshUi already loads the members, so this second call only updates the existing rows.
		clanOverview.loadMembers (srvClan);
	}
	
	public void ViewClan(int clanId){
		serverHandler.getClanInfo (clanId);
	}
	
	/// <summary>
	/// Does the same as ViewClan(SrvClan) for a clan fetched by id.
	/// </summary>
	private void serverHandler_ClanDetailsLoaded (SrvClan clan){
		clanOverview.mode = ClanInfoPanel.View.Other;
		clanOverview.refreshEnabled = false;
		clanOverview.viewedClan = clan;
		NGUITools.SetActive (clanOverview.gameObject, true);
		NGUITools.SetActive (clanSearch, false);
		NGUITools.SetActive (myClan, true);
		NGUITools.SetActive (clanEditor, false);
		
		clanOverview.refreshUi (clan);
		clanOverview.loadMembers (clan);
	}
}
