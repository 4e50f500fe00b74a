using UnityEngine;

public class ShowSkipBuyCarDelayDialogButton : MonoBehaviour {
	
	void OnClick()
	{
		if (DelayManager.Singleton.checkDelay("Buy_Car_Delay"))
		{
			Events.instance.Raise(new ShowSkipBuyCarDelayDialogEvent("Buy_Car_Delay"));
		}
	}
}
