/*
 * Deactivates its GameObject through NGUI once `time` seconds have passed since Awake.
 */
using UnityEngine;

public class HideTimer : MonoBehaviour {

	public float time = 3;

	float counter = 0;
	void Awake () {
		counter = 0;
	}

	void Update () {
		if (counter < time) {
			counter += Time.deltaTime;
			if (counter >= time) {
				NGUITools.SetActive(gameObject, false);	
			}
		}
	}
}
