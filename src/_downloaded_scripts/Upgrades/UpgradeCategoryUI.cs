using UnityEngine;

public class UpgradeCategoryUI : MonoBehaviour
{
    public int index;                           //unique index of the upgrade category
    private int stageUpgraded = 0;
    public int stageCount;                      //how many components (stages) are available in this category
    public UpgradeUI upgradeUI;

    private Car car;

    //method used when a stage is upgraded to set the car's data accordingly
    public void Upgrade(int stage)
    {
        CarData data = car.getData();                                                       //get current data
        CarComponent[] components = car.componentList.groups[index].components;            //get all available components in this group
        // The stored index moves up by one whatever stage is passed, capped at the last component;
        // with 3 components it stops at 2.
        if (data.componentUpgrades[index].upgradedIndex < components.Length - 1)
        {
            data.componentUpgrades[index].upgradedIndex++;                                  //increase index by 1 (upgrade component)
        }

        // The data goes back into the car before saving, so the save holds the new index.
        car.loadData(data);                                                                 //load data and save it to the car
        car.saveData();

        upgradeUI.refreshUI();
    }

    //get current selected components (stage)
    public CarComponent GetCarComponent(int stage)
    {
        // Stage must be in 0 to stageCount-1, and Start must already have found the car.
        CarComponent component =  car.componentList.groups[index].components[stage];
        return component;
    }

    //initialization
    public void Start()
    {
        // The car and stageCount are set only when the whole chain exists. Otherwise the missing
        // link is printed and car stays unset.
        if (GameManager.Player != null)
        {
            if (GameManager.Player.car != null)
            {
                if (GameManager.Player.car.componentList != null)
                {
                    stageCount = GameManager.Player.car.componentList.groups[index].components.Length;
                    car = GameManager.Player.car;
                }
                else
                {
                    print("ComponentList == null");
                }
            }
            else
            {
                print("Race Car == null");
            }
        }
        else
        {
            print("Player == null");
        }
    }

}
