/*
 * Info-box row for the special car offer delay. On first enable it clones the template item under
 * the template's parent and styles it. On every enable it shows the row only if the delay manager
 * reports this delay, and it listens for delay tick and completion events until disabled. A tick
 * for this delay type reveals a hidden row, prefixes the title with the offer percent and updates
 * the remaining time; completion hides the row. Each visibility change flags the grid to
 * reposition.
 */
using UnityEngine;

public class UISpecialCarOfferDelayInfoBox : MonoBehaviour {
	
    private UIInfoBoxItem item;
    public UIGrid grid;
    public GameObject cloneItem;
    public Color backgroundColor = Color.red;
    public string title;
    public string timeInfo;
    private bool checkDelay;

    private void OnEnable ()
    {
        if (item == null) {
            // The row is created once and kept across disable and enable, so re-enabling adds no
            // duplicate rows.
            item = UnityEngine.Object.Instantiate (cloneItem, cloneItem.transform.position, cloneItem.transform.rotation ).GetComponent<UIInfoBoxItem> ();
            item.transform.parent = cloneItem.transform.parent;
            item.transform.localScale = cloneItem.transform.localScale;
            item.bg.color = backgroundColor;
            item.title.text = title;
            item.timeInfo.text = timeInfo;
            item.ID = "Special_Car_Offer_Delay";
        }
		
        checkDelay = DelayManager.Singleton.checkDelay (RealTimeDelay.DelayType.SpecialCarOffer);
        item.gameObject.SetActive (checkDelay);
        grid.repositionNow = item.gameObject.activeSelf;
        Events.instance.AddListener<RealTimeDelayTickEvent> (OnRealTimeDelayTick);
        Events.instance.AddListener<RealTimeDelayComplitedEvent> (OnRealTimeDelayComplited);
    }

    private void OnDisable ()
    {
        Events.instance.RemoveListener<RealTimeDelayTickEvent> (OnRealTimeDelayTick);
        Events.instance.RemoveListener<RealTimeDelayComplitedEvent> (OnRealTimeDelayComplited);
    }

    private void OnRealTimeDelayTick (RealTimeDelayTickEvent e)
    {
        if (e.sender.delayType == RealTimeDelay.DelayType.SpecialCarOffer && item != null) {
            if (!item.gameObject.activeSelf) {
                item.gameObject.SetActive (true);
                grid.repositionNow = true;
            }
            // For example, offerInPercent 20 with title Deal gives -20% Deal.
            item.title.text = "-" + e.sender.data ["offerInPercent"].ToString () + "% " + title;
            item.time.text = e.sender.getRemainingTime;
        }

    }

    private void OnRealTimeDelayComplited (RealTimeDelayComplitedEvent e)
    {
        if (e.sender.delayType == RealTimeDelay.DelayType.SpecialCarOffer && item != null) {
            item.gameObject.SetActive (false);
            grid.repositionNow = true;
        }

    }
}
