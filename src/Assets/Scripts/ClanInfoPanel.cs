/*
 * Shows a clan in two modes. In Self mode Update calls loadClan every refreshInterval seconds, and
 * each ClanLoaded event redraws the panel and rank controls. In Other mode viewedClan is drawn on
 * demand and ClanLoaded is ignored. loadMembers keeps rows keyed by member id in members: it
 * reuses rows, marks them and sweeps out rows whose member is gone. Set mode before activation,
 * because Awake reads it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ClanInfoPanel : MonoBehaviour {
	public ClanServerHandler serverHandler=null;
	
	public MessageServerHandler cServerHandler=null;
	
	public enum View{
		Self,
		Other
	}
	
	public View mode = View.Self;
	
	[Serializable]
	public class UI{
		public UILabel nameLabel=null;
		public UILabel respectLabel=null;
		public UILabel membersLabel = null;
		
		public UILabel typeLabel = null;
		
		public UILabel reqRespectLabel=null;
		
		public UILabel descriptionLabel = null;
	
		public UISprite symbolSprite=null;
		
		public GameObject buttonsSelf=null,
		 buttonsOther=null;
		
		public string[] typeDescriptions = new string[]{"Anyone can join", "Invite only"};
		
		public GameObject memberDisplay = null;
		
		public GameObject memberMenu = null;
		
		public GameObject grid = null;
	}


	
	public UI ui = new UI();
	
	public float refreshInterval = 5;
	
	public bool refreshEnabled = true;

	public SrvClan viewedClan = null;

	public ClanRankChecker[] rankSpecificControls = null;

	// Use this for initialization
	void Start () {
			serverHandler.ClanLoaded += new ClanServerHandler.ClanServerEvent(clanLoadedHandler);
	}
	
	/// <summary>
	/// Seconds since the last loadClan call; polling starts only after the Start subscription.
	/// </summary>
	float refreshTime = 0;
	
	/// <summary>
	/// Id of the clan whose rows fill the grid; a different id clears the grid first.
	/// </summary>
	int curClanId = 0;
	
	// Update is called once per frame
	void Update () {
		if (refreshEnabled) {
			refreshTime += Time.deltaTime;
			if (refreshTime >= refreshInterval) {
				serverHandler.loadClan ();
				refreshTime = 0;
			}
		}
	}
	
	/// <summary>
	/// Member id mapped to that member's row in the grid.
	/// </summary>
	private Dictionary<int, GameObject> members = new Dictionary<int, GameObject> ();
	
	/// <summary>
	/// Self mode draws whatever currentClan holds now; later loads arrive through the handler
	/// subscribed in Start.
	/// </summary>
	void Awake(){
		if (mode == View.Other) {
			refreshUi (viewedClan);
			loadMembers (viewedClan);
		} else {
			serverHandler.loadClan ();
			refreshUi (serverHandler.currentClan);
		}	
	}
	
	public string clanRequestMessage = "Please add me to your gang";
	
	public void refreshUi(SrvClan clan){
		if (clan == null)
			return;
		ui.nameLabel.text = clan.name;
		ui.descriptionLabel.text = clan.description;
		// Member count comes from the members list, so a clan without a list shows "0".
		ui.membersLabel.text = clan.members != null ? clan.members.Count.ToString () : "0";
		ui.reqRespectLabel.text = clan.requiredRespect.ToString ();
		ui.respectLabel.text = clan.totalRespect.ToString ();
		ui.typeLabel.text = ui.typeDescriptions [clan.type];
		
		
		ui.symbolSprite.spriteName = ClanServerHandler.GANG_ICON_LIST [clan.symbolId];
		if (mode == View.Self) {
			NGUITools.SetActive (ui.buttonsSelf, true);
			NGUITools.SetActive (ui.buttonsOther, false);
		} else {
			NGUITools.SetActive (ui.buttonsSelf, false);
			NGUITools.SetActive (ui.buttonsOther, true);
		}
		ui.grid.GetComponent<UIGrid> ().Reposition ();
		
		// clanLoadedHandler calls loadMembers again after this; the second pass only updates the
		// existing rows.
		loadMembers (clan);
	}

	private void clanLoadedHandler (SrvClan clan){
		if (clan == null || mode == View.Other)
			return;
		refreshUi (clan);
		
		if (rankSpecificControls != null){
			foreach (ClanRankChecker rc in rankSpecificControls)
				rc.CheckRank ();
		}
		
		loadMembers (clan);
	}

	
	/// <summary>
	/// A null clan or an empty member list returns without sweeping, so existing rows stay; the
	/// grid is cleared only when the clan id changes.
	/// </summary>
	public void loadMembers(SrvClan clan){
		if (clan != null && curClanId != clan.id){
			while (ui.grid.transform.childCount > 0) {
				GameObject go = ui.grid.transform.GetChild(0).gameObject;
				NGUITools.DestroyImmediate(go);
				NGUITools.Destroy(go);
			}
			curClanId = clan.id;
			members.Clear();
		}
		
		if (clan == null || clan.members == null || clan.members.Count == 0)
			return;
		// Mark phase: every row starts as stale, and each member in the new list sets its row's
		// flag back to true.
		foreach (GameObject m in members.Values){
			ClanMemberDefinition cmd = m.GetComponent<ClanMemberDefinition>();
			cmd.refresh = false;
		}
		bool isKeyMissing = false,
		isMissing;
		foreach (ClanMember cm in clan.members){
			isMissing = isKeyMissing = !members.ContainsKey(cm.id);
			GameObject go = isKeyMissing ? Instantiate (ui.memberDisplay) as GameObject : members[cm.id];
			ClanMemberDefinition cmd = go.GetComponent<ClanMemberDefinition>();
			cmd.id = cm.id;
			cmd.access = cm.access;
			cmd.donated = cm.nitroDonated;
			cmd.level = cm.level;
			cmd.name = cm.name;
			cmd.rank = cm.rank;
			cmd.rankChange = cm.rankChange;
			cmd.recieved = cm.nitroRecieved;
			cmd.respect = cm.respect;
			cmd.refresh = true;
			cmd.clanId = clan.id;
			cmd.serverHandler = serverHandler;
			cmd.memberMenu = ui.memberMenu;

			cmd.refreshUi();

			// A new row is configured on a template instance; the copy that AddChild makes is
			// stored and the template is destroyed.
			if (isMissing){
				go.transform.parent = ui.grid.transform;
				go.transform.localScale = Vector3.one;
				members.Add (cmd.id, NGUITools.AddChild (ui.grid, go));
				Destroy (go);
			}
		}
		
		// Sweep phase: it iterates over a copy because removing from the dictionary while
		// enumerating it would throw.
		foreach (GameObject m in new List<GameObject>(members.Values)){
			ClanMemberDefinition cmd = m.GetComponent<ClanMemberDefinition>();
			if (cmd.refresh)
				continue;
			members.Remove(cmd.id);
			Destroy (m);
		}
		
		ui.grid.GetComponent<UIGrid>().Reposition ();
		
		// Repositions again after 0.1 s; coroutines cannot start on an inactive object, hence the
		// check.
		if (gameObject.activeInHierarchy)
			StartCoroutine (refreshMembers ());
	}
	
	private IEnumerator refreshMembers(){
		yield return new WaitForSeconds (0.1f);
		ui.grid.GetComponent<UIGrid>().Reposition ();
		yield return null;
	}
	
	/// <summary>
	/// Type 0 joins directly and type 1 sends clanRequestMessage as a join request; any other type
	/// does nothing.
	/// </summary>
	public void joinViewedClan(){
		if (viewedClan.type == 0) {
			serverHandler.joinClan (viewedClan.id);
		} else if (viewedClan.type == 1) {
			cServerHandler.sendRequestMessage (clanRequestMessage, viewedClan.id);
		}
	}
	
}
