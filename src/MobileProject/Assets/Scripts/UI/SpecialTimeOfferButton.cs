/*
 * Turns a button click into a limited-time-offer dialog request. It subscribes only while enabled,
 * shows the bad-connection feedback instead when that warning is active, and otherwise packs the
 * first offer product's store ID, price and currency bundle into a UIShowDialogEvent.
 */
using UnityEngine;

public class SpecialTimeOfferButton : MonoBehaviour
{
		public UIPanel panel;
		public GameObject button;
		public UILabel lbBtn;
		public UILabel lbTime;

		void OnEnable ()
		{
				// Added in OnEnable and removed in OnDisable, so a disabled button receives no
				// clicks. Removal with a new delegate works because delegates for the same method
				// and target compare equal.
				UIEventListener.Get (button).onClick += new UIEventListener.VoidDelegate (Click);
		}

		void OnDisable ()
		{
				UIEventListener.Get (button).onClick -= new UIEventListener.VoidDelegate (Click);
		}


	
		void Click (GameObject go)
		{
				if (BadConnectionWarning.Singleton != null && BadConnectionWarning.Singleton.Active) {
						Debug.Log ("No Network Connection!!");
						BadConnectionWarning.Singleton.showFeedbackDialog (false);
						return;
				}
				if (LimitedTimeOfferManager.Singleton.canGetOffer ()) {
						// Only the first entry of offerProducts is offered.
						EconomyManager.Product p = EconomyManager.Singleton.products.offerProducts [0];
						UIShowDialogEvent offerDialog = new UIShowDialogEvent ("limited_time_offer", "LIMITED TIME OFFER", string.Empty, string.Empty, string.Empty, false, "Go!", true);
						offerDialog.data = new System.Collections.Generic.Dictionary<string, object> () {{"iosProductId", p.getFullIAPProductID ()}, {"price", p.formattedPrice}, {"cash", p.buyInGameCurrency.cash}, {"gold", p.buyInGameCurrency.gold}, {"freeFuelTime", p.buyInGameCurrency.freeFuelTime}};
						Events.instance.Raise (offerDialog);
				}
		}

		void Update ()
		{
		}
}
