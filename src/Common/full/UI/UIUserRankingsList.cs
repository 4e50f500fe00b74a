/*
 * Player rankings table: Start finds the UserServerHandler, subscribes to its loaded event and
 * requests the list; the callback clears the grid and adds one UserRankingItem per entry, ranked
 * by list order.
 */
using UnityEngine;

public class UIUserRankingsList : MonoBehaviour
{	
	public UIGrid uIGrid;
	public GameObject UserRankingItemPrefab;
	private UserServerHandler _serverHandler;
	
	public float verticalOffset = -82f;
	
	void Start()
	{
		load();
	}
	
	void RankingListLoaded(UserServerHandler.ServerUserRanking[] list)
	{
		// Clearing runs before the null check, so a null list leaves an empty grid.
		while (uIGrid.transform.childCount > 0) 
		{
			GameObject gameObject = uIGrid.transform.GetChild(0).gameObject; 
			NGUITools.DestroyImmediate(gameObject);
			NGUITools.Destroy(gameObject);
		}
		
		int rank = 1;
		if(list != null && uIGrid != null && UserRankingItemPrefab != null) 
		{
			for(int i=0; i < list.Length; i++)
			{
				Transform newItem = ((GameObject)Instantiate(UserRankingItemPrefab, Vector3.zero, Quaternion.identity)).transform;
				UserRankingItem itemRankingHandler = (UserRankingItem)newItem.GetComponent(typeof(UserRankingItem));

				newItem.parent = uIGrid.transform;
				newItem.localScale = Vector3.one;
				// Each row sits verticalOffset below the previous one, so -82 per row puts i = 2
				// at y = -164.
				newItem.localPosition = new Vector3(0, i * verticalOffset, 0);
				newItem.localEulerAngles = Vector3.zero;
				newItem.gameObject.name = list[i].name;
				
				itemRankingHandler.playerName.text = list[i].name;
				itemRankingHandler.playerRespect.text = list[i].respect.ToString();
				itemRankingHandler.playerGang.text = list[i].gangName;

				// Players without a gang name have the symbol hidden instead of looked up;
				// gangSymbol is indexed into GANG_ICON_LIST only when a name exists.
				if(list[i].gangName != null && list[i].gangName != string.Empty)
				{
					itemRankingHandler.playerGangSymbol.spriteName = ClanServerHandler.GANG_ICON_LIST[list[i].gangSymbol];
				}
				else
				{
					NGUITools.SetActive(itemRankingHandler.playerGangSymbol.gameObject, false);
				}
				itemRankingHandler.playerRank.text = rank++ + "";
			}
		}
	}
	
	public void load()
	{
		_serverHandler = (UserServerHandler) FindObjectOfType(typeof(UserServerHandler));
		if(_serverHandler)
		{
			_serverHandler.RankingListLoaded += RankingListLoaded;
			_serverHandler.GetRankingList();
		}
		else Debug.Log("RaceServerHandler == null");
	}
}
