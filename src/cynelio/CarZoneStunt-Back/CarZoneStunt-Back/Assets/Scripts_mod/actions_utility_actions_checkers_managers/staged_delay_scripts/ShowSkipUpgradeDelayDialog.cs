/*
 * Raises the skip-upgrade-delay dialog in three cases, unless all delays are ignored. These are a
 * click on the info box item with ID Upgrade_Delay, a show request for that delay ID, and a
 * component upgrade. For an upgrade it first sets the dialog text to the upper-cased upgrade
 * category, the topic name and a delivery-in-progress notice. The other two cases raise the dialog
 * with its current text. The delay-completion listener is subscribed but has no effect.
 */
using System;
using UnityEngine;

public class ShowSkipUpgradeDelayDialog : MonoBehaviour
{
	public UIShowDialogEvent dialog;
	private UIUpdateDialogDataEvent dialogData = new UIUpdateDialogDataEvent();

	public void OnUIInfoBoxItemClick(UIInfoBoxItemClickEvent e)
	{
		if (e.sender.ID == "Upgrade_Delay")
		{
			if (!DelayManager.Singleton.ignoreAllDelays)
			{
				Events.instance.Raise(this.dialog);
			}
		}
	}

	public void OnShowSkipUpgradeDelayDialog(ShowSkipUpgradeDelayDialogEvent e)
	{
		if (e.realTimeDelayID == "Upgrade_Delay")
		{
			if (!DelayManager.Singleton.ignoreAllDelays)
			{
				Events.instance.Raise(this.dialog);
			}
		}
	}

	void OnEnable()
	{
		Events.instance.AddListener<RealTimeDelayComplitedEvent>(this.OnRealTimeDelayComplited);
		Events.instance.AddListener<ComponentUpgradeEvent>(this.OnComponentUpgrade);
		Events.instance.AddListener<UIInfoBoxItemClickEvent>(this.OnUIInfoBoxItemClick);
		Events.instance.AddListener<ShowSkipUpgradeDelayDialogEvent>(this.OnShowSkipUpgradeDelayDialog);
	}

	void OnDisable()
	{
		Events.instance.RemoveListener<RealTimeDelayComplitedEvent>(this.OnRealTimeDelayComplited);
		Events.instance.RemoveListener<ComponentUpgradeEvent>(this.OnComponentUpgrade);
		Events.instance.RemoveListener<UIInfoBoxItemClickEvent>(this.OnUIInfoBoxItemClick);
		Events.instance.RemoveListener<ShowSkipUpgradeDelayDialogEvent>(this.OnShowSkipUpgradeDelayDialog);
	}

	private void OnRealTimeDelayComplited(RealTimeDelayComplitedEvent e)
	{
	}

	private void OnComponentUpgrade(ComponentUpgradeEvent e)
	{
		if (DelayManager.Singleton.ignoreAllDelays)
		{
			return;
		}
		// The text stays on the shared dialog, so later clicks and show requests reuse the text of
		// the last upgrade.
		this.dialog.text = e.component.researchTopic.upgradeCategory.ToUpper() + " " + e.component.researchTopic.topicName + " PARTS DELIVERY IN PROGRESS";
		Events.instance.Raise(this.dialog);
	}
}
