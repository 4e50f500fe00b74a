/*
 * On click, deletes the shown message through its details component.
 */
using UnityEngine;

public class MessageDeleteAction : MonoBehaviour {
	
	public MessageDetails messageDetails;
	
	void OnClick(){
		messageDetails.deleteMessage();
	}
}
