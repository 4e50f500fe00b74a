using UnityEngine;

/// <summary>
/// The car dealer's panel for the car on show (currentCar): its name, its cash and gold prices, and whether
/// the player owns it. CarDealerManager sets the car; UpdateUI redraws after a purchase or a delivery.
/// </summary>
public class CarDealerUI : MonoBehaviour
{
	public static CarDealerUI Singleton { get; private set; }

	public UILabel carNameLabel;
	public UILabel cashPriceLabel;
	public UILabel goldPriceLabel;
	public GameObject purchasedMark;
	public GameObject buyButtons;
	public string cashFormat = "[$] {0}";
	public string goldFormat = "[G] {0}";

	public Car currentCar;

	void Awake()
	{
		Singleton = this;
	}

	void OnDestroy()
	{
		if (Singleton == this) Singleton = null;
	}

	public void UpdateUI()
	{
		if (currentCar == null) return;

		bool purchased = GameManager.Player.carCollectionInstance.isCarPurchased(currentCar.fullName);

		if (carNameLabel != null) carNameLabel.text = currentCar.displayName;
		if (cashPriceLabel != null) cashPriceLabel.text = string.Format(cashFormat, currentCar.price.discountedCash);
		if (goldPriceLabel != null) goldPriceLabel.text = string.Format(goldFormat, currentCar.price.discountedGold);
		if (purchasedMark != null) NGUITools.SetActive(purchasedMark, purchased);
		if (buyButtons != null) NGUITools.SetActive(buyButtons, !purchased);
	}
}
