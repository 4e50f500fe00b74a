/*
 * Shows a police challenge offer (cop car, gold buyout, cash loss) and counts down the remaining
 * time. refreshUI fills the labels and starts the countdown. Update then decrements the time every
 * frame but rewrites the label only when a whole second is crossed.
 */
using UnityEngine;

public class PoliceChallengeUI : MonoBehaviour 
{
	public string copCar;
	public int buyout;
	public int lose;

	public float timeRemaing;

	private bool countTime = false;
	public UI ui = new UI();
	public string cashFormat = "${0}";
	public string goldFormat = "G{0}";

	// Update is called once per frame
	void Update () 
	{
		if (countTime) 
		{
			if (timeRemaing - Time.deltaTime > 0f) 
			{
				// Refreshes the label only when the decrement drops below the current whole
				// second. For example, going from 5.02 to 4.99 crosses 5, so the label updates.
				if (timeRemaing - Time.deltaTime < (int)timeRemaing) 
				{
					timeRemaing -= Time.deltaTime;
					refreshTimer ();
				} 
				else 
				{
					timeRemaing -= Time.deltaTime;
				}
			} 
			else 
			{
				// At or below zero the countdown stops and the label is fixed at "0 sec".
				countTime = false;
				ui.timeRemainingLabel.text = "0 sec";
			}
		}
	}

	public void refreshUI()
	{
		ui.copCarLabel.text = copCar;
		ui.buyoutLabel.text = string.Format (goldFormat, buyout);
		ui.loseLabel.text = string.Format (cashFormat, lose);
		countTime = true;
		refreshTimer ();
	}

	private void refreshTimer()
	{
		// The "#" format rounds to a whole number, so 4.99 shows as "5". A value under 0.5 prints
		// no digits.
		ui.timeRemainingLabel.text = timeRemaing.ToString ("#") + " sec";
	}

	[System.Serializable]
	public class UI
	{
		public UILabel copCarLabel;
		public UILabel buyoutLabel;  
		public UILabel loseLabel;
		public UILabel timeRemainingLabel;
	}
}
