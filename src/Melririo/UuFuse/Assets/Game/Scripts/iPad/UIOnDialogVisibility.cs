/*
 * Shows, hides or toggles every object in uis in response to dialog events. trigger picks the
 * event: a dialog being shown, or a confirm or cancel action on a dialog. condition then compares
 * that dialog's ID with dialogID, as equal or not equal, before the action runs. Listeners exist
 * only while the component is enabled.
 */
using UnityEngine;

public class UIOnDialogVisibility : MonoBehaviour {

    public enum Trigger { OnShowDialog, OnActionConfirm, OnActionCancel }
    public enum Condition { IsEqualToDialogID, IsNotEqualToDialogID }
    public enum Action { Show, Hide, Toggle }
    
    public Trigger trigger;
    public Condition condition;
    public Action action;    
    public GameObject[] uis;
    public string dialogID = string.Empty;
    
    void OnEnable() {
		Events.instance.AddListener<UIShowDialogEvent>(OnUIShowDialog);	
		Events.instance.AddListener<UIDialogActionEvent>(OnUIDialogAction);	
	}
	
	void OnDisable() {
		Events.instance.RemoveListener<UIShowDialogEvent>(OnUIShowDialog);					
		Events.instance.RemoveListener<UIDialogActionEvent>(OnUIDialogAction);					
	} 
    
    /// <summary>
    /// Both branches log the comparison to the console before testing it.
    /// </summary>
    void checkCondition(string value) {
        switch (condition) {
            case Condition.IsEqualToDialogID : {
                Debug.Log(value + "==" + dialogID);
                if (value == dialogID)
                {
                    onAction();
                }
                break;    
            }
            case Condition.IsNotEqualToDialogID : {
                Debug.Log(value + "!=" + dialogID);
                if (value != dialogID)
                {
                    onAction();
                }
                break;    
            }
        }    
    }

    void OnUIDialogAction(UIDialogActionEvent e) {
        // Confirm and cancel are matched against trigger separately, so one component reacts to
        // only one of them. The ID compared is that of the dialog that raised the action.
        if (e.action == UIDialogActionEvent.Action.Cancel && trigger == Trigger.OnActionCancel)
        {
            checkCondition(e.sender.ID);
        } 
        else if (e.action == UIDialogActionEvent.Action.Confirm && trigger == Trigger.OnActionConfirm)
        {
            checkCondition(e.sender.ID);
        }
    }
    
    void OnUIShowDialog(UIShowDialogEvent e) {
        if (trigger == Trigger.OnShowDialog)
        {
            checkCondition(e.ID);
        }
    }    
    
    void onAction() {
        foreach (GameObject ui in uis) {
            switch (action) {
                case Action.Show: {
                    ui.SetActive(true);
                    break;    
                }
                case Action.Hide: {
                    ui.SetActive(false);
                    break;    
                }
                case Action.Toggle: {
                    // Toggle reads each object's own activeSelf, so objects in different states
                    // flip in opposite directions.
                    ui.SetActive(ui.activeSelf ? false : true);
                    break;    
                }
            }
        }    
    }
}
