/*
 * Shows, hides or toggles every object in uis after a redirect event. It acts when the page named
 * in the event equals pageName or, with the other condition, differs from it. The listener is
 * added in OnEnable and removed in OnDisable.
 */
using UnityEngine;
using System;

public class UIOnRedirectVisibility : MonoBehaviour {

    public enum Trigger { OnAfterRedirect}
    public enum Condition { IsEqualToPageName, IsNotEqualToPageName }
    public enum Action { Show, Hide, Toggle }
    
    public Trigger trigger;
    public Condition condition;
    public Action action;    
    public GameObject[] uis;
    public string pageName = string.Empty;
    
    void OnEnable() {
		Events.instance.AddListener<AfterRedirectEvent>(AfterRedirect);	
	}
	
	void OnDisable() {
		Events.instance.RemoveListener<AfterRedirectEvent>(AfterRedirect);					
	} 
    
    void AfterRedirect(AfterRedirectEvent e) {
        if (!enabled) return;
        if (trigger == Trigger.OnAfterRedirect) {
            switch (condition) {
                case Condition.IsEqualToPageName : {
                    if (e.page == pageName)
                    {
                        onAction();
                    }            
                    break;    
                }
                case Condition.IsNotEqualToPageName : {
                    if (e.page != pageName)
                    {
                    	onAction();
                    }            
                    break;    
                }
            }    
        }    
    }
    
    /// <summary>
    /// Show and Hide set every object to the same state. Toggle inverts each object from its own
    /// current state.
    /// </summary>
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
                    ui.SetActive(ui.activeSelf ? false : true);
                    break;    
                }
            }
        }    
    }
}
