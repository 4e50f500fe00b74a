/*
 * Each click subtracts amount from the player's cash, without checking the balance first.
 */
using UnityEngine;

public class CashSpend : MonoBehaviour
{
	public int amount;
	
	void OnClick()
	{
        GameManager.Player.cash -= amount;
	}
}
