/*
 * Drives a small indicator sprite that appears when the player can afford something: an upgrade
 * for any car, an upgrade for the selected car, a car not yet owned, or the selected car itself.
 * Each instance switches on any mix of the four boolean checks. check() runs them on enable and
 * again on every CarSelectedEvent, and passing checks show the sprite. Per-car flags stored in
 * ObscuredPrefs record when the selected-car check has shown the dot, and the buy-any-car check
 * then skips those cars.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;
using System.Linq;

public class UINotificationDot : MonoBehaviour {
    public UISprite sprite;
    public bool checkHaveEnoughCashForAnUpgrade = false;
    public bool checkHaveEnoughCashForAnUpgradeOfSelectedCar = false;
    public bool checkHaveEnoughCashToBuyACar = false;
    public bool checkHaveEnoughCashOrGoldToBuySelectedCar = false;

    /// <summary>
    /// Runs check() first so the dot is right before any selection event arrives; the listener
    /// added here is removed again in OnDisable.
    /// </summary>
    void OnEnable() {
        check();
        Events.instance.AddListener<CarSelectedEvent>(OnCarSelected);
    }
    /// <summary>
    /// Returns early, leaving the dot as it was, while the player has no car. isNeutral stays true
    /// unless some check sets the dot, and a neutral run hides the dot at the end.
    /// </summary>
    void check() {
        bool isNeutral = true;
        if (!GameManager.Player.car)
            return;
        if (checkHaveEnoughCashForAnUpgrade) {
            if (GameManager.Player.carCollectionInstance.haveEnoughCashForAnUpgrade(GameManager.Player.cash)) {
                isActive = true;
                isNeutral = false;
            }
        }

        if (checkHaveEnoughCashForAnUpgradeOfSelectedCar) {
            if (GameManager.Player.carCollectionInstance.haveEnoughCashForAnUpgrade(GameManager.Player.cash, GameManager.Player.car.fullName)) {
                isActive = true;
                isNeutral = false;
            }
        }

        if (checkHaveEnoughCashToBuyACar) {
            // Finds the first unowned, for-sale, unlocked cash-priced car the player can pay for
            // that is not yet flagged as looked at; one match is enough to show the dot.
            PlayerCarHolder car =
                GameManager.Player.carCollectionInstance.getNotPurchasedHolders
                .FirstOrDefault(h => h.patternInstance.price.cash <= GameManager.Player.cash
                                               && h.isForSale
                                               && !GameManager.Player.carCollectionInstance.isCarPurchased(h.patternInstance.fullName)
                                               && !h.patternInstance.isLocked
                                               && !haveEnoughCashToBuyACarLooked(h.patternInstance.fullName)
                                               && h.patternInstance.price.currency == Currency.Cash
                );

            if (car != null) {
                isActive = true;
                isNeutral = false;
            }

            // Same search for gold-priced cars, using the separate Looked_Gold_ flags.
            car =
                GameManager.Player.carCollectionInstance.getNotPurchasedHolders
                .FirstOrDefault(h => h.patternInstance.price.gold <= GameManager.Player.gold
                                               && h.isForSale
                                               && !GameManager.Player.carCollectionInstance.isCarPurchased(h.patternInstance.fullName)
                                               && !h.patternInstance.isLocked
                                               && !haveEnoughGoldToBuyACarLooked(h.patternInstance.fullName)
                                               && h.patternInstance.price.currency == Currency.Gold
                );

            if (car != null) {
                isActive = true;
                isNeutral = false;
            }
        }

        // Unlike the checks above, this one assigns the result directly, so a false here hides a
        // dot set earlier in the same run and still counts as non-neutral.
        if (checkHaveEnoughCashOrGoldToBuySelectedCar) {
            if (GameManager.Player.car.price.currency == Currency.Cash) {
                isActive = GameManager.Player.carCollectionInstance.haveEnoughCashToBuyACar(GameManager.Player.cash, GameManager.Player.car.fullName);
                isNeutral = false;


                // Flags the selected car as looked at, so from now on the buy-any-car check no
                // longer counts it.
                if (isActive) {
                    setHaveEnoughCashToBuyACarLooked(GameManager.Player.car.fullName);
                }

            } else if (GameManager.Player.car.price.currency == Currency.Gold) {
                isActive = GameManager.Player.carCollectionInstance.haveEnoughGoldToBuyACar(GameManager.Player.gold, GameManager.Player.car.fullName);
                isNeutral = false;

                if (isActive) {
                    setHaveEnoughGoldToBuyACarLooked(GameManager.Player.car.fullName);
                }
            }

        }

        if (isNeutral) {
            isActive = false;
        }
    }

    void OnDisable() {
        isActive = false;
        Events.instance.RemoveListener<CarSelectedEvent>(OnCarSelected);
    }
    void OnCarSelected(CarSelectedEvent e) {
        check();
    }
    /// <summary>
    /// Reads and writes the sprite object's own active flag, so the dot's state lives on the
    /// sprite, not on this component.
    /// </summary>
    public bool isActive {
        get {
            return sprite.gameObject.activeSelf;
        }
        set {
            sprite.gameObject.SetActive(value);
        }
    }

    private void setHaveEnoughCashToBuyACarLooked(string _carName) {
        ObscuredPrefs.SetInt("Looked_" + _carName, 1);
    }

    /// <summary>
    /// Any stored value other than the -1 default counts as looked at.
    /// </summary>
    private bool haveEnoughCashToBuyACarLooked(string _carName) {
        if(ObscuredPrefs.GetInt("Looked_" + _carName, -1) == -1){
            return false;
        }
        else {
            return true;
        }
    }

    private void setHaveEnoughGoldToBuyACarLooked(string _carName) {
        ObscuredPrefs.SetInt("Looked_Gold_" + _carName, 1);
    }

    private bool haveEnoughGoldToBuyACarLooked(string _carName) {
        if (ObscuredPrefs.GetInt("Looked_Gold_" + _carName, -1) == -1) {
            return false;
        } else {
            return true;
        }
    }
}
