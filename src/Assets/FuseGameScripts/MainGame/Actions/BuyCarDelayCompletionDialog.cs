/*
 * Turns a finished car delivery delay into a dialog and advances the car dealer when that dialog
 * is confirmed. A Car delay's completion, when delays aren't ignored, clones the template dialog,
 * stores the car name in its data and pushes it on the dialog stack. A Confirm on the
 * car_delivery_complete dialog reads the name back and passes it to CarDealerManager.next.
 */
using UnityEngine;

public class BuyCarDelayCompletionDialog : MonoBehaviour {
	public UIShowDialogEvent dialog;	
	private string selectedCarName;
	
	void OnEnable (){
		Events.instance.AddListener<RealTimeDelayComplitedEvent>(OnRealTimeDelayComplited);
		Events.instance.AddListener<UIDialogActionEvent>(OnUIDialogAction);	
	}
	
	void OnDisable (){
		Events.instance.RemoveListener<RealTimeDelayComplitedEvent>(OnRealTimeDelayComplited);
		Events.instance.RemoveListener<UIDialogActionEvent>(OnUIDialogAction);	
	}

	void OnRealTimeDelayComplited(RealTimeDelayComplitedEvent e){		
		if(e.sender.delayType != RealTimeDelay.DelayType.Car){ return; } 
		if(DelayManager.Singleton.ignoreAllDelays){ return; }
		
		UIShowDialogEvent dialogTemp = dialog.GetClone(); 	
				
		if(dialogTemp.data == null){
			dialogTemp.data = new System.Collections.Generic.Dictionary<string, object>(); 
		}	
		
		// Clearing first means the data holds only carName, and Dictionary.Add can't throw on a
		// carName key that is already there.
		dialogTemp.data.Clear();
		 selectedCarName = e.sender.data["carName"].ToString();
		dialogTemp.data.Add ("carName", selectedCarName);
		
		DialogStackManager.Singleton.AddDialogToStack(dialogTemp,true); 
	}

	
	void OnUIDialogAction(UIDialogActionEvent e){
		if(e.sender.ID == "car_delivery_complete" && e.action == UIDialogActionEvent.Action.Confirm){ 
			selectedCarName = e.sender.data["carName"].ToString();
			CarDealerManager.Singleton.next(selectedCarName); 
			
			
		}
	}	
	
	
}
