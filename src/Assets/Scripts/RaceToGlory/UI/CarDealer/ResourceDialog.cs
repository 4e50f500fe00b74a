using UnityEngine;

/// <summary>
/// Offers to cover a purchase the player's cash does not reach with gold. Its confirm button is a CashToGold:
/// on click it takes the gold, adds its cash, takes the price and runs the purchase (onConfirm) without
/// charging again; short of gold it raises OutOfResourceEvent(Gold).
/// </summary>
public class ResourceDialog : MonoBehaviour
{
	public static ResourceDialog Singleton { get; private set; }

	public GameObject window;
	public UILabel messageLabel;
	public string messageFormat = "You need [$] {0} more. Exchange {1} gold?";
	public CashToGold confirmButton;

	void Awake()
	{
		Singleton = this;
		hide();
	}

	public void showConfirm(Currency currency, int amount, System.Action onConfirm)
	{
		if (currency != Currency.Cash || confirmButton == null)
		{
			Events.instance.Raise(new OutOfResourceEvent(currency));
			return;
		}

		int missing = Mathf.Max(0, amount - GameManager.Player.cash);
		int gold = Mathf.CeilToInt((float)missing / Mathf.Max(1, confirmButton.cashPerGold));

		confirmButton.amount = gold;
		confirmButton.amountCash = amount;
		confirmButton.action = delegate
		{
			hide();
			if (onConfirm != null) onConfirm();
		};
		if (confirmButton.goldLabel != null) confirmButton.refreshUI();
		if (messageLabel != null) messageLabel.text = string.Format(messageFormat, missing, gold);
		if (window != null) NGUITools.SetActive(window, true);
	}

	public void hide()
	{
		if (window != null) NGUITools.SetActive(window, false);
	}
}
