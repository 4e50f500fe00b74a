/*
 * Applies a list of show/hide actions when the button is released. Each item's GameObject is
 * activated or deactivated in list order, and the press itself does nothing.
 */
using UnityEngine;

[System.Serializable]
public class ShowHideGUIButtonItems
{
	public GameObject gameObject;
	
	public enum Action
	{
		Show,
		Hide
	}
	public Action action;
}

public class ShowHideGUIButton : MonoBehaviour 
{
	public ShowHideGUIButtonItems[] items;

	void OnPress(bool isPressed)
	{
		if (!isPressed)
		{
			foreach (var go in items)
			{
				switch (go.action)
				{
					case ShowHideGUIButtonItems.Action.Show:
						go.gameObject.SetActive(true);
						break;
					case ShowHideGUIButtonItems.Action.Hide:
						go.gameObject.SetActive(false);
						break;
				}
			}
		}
	}
}
