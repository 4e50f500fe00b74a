using UnityEngine;

public class UIShowSkipUpgradeDelayDialogButton : MonoBehaviour {
    private void OnClick ()
    {
        if (DelayManager.Singleton.checkDelay ("Upgrade_Delay")) {
			
            Events.instance.Raise (new ShowSkipUpgradeDelayDialogEvent ("Upgrade_Delay"));
        }
    }
}
