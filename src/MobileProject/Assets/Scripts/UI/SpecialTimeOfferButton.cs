using UnityEngine;

public class SpecialTimeOfferButton : MonoBehaviour
{
		public UIPanel panel;
		public GameObject button;
		public UILabel lbBtn;
		public UILabel lbTime;

		void OnEnable ()
		{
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
		}

		void Update ()
		{
		}
}
