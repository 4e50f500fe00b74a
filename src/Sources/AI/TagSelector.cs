using System.Collections.Generic;
using UnityEngine;

// A list of tags set in the inspector; the AI sensors ignore objects that carry one of them.
[System.Serializable]
public class TagSelector
{
	public List<string> tags = new List<string>();

	public bool contains(GameObject go)
	{
		return go != null && tags.Contains(go.tag);
	}
}
