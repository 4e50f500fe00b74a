/*
 * Raises the skip-buy-car-delay dialog on a car purchase or on an explicit show request, unless
 * all delays are ignored. On purchase it first resets the dialog's data so that it holds only the
 * bought car's full name under carName. A show request raises the dialog with whatever data it
 * already carries.
 */
using System.Collections.Generic;
using UnityEngine;

public class ShowSkipBuyCarDelayDialog : MonoBehaviour
{	
	public UIShowDialogEvent dialog;
	private UIUpdateDialogDataEvent dialogData = new UIUpdateDialogDataEvent();

	public void OnShowSkipBuyCarDelayDialog(ShowSkipBuyCarDelayDialogEvent e)
	{
		if (!DelayManager.Singleton.ignoreAllDelays)
		{
			Events.instance.Raise(this.dialog);
		}
	}

	void OnEnable()
	{
		Events.instance.AddListener<BuyCarEvent>(this.OnBuyCar);
		Events.instance.AddListener<ShowSkipBuyCarDelayDialogEvent>(this.OnShowSkipBuyCarDelayDialog);
	}

	void OnDisable()
	{
		Events.instance.RemoveListener<BuyCarEvent>(this.OnBuyCar);
		Events.instance.RemoveListener<ShowSkipBuyCarDelayDialogEvent>(this.OnShowSkipBuyCarDelayDialog);
	}

	private void OnBuyCar(BuyCarEvent e)
	{
		if (DelayManager.Singleton.ignoreAllDelays)
		{
			return;
		}
		if (this.dialog.data == null)
		{
			this.dialog.data = new Dictionary<string, object>();
		}
		// Clearing before Add keeps a carName left from an earlier purchase from making
		// Dictionary.Add throw on a duplicate key.
		this.dialog.data.Clear();
		this.dialog.data.Add("carName", e.sender.fullName);
		Events.instance.Raise(this.dialog);
	}
}
