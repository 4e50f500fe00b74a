using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The leaderboard screen: shows one of LeaderboardDatabaseManager's lists (top players, the player's own
/// position, Facebook friends) in its rows, or the loading label while that list is loading.
/// </summary>
public class AzureLederboardUI : MonoBehaviour
{
	public enum State { TopPlayers, MyPosition, MyFriends }

	public State state = State.TopPlayers;
	public MiniLeaderboardUIItem[] rows = new MiniLeaderboardUIItem[0];
	public GameObject loadingLabel;

	void OnEnable()
	{
		setState(state);
	}

	public void setState(State state)
	{
		this.state = state;
		LeaderboardDatabaseManager db = LeaderboardDatabaseManager.Singleton;
		if (db == null) return;

		List<WALeaderboardDisplayData> list;
		bool loading;
		switch (state)
		{
			case State.MyPosition: list = db.myPosition; loading = db.myPositionIsLoading; break;
			case State.MyFriends: list = db.facebookFriends; loading = db.facebookFriendsIsLoading; break;
			default: list = db.topPlayers; loading = db.topPlayersIsLoading; break;
		}

		if (loadingLabel != null) NGUITools.SetActive(loadingLabel, loading);
		for (int i = 0; i < rows.Length; i++)
		{
			if (rows[i] == null) continue;
			if (i < list.Count)
				rows[i].SetData(list[i].name ?? string.Empty, list[i].number, list[i].profileImage);
			else
				rows[i].gameObject.SetActive(false);
		}
	}
}
