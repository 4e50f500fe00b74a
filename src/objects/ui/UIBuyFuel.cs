/*
 * Buys fuel for a gold price on click. With too little gold, an out-of-resource event is raised
 * and nothing is spent. Otherwise gold is deducted, the spend is tracked and FuelManager adds
 * fuel.
 */
using UnityEngine;

public class UIBuyFuel : MonoBehaviour
{
	public int price = 1;

	private void OnClick()
	{
		if (GameManager.Player.gold < price)
		{
			Events.instance.Raise(new OutOfResourceEvent(Currency.Gold));
			return;
		}
		GameManager.Player.gold -= price;
		EventTrackingManager.FuseEventTracking.RegisterSpendPremium(price, EventTrackingManager.FuseEventTracking.SpendPremiumTarget.Fuel);
		EventTrackingManager.FuseEventTracking.GoldSpentOnFuelByCampaignProgress += price;
		FuelManager.Singleton.addFuel();
	}
}
