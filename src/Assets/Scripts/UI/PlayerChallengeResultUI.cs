/*
 * Shows the end screen of a player challenge: both racers' names, gangs, leagues, cars and times,
 * the race statistics, and the cash and respect won or lost. Public fields are set before
 * enabling, and OnEnable fades the panel in and calls refreshUI. On a loss the stolen cash and
 * respect are negated and the total is worked out again, and losses show as positive amounts in
 * the loss colour.
 */
using UnityEngine;
using UnityEngine.Assertions;

public class PlayerChallengeResultUI : MonoBehaviour {
	
		/// <summary>
		/// Label and sprite references for one racer's panel; the UI holds one for each racer.
		/// </summary>
		[System.Serializable]
		public class UIPlayer
	{
		public UILabel	playerNameLabel;
		public UILabel	gangNameLabel;
		public UILabel	leagueLabel;
		public UILabel	carNameLabel;
		public UILabel	carTierLabel;
		public UILabel	raceTimeLabel;

		public UISprite	carSprite;
		public UISprite gangSprite;
		public UISprite	leagueSprite;
	}

	[System.Serializable]
	public class UI
	{
		public UISprite mask;
		
		public UIPlayer	firstPlayer;
		public UIPlayer	secondPlayer;
		
		public UILabel	racesWonLabel;
		public UILabel	racesLostLabel;
		public UILabel	playerLevelLabel;
		public UILabel	nitroDonatedLabel;
		public UILabel	nitroReceivedLabel;
		public UILabel	cashStolenLabel;
		public UILabel	perfectStartLabel;
		public UILabel	perfectShiftsLabel;
		public UILabel	goodShiftsLabel;
		public UILabel	respectStolenLabel;
		public UILabel	totalEarnedCashLabel;

		public UILabel winMessageLabel;
		public UILabel loseMessageLabel;

		public UISprite[] winnerIcons;
	}
	
	[System.Serializable]
	public class PlayerData
	{
		public string name;
		public string gangName;
		public int	gangSymbol;
		public int	league;

		public string	carName;
		public string	carTier;
	
		public float raceTime;
	}
	
	public enum Result
	{
		WIN=0,
		LOSE
	}

	public Color 	winMaskColor;
	public Color 	loseMaskColor;
	
	public int	racesWon;
	public int	racesLost;
	public int	playerLevel;
	public int	nitroDonated;
	public int	nitroReceived;
	public int	cashStolen;
	public int	perfectStart;
	public int	perfectShifts;
	public int	goodShifts;
	public int	decalBonus;
	public int	respectStolen;
	private int	totalEarnedCash;
	
	public Color cashDefaultColor;
	public Color cashGainColor;
	public Color cashLossColor;
	
	/// <summary>
	/// {0:n0} groups thousands and shows no decimals, so 12345 shows as $ 12,345 in an English
	/// culture.
	/// </summary>
	public string cashFormat = "$ {0:n0}";
	/// <summary>
	/// "0,0" groups thousands and pads to at least two digits, so 7 shows as 07 and 1500 as 1,500.
	/// </summary>
	public string leagueFormat = "0,0";
	
	public Result result;
	
	public UI	ui = new UI();

	public PlayerData	firstPlayerData = new PlayerData();
	public PlayerData	secondPlayerData = new PlayerData();

	public Color respectGainColor = Color.green;
	public Color respectLossColor = Color.red;

	public Color cashWinColor = Color.green;
	public Color respectWinColor = Color.green;

	public float fadeInTime = 2.0f;

	private void OnEnable()
	{
		// Alpha is set to zero first so that the fade starts from invisible on every enable.
		gameObject.GetComponent<UIPanel>().alpha = 0;
		TweenAlpha.Begin(gameObject, fadeInTime, 1.0f);
		refreshUI();
	}
	
	public void refreshUI()
	{
		ui.racesWonLabel.text 			= racesWon.ToString();
		ui.racesLostLabel.text			= racesLost.ToString();
		ui.playerLevelLabel.text		= playerLevel.ToString();
		ui.nitroDonatedLabel.text		= nitroDonated.ToString();
		ui.nitroReceivedLabel.text		= nitroReceived.ToString();
		ui.cashStolenLabel.text 		= string.Format(cashFormat, cashStolen);
		ui.perfectStartLabel.text 		= string.Format(cashFormat, perfectStart);
		ui.perfectShiftsLabel.text 		= string.Format(cashFormat, perfectShifts);
		ui.goodShiftsLabel.text 		= string.Format(cashFormat, goodShifts);
		ui.respectStolenLabel.text		= respectStolen.ToString();
		
		// decalBonus has no label of its own and appears only in this sum; for example 500 + 100 +
		// 50 + 25 + 0 gives 675.
		totalEarnedCash = cashStolen + perfectStart + perfectShifts + goodShifts + decalBonus;
		ui.totalEarnedCashLabel.text 	= string.Format(cashFormat, totalEarnedCash);
		
		ui.firstPlayer.playerNameLabel.text	= firstPlayerData.name;
		ui.firstPlayer.gangNameLabel.text	= firstPlayerData.gangName;
		// A racer with no gang gets the icon hidden rather than looked up.
		if((firstPlayerData.gangName != null) && (firstPlayerData.gangName != string.Empty))
		{
			ui.firstPlayer.gangSprite.spriteName = ClanServerHandler.GANG_ICON_LIST[firstPlayerData.gangSymbol];
		} else {
			NGUITools.SetActive(ui.firstPlayer.gangSprite.gameObject, false);
		}
		// Only the first player's league uses leagueFormat; the second player's league uses plain
		// ToString.
		ui.firstPlayer.leagueLabel.text		= firstPlayerData.league.ToString(leagueFormat);
		ui.firstPlayer.carNameLabel.text	= firstPlayerData.carName;
		ui.firstPlayer.carTierLabel.text	= firstPlayerData.carTier;
		ui.firstPlayer.raceTimeLabel.text	= Calculator.ToTime(firstPlayerData.raceTime, "{0:00}:{1:00}:{2:00}");

		ui.secondPlayer.playerNameLabel.text	= secondPlayerData.name;
		ui.secondPlayer.gangNameLabel.text	= secondPlayerData.gangName;
		if((secondPlayerData.gangName != null) && (secondPlayerData.gangName != string.Empty))
		{
			ui.secondPlayer.gangSprite.spriteName = ClanServerHandler.GANG_ICON_LIST[secondPlayerData.gangSymbol];
		} else {
			NGUITools.SetActive(ui.secondPlayer.gangSprite.gameObject, false);
		}
		ui.secondPlayer.leagueLabel.text		= secondPlayerData.league.ToString();
		ui.secondPlayer.carNameLabel.text		= secondPlayerData.carName;
		ui.secondPlayer.carTierLabel.text		= secondPlayerData.carTier;
		ui.secondPlayer.raceTimeLabel.text		= Calculator.ToTime(secondPlayerData.raceTime, "{0:00}:{1:00}:{2:00}");
		
		if(result == Result.LOSE)
		{
			foreach (UISprite sprite in ui.winnerIcons)
			{
				if((secondPlayerData.gangName != null) && (secondPlayerData.gangName != string.Empty))
				{
					sprite.spriteName = ClanServerHandler.GANG_ICON_LIST[secondPlayerData.gangSymbol];
				} else {
					NGUITools.SetActive(sprite.gameObject, false);
				}
			}
			// The fields themselves change sign, so they stay negative after a loss, and calling
			// refreshUI again flips them back.
			cashStolen *= -1;
			respectStolen *= -1;
			// With cashStolen negated from 500 to -500 and bonuses of 100, 50 and 25, the total
			// becomes -325.
			totalEarnedCash = cashStolen + perfectStart + perfectShifts + goodShifts + decalBonus;
			ui.totalEarnedCashLabel.text = string.Format(cashFormat, totalEarnedCash);
			
			// Gain colours are set first as defaults, and the checks below change the labels whose
			// values are negative.
			ui.cashStolenLabel.color 	= cashGainColor;
			ui.perfectStartLabel.color 	= cashGainColor;
			ui.perfectShiftsLabel.color 	= cashGainColor;
			ui.goodShiftsLabel.color 	= cashGainColor;
			ui.respectStolenLabel.color	= respectLossColor;
			ui.totalEarnedCashLabel.color = cashGainColor;
			
			// A negative amount is shown as a positive number in the loss colour, so -500 shows as
			// $ 500.
			if(cashStolen < 0)
			{
				ui.cashStolenLabel.color = cashLossColor;
				ui.cashStolenLabel.text = string.Format(cashFormat, cashStolen * -1);
			}
			else
			{
				ui.respectStolenLabel.color = cashLossColor;
				ui.cashStolenLabel.text = string.Format(cashFormat, cashStolen);
			}
			
			if(respectStolen < 0)
			{
				ui.respectStolenLabel.color = respectLossColor;
				ui.respectStolenLabel.text = (respectStolen * -1).ToString();
			}
			else
			{
				ui.respectStolenLabel.color = respectLossColor;
				ui.respectStolenLabel.text = respectStolen.ToString();
			}
			
			if(totalEarnedCash < 0)
			{
				ui.totalEarnedCashLabel.color = cashLossColor;
				ui.totalEarnedCashLabel.text = string.Format(cashFormat, totalEarnedCash * -1);
			}
			ui.winMessageLabel.gameObject.SetActive(false);
			ui.loseMessageLabel.gameObject.SetActive(true);
			
			ui.mask.color = loseMaskColor;
		}
		else
		{
			// On a win the winner icons show the first player's gang symbol, or are hidden when
			// that player has no gang.
			foreach (UISprite sprite in ui.winnerIcons)
			{
				if((firstPlayerData.gangName != null) && (firstPlayerData.gangName != string.Empty))
				{
					sprite.spriteName = ClanServerHandler.GANG_ICON_LIST[firstPlayerData.gangSymbol];
				} else {
					NGUITools.SetActive(sprite.gameObject, false);
				}
			}
			
			
			
			ui.cashStolenLabel.color 	= cashWinColor;
			ui.perfectShiftsLabel.color 	= cashDefaultColor;
			ui.perfectStartLabel.color 	= cashDefaultColor;
			ui.goodShiftsLabel.color 	= cashDefaultColor;
			ui.respectStolenLabel.color	= respectGainColor;
			ui.totalEarnedCashLabel.color = cashWinColor;
			
			ui.winMessageLabel.gameObject.SetActive(true);
			ui.loseMessageLabel.gameObject.SetActive(false);
			
			ui.mask.color = winMaskColor;

		}
	}
}
