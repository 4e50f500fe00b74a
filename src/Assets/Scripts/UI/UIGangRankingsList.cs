/*
 * Clan rankings table: each enable asks the ClanServerHandler for the list, and the loaded
 * callback rebuilds the grid from scratch, one GangRankingItem per clan, with rank following list
 * order.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIGangRankingsList : MonoBehaviour
{ 
	public UIGrid uIGrid;
	public GameObject UserRankingItemPrefab;
	private ClanServerHandler _serverHandler;
	public ClanListManager listManager;

	public float verticalOffset = -82f;

	bool firstLoad = true;

	void OnEnable()
	{
		load();
	}

	void RankingListLoaded(List<SrvClan> list)
	{
		Debug.LogError("LOADING");
		// Old rows are cleared even when the new list is null, which leaves the grid empty.
		while (uIGrid.transform.childCount > 0) 
		{
			GameObject gameObject = uIGrid.transform.GetChild(0).gameObject; 
			NGUITools.DestroyImmediate(gameObject);
			NGUITools.Destroy(gameObject);
		}
		int rank = 1;
		if(list != null && uIGrid != null && UserRankingItemPrefab != null) 
		{
			for(int i=0; i < list.Count; i++) {

				Transform newItem = ((GameObject)Instantiate(UserRankingItemPrefab, Vector3.zero, Quaternion.identity)).transform;
				GangRankingItem itemRankingHandler = (GangRankingItem)newItem.GetComponent(typeof(GangRankingItem));

				newItem.parent = uIGrid.transform;
				newItem.localScale = Vector3.one;
				// Rows are stacked by verticalOffset: with -82 the third row (i = 2) sits at y =
				// -164.
				newItem.localPosition = new Vector3(0, i * verticalOffset, 0);
				newItem.localEulerAngles = Vector3.zero;
				newItem.gameObject.name = list[i].name;

				itemRankingHandler.gangName.text = list[i].name;
				itemRankingHandler.gangRespect.text = list[i].totalRespect.ToString();
				itemRankingHandler.gangSymbol.spriteName = ClanServerHandler.GANG_ICON_LIST[list[i].symbolId];
				// symbolId must be a valid index into GANG_ICON_LIST; the member count is shown
				// against a fixed 50.
				itemRankingHandler.gangMembers.text = string.Format("{0}/50", list[i].memberCount);
				itemRankingHandler.gangId = list[i].id;
				itemRankingHandler.gangRank.text = rank++ + "";
				itemRankingHandler.listManager = listManager;
			}
		}
	}

	public void load()
	{
		_serverHandler = (ClanServerHandler)FindObjectOfType(typeof(ClanServerHandler));
		if(_serverHandler)
		{
			// Subscribes only once per component, since OnEnable calls load on every enable; each
			// call still requests a fresh list.
			if (firstLoad) 
			{
				firstLoad = false;
				_serverHandler.ClanRankingsLoaded += RankingListLoaded;
			}
			_serverHandler.listClanRankings();
		}
		else Debug.Log("RaceServerHandler == null");
	}
}
