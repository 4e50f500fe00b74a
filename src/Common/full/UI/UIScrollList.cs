/*
 * Requires a BoxCollider and exposes a UIPanel set in the inspector.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
public class UIScrollList : MonoBehaviour
{	
	public UIPanel panel;

	void Start () 
	{
	
	}
	
	void Update () 
	{
	
	}
}
