/*
 * Fills a police-challenge result panel from public counters, cash amounts and two players'
 * details. refreshUI must be called after the fields are set. It writes every label, sums the cash
 * amounts into a total, and colours the cash labels and switches the win or lose messages
 * according to result.
 */
using UnityEngine;
using System;

public class PoliceChallengeResultUI : MonoBehaviour 
{
	public enum Result
	{
		WIN,
		LOSE
	}

	public int racesWon;
	public int racesLost;
	public int buyouts;
	public int dealsStopped;
	public int getaways;
	public int rewardOrFare;
	public int perfectStart;
	public int perfectShifts;
	public int goodShifts;
	public int decalBonus;
	public int dealWaresStolen;
	private int totalEarnedCash;

	public Color cashDefaultColor;
	public Color cashGainColor;
	public Color cashLossColor;

	/// <summary>
	/// n0 adds thousands separators and no decimals, so 12345 shows as "$ 12,345".
	/// </summary>
	public string cashFormat = "$ {0:n0}";
	/// <summary>
	/// A custom numeric format with grouping and at least two digits. League 5 shows as "05" and
	/// 1234 as "1,234".
	/// </summary>
	public string leagueFormat = "0,0";

	public UI ui = new UI ();
	public PlayerInfo firstPlayer = new PlayerInfo();
	public PlayerInfo secondPlayer = new PlayerInfo();
	public Result result;
		
	public void refreshUI()
	{
		ui.racesWonLabel.text = racesWon.ToString ();
		ui.racesLostLabel.text = racesLost.ToString ();
		ui.buyoutsLabel.text = buyouts.ToString ();
		ui.dealsStoppedLabel.text = dealsStopped.ToString ();
		ui.getawaysLabel.text = getaways.ToString ();

		ui.rewardOrFareLabel.text = string.Format (cashFormat, rewardOrFare);
		ui.perfectStartLabel.text = string.Format (cashFormat, perfectStart);
		ui.perfectShiftsLabel.text = string.Format (cashFormat, perfectShifts);
		ui.goodShiftsLabel.text = string.Format (cashFormat, goodShifts);
		ui.decalBonusLabel.text = string.Format (cashFormat, decalBonus);
		ui.dealWaresStolenLabel.text = string.Format (cashFormat, dealWaresStolen);


		// The total is computed after the individual labels are written, so those labels keep
		// their signed values unless changed below.
		totalEarnedCash = rewardOrFare + perfectStart + perfectShifts + goodShifts
						+ decalBonus + dealWaresStolen;

		ui.totalEarnedCashLabel.text = string.Format (cashFormat, totalEarnedCash);

		ui.firstPlayer.playerNameLabel.text = firstPlayer.name;
		ui.firstPlayer.gangNameLabel.text = firstPlayer.gangName;
		ui.firstPlayer.leagueLabel.text = firstPlayer.league.ToString(leagueFormat);
		ui.firstPlayer.carNameLabel.text = firstPlayer.carName;
		ui.firstPlayer.carTierLabel.text = firstPlayer.carTier;
		ui.firstPlayer.raceTimeLabel.text = firstPlayer.raceTime.ToString();


		ui.secondPlayer.playerNameLabel.text = secondPlayer.name;
		ui.secondPlayer.gangNameLabel.text = secondPlayer.gangName;
		ui.secondPlayer.leagueLabel.text = secondPlayer.league.ToString(leagueFormat);
		ui.secondPlayer.carNameLabel.text = secondPlayer.carName;
		ui.secondPlayer.carTierLabel.text = secondPlayer.carTier;
		ui.secondPlayer.raceTimeLabel.text = secondPlayer.raceTime.ToString();

		// On a loss, every cash label is first set to the gain colour. Then the reward, stolen
		// wares and total are switched to the loss colour and shown without their minus sign when
		// negative. For example, -500 appears as "$ 500" in the loss colour. Other negative
		// amounts keep their sign.
		if (result == Result.LOSE) 
		{
			ui.rewardOrFareLabel.color = cashGainColor;
			ui.perfectStartLabel.color = cashGainColor;
			ui.perfectShiftsLabel.color = cashGainColor;
			ui.goodShiftsLabel.color = cashGainColor;
			ui.decalBonusLabel.color = cashGainColor;
			ui.dealWaresStolenLabel.color = cashGainColor;
			ui.totalEarnedCashLabel.color = cashGainColor;

			if (rewardOrFare < 0)
			{
				ui.rewardOrFareLabel.color = cashLossColor;
				ui.rewardOrFareLabel.text = string.Format (cashFormat, (rewardOrFare * -1));
			}
			if (dealWaresStolen < 0)
			{
				ui.dealWaresStolenLabel.color = cashLossColor;
				ui.dealWaresStolenLabel.text = string.Format (cashFormat, (dealWaresStolen * -1));
			}
			if (totalEarnedCash < 0)
			{
				ui.totalEarnedCashLabel.color = cashLossColor;
				ui.totalEarnedCashLabel.text = string.Format (cashFormat, (totalEarnedCash * -1));
			}

			ui.winMessageLabel.gameObject.SetActive (false);
			ui.loseMessageLabel.gameObject.SetActive (true);
			ui.winRewardLabel.gameObject.SetActive (false);
			ui.loseFareLabel.gameObject.SetActive (true);
		}
		else
		{
			ui.rewardOrFareLabel.color = cashDefaultColor;
			ui.perfectStartLabel.color = cashDefaultColor;
			ui.perfectShiftsLabel.color = cashDefaultColor;
			ui.goodShiftsLabel.color = cashDefaultColor;
			ui.decalBonusLabel.color = cashDefaultColor;
			ui.dealWaresStolenLabel.color = cashDefaultColor;
			ui.totalEarnedCashLabel.color = cashDefaultColor;

			ui.winMessageLabel.gameObject.SetActive (true);
			ui.loseMessageLabel.gameObject.SetActive (false);
			ui.winRewardLabel.gameObject.SetActive (true);
			ui.loseFareLabel.gameObject.SetActive (false);
		}
	}

	/// <summary>
	/// Inspector-assigned labels and sprites for one player's row. refreshUI fills only the labels.
	/// </summary>
	[Serializable]
	public class UIPlayer
	{
		public UILabel playerNameLabel;
		public UILabel gangNameLabel;
		public UILabel leagueLabel;
		public UILabel carNameLabel;
		public UILabel carTierLabel;
		public UILabel raceTimeLabel;
		public UISprite carSprite;
		public UISprite gangSprite;
		public UISprite leagueSprite;
	}

	/// <summary>
	/// Groups every label refreshUI writes. All of them must be assigned, or refreshUI will fail on
	/// the first missing one.
	/// </summary>
	[Serializable]
	public class UI
	{
		//first player
		public UIPlayer firstPlayer;

		//second player
		public UIPlayer secondPlayer;
			
		//all the values for the Police Challenge
		public UILabel racesWonLabel;
		public UILabel racesLostLabel;
		public UILabel buyoutsLabel;
		public UILabel dealsStoppedLabel;
		public UILabel getawaysLabel;
		public UILabel rewardOrFareLabel;
		public UILabel perfectStartLabel;
		public UILabel perfectShiftsLabel;
		public UILabel goodShiftsLabel;
		public UILabel decalBonusLabel;
		public UILabel dealWaresStolenLabel;
		public UILabel totalEarnedCashLabel;

		public UILabel winRewardLabel;
		public UILabel loseFareLabel;

		public UILabel winMessageLabel;
		public UILabel loseMessageLabel;
	}

	/// <summary>
	/// Plain data for one player. raceTime is printed with the default float formatting.
	/// </summary>
	[Serializable]
	public class PlayerInfo
	{
		public string name;
		public string gangName;
		public int league;
		public string carName;
		public string carTier;
		public float raceTime;
	}
}
