/*
 * Shows a limited-time offer dialog and grants its bundled rewards once a Google Play consumable
 * purchase succeeds. Dialog data fills the labels and stores the product id, the buy button
 * purchases that id, and a matching consume callback grants fuel, car and skin, then stops the
 * offer timer. Handlers attach on enable and detach on disable.
 */
using UnityEngine;
using Prime31;

public class LimitdTimeOfferDialogController : MonoBehaviour
{

    public Dialog dialog;
    public GameObject buyButton;
    public UILabel lbCash;
    public UILabel lbGold;
    public UILabel lbFuel;
    public UILabel btnLabel;
    public string cashFormat = "[$] {0}";
    public string goldFormat = "[G] {0}";
    public string buttonFormat = "€ {0}";
    public string fuelFormat = "[F] {0}h Free Fuel";

	/// <summary>
	/// Empty until the dialog receives data; Click and GetFreeResources look the product up by this
	/// id.
	/// </summary>
	private string iosProductId = string.Empty;

	void OnEnable()
	{
		UIEventListener.Get (buyButton).onClick += Click;
		dialog.OnSetDataEvent += OnSetData;
		GoogleIABManager.consumePurchaseSucceededEvent += consumePurchaseSuccessfulEvent;
	}

	void OnDisable()
	{
		UIEventListener.Get (buyButton).onClick -= Click;
		dialog.OnSetDataEvent -= OnSetData;
		GoogleIABManager.consumePurchaseSucceededEvent -= consumePurchaseSuccessfulEvent;
	}

	void Click(GameObject go)
	{
		AndroidIAPManager.Singleton.purchaseConsumableProduct (iosProductId, EconomyManager.Singleton.products.getProductByID (iosProductId)?.buyInGameCurrency);
	}

	void GetFreeResources()
	{
		EconomyManager.Product product = EconomyManager.Singleton.products.getProductByID (iosProductId);
		if (product.buyInGameCurrency.freeFuelTime > 0)
			FuelManager.Singleton.startFreeFuel(product.buyInGameCurrency.freeFuelTime);

		// An empty carName means the offer grants no car.
		if(product.buyInGameCurrency.carName != string.Empty) {
			GameManager.Player.carCollectionInstance.getFreeCar(product.buyInGameCurrency.carName);
		}

		// The skin is marked purchased only when both fields are set and the car holder and skin
		// are both found.
		if(product.buyInGameCurrency.skinCarName != string.Empty && product.buyInGameCurrency.skinID != string.Empty) {
			PlayerCarHolder holder = GameManager.Player.carCollectionInstance.getCarHolderByCarName(product.buyInGameCurrency.skinCarName);
			if(holder != null) {
				CarSkin skin = holder.patternInstance.getCarSkinById(product.buyInGameCurrency.skinID);
				if(skin != null) {
					skin.isPurchased = true;
					Events.instance.Raise(new CarSkinPurchasedEvent(skin));
				}
			}
		}
		LimitedTimeOfferManager.Singleton.stopOfferTime();
	}

    void OnSetData(System.Collections.Generic.Dictionary<string, object> data)
    {
        iosProductId = (string)data["iosProductId"];
		string price = (string)data["price"];
		int cash = (int)data["cash"];
		int gold = (int)data["gold"];
		int freeFuelTime = (int)data["freeFuelTime"];
		btnLabel.text = price;
        lbCash.text = string.Format(cashFormat, cash);
        lbGold.text = string.Format(goldFormat, gold);
        // Converts seconds to whole hours, since 0.00027777778 is 1/3600: 7200 shows 2, and 5400
        // truncates to 1.
        lbFuel.text = string.Format(fuelFormat, (int)(freeFuelTime * 0.00027777778f));
    }

	void consumePurchaseSuccessfulEvent( GooglePurchase purchase )
	{
		EconomyManager.Product p = EconomyManager.Singleton.products.offerProducts [0];
		Debug.Log("LimitdTimeOfferDialogController.consumePurchaseSuccessfulEvent: "+purchase+", .this productId = "+p.getFullIAPProductID());
		// Purchases not matching the first offer product's full IAP id are ignored here.
		if (purchase.productId == p.getFullIAPProductID()) {
			GetFreeResources();
		}
	}
}
