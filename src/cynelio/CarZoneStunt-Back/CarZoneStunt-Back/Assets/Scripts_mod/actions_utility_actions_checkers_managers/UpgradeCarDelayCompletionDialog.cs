/*
 * Shows a delivery-complete dialog when an upgrade real-time delay finishes. When the player
 * confirms it, the car dealer moves to that car and the game redirects to the screen for the
 * upgraded category. Completion copies carName, componentCategory and componentIndex from the
 * delay's data into a cloned dialog and pushes it onto the dialog stack. Confirmation reads
 * carName and componentCategory back into fields that the coroutine uses. The listeners exist only
 * while the component is enabled.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UpgradeCarDelayCompletionDialog : MonoBehaviour
{
	public UIShowDialogEvent dialog;

	private string selectedCarName;

	private string selectedCategoryName;

	private string selectedComponentIndex;

	private void OnEnable()
	{
		Events.instance.AddListener<RealTimeDelayComplitedEvent>(this.OnRealTimeDelayComplited);
		Events.instance.AddListener<UIDialogActionEvent>(this.OnUIDialogAction);
	}

	private void OnDisable()
	{
		Events.instance.RemoveListener<RealTimeDelayComplitedEvent>(this.OnRealTimeDelayComplited);
		Events.instance.RemoveListener<UIDialogActionEvent>(this.OnUIDialogAction);
	}

	private void OnRealTimeDelayComplited(RealTimeDelayComplitedEvent e)
	{
		// Nothing is shown for other delay types, when no DelayManager exists, or when all delays
		// are ignored.
		if (e.sender.delayType == RealTimeDelay.DelayType.Upgrade && DelayManager.Singleton != null && !DelayManager.Singleton.ignoreAllDelays)
		{
			UIShowDialogEvent uishowDialogEvent = this.dialog.GetClone();
			if (uishowDialogEvent.data == null)
			{
				uishowDialogEvent.data = new Dictionary<string, object>();
			}
			// Clearing first means the Add calls below never meet an existing key, which
			// Dictionary.Add would reject with an exception.
			uishowDialogEvent.data.Clear();
			this.selectedCarName = e.sender.data["carName"].ToString();
			this.selectedCategoryName = e.sender.data["componentCategory"].ToString();
			this.selectedComponentIndex = e.sender.data["componentIndex"].ToString();
			uishowDialogEvent.data.Add("componentCategory", this.selectedCategoryName);
			uishowDialogEvent.data.Add("componentIndex", this.selectedComponentIndex);
			uishowDialogEvent.data.Add("carName", this.selectedCarName);
			DialogStackManager.Singleton.AddDialogToStack(uishowDialogEvent, true);
		}
	}

	private void OnUIDialogAction(UIDialogActionEvent e)
	{
		if (e.sender.ID == "upgrade_delivery_complete")
		{
			if (e.action == UIDialogActionEvent.Action.Confirm)
			{
				this.selectedCarName = e.sender.data["carName"].ToString();
				this.selectedCategoryName = e.sender.data["componentCategory"].ToString();
				CarDealerManager.Singleton.next(this.selectedCarName);
				base.StartCoroutine(this.ieWaitForEndOfFrame());
			}
		}
	}

	/// <summary>
	/// Waits through two end-of-frame points after the dealer call before raising a redirect. A
	/// null or unmatched category raises nothing.
	/// </summary>
	private IEnumerator ieWaitForEndOfFrame()
	{
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		string text = this.selectedCategoryName;
		if (text != null)
		{
			switch (text)
			{
			case "Engine":
				Events.instance.Raise(new RedirectEvent("top_speed", false, false));
				yield break;
			case "Grip":
				Events.instance.Raise(new RedirectEvent("wheel_grip", false, false));
				yield break;
			case "Impact":
				Events.instance.Raise(new RedirectEvent("power", false, false));
				yield break;
			case "Acceleration":
				Events.instance.Raise(new RedirectEvent("acceleration", false, false));
				yield break;
			case "Nitro":
				Events.instance.Raise(new RedirectEvent("nitro", false, false));
				yield break;
			}
		}
	}
}
