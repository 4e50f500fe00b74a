/*
 * Tracks which player cars are owned and which one is selected, storing both as cells of one
 * MGData table, with the owned list serialised as JSON. init must run first: it normalises the
 * requested car name, loads or stores the selection, reloads the owned list and adds the selected
 * car to it. The other members query holders against that in-memory list, and several getters
 * reload it from storage before filtering. Separate scoring methods rank an unowned car to
 * research and buy, and a component upgrade to research or buy, from cash, research points and
 * research progress.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;
using LitJson;

[System.Serializable]
public class PlayerCarCollection : ScriptableObject
{
    public const string PURCHASED_CARS_TABLE_NAME = "Purchased_Cars_Table";
    public const string PURCHASED_CARS_TABLE_FIELD_NAME = "Purchased_Cars";
    public const string PURCHASED_CARS_TABLE_FIELD_SELECTED_CAR = "Selected_Car";

    /// <summary>
    /// Car entries in list order. Lookups return the first match, so this order decides ties and
    /// partial-name matches.
    /// </summary>
    public List<PlayerCarHolder> holders = new List<PlayerCarHolder>();

    /// <summary>
    /// Full names of owned cars, mirrored to storage by savePurchasedCars. Comparisons against it
    /// are exact and case-sensitive.
    /// </summary>
    private List<string> _purchasedCars = new List<string>();
    /// <summary>
    /// The string "Null" marks that no car is selected yet, and init checks for exactly this value.
    /// </summary>
    private string _selectedCarName = "Null";

    private string tutorialCarName = "Tutorial";
    /// <summary>
    /// While the tutorial is unfinished, the holder matched by "Tutorial" is marked for sale so
    /// that getPurchasedHolders can list it. Returns the selected name. Example: with
    /// _selectManually false and no stored selection, getSelectedCar gets "Null" as its fallback,
    /// so the normalised _carName becomes the selection and is written.
    /// </summary>
    public string init(string _carName, bool _selectManually = false)
    {
        if (GameManager.Player.CurrentTutorial < Player.Tutorials.Completed)
        {
            PlayerCarHolder holder = getCarHolderByCarName(tutorialCarName);
            if (holder != null)
                holder.isForSale = true;
        }
        _carName = fixCarName(_carName);

        if (_selectManually)
        {
            _selectedCarName = _carName;
        }
        else
        {
            _selectedCarName = getSelectedCar();
            if (_selectedCarName == "Null")
            {
                _selectedCarName = _carName;
                // At this point _purchasedCars is still the in-memory list. If it is empty,
                // isCarPurchased inside setSelectedCar first adds this car through getFreeCar, so
                // the selection is written whenever the name resolves to a holder.
                setSelectedCar(_carName);
            }
        }
        // Replaces the in-memory list with the stored one. getFreeCar then adds the selected car's
        // holder if it is missing and the name matches one.
        _purchasedCars = getPurchasedCars();

        getFreeCar(_selectedCarName);
        return _selectedCarName;
    }

    private string fixCarName(string _carName)
    {
        // Case-sensitive substring match against full names. The first holder containing the text
        // supplies its full name; otherwise the input is returned unchanged.
        PlayerCarHolder holder = holders.FirstOrDefault(h => h.patternInstance.fullName.Contains(_carName));
        if (holder != null)
            _carName = holder.patternInstance.fullName;

        return _carName;
    }

    public PlayerCarHolder getCarHolderByCarName(string _carName)
    {
        return holders.FirstOrDefault(h => checkCarName(h.patternInstance.fullName, _carName));
    }

    /// <summary>
    /// Unlike fixCarName, this ignores case and surrounding spaces. b only has to be contained in
    /// a, so a short name can match a longer holder name that comes earlier in the list.
    /// </summary>
    private bool checkCarName(string a, string b)
    {
        return a.ToUpper().Trim().Contains(b.ToUpper().Trim());
    }

    public int purchasedCarsCount
    {
        get
        {
            return _purchasedCars.Count;
        }
    }

    public bool isCarPurchased(string _carName)
    {
        // An empty list triggers getFreeCar for the current selection, which adds and saves that
        // car before the lookup.
        if (_purchasedCars.Count == 0)
            getFreeCar(_selectedCarName);

        return _purchasedCars.Contains(_carName);
    }

    public List<string> getPurchasedCars()
    {
        // Reads the JSON text in row 0 of the owned-cars field, passing a serialised empty list as
        // the fallback, and deserialises it with LitJson.
        string data = MGData.getCell(PURCHASED_CARS_TABLE_NAME, 0, PURCHASED_CARS_TABLE_FIELD_NAME, JsonMapper.ToJson(new List<string>())).value;
        return JsonMapper.ToObject<List<string>>(data);
    }

    private void savePurchasedCars()
    {
        MGData.setCell(PURCHASED_CARS_TABLE_NAME, 0, PURCHASED_CARS_TABLE_FIELD_NAME, JsonMapper.ToJson(_purchasedCars));
    }

    /// <summary>
    /// Resets the purchased cars.
    /// </summary>
    private void resetPurchasedCars()
    {
        // Requires at least one holder. The first holder becomes the selection and is written
        // before the owned list is cleared and saved empty.
        _selectedCarName = holders[0].patternInstance.fullName;
        updateSelectedCar();
        _purchasedCars = new List<string>();
        savePurchasedCars();
    }

    public string getSelectedCar()
    {
        // The in-memory selection is passed as the fallback value, which stays "Null" until init
        // or a reset changes it.
        string data = MGData.getCell(PURCHASED_CARS_TABLE_NAME, 0, PURCHASED_CARS_TABLE_FIELD_SELECTED_CAR, _selectedCarName).value;

        return data;
    }

    /// <summary>
    /// Writes the selection only for an owned car and leaves _selectedCarName unchanged.
    /// updateSelectedCar writes that field instead.
    /// </summary>
    public void setSelectedCar(string _carName)
    {
        if (isCarPurchased(_carName))
        {
            MGData.setCell(PURCHASED_CARS_TABLE_NAME, 0, PURCHASED_CARS_TABLE_FIELD_SELECTED_CAR, _carName);
        }
    }

    public void updateSelectedCar()
    {
        MGData.setCell(PURCHASED_CARS_TABLE_NAME, 0, PURCHASED_CARS_TABLE_FIELD_SELECTED_CAR, _selectedCarName);
    }

    /// <summary>
    /// Records ownership and then selects the car. No price is checked or charged here.
    /// </summary>
    public void BuyCar(string carName)
    {
        getFreeCar(carName);
        setSelectedCar(carName);
    }

    /// <summary>
    /// Adds the matched holder's full name rather than the passed name, then saves. Names that
    /// match no holder change nothing.
    /// </summary>
    public void getFreeCar(string _carName)
    {
        if (!_purchasedCars.Contains(_carName))
        {
            PlayerCarHolder holder = getCarHolderByCarName(_carName);
            if (holder != null)
            {
                _purchasedCars.Add(holder.patternInstance.fullName);
                savePurchasedCars();
            }
        }
    }

    /// <summary>
    /// The exact stored name is needed to pass the Contains check. The method then removes the
    /// matched holder's full name and saves.
    /// </summary>
    public void saleCar(string _carName)
    {
        if (_purchasedCars.Contains(_carName))
        {
            PlayerCarHolder holder = getCarHolderByCarName(_carName);
            if (holder != null)
            {
                _purchasedCars.Remove(holder.patternInstance.fullName);
                savePurchasedCars();
            }
        }
    }

    public List<PlayerCarHolder> getNotPurchasedHolders
    {
        get
        {
            // Reloads the owned list from storage on every access, so values stored elsewhere are
            // picked up.
            _purchasedCars = getPurchasedCars();
            return holders.FindAll(h => !isCarPurchased(h.patternInstance.fullName));
        }
    }

    public List<PlayerCarHolder> getPurchasedHolders
    {
        get
        {
            _purchasedCars = getPurchasedCars();
            // Unlike the not-purchased list, owned cars with isForSale set to false are left out.
            return holders.FindAll(h => isCarPurchased(h.patternInstance.fullName) && h.isForSale);
        }
    }

    public List<PlayerCarHolder> getNotPurchasedHoldersWithTokens
    {
        get
        {
            List<PlayerCarHolder> purchasingHolders = new List<PlayerCarHolder>();

            // The tier reference is the highest tier among owned, for-sale cars.
            PlayerCarHolder bestPurchasedCar = getHighestTierPurchasedHolder;

            List<PlayerCarHolder> holders = this.holders.FindAll(h => !isCarPurchased(h.patternInstance.fullName));
            for (int k = 0; k < holders.Count; k++)
            {
                // Keeps unowned cars at most one tier step above that reference whose price names
                // a token with a positive amount. Tier and price come from the pattern asset, not
                // the clone.
                if (holders[k].pattern.tier <= bestPurchasedCar.pattern.tier + 1 && holders[k].pattern.price.token != null && holders[k].pattern.price.tokenAmount > 0)
                    purchasingHolders.Add(holders[k]);
            }

            return purchasingHolders;
        }
    }

    /// <summary>
    /// Ranks owned, for-sale cars by getEngineMaxSpeed(10.0f). The stable sort keeps list order
    /// among ties, and null is returned when no car qualifies.
    /// </summary>
    public PlayerCarHolder getBestPurchasedHolder
    {
        get
        {
            List<PlayerCarHolder> purchasedHolders = getPurchasedHolders;
            PlayerCarHolder bestHolder = purchasedHolders.OrderByDescending(i => i.patternInstance.getEngineMaxSpeed(10.0f)).FirstOrDefault();

            return bestHolder;
        }
    }

    public PlayerCarHolder getHighestTierPurchasedHolder
    {
        get
        {
            List<PlayerCarHolder> purchasedHolders = getPurchasedHolders;
            // Ranks by tier instead of speed; ties keep list order.
            PlayerCarHolder bestHolder = purchasedHolders.OrderByDescending(i => i.patternInstance.tier).FirstOrDefault();

            return bestHolder;
        }
    }

    /// <summary>
    /// Returns 0 when no owned car qualifies. The default variant below does the same with
    /// getEngineDefaultMaxSpeed.
    /// </summary>
    public float getBestPurchasedHolderMaxSpeed
    {
        get
        {
            PlayerCarHolder bestHolder = getBestPurchasedHolder;
            if (bestHolder != null)
            {
                return bestHolder.patternInstance.getEngineMaxSpeed(10.0f);
            }

            return 0.0f;
        }
    }

    public float getBestPurchasedHolderDefaultMaxSpeed
    {
        get
        {
            PlayerCarHolder bestHolder = getBestPurchasedHolder;
            if (bestHolder != null)
            {
                return bestHolder.patternInstance.getEngineDefaultMaxSpeed(10.0f);
            }

            return 0.0f;
        }
    }

    /// <summary>
    /// Scores each unowned, cash-priced car above the fastest owned car's tier and returns the one
    /// with the highest weight, or null if none passes the thresholds. The weight sums research
    /// progress, affordability against the player's current cash and the given research points,
    /// each scaled to 1000 per full unit with integer division. Example: an unlocked topic with 250
    /// of 1000 points gives 1250, cash 6000 against a price of 5000 gives 1200, and 1500 research
    /// points gives 1500. If the current car costs less, the total of 3950 is affordable and above
    /// 2300, so the car qualifies.
    /// </summary>
    public PlayerCarHolder getBestCarToResearchAndBuy(int _cash, int _research_points)
    {
        List<PlayerCarHolder> holders = getNotPurchasedHolders;
        PlayerCarHolder researchingHolder = null;
        float researchingHolderBestWeight = 0;

        for (int i = 0; i < holders.Count; i++)
        {
            // The reference car comes from the global player's collection and is read again on
            // every pass.
            PlayerCarHolder bestHolder = GameManager.Player.carCollection.getBestPurchasedHolder;
            float weight = 0;
            int cashToBuy = 0;
            Price price = holders[i].pattern.price;

            bool canAffordToBuy = false;
            bool researchPointsForMoreLuxury = false;
            bool canBuy = false;

            /// 1. max tier must be one higher than max tier - it can't be bigger and we dont't search smaller ones
            if (holders[i].pattern.tier <= bestHolder.pattern.tier)
                continue;

            /// 2. if max possible tier is T6 - do nothing
            if (bestHolder.pattern.tier == Car.Tier.T6)
                break;

            /// 4. If price is not in cash - do nothing
            if (price.currency != Currency.Cash)
                continue;

            /// 5. If car is not more expensive than the current one - do nothing
            if (price.cash > GameManager.Player.car.price.cash)
            {
                // Only a price above the current car's counts. Equal or cheaper cars leave
                // cashToBuy at 0 and are skipped.
                cashToBuy = price.cash - GameManager.Player.car.price.cash;
            }
            if (cashToBuy <= 0)
                continue;

            ///
            /// 6. This is our car !!!
            /// 

            int researchPointsPriceRating_1 = 0;
            ResearchTopic researchTopic = holders[i].pattern.researchTopic;

            if (researchTopic.isUnlocked)
            {
                researchPointsPriceRating_1 += 1000;
            }
            // Progress as a share of 1000, truncated. A researched topic with no recorded progress
            // still gets 1000 below.
            researchPointsPriceRating_1 += 1000 * researchTopic.currentPoints / researchTopic.points;
            if (researchPointsPriceRating_1 == 0 && researchTopic.isResearched)
                researchPointsPriceRating_1 += 1000;
            weight += researchPointsPriceRating_1;

            // A value of 1000 or more means the player's cash covers the price.
            int cashToBuyRating = 1000 * GameManager.Player.cash / price.cash;
            if (cashToBuyRating >= 1000)
                canAffordToBuy = true;

            weight += cashToBuyRating;

            int researchPointsRating_2 = 1000 * _research_points / researchTopic.points; ;
            // Flags research points that exceed this topic's cost, either alone or together with
            // the progress rating, above 2000.
            if (researchPointsRating_2 > 1000 || researchPointsRating_2 + researchPointsPriceRating_1 > 2000)
                researchPointsForMoreLuxury = true;

            // Research points add to the weight only when the car is affordable or its topic is
            // still unresearched.
            if (canAffordToBuy || !researchTopic.isResearched)
                weight += researchPointsRating_2;

            // An unlocked topic needs affordability plus the surplus flag. A locked one needs
            // affordability and more than 1.2 times the topic's points.
            if (researchTopic.isUnlocked)
            {
                canBuy = canAffordToBuy && researchPointsForMoreLuxury;
            }
            else
            {
                canBuy = canAffordToBuy && researchPointsRating_2 > 1200;
            }

            // Both a weight of at least 2300 and canBuy are required. Ties keep the earlier car
            // because the comparison is strict.
            if (weight < 2300 || !canBuy)
                continue;
            if (weight > researchingHolderBestWeight)
            {
                researchingHolderBestWeight = weight;
                researchingHolder = holders[i];
            }
        }

        return researchingHolder;
    }

    public bool haveEnoughCashToBuyACar(int _cash)
    {
        return getPayableCarWithCash(_cash) != null;
    }

    /// <summary>
    /// Returns the first unowned, for-sale, unlocked and researched holder in list order whose cash
    /// price fits, or null.
    /// </summary>
    public PlayerCarHolder getPayableCarWithCash(int _cash)
    {
        return getNotPurchasedHolders.FirstOrDefault(h => h.patternInstance.price.cash <= _cash && h.isForSale && !isCarPurchased(h.patternInstance.fullName) && !h.patternInstance.isLocked && h.patternInstance.isResearched);
    }

    /// <summary>
    /// Same filter, restricted to an exact, case-sensitive full name.
    /// </summary>
    public PlayerCarHolder getPayableCarWithCash(int _cash, string _carName)
    {
        return getNotPurchasedHolders.FirstOrDefault(h => h.patternInstance.price.cash <= _cash && h.isForSale && !isCarPurchased(h.patternInstance.fullName) && !h.patternInstance.isLocked && h.patternInstance.fullName == _carName && h.patternInstance.isResearched);
    }

    public bool haveEnoughCashToBuyACar(int _cash, string _carName)
    {
        return getPayableCarWithCash(_cash, _carName) != null;
    }

    public bool haveEnoughGoldToBuyACar(int _gold)
    {
        return getPayableCarWithGold(_gold) != null;
    }

    public bool haveEnoughGoldToBuyACar(int _gold, string _carName)
    {
        return getPayableCarWithGold(_gold, _carName) != null;
    }

    /// <summary>
    /// Gold counterpart of the cash lookup, comparing the gold price instead.
    /// </summary>
    public PlayerCarHolder getPayableCarWithGold(int _gold)
    {
        return getNotPurchasedHolders.FirstOrDefault(h => h.patternInstance.price.gold <= _gold && h.isForSale && !isCarPurchased(h.patternInstance.fullName) && !h.patternInstance.isLocked && h.patternInstance.isResearched);
    }

    public PlayerCarHolder getPayableCarWithGold(int _gold, string _carName)
    {
        return getNotPurchasedHolders.FirstOrDefault(h => h.patternInstance.price.gold <= _gold && h.isForSale && !isCarPurchased(h.patternInstance.fullName) && !h.patternInstance.isLocked && h.patternInstance.fullName == _carName && h.patternInstance.isResearched);
    }

    /// <summary>
    /// Checks every owned car. In each component group the scan stops at the first locked
    /// component, but later groups are still checked. Returns true for the first component that is
    /// not upgraded, costs no more than _cash, is researched and has its research unlocked.
    /// </summary>
    public bool haveEnoughCashForAnUpgrade(int _cash)
    {
        for (int i = 0; i < _purchasedCars.Count; i++)
        {
            PlayerCarHolder holder = getCarHolderByCarName(_purchasedCars[i]);
            if (holder != null)
            {
                CarComponentGroup[] componentGroups = holder.patternInstance.componentList.groups;
                for (int k = 0; k < componentGroups.Length; k++)
                {
                    for (int j = 0; j < componentGroups[k].components.Length; j++)
                    {
                        CarComponent comp = componentGroups[k].components[j];
                        if (comp.isLocked)
                            break;
                        if (!comp.isUpgraded && comp.cash <= _cash && comp.isResearched && comp.isResearchUnlocked)
                            return true;
                    }
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Same scan, limited to one car.
    /// </summary>
    public bool haveEnoughCashForAnUpgrade(int _cash, string _carName)
    {
        PlayerCarHolder holder = getCarHolderByCarName(_carName);
        if (holder != null)
        {
            CarComponentGroup[] componentGroups = holder.patternInstance.componentList.groups;
            for (int k = 0; k < componentGroups.Length; k++)
            {
                for (int j = 0; j < componentGroups[k].components.Length; j++)
                {
                    CarComponent comp = componentGroups[k].components[j];
                    if (comp.isLocked)
                        break;
                    if (!comp.isUpgraded && comp.cash <= _cash && comp.isResearched && comp.isResearchUnlocked)
                        return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Only the group whose category equals _category is scanned, and isResearchUnlocked is not
    /// required here.
    /// </summary>
    public bool haveEnoughCashForAnUpgrade(int _cash, string _carName, string _category)
    {
        PlayerCarHolder holder = getCarHolderByCarName(_carName);
        if (holder != null)
        {
            CarComponentGroup category = holder.patternInstance.componentList.groups.FirstOrDefault(g => g.category == _category);
            if (category == null)
                return false;

            for (int j = 0; j < category.components.Length; j++)
            {
                CarComponent comp = category.components[j];
                if (comp.isLocked)
                    break;
                if (!comp.isUpgraded && comp.cash <= _cash && comp.isResearched)
                    return true;
            }
        }

        return false;
    }

    /// <summary>
    /// A component that is not upgraded counts if it is researched and affordable in cash, or
    /// unresearched and affordable in research points. A locked component ends the scan of its
    /// group.
    /// </summary>
    public bool canUpgrade(int _cash, int _research_points, string _carName)
    {
        PlayerCarHolder holder = getCarHolderByCarName(_carName);
        if (holder != null)
        {
            CarComponentGroup[] componentGroups = holder.patternInstance.componentList.groups;
            for (int k = 0; k < componentGroups.Length; k++)
            {
                for (int j = 0; j < componentGroups[k].components.Length; j++)
                {
                    CarComponent comp = componentGroups[k].components[j];
                    if (comp.isLocked)
                        break;
                    if (!comp.isUpgraded)
                    {
                        if (comp.isResearched)
                        {
                            if (comp.cash <= _cash)
                                return true;
                        }
                        else
                        {
                            if (comp.researchPoints <= _research_points)
                                return true;
                        }
                    }
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Ranks upgrades by three ratings scaled to 10000 each, plus a category bonus, and returns the
    /// highest, or null. Example: a researched Engine component (10000) with 500 of 1000 topic
    /// points on hand (5000) and affordable cash (10000) scores 25000, plus 1000 for Engine, giving
    /// 26000.
    /// </summary>
    public CarComponent getBestAvailableUpgrade(int _cash, int _research_points, string _carName, string _category = "")
    {
        PlayerCarHolder holder = getCarHolderByCarName(_carName);
        CarComponent researchingUpgrade = null;
        int researchingUpgradeBestWeight = 0;

        if (holder != null)
        {
            CarComponentGroup[] componentGroups = holder.patternInstance.componentList.groups;
            for (int k = 0; k < componentGroups.Length; k++)
            {
                // When a category is given, every other group is logged and skipped.
                if (_category != string.Empty && componentGroups[k].category != _category)
                {
                    Debug.LogError("category != \"\"");
                    continue;
                }

                int weight = 0;

                int categoryWeight = 0;
                // Categories other than these four add 0.
                switch (componentGroups[k].category)
                {
                    case "Engine":
                        categoryWeight = 1000;
                        break;
                    case "Acceleration":
                        categoryWeight = 750;
                        break;
                    case "Grip":
                        categoryWeight = 500;
                        break;
                    case "Nitro":
                        categoryWeight = 250;
                        break;
                }

                for (int j = 0; j < componentGroups[k].components.Length; j++)
                {
                    CarComponent comp = componentGroups[k].components[j];
                    // Locked components and those without a research topic are skipped, while
                    // later components in the group are still examined.
                    if (comp.isLocked || comp.researchTopic == null)
                        continue;
                    if (!comp.isUpgraded)
                    {
                        int researchPointsPriceRating_1 = 0;
                        int researchPointsPriceRating_2 = 0;
                        int cashPriceRating = 0;
                        bool isEnoughLoveForMoreCash = false;

                        if (comp.isResearched)
                        {
                            researchPointsPriceRating_1 += 10000;
                        }
                        else
                        {
                            researchPointsPriceRating_1 += 10000 * comp.researchTopic.currentPoints / comp.researchTopic.points;
                        }

                        // Because of integer division, the flat 10000 applies only from twice the
                        // topic's points upward. Below that the ratio applies, so 1500 points
                        // against a cost of 1000 gives 15000.
                        if (_research_points / comp.researchTopic.points > 1)
                        {
                            researchPointsPriceRating_2 = 10000;
                        }
                        else
                        {
                            researchPointsPriceRating_2 += 10000 * _research_points / comp.researchTopic.points;
                        }

                        if (comp.cash <= _cash)
                        {
                            cashPriceRating += 10000;
                        }
                        else
                        {
                            cashPriceRating = 10000 * _cash / comp.cash;
                        }
                        // Only affordable components can set the flag. For researched ones the
                        // first rating is 10000, so the test reduces to the second rating being at
                        // least 0.
                        if (cashPriceRating >= 10000)
                        {
                            if (comp.isResearched)
                            {
                                isEnoughLoveForMoreCash = (20000 - researchPointsPriceRating_1 + researchPointsPriceRating_2 >= 10000);
                            }
                            else
                            {
                                isEnoughLoveForMoreCash = (researchPointsPriceRating_2 >= 10000);
                            }
                        }

                        weight = researchPointsPriceRating_1 + researchPointsPriceRating_2 + cashPriceRating;
                        // Below 20000 without the flag, the loop stops and the rest of this group
                        // is not examined.
                        if (weight < 20000 && !isEnoughLoveForMoreCash)
                            break;

                        weight += categoryWeight;

                        // The strict comparison keeps the earliest of equally weighted components.
                        if (researchingUpgradeBestWeight < weight)
                        {
                            researchingUpgradeBestWeight = weight;
                            researchingUpgrade = comp;
                        }
                    }
                }
            }
        }

        return researchingUpgrade;
    }

    /// <summary>
    /// Applies the same rules as canUpgrade to one named group. Returns false when the car or the
    /// group is not found.
    /// </summary>
    public bool canUpgradeCategory(int _cash, int _research_points, string _carName, string _category)
    {
        PlayerCarHolder holder = getCarHolderByCarName(_carName);
        if (holder != null)
        {
            CarComponentGroup category = holder.patternInstance.componentList.groups.FirstOrDefault(g => g.category == _category);
            if (category == null)
                return false;

            for (int j = 0; j < category.components.Length; j++)
            {
                CarComponent comp = category.components[j];
                if (comp.isLocked)
                    break;
                if (!comp.isUpgraded)
                {
                    if (comp.isResearched)
                    {
                        if (comp.cash <= _cash)
                            return true;
                    }
                    else
                    {
                        if (comp.researchPoints <= _research_points)
                            return true;
                    }
                }
            }
        }

        return false;
    }
}
