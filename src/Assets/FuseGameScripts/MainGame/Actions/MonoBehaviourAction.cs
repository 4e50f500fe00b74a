/*
 * Calls Enter once at Start on each non-null action in onStartActions.
 */
using UnityEngine;

public class MonoBehaviourAction : MonoBehaviour {
	public Action[] onStartActions;

	void Start(){
		foreach(Action action in onStartActions){
			if(action != null){
				action.Enter();
			}
		}
	}
	

}
