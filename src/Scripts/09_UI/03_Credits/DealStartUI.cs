/*
 * Shows a deal's risk, investment, payout and profit, then counts timeRemaing down on screen;
 * refreshUI fills the labels and starts the countdown.
 */
using UnityEngine;

public class DealStartUI : MonoBehaviour
{
	[System.Serializable]
	public class UI
	{
		public UILabel riskLabel;
		public UILabel investmentLabel;
		public UILabel payoutLabel;
		public UILabel profitLabel;
		public UILabel timeRemainingLabel;
	}

	public UI ui = new UI();
	public int risk;
	public int investment;
	public int payout;
	private int profit;
	public float timeRemaing;
	private bool countTime;

	public string cashFormat = "${0}";
	public string riskFormat = "{0}%";

	void Update()
	{
		if(countTime)
		{
			// Counting stops and shows "0 sec" on the frame that would bring the time to zero or
			// below.
			if(timeRemaing-Time.deltaTime>0.0F)
			{
				// The label is repainted only when the whole-second part drops: 5.02 minus 0.03
				// gives 4.99, which is below 5, so it refreshes.
				if((timeRemaing-Time.deltaTime)<(int)timeRemaing)
				{

					timeRemaing-=Time.deltaTime;
					refreshTimer();
				}
				else
				{
					timeRemaing-=Time.deltaTime;
				}
			}
			else
			{
				countTime = false;
				ui.timeRemainingLabel.text = "0 sec";
			}

		}
	}

	public void refreshUI()
	{
		ui.riskLabel.text = string.Format(riskFormat,risk);
		ui.investmentLabel.text = string.Format(cashFormat,investment);
		ui.payoutLabel.text = string.Format(cashFormat,payout);
		// Profit is derived here, so payout 1500 minus investment 1000 shows as $500.
		profit = payout-investment;
		ui.profitLabel.text = string.Format(cashFormat,profit);
	
		countTime = true;
		refreshTimer();
	}

	private void refreshTimer()
	{
		// The "#" format rounds to a whole number, so 4.99 shows as "5 sec".
		ui.timeRemainingLabel.text = timeRemaing.ToString("#") + " sec";
	}
}
