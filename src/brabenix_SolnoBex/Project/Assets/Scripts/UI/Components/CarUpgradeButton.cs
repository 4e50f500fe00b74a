/*
 * Runs a car upgrade button. It shows the upgrade's cash price or, during a timed delivery, the
 * gold cost to skip that delivery. A click either buys the upgrade or pays to finish the delivery.
 * While a delivery runs with delays active, Price assignments are ignored so the skip cost stays
 * visible. Tick events for the matching topic rebuild the countdown and skip price through
 * RefreshDeliveryUi, and a completion event clears deliveryInProgress. A purchase spends cash,
 * tokens and gold as needed, raises ComponentUpgradeEvent and RefreshUpgradeUIEvent, and starts a
 * delivery when delays are enabled.
 */
using System.Linq;
using UnityEngine;

/// <summary>
/// Represents a Car Upgrade button that uses upgrade's price and category info send.
/// </summary>
public class CarUpgradeButton : MonoBehaviour
{
    public UILabel lb_price;
    public GameObject tokenGoldPricePlaceHolder;
    public UISprite tokenSprite;
    public UILabel tokenPrice;
    public UILabel goldPrice;
    public UILabel skipDelayPrice;
    public UISprite checkmark;
    public UILabel timeLabel;
    public UILabel buttonText;
    public string Category;
    /// <summary>
    /// The plain cash price that OnClick uses when no token price applies. The Price setter keeps
    /// it in step with _price.cash.
    /// </summary>
    private int price;
    /// <summary>
    /// The full price object: it holds the token requirement for upgrades, and the skip-delay gold
    /// after RefreshDeliveryUi.
    /// </summary>
    private Price _price;
    /// <summary>
    /// True from a purchase made with delays enabled until the completion event or a paid skip. It
    /// switches OnClick from buying to skipping.
    /// </summary>
    public bool deliveryInProgress = false;
    private ResearchTopic _researchTopic;

    [HideInInspector] 
    public CarComponent currentComponent;

    public int Price
    {
        get { return price; }
        set
        {
            // Updates only when no delivery is being shown: no delivery in progress, no
            // DelayManager, or delays ignored.
            if (!deliveryInProgress || DelayManager.Singleton == null || DelayManager.Singleton.ignoreAllDelays)
            {
                price = value;
                lb_price.text = string.Format("[$] {0}", value.ToString("N0"));
                lb_price.gameObject.SetActive(true);
                skipDelayPrice.gameObject.SetActive(false);
                if (_price != null)
                {
                    // Keeps the cash on the price object equal to the shown price, so the token
                    // path charges the same amount.
                    _price.cash = value;
                }
            }
        }
    }

    public Price CurrentPrice
    {
        get { return _price; }
        set
        {
            _price = value;
            // Gold prices are the skip-delay case and use the separate skipDelayPrice label; any
            // other currency shows lb_price.
            if (value.currency == Currency.Gold)
            {
                skipDelayPrice.text = string.Format("[G] {0}", value.gold.ToString("N0"));
                skipDelayPrice.gameObject.SetActive(true);
                lb_price.gameObject.SetActive(false);
            }
            else
            {                
                skipDelayPrice.gameObject.SetActive(false);
                lb_price.gameObject.SetActive(true);
            }
            // The token display is built only outside a delivery, and only when the token manager
            // and all required UI references exist.
            if (!deliveryInProgress && tokenGoldPricePlaceHolder != null && value.token != null && TokenManager.Singleton != null && checkmark != null && goldPrice != null)
            {
                value.tokenAmount = 0;
                int amount_of_tokens = TokenManager.GetTokenAmount(value.token);
                tokenGoldPricePlaceHolder.SetActive(false);
                if (tokenSprite != null && value.token.iconAtlas != null && value.token.spriteName != string.Empty)
                {
                    tokenSprite.atlas = value.token.iconAtlas;
                    tokenSprite.spriteName = value.token.spriteName;
                }
                if (tokenPrice != null)
                {
                    tokenPrice.text = string.Format("{0}/{1}", amount_of_tokens, value.tokenAmount);
                }
                // Gold for the missing tokens. Example: 1 owned of 3 at goldPrise 20 shows (3 - 1)
                // * 20 = 40.
                goldPrice.text = string.Format("[G]\n{0}", (value.tokenAmount - amount_of_tokens) * value.token.goldPrise);
                // Enough tokens: green count and a checkmark instead of the gold cost. Otherwise:
                // red count and the gold cost.
                if (amount_of_tokens >= value.tokenAmount)
                {
                    if (tokenPrice != null) tokenPrice.color = Color.green;
                    goldPrice.gameObject.SetActive(false);
                    checkmark.gameObject.SetActive(true);
                }
                else
                {
                    if (tokenPrice != null) tokenPrice.color = Color.red;
                    goldPrice.gameObject.SetActive(true);
                    checkmark.gameObject.SetActive(false);
                }

            }
        }
    }

    public ResearchTopic CurrentResearchTopic
    {
        get { return _researchTopic; }
        set
        {
            _researchTopic = value;
        }
    }

    private void OnEnable()
    {
        timeLabel.color = new Color(255, 255, 255, 128);
        Events.instance.AddListener<RealTimeDelayTickEvent>(OnRealTimeDelayTick);
        Events.instance.AddListener<RealTimeDelayComplitedEvent>(OnRealTimeDelayCompleted);
    }

    private void OnDisable()
    {
        Events.instance.RemoveListener<RealTimeDelayTickEvent>(OnRealTimeDelayTick);
    }

    private void OnRealTimeDelayTick(RealTimeDelayTickEvent e)
    {
        // Ticks from other topics' delays are ignored by comparing the sender's ID with this
        // button's topic. The topic ID is read only after the earlier checks pass.
        if (deliveryInProgress && DelayManager.Singleton != null && !DelayManager.Singleton.ignoreAllDelays && e.sender.ID == _researchTopic.ID)
        {
            RefreshDeliveryUi(e.sender.remainingSeconds);
        }
    }

    public void RefreshDeliveryUi(int remainingSeconds, bool preview = false)
    {
        // Seconds only. Example: 3725 becomes 01:02:05 through TimeSpan.ToString.
        System.TimeSpan t = new System.TimeSpan(0, 0, remainingSeconds);
        timeLabel.text = t.ToString();
        if (!preview)
        {
            // Outside preview, DelayManager prices the remaining time in gold and CurrentPrice
            // shows it in the skip label. When called from the tick handler, deliveryInProgress is
            // true, so the token display is left untouched.
            Price p = new Price();
            p.currency = Currency.Gold;
            p.gold = DelayManager.Singleton.calcSkipGold(remainingSeconds);
            CurrentPrice = p;
            buttonText.text = "SKIP DELIVERY COST";
            timeLabel.color = Color.white;
        }
        else
        {
            // Preview only greys out the duration and leaves the current price as it is.
            timeLabel.color = Color.grey;
            buttonText.text = "UPGRADE COST";
        }
    }

    private void OnRealTimeDelayCompleted(RealTimeDelayComplitedEvent e)
    {
        if (deliveryInProgress && DelayManager.Singleton != null && !DelayManager.Singleton.ignoreAllDelays && e.sender.ID == _researchTopic.ID)
        {
            deliveryInProgress = false;
        }
    }


    private void OnClick()
    {
        if (_price == null) {
            Debug.Log("_price == null");
        }
        // Delays count only when a DelayManager exists and is not ignoring them. Otherwise a click
        // always takes the purchase path.
        bool delayEnabled = DelayManager.Singleton != null && !DelayManager.Singleton.ignoreAllDelays;
        if (delayEnabled && deliveryInProgress)
        {
            RealTimeDelay delay = DelayManager.Singleton.getDelay(_researchTopic.ID);
            if (delay == null)
            {
                Debug.LogError("Delay is null (" + _researchTopic.ID + ")");
                return;
            }
            // _price.gold here is the skip cost set by the last RefreshDeliveryUi.
            if (GameManager.Player.gold >= _price.gold)
            {
                GameManager.Player.gold -= _price.gold;
                // Finishes the delay at once, clears the local flag and refreshes the upgrade UI
                // so the button leaves skip mode.
                delay.complete();
                deliveryInProgress = false;
                Events.instance.Raise(new RefreshUpgradeUIEvent());
                EventTrackingManager.FuseEventTracking.GoldSpentOnSkipDelayByCampaignProgress += _price.gold;
                EventTrackingManager.FuseEventTracking.RegisterSpendPremium(_price.gold, EventTrackingManager.FuseEventTracking.SpendPremiumTarget.Skip_Delay);
                RGAnalytics.SendEvent("Upgrades_Skip", Category, "Upgrade_Research_Complete", getCurrentComponentIndex.ToString(), "Skip_Delivery_Time", delay.getRemainingTime, string.Empty, LevelManager.Singleton.getLevelDataByID(LevelManager.LastCompletedLevelID).name, string.Empty, string.Empty, string.Empty, "Sink", "2", _price.gold.ToString(), GameManager.Player.gold.ToString());
            }
            else
            {
                Events.instance.Raise(new OutOfResourceEvent(Currency.Gold));
            }
            return;
        }
        // Any other click is a purchase. The flag is cleared first and set again only after a
        // successful purchase with delays enabled.
        deliveryInProgress = false;
        if (_price != null && _price.token != null && TokenManager.Singleton != null)
        {
            int num = TokenManager.GetTokenAmount(_price.token);
            // Enough tokens: cash is checked next, and only then are the cash and tokenAmount
            // tokens spent.
            if (num >= _price.tokenAmount)
            {
                if (GameManager.Player.cash >= _price.cash)
                {
                    GameManager.Player.cash -= _price.cash;
                    EventTrackingManager.FuseEventTracking.RegisterSpendGrind(_price.cash, EventTrackingManager.FuseEventTracking.SpendGrindTarget.Upgrade_Car);
                    EventTrackingManager.FuseEventTracking.RegisterSpendGrindOnUpgradeEvent(Category, getCurrentComponentIndex, _price.cash);
                    EventTrackingManager.FuseEventTracking.CashSpentOnUpgradeByCampaignProgress += _price.cash;
                    TokenManager.UseTokens(_price.token, _price.tokenAmount);
                    // The event carries getCurrentComponentIndex - 1. The flag is set before
                    // RefreshUpgradeUIEvent so the refreshed UI already sees the delivery.
                    Events.instance.Raise(new ComponentUpgradeEvent(GameManager.Player.car.fullName, Category, getCurrentComponentIndex - 1, currentComponent));
                    if (delayEnabled)
                    {
                        deliveryInProgress = true;
                    }
                    Events.instance.Raise(new RefreshUpgradeUIEvent());
                    RealTimeDelay delay = DelayManager.Singleton != null ? DelayManager.Singleton.getDelay(_researchTopic.ID) : null;
                    RGAnalytics.SendEvent("Upgrades", Category, "Upgrade_Research_Complete", getCurrentComponentIndex.ToString(), "Yes", delay != null ? delay.getRemainingTime : string.Empty, currentComponent.researchPoints.ToString(), LevelManager.Singleton.getLevelDataByID(LevelManager.LastCompletedLevelID).name, string.Empty, "Upgrade_Screen", string.Empty, "Sink", "1", _price.cash.ToString(), GameManager.Player.cash.ToString());
                }
                else
                {
                    Events.instance.Raise(new OutOfResourceEvent(Currency.Cash));
                }
            }
            else if (GameManager.Player.gold >= _price.token.goldPrise * (_price.tokenAmount - num))
            {
                if (GameManager.Player.cash >= _price.cash)
                {
                    GameManager.Player.gold -= _price.token.goldPrise * (_price.tokenAmount - num);
                    GameManager.Player.cash -= _price.cash;
                    EventTrackingManager.FuseEventTracking.RegisterSpendGrind(_price.cash, EventTrackingManager.FuseEventTracking.SpendGrindTarget.Upgrade_Car);
                    EventTrackingManager.FuseEventTracking.RegisterSpendGrindOnUpgradeEvent(Category, getCurrentComponentIndex, _price.cash);
                    EventTrackingManager.FuseEventTracking.CashSpentOnUpgradeByCampaignProgress += _price.cash;
                    TokenManager.UseTokens(_price.token, num);
                    Events.instance.Raise(new ComponentUpgradeEvent(GameManager.Player.car.fullName, Category, getCurrentComponentIndex - 1, currentComponent));
                    if (delayEnabled)
                    {
                        deliveryInProgress = true;
                    }
                    RealTimeDelay delay = DelayManager.Singleton != null ? DelayManager.Singleton.getDelay(_researchTopic.ID) : null;
                    RGAnalytics.SendEvent("Upgrades", Category, "Upgrade_Research_Complete", getCurrentComponentIndex.ToString(), "Yes", delay != null ? delay.getRemainingTime : string.Empty, currentComponent.researchPoints.ToString(), LevelManager.Singleton.getLevelDataByID(LevelManager.LastCompletedLevelID).name, string.Empty, "Upgrade_Screen", string.Empty, "Sink", "2", _price.gold.ToString(), GameManager.Player.gold.ToString());
                }
                else
                {
                    Events.instance.Raise(new OutOfResourceEvent(Currency.Cash));
                }
                // In this branch the UI refresh is raised whether or not the cash check passed.
                Events.instance.Raise(new RefreshUpgradeUIEvent());
            }
            else
            {
                // Gold cannot cover the missing tokens, so nothing is spent.
                Events.instance.Raise(new OutOfResourceEvent(Currency.Gold));
            }
        }
        else if (GameManager.Player.cash < price)
        {
            Events.instance.Raise(new OutOfResourceEvent(Currency.Cash));
        }
        else
        {
            GameManager.Player.cash -= price;
            EventTrackingManager.FuseEventTracking.RegisterSpendGrind(price, EventTrackingManager.FuseEventTracking.SpendGrindTarget.Upgrade_Car);
            EventTrackingManager.FuseEventTracking.RegisterSpendGrindOnUpgradeEvent(Category, getCurrentComponentIndex, price);
            EventTrackingManager.FuseEventTracking.CashSpentOnUpgradeByCampaignProgress += price;
            Events.instance.Raise(new ComponentUpgradeEvent(GameManager.Player.car.fullName, Category, getCurrentComponentIndex - 1, currentComponent));
            if (delayEnabled)
            {
                deliveryInProgress = true;
            }
            Events.instance.Raise(new RefreshUpgradeUIEvent());
            RealTimeDelay delay = DelayManager.Singleton != null ? DelayManager.Singleton.getDelay(_researchTopic.ID) : null;
            RGAnalytics.SendEvent("Upgrades", Category, "Upgrade_Research_Complete", getCurrentComponentIndex.ToString(), "Yes", delay != null ? delay.getRemainingTime : string.Empty, currentComponent.researchPoints.ToString(), LevelManager.Singleton.getLevelDataByID(LevelManager.LastCompletedLevelID).name, string.Empty, "Upgrade_Screen", string.Empty, "Sink", "1", price.ToString(), GameManager.Player.cash.ToString());
        }
    }

    /// <summary>
    /// The position of currentComponent within the first component group whose category equals
    /// Category. First throws if no group matches, and IndexOf gives -1 if the component is absent.
    /// </summary>
    public int getCurrentComponentIndex
    {
        get
        {
            CarComponentGroup carCompGroup = GameManager.Player.car.componentList.groups.First(x => x.category == Category);
            return carCompGroup.components.ToList().IndexOf(currentComponent);
        }
    }

    /// <summary>
    /// Returns whether a ui element is active
    /// </summary>
    public bool isActive
    {
        get
        {
            // Reads the object's own active flag, not whether its parents are active.
            return gameObject.activeSelf;
        }
        set
        {
            gameObject.SetActive(value);
        }
    }

}
