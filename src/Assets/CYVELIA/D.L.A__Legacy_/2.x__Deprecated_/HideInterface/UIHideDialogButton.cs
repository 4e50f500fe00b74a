/*
 * Raises UIHideDialogEvent with ID on click, taking the ID from dialogToHide when one is set. With
 * backButtonOnDevice, Escape does the same when the active dialog has this ID and is visible,
 * unless a tutorial was running at enable time. For the "pause" ID it also clicks an attached
 * PauseButton.
 */
using UnityEngine;



public class UIHideDialogButton : MonoBehaviour {
	public string ID;
	public Dialog dialogToHide;
	public bool backButtonOnDevice;

	private bool disabledByTutorial;

	private void OnEnable(){
		if(GameManager.Player.CurrentTutorial != Player.Tutorials.Completed && GameManager.Player.CurrentTutorial != Player.Tutorials.Disabled){
			disabledByTutorial = true;
		}else{
			disabledByTutorial = false;
		}
	}

	void OnClick(){
		if(dialogToHide != null) {
			ID = dialogToHide.ID;
		}

		Events.instance.Raise(new UIHideDialogEvent(ID));
	}
	
	void Update(){
		if(backButtonOnDevice && !disabledByTutorial){
			if(Input.GetKeyDown(KeyCode.Escape)){
				Dialog dialog = DialogManager.Singleton.GetActiveDialog();
				if(dialog.ID == ID && !dialog.IsHidden()) {
					this.OnClick();
					if(this.ID == "pause" && this.gameObject.GetComponent<PauseButton>()!=null) {
						this.gameObject.GetComponent<PauseButton>().Click();//calls the pause button on branch Dialog event and captures the backbutton on the ipad
					}
				}
			}
		}		
	}
}
