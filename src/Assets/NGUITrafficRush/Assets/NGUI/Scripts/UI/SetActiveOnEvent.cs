/*
 * Switches its own GameObject on or off in response to page redirects and dialog show/hide events
 * from the shared Events bus, matched against inspector lists of pages and dialog IDs. Listeners
 * are added in OnEnable but removed only in OnDestroy, so they keep running while the object is
 * inactive, which is how a handler can switch it back on.
 */
using UnityEngine;

public class SetActiveOnEvent : MonoBehaviour
{

	public enum OptionForPage
	{
		Show,
		Hide,
	};
	public OptionForPage optionForPage;
	public string[] pages;
	
	
	public enum OptionForDialog
	{
		Show,
		Hide,
	};
	public OptionForDialog optionForDialog;
	public string[] dialogIdList;
	
	void OnEnable()
	{
		Events.instance.AddListener<AfterRedirectEvent>(OnAfterRedirect);
		Events.instance.AddListener<UIShowDialogEvent>(OnShowDialog);
		Events.instance.AddListener<UIHideDialogEvent>(OnHideDialog);
	}
	
	void OnDisable()
	{
		
	}
	
	void OnDestroy()
	{
		Events.instance.RemoveListener<AfterRedirectEvent>(OnAfterRedirect);
		Events.instance.RemoveListener<UIShowDialogEvent>(OnShowDialog);
		Events.instance.RemoveListener<UIHideDialogEvent>(OnHideDialog);
	}
	
	
	void OnAfterRedirect(AfterRedirectEvent e)
	{
		// A redirect to any listed page applies the chosen state, and any other page applies the
		// opposite. For example, Show hides the object on every unlisted page.
		bool activeState = (optionForPage == OptionForPage.Show) ? true : false;
		foreach (string currPage in pages)
		{
			if (e.page == currPage)
			{
				gameObject.SetActive(activeState);
				return;
			}
		}
		gameObject.SetActive(!activeState);
	}
	
	void OnShowDialog(UIShowDialogEvent e)
	{
		foreach (var dialogId in dialogIdList)
		{
			if (e.ID == dialogId)
			{
				bool activeState = (optionForDialog == OptionForDialog.Show) ? true : false;;
				gameObject.SetActive(activeState);
                return;
			}
		}
	}
	
	void OnHideDialog(UIHideDialogEvent e)
	{
		foreach (var dialogId in dialogIdList)
		{
			if (e.ID == dialogId)
			{
				bool activeState = (optionForDialog == OptionForDialog.Show) ? false : true;
				gameObject.SetActive(activeState);
				return;
			}
		}
	}
}
