/*
 * Player or opponent info panel: Start finds the ClanServerHandler, runs the fetch step chosen by
 * show, and then copies the _playerInfo fields into the playerInfoUI labels and sprites.
 */
using UnityEngine;

public class UIPlayerRaceInfo : MonoBehaviour
{
	private ClanServerHandler _clanServerHandler;

	public enum Show
	{
		PlayerInfo, OpponentInfo
	}
	public Show show;
	public DragRaceUI.PlayerInfoUI playerInfoUI = new DragRaceUI.PlayerInfoUI();
	
	private DragRaceUI.PlayerInfo _playerInfo = new DragRaceUI.PlayerInfo();
	
	public UIPanel playerPanel;
	

	void Start()
	{
		_clanServerHandler = (ClanServerHandler) FindObjectOfType(typeof(ClanServerHandler));

		getInfo();
		refreshUI();
	}
	
	void getInfo()
	{
		switch(show)
		{
			case Show.PlayerInfo:
			GetPlayerInfo();
			break;
			case Show.OpponentInfo:
			GetOpponentInfo();
			break;
		}
	}
	
	void GetPlayerInfo()
	{

	}
	
	void GetOpponentInfo()
	{

	}

	public void refreshUI()
	{
		playerInfoUI.nameLabel.text = _playerInfo.name;
		playerInfoUI.gangNameLabel.text = _playerInfo.gangName;
		// n0 formats with group separators and no decimals, so 12345 shows as 12,345 in an English
		// culture.
		playerInfoUI.leagueLabel.text = string.Format("{0:n0}", _playerInfo.league);
		playerInfoUI.carNameLabel.text = _playerInfo.carName;
		playerInfoUI.carTierLabel.text = _playerInfo.carTier;

		// gangSymbol indexes GANG_ICON_LIST and must be in range.
		playerInfoUI.gangIconSprite.spriteName = ClanServerHandler.GANG_ICON_LIST[_playerInfo.gangSymbol];
		playerInfoUI.leagueSprite.spriteName = _playerInfo.leagueSpriteName;
	}
}
