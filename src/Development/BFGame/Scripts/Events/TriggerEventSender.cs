/*
 * Raises an enter event on the global event bus each time a collider enters this trigger, carrying
 * the other collider and this GameObject.
 */
using UnityEngine;

public class TriggerEventSender : MonoBehaviour {
	void OnTriggerEnter(Collider other){
		Events.instance.Raise(new OnTriggerEnterEvent(other, gameObject));
	}
}
