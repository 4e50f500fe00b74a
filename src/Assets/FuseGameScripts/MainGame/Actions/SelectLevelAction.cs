/*
 * Loads the level mapped to the item picked in this GameObject's UIPopupList. The first matching
 * entry wins, and an item with no entry does nothing.
 */
using UnityEngine;

public class SelectLevelAction : MonoBehaviour {
	public LoadLevelByListItem[] levels ;

	UIPopupList _popupList;

	void Start(){
		_popupList = (UIPopupList) gameObject.GetComponent(typeof(UIPopupList));
		_popupList.onSelectionChange += onSelectionChange;
	}


	void onSelectionChange(string selectedItem){
		foreach(LoadLevelByListItem level in levels){
			if(selectedItem == level.popupListItemName){
				GameManager.LoadLevel(level.levelName);
				return;
			}
		}
		
	}





	[System.Serializable]
	public class LoadLevelByListItem{
		public string popupListItemName;
		public string levelName;
	}
}
