/*
 * Button that passes its click to the linked ChatMenu, either to view the player's gang or to send
 * an invite, depending on action.
 */
using UnityEngine;

public class ChatMenuActions : MonoBehaviour 
{
	public ChatMenu chatMenu;
	
	public enum Actions
	{
		View,
		Invite
	}
	public Actions action;

	void OnClick()
	{
		switch ( action )
		{
			case Actions.View:
				chatMenu.ViewGang();
				break;
			case Actions.Invite:
				chatMenu.Invite();
				break;
		}
	}
}
