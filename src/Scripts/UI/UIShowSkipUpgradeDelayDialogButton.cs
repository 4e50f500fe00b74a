/*
 * A click raises the skip-upgrade-delay dialog event only while the delay manager reports an
 * upgrade delay.
 */
using UnityEngine;

public class UIShowSkipUpgradeDelayDialogButton : MonoBehaviour {
    private void OnClick ()
    {
        if (DelayManager.Singleton.checkDelay (RealTimeDelay.DelayType.Upgrade)) {
			
            Events.instance.Raise (new ShowSkipUpgradeDelayDialogEvent ("Upgrade_Delay"));
        }
    }
}
