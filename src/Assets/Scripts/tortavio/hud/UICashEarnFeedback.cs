/*
 * Listens for AddCashEvent and, for each positive amount, spawns a floating cash prefab as a
 * sibling of this object at its local position and rotation. Zero or negative amounts spawn
 * nothing.
 */
using UnityEngine;

public class UICashEarnFeedback : MonoBehaviour {

	public GameObject cashEarnPrefab;

	void OnEnable(){
		Events.instance.AddListener<AddCashEvent>(OnAddCash);
	}
	
	void OnDisable(){
		Events.instance.RemoveListener<AddCashEvent>(OnAddCash);
	}
	
	void OnAddCash(AddCashEvent e){
		addCash(e.value);
	}


	public void addCash(int value){
		if(value <= 0)
			return;
		if(cashEarnPrefab != null){
			GameObject go = GameObject.Instantiate(cashEarnPrefab, Vector3.zero, Quaternion.identity) as GameObject;
			go.transform.parent = this.transform.parent;
			go.transform.localPosition = this.transform.localPosition;
			go.transform.localRotation = this.transform.localRotation;
			go.transform.localScale = Vector3.one;
			UIEarnCash euXP = go.GetComponent<UIEarnCash>();
			// Set right after Instantiate and before the new object's Start runs, so its label
			// shows this amount.
			euXP.Cash = value;
		}
	}
}
