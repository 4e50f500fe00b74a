/*
 * Shows or hides a configured list of GameObjects when the action is entered, with each item
 * applying its own Show or Hide choice in array order.
 */
using UnityEngine;

public class ActiveDeactiveGameObjectsAction : Action {
	
	public Item[] items;

	public override void OnEnter(){
		foreach(Item item in items){
			item.execute();
		}
	}

	[System.Serializable]
	public class Item{
		public GameObject gameObject;
		public Action action;
		public enum Action { Show, Hide};

		public void execute(){
			switch(action){
			case Action.Show:
				gameObject.SetActive(true);
				break;
			case Action.Hide:
				gameObject.SetActive(false);
				break;
			}
		}
	}


}
