/*
 * Turns server chat messages into entries under the parent grid. For each message it picks the
 * plain or request prefab by type, copies the author data into ChatMessageDefinition and lays the
 * entry out. Request entries are then wired to poll the server, and the grid is repositioned.
 * Clear empties the grid and recomputes startHeight from the panel's clip height and the label
 * settings.
 */
using System;
using UnityEngine;

public class ChatMessageManager : MonoBehaviour {
	public UIGridAutosize parent = null;
	public GameObject playerMenu = null;

	public GameObject messagePrefab = null;
	public GameObject requestPrefab = null;
	
	[Serializable]
	public class LabelSettings{
		public UIFont font = null;
		public float fontSize = 20f;
		public int lineWidth = 200;
		public int depth = 61;
		public int messageOffset = 10;
		public Color selfColor = Color.green;
		public Color otherColor = Color.red;
		public string format = "[{0}]{1}[-]: {2}";
	}
	
	public LabelSettings labelSettings = new LabelSettings ();
	
	private float startHeight = 0f;
	
	private UIDraggablePanel dragPanel;
	private Vector3 startPosition; 

	/// <summary>
	/// Counts down from 9999999, so each later message gets a lexically smaller name, e.g.
	/// msg9999999, then msg9999998.
	/// </summary>
	private int counter = 9999999;
	
	public ChatServerHandler chatServerHandler;
	
	public string[] ranks = new string[3]{"Leader", "Soldier", "Member"};

	// Use this for initialization
	void Start () {
		dragPanel = gameObject.GetComponent<UIDraggablePanel> ();
		UIPanel panel = GetComponent<UIPanel> ();
		startHeight = panel.clipRange.w/2-labelSettings.fontSize-labelSettings.messageOffset;
		startPosition = dragPanel.gameObject.transform.localPosition;
	}
	
	internal void AddMessage(ChatServerHandler.ChatMessage msg){
		// Uses the author if it is non-empty, otherwise "Me" for the current user's own message
		// and "Guest" for anyone else.
		string name = msg.author != null && msg.author != string.Empty ? msg.author : msg.current == "Y" ? "Me" : "Guest";
		GameObject go = NGUITools.AddChild(this.parent.gameObject,
		                                   msg.type != 1 ? messagePrefab : requestPrefab);
		
		go.transform.parent = this.parent.gameObject.transform;
		
		ChatMessageDefinition cmd = go.GetComponent<ChatMessageDefinition>();
		cmd.self = msg.current == "Y";
		cmd.userId = msg.userId;
		cmd.playerName = name;
		cmd.playerMenu = playerMenu;
		cmd.message = msg.message;
		cmd.playerGang = msg.gang;
		cmd.playerGangSymbol = msg.gangSymbol;
		// Convert.ToDateTime parses with the current culture; a result later than UtcNow is moved
		// back two hours.
		cmd.time = System.Convert.ToDateTime(msg.created);
		if (cmd.time > DateTime.UtcNow)
			cmd.time = cmd.time.AddHours (-2);
		// Rank is 1-based: 1 gives "Leader", 2 "Soldier" and 3 "Member"; values of 0 or below
		// clamp to index 0, and values above 3 throw.
		cmd.playerRank = ranks[Mathf.Max(0, msg.rank-1)];
		go.name = string.Format("msg{0:0000000}", counter--);
		cmd.refreshUI();
		
		if (msg.type == 1 && requestPrefab != null){
			go.name = go.name + "N";
			

			
			cmd.nitroRequest = true;
			cmd.chatServerHandler = chatServerHandler;
			cmd.chatMessageManager = this;
			cmd.req.requestId = msg.requestId;
			
			// Sends the first poll at once; the "3/5" placeholder below stays until gotUpdateInfo
			// assigns DonatedAmount.
			cmd.refresh();
			
			cmd.ui.nitroAmount.text = string.Format ("{0}/{1}", 3, 5);
			if (msg.current == "Y")//If this message owner is current player then hide donate button
				cmd.ui.donateButton.gameObject.SetActive (false);
		}
		
		parent.Reposition ();
	}
	
	public void Clear(){
		// DestroyImmediate detaches the child at once, so childCount falls and the loop ends.
		while (parent.transform.childCount > 0) {
			GameObject go = parent.transform.GetChild(0).gameObject;
			NGUITools.DestroyImmediate(go);
			NGUITools.Destroy(go);
		}
		UIPanel panel = GetComponent<UIPanel> ();
		startHeight = panel.clipRange.w/2-labelSettings.fontSize-labelSettings.messageOffset;
	}
}
