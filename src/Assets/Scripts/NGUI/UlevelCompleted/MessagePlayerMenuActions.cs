/*
 * A button that, when clicked, calls Invite or ViewGang on the linked menu, depending on action.
 */
using UnityEngine;

public class MessagePlayerMenuActions : MonoBehaviour {

	public MessagePlayerMenu menu;
	public Actions action;
	
	public enum Actions { Invite,ViewGang }

	
	void OnClick () {
		switch (action) {
		case Actions.Invite:
			this.menu.Invite();
			break;
		case Actions.ViewGang:
			this.menu.ViewGang();
			break;
		}
	}
	
	
}
