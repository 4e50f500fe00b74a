#if UNITY_ANDROID
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Prime31;

public class AndroidIAPManager : MonoBehaviour
{
    string key = "YOUR_GOOGLE_PLAY_LICENSE_KEY";
    // MonoBehaviour
    List<GooglePurchase> _purchaseList;
    List<GoogleSkuInfo> _skuList;
    bool consumeProducts;
    bool isProductConsumed;
    bool inventoryReceived;

    string lastPurchasedItemId;

    /// <summary>
    /// GETTERS / SETTERS
    /// </summary>
    static public AndroidIAPManager Singleton { get; private set; }


    #region Methods

    void Awake()
    {
        Singleton = this;
    }

    void OnEnable()
    {
        init();

        string[] ids = EconomyManager.Singleton.products.getAllIOSProductIds;
        GoogleIABManager.queryInventorySucceededEvent += OnQueryInventorySucceededEvent;
        GoogleIABManager.queryInventoryFailedEvent += OnQueryInventoryFailedEvent;
        GoogleIABManager.consumePurchaseSucceededEvent += OnConsumePurchaseSucceededEvent;
        GoogleIABManager.purchaseSucceededEvent += OnPurchaseSucceededEvent;
        GoogleIABManager.purchaseFailedEvent += OnPurchaseFailedEvent;
        GoogleIAB.queryInventory(ids);

        EconomyManager.waitForResponse = true;

    }

    void OnDisable()
    {
        GoogleIABManager.queryInventorySucceededEvent -= OnQueryInventorySucceededEvent;
        GoogleIABManager.queryInventoryFailedEvent -= OnQueryInventoryFailedEvent;
        GoogleIABManager.consumePurchaseSucceededEvent -= OnConsumePurchaseSucceededEvent;
        GoogleIABManager.purchaseSucceededEvent -= OnPurchaseSucceededEvent;
        GoogleIABManager.purchaseFailedEvent -= OnPurchaseFailedEvent;
    }

    void init()
    {
//      Pass in your public key unedited (not encoded in any way) and with real line breaks.
		IAP.init( key ); 
    }

    #region IAP Methods

    void OnQueryInventorySucceededEvent(List<GooglePurchase> purchaseList, List<GoogleSkuInfo> skuList)
    {
        Debug.Log("GoogleIABManager.queryInventorySucceededEvent: RECEIVED purchaseList.Count = " + purchaseList.Count + " , skuList.Count = " + skuList.Count);

        _purchaseList = purchaseList;
        _skuList = skuList;

        EconomyManager.Singleton.products.setAndroidIAPProducts(skuList);
        EconomyManager.waitForResponse = false;
        EconomyManager.productsReceived = true;
        inventoryReceived= true;
    }

    void OnQueryInventoryFailedEvent(string error)
    {
        Debug.Log("GoogleIABManager.OnQueryInventoryFailedEvent: error = " + error);

        EconomyManager.waitForResponse = false;
        EconomyManager.productsReceived = false;
    }

    void OnConsumePurchaseSucceededEvent(GooglePurchase purchase)
    {
        Debug.Log("AndroidIAPManager: GoogleIABManager.consumePurchaseSucceededEvent "+purchase.productId);
        EconomyManager.Product p = EconomyManager.Singleton.products.getProductByID (purchase.productId);
        if (p != null)
        {
            EventTrackingManager.FuseEventTracking.TotalIAPs++;
            int gold = 0;
            int cash = 0;

            p.buyInGameCurrency.checkCurrency ();
            switch (p.buyInGameCurrency.currency) {
            case Currency.Cash:
                cash = p.buyInGameCurrency.cash;
                EventTrackingManager.FuseEventTracking.RegisterIAPPurchase (gold, cash, purchase.productId);
                GameManager.Player.cash += p.buyInGameCurrency.cash;
                break;
            case Currency.Gold:
                gold = p.buyInGameCurrency.gold;
                EventTrackingManager.FuseEventTracking.RegisterIAPPurchase (gold, cash, purchase.productId);
                GameManager.Player.gold += p.buyInGameCurrency.gold;
                break;
            case Currency.CashAndGold:
                cash = p.buyInGameCurrency.cash;
                gold = p.buyInGameCurrency.gold;
                EventTrackingManager.FuseEventTracking.RegisterIAPPurchase (gold, cash, purchase.productId);
                GameManager.Player.cash += p.buyInGameCurrency.cash;
                GameManager.Player.gold += p.buyInGameCurrency.gold;
                break;
            }
        } else if (p == null)
        {
            Debug.LogError("Failed to purchase the product, haven't found it in Economy Manager ("+purchase.productId+")");
        }
    }

    void OnPurchaseSucceededEvent(GooglePurchase purchase)
    {
        Debug.Log("AndroidIAPManager: GoogleIABManager.purchaseSucceededEvent "+ purchase.productId+ ", "+purchase.purchaseState.ToString());
        consumeProducts = true;
	    inventoryReceived = false;
        GoogleIAB.consumeProduct(purchase.productId);
    }

    void OnPurchaseFailedEvent(string error, int response)
    {
        Debug.Log("AndroidIAPManager: GoogleIABManager.purchaseFailedEvent \n error = "+error+"\n response = "+response);
        if(error.Contains("Item Already Owned")){
            Debug.Log("Should try consume");
            consumeProducts = true;
            inventoryReceived = true;
        }
        else
        {
            lastPurchasedItemId = string.Empty;
        }
    }

    public void purchaseConsumableProduct(string productId, Price price)
    {
        Debug.Log("AndroidIAPManager.purchaseConsumableProduct: " + productId);

        if (EconomyManager.productsReceived == true)
        {
            lastPurchasedItemId = productId;
            GoogleIAB.purchaseProduct(productId, "consume");
        }
    }

    #endregion // IAP Methods

	void Update()
	{
		if ( consumeProducts == true && inventoryReceived == true )
		{
			inventoryReceived = false;
			consumeProducts = false;
			Debug.Log("AndroidIAPManager.Update -> Consume product " + lastPurchasedItemId);
			GoogleIAB.consumeProduct(lastPurchasedItemId);
		}
	}
    #endregion


}
#endif
