using UnityEngine;

// Base of a target the player has to smash in a trafficking deal (MissionCarSmashTrigger): the arrow
// prefab it shows and where that arrow is parented, and whether the target is out in the scene.
public class SmashTrigger : MonoBehaviour
{
	public GameObject trackingPrefab;
	public GameObject trackingTargetParent;

	public virtual bool isActive
	{
		get { return gameObject.activeSelf; }
		set { gameObject.SetActive(value); }
	}
}
