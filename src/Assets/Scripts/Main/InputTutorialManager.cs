/*
 * MonoBehaviour whose Start and Update callbacks contain no code.
 */
using UnityEngine;

public class InputTutorialManager : MonoBehaviour {
	void Start () {
	
	}
	
	void Update () {
	
	}

}
