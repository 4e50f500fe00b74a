/*
 * Shows one random tip on this object's UILabel each time it is enabled. Random.Range excludes
 * tips.Count, so every index is valid, but an empty list throws.
 */
using UnityEngine;
using System.Collections.Generic;

public class LoadingTip : MonoBehaviour {
	
	public List<string> tips;
	
	public List<string> showInScenes;
	
	void OnEnable()
	{
		GetComponent<UILabel>().text = tips [Random.Range (0, tips.Count)];
	}
}
