/*
 * Shows a skin's price and buys the skin when clicked. Assigning Skin passes the skin's price
 * through the Price setter, which zeroes the token amount, writes the formatted cash or gold price
 * into the label and swaps the label font; each assignment also hides the token-and-gold
 * placeholder. OnClick checks the player's balance in the skin's currency, sends an analytics
 * event, deducts the cost, marks the skin purchased and raises CarSkinPurchasedEvent. A shortfall
 * raises OutOfResourceEvent instead. When a token and a positive token amount are set, tokens are
 * spent first and gold covers any missing ones.
 */
using UnityEngine;

///<summary>
/// Represents a Car Skin Buy button that uses skin as a parameter.
///</summary>
public class CarSkinBuyButton : MonoBehaviour {
	/// <summary>
	/// OnClick reads this field directly in some places and through the Price property in others;
	/// both refer to the same object.
	/// </summary>
	private CarSkin skin;	
	private Price price;
    public UIFont cashFont;
    public UIFont goldFont;       
    public UILabel priceLabel;
    public GameObject tokenGoldPricePlaceHolder;
    public UISprite tokenSprite;
    public UILabel tokenPrice;
    public UILabel goldPrice;
    public UISprite checkmark;
	public CarSkin Skin{
		get{
			return skin;
		}
		set{
			// Requires a non-null skin, because its price is read right away to update the label.
			skin = value;
			Price = skin.price;
		}
	}

	public Price Price{
		get{
			return price;
		}
		set{
			price = value;
            // Clears the token amount on every assignment, so the token branches in OnClick run
            // only if tokenAmount is set again afterwards.
            price.tokenAmount = 0;                 
            // Currency.All matches no case, so the label keeps its previous text and font.
            switch (price.currency)
            {
                case Currency.Cash:
                    // Cash uses the shortened form from TopPanel.ShortenCash. Gold below uses N0,
                    // so 12500 shows with the current culture's thousands separators.
                    var cashPrice = string.Format("[$] {0}", TopPanel.ShortenCash(price.discountedCash));                
                    priceLabel.text = cashPrice;
                    // Fonts are optional; if one is missing, the label keeps the font it already
                    // has.
                    if (cashFont != null)
                    {
                        priceLabel.font = cashFont;
                    }
                    break;
                case Currency.Gold:
                    var goldPrice = string.Format("[G] {0}", price.discountedGold.ToString("N0"));
                    priceLabel.text =goldPrice;
                    if (goldFont != null)
                    {
                        priceLabel.font = goldFont;
                    }
                    break;
            }
            tokenGoldPricePlaceHolder.SetActive(false);
		}
	}

	private void OnClick(){ 
		// Clicks before a skin is assigned do nothing.
		if (skin == null){
			return;
		}
		switch (Price.currency)
        {

            case Currency.Cash:
                // The balance is checked against the discounted cash price before any other
                // branch, so a shortfall here also stops a token-based purchase.
                if (GameManager.Player.cash < Price.discountedCash)
                {
                    Events.instance.Raise(new OutOfResourceEvent(Currency.Cash));
                    return;
                }
                else
                {
                    // Analytics are sent once the balance check passes, before the token path
                    // decides whether the purchase completes.
                    RGAnalytics.SendEvent("Customize", "Purchase_Skin", skin.name, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, "Sink", "1", Price.discountedCash.ToString(), GameManager.Player.cash.ToString(), string.Empty);
                    //buy by tokens
                    if (price.token != null && price.tokenAmount > 0 && TokenManager.Singleton != null)
                    {
                        int amount_of_tokens = TokenManager.GetTokenAmount(price.token);
                        //enough tokens
                        if (amount_of_tokens >= price.tokenAmount)
                        {                            
                            // Enough tokens: exactly tokenAmount tokens are spent and price.cash
                            // is charged.
                            TokenManager.UseTokens(price.token, price.tokenAmount);                            
                            GameManager.Player.cash -= price.cash;
                            //amount of cash spent in each level (as part of the Campaign Progress)
                            EventTrackingManager.FuseEventTracking.RegisterSpendGrind(price.cash, EventTrackingManager.FuseEventTracking.SpendGrindTarget.Customize_Car);
                            EventTrackingManager.FuseEventTracking.CashSpentOnCustomizeByCampaignProgress += price.cash;
                            skin.isPurchased = true;
                            Events.instance.Raise(new CarSkinPurchasedEvent(skin));
                        }
                        else if (GameManager.Player.gold >= price.token.goldPrise * (price.tokenAmount - amount_of_tokens))
                        {                            
                            GameManager.Player.gold -= price.token.goldPrise * (price.tokenAmount - amount_of_tokens);
                            TokenManager.UseTokens(price.token, amount_of_tokens);
                            GameManager.Player.cash -= price.cash;
                            EventTrackingManager.FuseEventTracking.RegisterSpendGrind(price.cash, EventTrackingManager.FuseEventTracking.SpendGrindTarget.Customize_Car);
                            //amount of cash spent in each level (as part of the Campaign Progress)
                            EventTrackingManager.FuseEventTracking.CashSpentOnCustomizeByCampaignProgress += price.cash;
                            skin.isPurchased = true;
                            Events.instance.Raise(new CarSkinPurchasedEvent(skin));
                        }
                        else
                        {
                            Events.instance.Raise(new OutOfResourceEvent(Currency.Gold));
                        }
                        // Returns so that the plain cash purchase below is not applied on top of
                        // the token outcome.
                        return;
                    }
                        // No token requirement: the discounted cash price is charged and recorded
                        // as grind spend.
                        GameManager.Player.cash -= price.discountedCash;
                        EventTrackingManager.FuseEventTracking.RegisterSpendGrind(price.discountedCash, EventTrackingManager.FuseEventTracking.SpendGrindTarget.Customize_Car);
                        //amount of cash spent in each level (as part of the Campaign Progress)
                        EventTrackingManager.FuseEventTracking.CashSpentOnCustomizeByCampaignProgress += price.discountedCash;
                        skin.isPurchased = true;
                        Events.instance.Raise(new CarSkinPurchasedEvent(skin));
                }
                break;
            case Currency.Gold:
                // Gold purchases check the discounted gold price first, the same way the cash
                // branch does.
                if (GameManager.Player.gold < Price.discountedGold)
                {
                    Events.instance.Raise(new OutOfResourceEvent(Currency.Gold));
                    return;
                }
                else
                {
                    RGAnalytics.SendEvent("Customize", "Purchase_Skin", skin.name, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, "Sink", "2", Price.discountedGold.ToString(), GameManager.Player.gold.ToString(), string.Empty);
                    //buy by gold
                    if (price.token != null && price.tokenAmount > 0 && TokenManager.Singleton != null)
                    {
                        int amount_of_tokens = TokenManager.GetTokenAmount(price.token);
                        //enough tokens
                        if (amount_of_tokens >= price.tokenAmount)
                        {
                            
                            // Enough tokens: tokenAmount tokens are spent and price.gold is
                            // charged as premium spend.
                            TokenManager.UseTokens(price.token, price.tokenAmount);
                            GameManager.Player.gold -= price.gold;
                            EventTrackingManager.FuseEventTracking.RegisterSpendPremium(price.gold, EventTrackingManager.FuseEventTracking.SpendPremiumTarget.Customize_Car);
                            //amount of premium currency spent in each level (as part of the Campaign Progress)
                            EventTrackingManager.FuseEventTracking.GoldSpentOnCustomizeByCampaignProgress += price.gold;
                            skin.isPurchased = true;
                            Events.instance.Raise(new CarSkinPurchasedEvent(skin));
                        }
                        else if (GameManager.Player.gold >= price.token.goldPrise * (price.tokenAmount - amount_of_tokens) + price.discountedGold)
                        {
                            int goldSpent = (price.token.goldPrise * (price.tokenAmount - amount_of_tokens) + price.discountedGold);
                            GameManager.Player.gold -= goldSpent;
                            TokenManager.UseTokens(price.token, amount_of_tokens);
                            EventTrackingManager.FuseEventTracking.RegisterSpendPremium(goldSpent, EventTrackingManager.FuseEventTracking.SpendPremiumTarget.Customize_Car);
                            //amount of premium currency spent in each level (as part of the Campaign Progress)
                            EventTrackingManager.FuseEventTracking.GoldSpentOnCustomizeByCampaignProgress += goldSpent;
                            skin.isPurchased = true;
                            Events.instance.Raise(new CarSkinPurchasedEvent(skin));
                        }
                        else
                        {
                            Events.instance.Raise(new OutOfResourceEvent(Currency.Gold));
                        }
                        // Returns so the plain gold purchase below does not run after the token
                        // outcome.
                        return;
                    }
                        GameManager.Player.gold -= price.discountedGold;
                        EventTrackingManager.FuseEventTracking.RegisterSpendPremium(price.discountedGold, EventTrackingManager.FuseEventTracking.SpendPremiumTarget.Customize_Car);
                        //amount of premium currency spent in each level (as part of the Campaign Progress)
                        EventTrackingManager.FuseEventTracking.GoldSpentOnCustomizeByCampaignProgress += price.discountedGold;
                        skin.isPurchased = true;
                        Events.instance.Raise(new CarSkinPurchasedEvent(skin));
                }
                break;
            // Currency.All buys nothing.
            case Currency.All:
                break;
		}
	}
}
