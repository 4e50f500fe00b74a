/*
 * When an object on the Player layer enters the trigger, the camera shakes using the configured
 * intensity and delay.
 */
using UnityEngine;

public class CameraShakeTrigger : MonoBehaviour {

	public float shakeIntensity = 0.003f;
	public float shakeDelay = 0.01f;
	
	void OnTriggerEnter(Collider other)
	{
		if(other.gameObject.layer == LayerMask.NameToLayer("Player"))
		{
			Debug.Log("CameraShakeTrigger");
			CameraManager.Shake.doShake(shakeIntensity, shakeDelay);
		}
	}
	
	
	
	/// <summary>
	/// Draws a white wire box centred on the object and sized by its local scale.
	/// </summary>
	void OnDrawGizmos(){
		Gizmos.color = Color.white;
		Gizmos.DrawWireCube(transform.position, transform.localScale);
	}
}
