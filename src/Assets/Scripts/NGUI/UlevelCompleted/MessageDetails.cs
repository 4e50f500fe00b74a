/*
 * Shows the text of a message when the message server handler raises MessageLoaded, and stores its
 * id and type. acceptMessage and deleteMessage then act on that stored id.
 */
using UnityEngine;

public class MessageDetails : MonoBehaviour {

	public MessageServerHandler serverHandler;
	public ClanServerHandler cServerHandler;
	
	public UILabel textLbl;
	public int id;
	public int type;
	public GameObject acceptBtn,deleteBtn;
	
	
	
	
	void Start () {
		this.serverHandler.MessageLoaded+=serverHandler_MessageLoaded;
	}
	
	void serverHandler_MessageLoaded (Message msg) {
	
		this.textLbl.text = msg.text;	
		this.id = msg.id;			
		this.type = msg.type;
		// Delete is always shown once a message has loaded.
		NGUITools.SetActive(deleteBtn,true);
		// Type 1 hides accept and types 2 and 3 show it. Any other value leaves accept as it was.
		switch (this.type) {
			case 1: //message
				NGUITools.SetActive(acceptBtn,false);
				break;
			case 2: //invite
			case 3:
				NGUITools.SetActive(acceptBtn,true);
				break;
		}
	}
	
	public void acceptMessage () {
		this.serverHandler.acceptMessage(this.id);
	}
	
	public void deleteMessage () {
		this.serverHandler.deleteMessage(this.id);
	}
}
