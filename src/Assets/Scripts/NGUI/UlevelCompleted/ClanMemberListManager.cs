/*
 * Rebuilds a grid of clan member rows each time the clan server handler raises ClanLoaded. Awake
 * asks the handler to load the clan, and Start subscribes to ClanLoaded after that, since Unity
 * runs Awake first. Each load clears the grid and adds one filled row per member, then re-lays out
 * the grid.
 */
using UnityEngine;

public class ClanMemberListManager : MonoBehaviour {
	public GameObject memberDisplay;
	public GameObject grid;
	public GameObject memberMenu;
	public ClanServerHandler serverHandler;
		
	void Start () {
		this.serverHandler.ClanLoaded+=serverHandler_ClanLoaded;
	}
	
	void Update () {
		if (!NGUITools.GetActive(this.gameObject)) return;
	}
	
	void Awake () {
		
		this.serverHandler.loadClan();
	}
	
	void serverHandler_ClanLoaded (SrvClan clan) {
		// A null clan, a null member list or an empty list returns early, so the rows from the
		// previous load stay visible.
		if (clan==null || clan.members==null || clan.members.Count==0) return;
		
		// Child 0 is removed on each pass until none remain, so every old row is cleared before
		// the new ones are added.
		while (grid.transform.childCount > 0) {
			GameObject toDestroy = grid.transform.GetChild(0).gameObject;
			NGUITools.DestroyImmediate(toDestroy);
			NGUITools.Destroy(toDestroy);
			
		}
		
		ClanMember member;
		foreach (ClanMember root in clan.members) {
			member = root;
			// The row template is filled on a temporary instance, copied under the grid by
			// AddChild, and the temporary instance is then destroyed.
			GameObject prefab = (GameObject)Instantiate(memberDisplay);
			ClanMemberDefinition memberDef = (ClanMemberDefinition)prefab.GetComponent<ClanMemberDefinition>();
			memberDef.id=member.id;
			memberDef.access=member.access;
			memberDef.donated=member.nitroDonated;
			memberDef.level=member.level;
			memberDef.name=member.name;
			memberDef.rank=member.rank;
			memberDef.rankChange=member.rankChange;
			memberDef.recieved=member.nitroRecieved;
			memberDef.respect=member.respect;
			memberDef.serverHandler = this.serverHandler;
			memberDef.memberMenu = this.memberMenu;
			// Runs before the copy, so the copy keeps the filled labels.
			memberDef.refreshUi();
			
			NGUITools.AddChild(grid,prefab);
			Destroy(prefab);
		}
		
		
		// Lays out the newly added rows.
		grid.GetComponent<UIGrid>().Reposition();
	}
}
