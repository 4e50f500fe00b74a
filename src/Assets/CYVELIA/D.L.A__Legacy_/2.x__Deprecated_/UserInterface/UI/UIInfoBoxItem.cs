/*
 * Holds the labels, background and delay of one info box entry. On click it logs its ID and raises
 * UIInfoBoxItemClickEvent carrying itself.
 */
using UnityEngine;
using System;

public class UIInfoBoxItem : MonoBehaviour {
	public string ID;
	public UILabel title;
	public UILabel timeInfo;
	public UILabel time;
	public UISprite bg;
	
	public Action clickAction;
	
	public RealTimeDelay realTimeDelay;
	
	void OnClick () {
		Debug.Log(ID);
		
		Events.instance.Raise(new UIInfoBoxItemClickEvent(this));	
	}
}
