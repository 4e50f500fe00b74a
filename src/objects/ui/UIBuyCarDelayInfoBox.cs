/*
 * Shows a grid entry for the real-time car purchase delay. On first enable, a template item is
 * cloned, styled and tagged, then shown only while DelayManager reports a car delay. Tick events
 * keep the remaining-time text current and reveal the item if hidden, and completion hides it.
 * Each visibility change asks the grid to reposition.
 */
using UnityEngine;

public class UIBuyCarDelayInfoBox : MonoBehaviour
{
	public UIGrid grid;

	public GameObject cloneItem;

	public string title;

	public string timeInfo;

	public Color backgroundColor = Color.cyan;

	private UIInfoBoxItem item;

	private bool checkDelay;

	private void OnEnable()
	{
		// The clone is made once and reused across enables, parented beside the template with its
		// scale.
		if (item == null)
		{
			item = Object.Instantiate(cloneItem, cloneItem.transform.position, cloneItem.transform.rotation).GetComponent<UIInfoBoxItem>();
			item.transform.parent = cloneItem.transform.parent;
			item.transform.localScale = cloneItem.transform.localScale;
			item.bg.color = backgroundColor;
			item.title.text = title;
			item.timeInfo.text = timeInfo;
			item.ID = "Buy_Car_Delay";
		}
		checkDelay = DelayManager.Singleton.checkDelay(RealTimeDelay.DelayType.Car);
		item.gameObject.SetActive(checkDelay);
		grid.repositionNow = item.gameObject.activeSelf;
		Events.instance.AddListener<RealTimeDelayTickEvent>(OnRealTimeDelayTick);
		Events.instance.AddListener<RealTimeDelayComplitedEvent>(OnRealTimeDelayComplited);
	}

	private void OnDisable()
	{
		Events.instance.RemoveListener<RealTimeDelayTickEvent>(OnRealTimeDelayTick);
		Events.instance.RemoveListener<RealTimeDelayComplitedEvent>(OnRealTimeDelayComplited);
	}

	private void OnRealTimeDelayTick(RealTimeDelayTickEvent e)
	{
		// Delays of other types are ignored.
		if (e.sender.delayType == RealTimeDelay.DelayType.Car && item != null)
		{
			if (!item.gameObject.activeSelf)
			{
				item.gameObject.SetActive(value: true);
				grid.repositionNow = true;
			}
			item.time.text = e.sender.getRemainingTime;
		}
	}

	private void OnRealTimeDelayComplited(RealTimeDelayComplitedEvent e)
	{
		if (e.sender.delayType == RealTimeDelay.DelayType.Car && item != null)
		{
			item.gameObject.SetActive(value: false);
			grid.repositionNow = true;
		}
	}
}
