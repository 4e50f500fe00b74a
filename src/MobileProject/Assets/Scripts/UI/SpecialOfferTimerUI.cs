/*
 * Each frame, while LimitedTimeOfferManager reports an available offer, copies its formatted
 * time-left string into lbTime; otherwise the label keeps its last text.
 */
using UnityEngine;

public class SpecialOfferTimerUI : MonoBehaviour
{
		public UILabel lbTime;

		void Update ()
		{
				if (LimitedTimeOfferManager.Singleton != null && LimitedTimeOfferManager.Singleton.canGetOffer()) {
						lbTime.text = LimitedTimeOfferManager.Singleton.strTimeLeftForOffer ();
				}

				

		}
}
