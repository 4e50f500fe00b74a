/*
 * Holds a player ranking row's labels and gang sprite; Awake removes any UIPanel on the row.
 */
using UnityEngine;

public class UserRankingItem : MonoBehaviour
{
	public UILabel playerName;
	public UILabel playerRespect;
	public UILabel playerRank;
	public UILabel playerGang;

	public UISprite playerGangSymbol;

	void Awake()
	{
		Destroy(transform.GetComponent<UIPanel>());
	}
}
