/*
 * Fills one race-result row from a RaceDataSummary. This covers the win/lose banner, cash and
 * respect, two player panels with times and gang icons, time bars comparing the two times, the
 * player-menu caller and a timestamp. offensive decides which panel shows the user and which shows
 * the opponent. The manager sets raceData, offensive and settings.playerMenuPrefab before calling
 * refreshUI.
 */
using System;
using UnityEngine;

using System.Xml.Serialization;

public class RaceDataDefinition : MonoBehaviour {
	
	public RaceDataSummary raceData;

	public bool offensive = true;


	[SerializeField]
	public Settings settings = new Settings();

	
	public void refreshUI () {
		settings.ui.cashLabel.text = string.Format(this.settings.formats.cashFormat,raceData.cashResult);
		settings.ui.respectLabel.text = raceData.respectResult.ToString();
		// Only win equal to "Y" counts as a win; any other value, including null, shows the loss
		// colour and message.
		settings.ui.resultBg.color = raceData.win=="Y" ? this.settings.formats.resultColorPositive : this.settings.formats.resultColorNegative;
		settings.ui.resultLabel.text = raceData.win=="Y" ? this.settings.formats.winMessage : this.settings.formats.loseMessage;
		
		RaceDataDefinition.Player player1;
		RaceDataDefinition.Player player2;
		// Locals player1 and player2 always receive the user's and the opponent's data. When
		// offensive is set, the user goes into the ui.player2 panel and the opponent into
		// ui.player1.
		if (offensive) {
			player1 = settings.ui.player2;
			player2 = settings.ui.player1;
		} else {
			player1 = settings.ui.player1;
			player2 = settings.ui.player2;
		}
		
		player1.gangLabel.text = raceData.playerGang;
		player1.nameLabel.text = raceData.playerName;
		// A negative time is shown as "Disconnected". Otherwise "n2" gives two decimals, for
		// example 12.345 becomes "12.35".
		if (raceData.userTime >= 0) {
			player1.pbLabel.text = raceData.userTime.ToString("n2");
		} else {
			player1.pbLabel.text =  "Disconnected";
		}
		
		player1.respectLabel.text = raceData.playerRespect+"";
		player1.playerId = raceData.userId;
		player1.playerGangId = raceData.playerGangId;
		// With no gang, the icon is deactivated here and is not reactivated by this method.
		if (raceData.playerGangId>0) {
			player1.gangIco.spriteName = ClanServerHandler.GANG_ICON_LIST[raceData.playerGangSymbol];
		} else {
			NGUITools.SetActive(player1.gangIco.gameObject,false);
		}
		
		player2.gangLabel.text = raceData.opponentGang;
		player2.nameLabel.text = raceData.opponentName;
		if (raceData.opponentTime >= 0) {
			player2.pbLabel.text = raceData.opponentTime.ToString("n2");
		} else {
			player2.pbLabel.text =  "Disconnected";
		}
		player2.respectLabel.text = raceData.opponentRespect + "";
		player2.playerId = raceData.opponentId;
		player2.playerGangId = raceData.opponentGangId;
		if (raceData.opponentGangId>0) {
			player2.gangIco.spriteName = ClanServerHandler.GANG_ICON_LIST[raceData.opponentGangSymbol];
		} else {
			NGUITools.SetActive(player2.gangIco.gameObject,false);
		}
		
		// The larger time gets the negative colour and a shortened bar, 1 − difference/own time,
		// while the other bar is full. For example, user 12 and opponent 10 give the user 1 − 2/12
		// ≈ 0.83 and the opponent 1. Equal times take the else branch, which fills both bars.
		if (raceData.userTime > raceData.opponentTime) {
			player1.pbSprite.color = this.settings.formats.timeColorNegative;
			player2.pbSprite.color = this.settings.formats.timeColorPositive;
			player1.timePb.setValue(1f-(float)(raceData.userTime-raceData.opponentTime)/raceData.userTime);
			player2.timePb.setValue(1f);
		} else {
			player1.pbSprite.color = this.settings.formats.timeColorPositive;
			player2.pbSprite.color = this.settings.formats.timeColorNegative;
			player1.timePb.setValue(1f);
			player2.timePb.setValue(1f-(float)(raceData.opponentTime-raceData.userTime)/raceData.opponentTime);
		}
		
		// Uses the ui.player1 panel's ids, which belong to the opponent when offensive is true and
		// to the user otherwise.
		MessagePlayerMenuCaller mpmc = GetComponentInChildren<MessagePlayerMenuCaller>();
		mpmc.playerId = settings.ui.player1.playerId;
		mpmc.playerGangId = settings.ui.player1.playerGangId;
		mpmc.playerMenuPrefab = this.settings.playerMenuPrefab;
		
		// The shared player menu starts hidden after each refresh.
		NGUITools.SetActive(settings.playerMenuPrefab.gameObject,false);
		
		// raceTs is parsed and measured from 1970-01-01. The label shows whole hours and the 0–59
		// minute part through msgTimeFormat.
		TimeSpan lCreatedDate = Convert.ToDateTime( raceData.raceTs ) - new DateTime(1970,1,1);
		settings.ui.tsLabel.text = string.Format(this.settings.formats.msgTimeFormat,(int)lCreatedDate.TotalHours,lCreatedDate.Minutes);
	}
	
	/// <summary>
	/// Scene references for the shared parts of the row and the two player panels.
	/// </summary>
	[Serializable]
	public class UI {
		public UISprite resultBg;
		public UILabel resultLabel;
		public UILabel respectLabel;
		public UILabel cashLabel;
		public UILabel tsLabel;
		
		public RaceDataDefinition.Player player1 = new RaceDataDefinition.Player();
		
		public RaceDataDefinition.Player player2 = new RaceDataDefinition.Player();
	}
	
	/// <summary>
	/// Inspector-set values for refreshUI: the shared player menu, UI references and formats.
	/// </summary>
	[Serializable]
	public class Settings {
		
		public MessagePlayerMenu playerMenuPrefab;
		
		public UI ui = new UI();
		
		public Formats formats = new Formats();
		
	}
	
	/// <summary>
	/// Text formats, messages and colours used by refreshUI.
	/// </summary>
	[Serializable]
	public class Formats {
		public string cashFormat = "$ {0}";
		public string msgTimeFormat = "{0}h {1}m ago";
		public string raceTimeFormat = "s\\.ff\\s";
		
		public string winMessage = "You won";
		public string loseMessage = "You lost";
		
		public Color resultColorPositive = Color.green;
		public Color resultColorNegative = Color.red;
		
		public Color timeColorPositive = Color.green;
		public Color timeColorNegative = Color.red;
		
	}
	
	/// <summary>
	/// Widgets for one side of the race. playerId and playerGangId are filled by refreshUI and read
	/// for the player-menu caller.
	/// </summary>
	[Serializable]
	public class Player {
		public UILabel nameLabel;
		public UILabel gangLabel;
		public UILabel respectLabel;
		
		public UISprite gangIco;
		
		public ProgressBar timePb;
		public UISprite pbSprite;
		public UILabel pbLabel;
		
		public int playerId;
		public int playerGangId;
	}
}
