/*
 * On click, empties the name input and saves ObscuredPrefs to storage.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class NameSetAction : MonoBehaviour {
	public UIInput nameInput;
	
	void OnClick(){
		nameInput.text = string.Empty;
		ObscuredPrefs.Save();
	}
}
