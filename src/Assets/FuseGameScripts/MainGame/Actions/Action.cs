using UnityEngine;

// Base of the game's actions: a component that a scene lists in a runner (MonoBehaviourAction,
// NGUIButtonAction, UIPanelVisibility, a dialog's goAction) and that does its job when entered.
public class Action : MonoBehaviour {

	public void Enter(){
		OnEnter();
	}

	public virtual void OnEnter(){}
}
