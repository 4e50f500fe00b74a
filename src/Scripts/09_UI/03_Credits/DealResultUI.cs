/*
 * Paints a deal outcome. A completed deal shows completedMessage and the earned cash in
 * completedColor; a failed deal shows failedMessage and the lost cash in failedColor.
 */
using UnityEngine;

public class DealResultUI : MonoBehaviour
{
	public enum Result
	{
		COMPLETED,
		FAILED
	}

	[System.Serializable]
	public class UI
	{
		public UILabel topMessageLabel;
		public UILabel bottomMessageLabel;
		public UISprite bottomPartSprite;
	}

	public UI ui = new UI();
	public int cash;
	public string completedMessage;
	public string failedMessage;
	public string earnedCashFormat;
    public string lostCashFormat;
	public Color completedColor;
	public Color failedColor;
	public Result result;

	private void refreshUI()
	{
		if(result == Result.COMPLETED)
		{
			ui.topMessageLabel.text = completedMessage;
			ui.bottomMessageLabel.text = string.Format(earnedCashFormat,cash);
			ui.bottomPartSprite.color = completedColor;
		}
		else
		{
			ui.topMessageLabel.text = failedMessage;
            // The cash is negated for display, so a loss stored as -500 fills lostCashFormat with
            // 500.
            ui.bottomMessageLabel.text = string.Format(lostCashFormat,cash*-1);
			ui.bottomPartSprite.color = failedColor;
		}
	}
}
