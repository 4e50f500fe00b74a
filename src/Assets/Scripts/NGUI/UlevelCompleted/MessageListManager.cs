/*
 * Rebuilds a grid of message rows each time the message server handler raises MessageListLoaded.
 * Each message is mapped to a MessageDefinition on a temporary template instance and filled by
 * refreshUI, then copied under the grid and the temporary instance destroyed. The grid is
 * repositioned at the end.
 */
using UnityEngine;
using System.Collections.Generic;

public class MessageListManager : MonoBehaviour {
	
	public MessageServerHandler serverHandler;
	public ClanServerHandler cServerHandler;
	
	public GameObject grid;
	public GameObject msgDisplay;
	public UIPanelVisibility visibilityManager;
	
	public MessagePlayerMenu playerMenuPrefab;
	
	void Start () {
		this.serverHandler.MessageListLoaded+=serverHandler_MessageListLoaded;
	}
	
	void serverHandler_MessageListLoaded (List<Message> msgList) {
		// Removes child 0 until the grid is empty, so old rows never mix with the new list.
		while (grid.transform.childCount > 0) {
			GameObject toDestroy = grid.transform.GetChild(0).gameObject;
			NGUITools.DestroyImmediate(toDestroy);
			NGUITools.Destroy(toDestroy);
		}
		
		foreach (Message root in msgList) {
			
			GameObject prefab = (GameObject)Instantiate(msgDisplay);
			MessageDefinition msgDefinition = (MessageDefinition)prefab.GetComponent<MessageDefinition>();
			msgDefinition.serverHandler = this.serverHandler;
			msgDefinition.message = root;
			// Server types 1, 2 and 3 become Text, Invite and Request. Any other value leaves the
			// prefab's serialized type.
			switch (root.type) {
			case 1:
				msgDefinition.type = MessageDefinition.Type.Text;
				break;
			case 2:
				msgDefinition.type = MessageDefinition.Type.Invite;
				break;
			case 3:
				msgDefinition.type = MessageDefinition.Type.Request;
				break;
			}
			msgDefinition.playerMenuPrefab = this.playerMenuPrefab;
			
			
			
			// Must come after the fields above are set, because refreshUI reads message, type and
			// playerMenuPrefab.
			msgDefinition.refreshUI();
			
			// Requires a UIPanelVisibilityToggler somewhere in the row template, or this line
			// throws.
			prefab.GetComponentInChildren<UIPanelVisibilityToggler>().visibilityManager = this.visibilityManager;
			
				
			// AddChild copies the filled instance, so the temporary one is destroyed on the next
			// line.
			NGUITools.AddChild(grid,prefab);
			Destroy(prefab);
				
		}
		grid.GetComponent<UIGrid>().Reposition();
		
	}
	
	
	
}
