/*
 * On click, sends the input text as a clan message, then clears the input.
 */
using UnityEngine;

public class ClanMessageSendAction : MonoBehaviour {
	
	public MessageServerHandler serverHandler;
	public UIInput textLbl;
	
	void OnClick(){
		serverHandler.sendClanMessage(textLbl.text);
		textLbl.text = string.Empty;
		
	}
}
