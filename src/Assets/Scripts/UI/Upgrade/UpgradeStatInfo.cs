/*
 * Fills two labels with one car stat, before and after the next upgrade. OnEnable and four events
 * all call updateState. It reads the player's car, picks a getter pair by category and variable,
 * and formats the two numbers into the labels.
 */
using System;
using UnityEngine;
using System.Linq;

public class UpgradeStatInfo : MonoBehaviour
{

    /// <summary>
    /// Also compared against fixed names in updateState. A category that has a group but no
    /// matching name leaves the labels unchanged.
    /// </summary>
    public string category;
    public string variable;
    public UI ui;

    [Serializable]
    public class UI
    {
        public UILabel lb_from;
        public UILabel lb_to;
        public string from_format = "{0}";
        public string to_format = "{0}";
    }

    /// <summary>
    /// updateState runs on every enable, so the labels are current before any event arrives.
    /// </summary>
    void OnEnable()
    {
        Events.instance.AddListener<ComponentCategorySelectedEvent>(OnComponentCategorySelected);
        Events.instance.AddListener<CarSelectedEvent>(OnCarSelected);
        Events.instance.AddListener<RefreshUpgradeUIEvent>(OnRefreshUpgradeUI);
        Events.instance.AddListener<ComponentUpgradeEvent>(OnComponentUpgrade);
        updateState();
    }

    void OnDisable()
    {
        Events.instance.RemoveListener<ComponentCategorySelectedEvent>(OnComponentCategorySelected);
        Events.instance.RemoveListener<CarSelectedEvent>(OnCarSelected);
        Events.instance.RemoveListener<RefreshUpgradeUIEvent>(OnRefreshUpgradeUI);
        Events.instance.RemoveListener<ComponentUpgradeEvent>(OnComponentUpgrade);
    }

    private void OnRefreshUpgradeUI(RefreshUpgradeUIEvent e)
    {
        updateState();
    }

    private void OnComponentUpgrade(ComponentUpgradeEvent e)
    {
        updateState();
    }

    private void OnCarSelected(CarSelectedEvent e)
    {
        updateState();
    }

    private void OnComponentCategorySelected(ComponentCategorySelectedEvent e)
    {
        updateState();
    }

    /// <summary>
    /// The loop stops at the first component that is not upgraded. A locked one leaves the flag
    /// false, and an unlocked one shows the stats and sets it. Default components are not skipped
    /// here. Both paths call the same getters, so the labels read the same either way.
    /// </summary>
    private void updateState()
    {
        Car c = GameManager.Player.car;
        // First throws when the car has no group for category.
        CarComponentGroup g = c.componentList.groups.First(x => x.category == category);

        bool haveComponentUpgrades = false;

        foreach (CarComponent cc in g.components)
        {
            if (cc.isUpgraded == true) { continue; }
            if (cc.isLocked == true)
            {
                break;
            }
            else
            {
                if (category == "Impact" && variable == "Armor")
                {
                    updateStatInfo(c.getArmor(), c.getArmor(1));
                }
                else if (category == "Impact" && variable == "MaxDamage")
                {
                    updateStatInfo(c.getMaxDamage(), c.getMaxDamage(1));
                }
                else if (category == "Grip")
                {
                    // Grip is scaled by 1000 for display: 0.85 shows as 850 with the default
                    // format.
                    updateStatInfo(c.getGrip() * 1000.0f, c.getGrip(1) * 1000.0f);
                }
                else if (category == "Engine")
                {
                    // Both values pass through Calculator.VelocityToMPH. The second getter call
                    // differs only by the argument 1.
                    updateStatInfo(Calculator.VelocityToMPH(c.getEngineMaxSpeed()), Calculator.VelocityToMPH(c.getEngineMaxSpeed(1)));
                }
                else if (category == "Nitro")
                {
                    updateStatInfo(Calculator.VelocityToMPH(c.getNitroProperties().duration), Calculator.VelocityToMPH(c.getNitroProperties(1).duration));
                }
                else if (category == "Acceleration")
                {
                    updateStatInfo(c.getEngineMotorMax(), c.getEngineMotorMax(1));
                }

            }
            // Reached only for an unlocked, non-upgraded component, and the break ends the loop
            // after that first one.
            haveComponentUpgrades = true;
            break;
        }

        if (!haveComponentUpgrades)
        {
            if (category == "Impact" && variable == "Armor")
            {
                updateStatInfo(c.getArmor(), c.getArmor(1));
            }
            else if (category == "Impact" && variable == "MaxDamage")
            {
                updateStatInfo(c.getMaxDamage(), c.getMaxDamage(1));
            }
            else if (category == "Grip")
            {
                updateStatInfo(c.getGrip() * 1000.0f, c.getGrip(1) * 1000.0f);
            }
            else if (category == "Engine")
            {
                updateStatInfo(Calculator.VelocityToMPH(c.getEngineMaxSpeed()), Calculator.VelocityToMPH(c.getEngineMaxSpeed(1)));
            }
            else if (category == "Nitro")
            {
                updateStatInfo(Calculator.VelocityToMPH(c.getNitroProperties().duration), Calculator.VelocityToMPH(c.getNitroProperties(1).duration));
            }
            else if (category == "Acceleration")
            {
                updateStatInfo(c.getEngineMotorMax(), c.getEngineMotorMax(1));
            }

        }



    }

    /// <summary>
    /// Each value is formatted with its own format string, and the defaults print the raw float.
    /// Both labels must be assigned.
    /// </summary>
    private void updateStatInfo(float from, float to)
    {
        ui.lb_from.text = string.Format(ui.from_format, from);
        ui.lb_to.text = string.Format(ui.to_format, to);
    }


}
