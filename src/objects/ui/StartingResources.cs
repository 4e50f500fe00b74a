/*
 * Overwrites the player's cash and gold with the inspector values once, on the first LateUpdate.
 */
using UnityEngine;

public class StartingResources : MonoBehaviour
{
	public int cash;

	public int gold;

	private bool set;

	private void LateUpdate()
	{
		if (!set)
		{
			set = true;
			GameManager.Player.cash = cash;
			GameManager.Player.gold = gold;
		}
	}
}
