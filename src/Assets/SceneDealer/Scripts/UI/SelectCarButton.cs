using UnityEngine;

public class SelectCarButton : MonoBehaviour {
    public bool forward = true;
    public bool isBouth = true;

    void OnClick() {
        int index = 0;
        do
        {
            index++;
            if (forward)
            {
                CarDealerManager.Singleton.next();
            }
            else
            {
                CarDealerManager.Singleton.back();
            }
        }
        while (CarDealerManager.Singleton.isCarPurchased() != isBouth && index <= GameManager.Player.carPrefabs.Length);
        CarDealerManager.Singleton.updateSelectedCar();
        CarUpgradeUI.Singleton.UnselectUpgrade();
        CarUpgradeUI.Singleton.UpdateStats();
        CarUpgradeUI.Singleton.SelectDefaultUpgrade();
    }
}
