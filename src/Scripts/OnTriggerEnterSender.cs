/*
 * Broadcasts every trigger entry as an event carrying the collider and this GameObject.
 */
using UnityEngine;

public class OnTriggerEnterSender : MonoBehaviour
{	
	void OnTriggerEnter(Collider other)
	{
		Events.instance.Raise(new OnTriggerEnterEvent(other, gameObject));
	}
}
