/*
 * On click, sends the input text as a request to the definition's clan id, then clears the input.
 */
using UnityEngine;

public class RequestMessageSendAction : MonoBehaviour {
	
	public MessageServerHandler serverHandler;
	public ClanDefinition def;
	public UIInput textLbl;
	
	void OnClick(){
		serverHandler.sendRequestMessage(textLbl.text, def.clan.id);
		textLbl.text = string.Empty;
	}
}
