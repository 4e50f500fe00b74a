/*
 * One clan ranking row: clicking it passes gangId to listManager.ViewClan, and Awake removes the
 * row's own UIPanel component.
 */
using UnityEngine;

public class GangRankingItem : MonoBehaviour
{
	public ClanListManager listManager;

	public int gangId;
	public UILabel gangName;
	public UILabel gangRespect;
	public UILabel gangRank;
	public UILabel gangMembers;
	public UISprite gangSymbol;

	void OnClick()
	{
		listManager.ViewClan(gangId);
	}

	void Awake()
	{
		Destroy(transform.GetComponent<UIPanel>());
	}
}
