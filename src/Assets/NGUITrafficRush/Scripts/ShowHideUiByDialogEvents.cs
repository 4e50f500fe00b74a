/*
 * Shows or hides target objects and panels when a chosen dialog is shown, or when it is hidden or
 * acted on, as set by onEvent. The listeners exist only while the component is enabled, since
 * OnEnable and OnDisable add and remove the same set.
 */
using UnityEngine;

public class ShowHideUiByDialogEvents : MonoBehaviour 
{
	public enum Action
	{
		Show,
		Hide
	}
	public Action action;
	
	public GameObject[] targetObjects;
	public UIPanel[] targetPanels;
	
	public enum ListenEvents
	{
		OnShowDialog,
		OnHideDialog
	}
	public ListenEvents onEvent;
	
	public string targetDialog;
	
	void OnEnable()
	{
		if (onEvent == ListenEvents.OnShowDialog)
		{
			
			Events.instance.AddListener<UIShowDialogEvent>(OnShowDialog);
		}
		
		if (onEvent == ListenEvents.OnHideDialog)
		{
			Events.instance.AddListener<UIHideDialogEvent>(OnHideDialog);
			Events.instance.AddListener<UIDialogActionEvent>(OnDialogAction);
		}
	}
	
	void OnDisable()
	{
		if (onEvent == ListenEvents.OnShowDialog)
		{
			Events.instance.RemoveListener<UIShowDialogEvent>(OnShowDialog);
		}
		
		if (onEvent == ListenEvents.OnHideDialog)
		{
			Events.instance.RemoveListener<UIHideDialogEvent>(OnHideDialog);
			Events.instance.RemoveListener<UIDialogActionEvent>(OnDialogAction);
		}
	}
	
	void OnShowDialog(UIShowDialogEvent e)
	{
		// An empty targetDialog matches every dialog.
		if (e.ID == targetDialog || targetDialog == string.Empty)
		{
			Refresh();
		}
	}
	
	void OnHideDialog(UIHideDialogEvent e)
	{
		if (e.ID == targetDialog || targetDialog == string.Empty)
		{
			Refresh();
		}
	}
	
	void OnDialogAction(UIDialogActionEvent e)
	{
		if (e.sender.ID == targetDialog || targetDialog == string.Empty)
		{
			Refresh();
		}
	}
	
	/// <summary>
	/// Objects are set active or inactive, while panels are set to alpha 1 or 0 and stay active.
	/// </summary>
	void Refresh()
	{
		foreach (GameObject target in targetObjects)
		{
			target.SetActive(action == Action.Show);
		}
		foreach (UIPanel target in targetPanels)
		{
			target.alpha = action == Action.Show ? 1 : 0;
		}
	}
}
