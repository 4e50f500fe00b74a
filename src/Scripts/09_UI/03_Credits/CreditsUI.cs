/*
 * Scrolls the credits grid upward until its last child is more than 1.5 units above the grid's
 * parent.
 */
using UnityEngine;

public class CreditsUI : MonoBehaviour 
{
	public UIGrid grid;

	private Transform lastChild;

	public float scrollSpeed = 1f;

	void Start()
	{
		// The grid needs at least one child at Start; children added later are not tracked.
		lastChild = grid.transform.GetChild(grid.transform.childCount - 1) as Transform;
	}

	public bool isDoneScrolling
	{
		get
		{
			Vector3 posLastChild = lastChild.transform.position;

			return posLastChild.y - grid.transform.parent.position.y > 1.5f;
		}
	}

	void LateUpdate()
	{
		if(!isDoneScrolling)
		{
			// scrollSpeed is in world units per second, independent of frame rate.
			grid.transform.position += Vector3.up*Time.deltaTime*scrollSpeed;
		}
	}
}
