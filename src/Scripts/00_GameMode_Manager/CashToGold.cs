/*
 * On click, trades gold for cash if the player holds enough gold, otherwise raises an out-of-gold
 * event; refreshUI writes amount into goldLabel.
 */
using UnityEngine;

public class CashToGold : MonoBehaviour
{
	public TopPanel topPanel;

	public GameObject confirmGold;

    public int amount;
	public int amountCash;

	public int cashPerGold = 1000;

    public UILabel goldLabel;

	public string goldFormat = "{0}G";

    public System.Action action;

	void OnClick()
	{
        if(Mathf.CeilToInt(amount) > GameManager.Player.gold)
        {
            Events.instance.Raise(new OutOfResourceEvent(Currency.Gold));
        }
        else
        {
            // Net cash change is amount times cashPerGold minus amountCash: amount 2, cashPerGold
            // 1000 and amountCash 500 give +1500. action runs only after a successful trade.
            GameManager.Player.gold -= amount;
            GameManager.Player.cash += (amount * cashPerGold);
		    GameManager.Player.cash -= amountCash;

            if(action!=null)
                action();
        }
	}

    public void refreshUI ()
    {
		goldLabel.text = string.Format(goldFormat,amount);
	}
}
