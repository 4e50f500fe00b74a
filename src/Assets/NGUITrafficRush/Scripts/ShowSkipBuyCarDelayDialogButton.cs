/*
 * On click, raises the skip-delay dialog event with ID "Buy_Car_Delay" when
 * DelayManager.checkDelay returns true for the car delay type.
 */
using UnityEngine;

public class ShowSkipBuyCarDelayDialogButton : MonoBehaviour {
	
	void OnClick()
	{
		if (DelayManager.Singleton.checkDelay(RealTimeDelay.DelayType.Car))
		{
			Events.instance.Raise(new ShowSkipBuyCarDelayDialogEvent("Buy_Car_Delay"));
		}
	}
}
