/*
 * One store button that shows a product's reward and price and, when clicked, charges gold, starts
 * an Android purchase or grants the reward directly. A non-empty discountInPercent switches both
 * the display and the grant from product to discountProduct and swaps which UIGroup is visible.
 * refreshUI repaints the labels at Start and, because of ExecuteInEditMode, whenever refresh is
 * ticked, including in the editor. Click is hooked to buyButton in Start and picks its path from
 * resourceUsed, ResourceManager's publisher flag and whether the game runs in the editor.
 */
using UnityEngine;

[ExecuteInEditMode]
public class BuyResourcesButton : MonoBehaviour {

	[System.Serializable]
	public class UIGroup
	{
		public GameObject parent;

		/// <summary>
		/// isActive reads and writes the parent object's own active flag, so each group toggles as
		/// a whole panel.
		/// </summary>
		public bool isActive 
		{ 
			set{parent.SetActive(value);}
			get{return parent.activeSelf;} 
		} 
		
		public UILabel lbPrice;
		public UILabel lbOldPrice;
		public UILabel lbDiscount;
	}

	public UIGroup discountUI;
	public UIGroup defaultUI;

	public UILabel nameLabel;
	public UILabel amountLabel;

	public UISprite sprite;

	public UISprite bestValue;
	public UISprite mostPopular;

	public GameObject buyButton;

	public string realMoneyFormat = "${0:n2}";
	public string cashFormat = "${0:n0}";
	public string goldFormat = "G{0}";

	public enum Resource 
	{
		Cash,
		Gold,
		Real,
	}

	public Resource resourceUsed = Resource.Cash;
	public float price;

	public string IAPProductId = string.Empty;

	/// <summary>
	/// Any non-empty string counts as a discount, and its text is shown as given: "20" becomes "20%
	/// OFF!".
	/// </summary>
	bool isDiscount { get {return discountInPercent != string.Empty;} }
	public string discountInPercent = string.Empty;

	public bool refresh = false;

	public EconomyManager.Product product;
	public EconomyManager.Product discountProduct;
	
	void Update()
	{
		if(refresh)
		{
			// The flag is cleared before repainting, so one tick gives one refresh.
			refresh = false;
			refreshUI();
		}
	}


	void Start()
	{
		refreshUI();
		UIEventListener.Get (buyButton).onClick += Click;
	}

	public void setState(bool state)
	{


	}

	public void refreshUI()
	{
		// checkCurrency is called on each product before its currency is read.
		product.buyInGameCurrency.checkCurrency();
		
		// is it a discount ?
		discountUI.isActive = isDiscount;
		defaultUI.isActive = !isDiscount;

		if(isDiscount)
		{
			// discount amount

			discountProduct.buyInGameCurrency.checkCurrency();
			
			// The amount label shows only Cash or Gold rewards; for CashAndGold it keeps its
			// previous text.
			switch(discountProduct.buyInGameCurrency.currency)
			{
				case Currency.Cash:
				if(amountLabel != null)
				{
					amountLabel.text = string.Format(cashFormat,discountProduct.buyInGameCurrency.cash);
				}
				break;
				case Currency.Gold:
				
				if(amountLabel != null)
				{
					amountLabel.text = string.Format (goldFormat, discountProduct.buyInGameCurrency.gold);
				}
				break;
			}
		}
		else
		{
			switch(product.buyInGameCurrency.currency)
			{
				case Currency.Cash:
				if(amountLabel != null)
				{
					amountLabel.text = string.Format(cashFormat,product.buyInGameCurrency.cash);
				}
				break;
				case Currency.Gold:
				if(amountLabel != null)
				{
					amountLabel.text = string.Format (goldFormat, product.buyInGameCurrency.gold);
				}
				break;
			}
		}

		// Gold-priced buttons show price in gold in the active group. Otherwise the products'
		// formattedPrice is shown, with the undiscounted one used as the old price.
		if(resourceUsed == Resource.Gold)
		{
			// gold case
			if(isDiscount)
			{
				if(discountUI.lbPrice != null)
				{
					discountUI.lbPrice.text = string.Format (goldFormat, price);
				}
			}
			else
			{
				if(defaultUI.lbPrice != null)
				{
					defaultUI.lbPrice.text = string.Format (goldFormat, price);
				}
			}
		}
		else
		{
			// display price
			if(isDiscount)
			{
				if(discountUI.lbOldPrice != null)
				{
					discountUI.lbOldPrice.text = product.formattedPrice;
				}

				if(discountUI.lbPrice != null)
				{
					discountUI.lbPrice.text = discountProduct.formattedPrice;
				}

				if(discountUI.lbDiscount != null)
				{
					discountUI.lbDiscount.text = discountInPercent + "% OFF!";
				}
			}
			else
			{
				if(defaultUI.lbPrice != null)
				{
					defaultUI.lbPrice.text = product.formattedPrice;
				}
			}
		}
	}

	void Click(GameObject go)
	{
   		if(resourceUsed == Resource.Gold)
        {   
            // The price is truncated to int for both the check and the charge, so 9.7 costs 9
            // gold. With too little gold, an OutOfResourceEvent is raised and nothing else
            // happens.
            if(GameManager.Player.gold < (int)price)
            {   
                // show not enough gold message
                Events.instance.Raise(new OutOfResourceEvent(Currency.Gold));
                return;
            }
            else
            {
                GameManager.Player.gold -= (int)price;
            }
        }

        
   		// on publisher build, you don't have to spend money
        if(ResourceManager.Singleton.isPublisherBuild)
        {
        	GetFreeResources();
        }
   		else if(!Application.isEditor)
    	{

            // On a device, a real-money button with an IAP id passes the product's
            // buyInGameCurrency to AndroidIAPManager and returns without granting anything here;
            // if that manager is absent, nothing happens. A Cash price, or Real without an id,
            // grants nothing on a device.
            if(resourceUsed == Resource.Real && IAPProductId != string.Empty)
            {
            	if(AndroidIAPManager.Singleton != null)
            	{
            		if(isDiscount)
            		{
            			AndroidIAPManager.Singleton.purchaseConsumableProduct(discountProduct.getFullIAPProductID(),discountProduct.buyInGameCurrency);
            		}
            		else
            		{
            			AndroidIAPManager.Singleton.purchaseConsumableProduct(product.getFullIAPProductID(),product.buyInGameCurrency);
            		}
            	}

                return;
            }
            else if(resourceUsed == Resource.Gold)
            {
                GetFreeResources();
            }
        }
    	else
    	{
            GetFreeResources();
    	}
	}

	/// <summary>
	/// Adds the active product's cash, gold or both to the player, after checkCurrency on each
	/// product.
	/// </summary>
	void GetFreeResources()
	{
		product.buyInGameCurrency.checkCurrency();

		if(isDiscount)
		{
			discountProduct.buyInGameCurrency.checkCurrency();
			
			switch(discountProduct.buyInGameCurrency.currency)
			{
				case Currency.Cash:
					GameManager.Player.cash += discountProduct.buyInGameCurrency.cash;
					break;
				case Currency.Gold:
					GameManager.Player.gold += discountProduct.buyInGameCurrency.gold;
					break;
				case Currency.CashAndGold:
					GameManager.Player.cash += discountProduct.buyInGameCurrency.cash;
					GameManager.Player.gold += discountProduct.buyInGameCurrency.gold;
					break;
			}
		}
		else
		{
			switch(product.buyInGameCurrency.currency)
			{
				case Currency.Cash:
					GameManager.Player.cash += product.buyInGameCurrency.cash;
					break;
				case Currency.Gold:
					GameManager.Player.gold += product.buyInGameCurrency.gold;
					break;
				case Currency.CashAndGold:
					GameManager.Player.cash += product.buyInGameCurrency.cash;
					GameManager.Player.gold += product.buyInGameCurrency.gold;
					break;
			}
		}
	}

}
