/*
 * A click forwards to the linked upgrade panel's Upgrade.
 */
using UnityEngine;

public class UpgradeButton : MonoBehaviour
{
    public UpgradeUI upgradeUI;

    private void OnClick()
    {
        upgradeUI.Upgrade();
    }
}
