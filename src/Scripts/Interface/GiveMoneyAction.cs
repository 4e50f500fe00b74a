/*
 * Adds 10000 to the player's cash on each click.
 */
using UnityEngine;

public class GiveMoneyAction : MonoBehaviour {
	
	public TopPanel topPanel;
	
	void OnClick()
	{
		GameManager.Player.cash += 10000;
	}
}
