/*
 * Copies inspector values onto a gang war start panel when refreshUI is called: the reward in the
 * gold format, four gang icon sprite names, and the war button's state. For non-leaders, the
 * button's collider is disabled and its tween target is tinted with the disabled color. Leaders
 * get the reverse.
 */
using UnityEngine;

public class GangWarStartUI : MonoBehaviour
{
		public string gangIconSprite1;
		public string gangIconSprite2;
		public string gangIconSprite3;
		public string gangIconSprite4;
		public int reward;
		public bool isGangLeader;

		public Color toWarButtonEnabledColor;
		public Color toWarButtonDisabledColor;

		public UI ui = new UI ();
		public string goldFormat = "G{0}";
		public string cashFormat = "${0}";
	
		#region Public Methods

		public void refreshUI ()
		{
				ui.rewardLabel.text = string.Format (goldFormat, reward);
				ui.gangIconSprite1.spriteName = gangIconSprite1;
				ui.gangIconSprite2.spriteName = gangIconSprite2;
				ui.gangIconSprite3.spriteName = gangIconSprite3;
				ui.gangIconSprite4.spriteName = gangIconSprite4;

				if (isGangLeader == false) {
						// Turning off the collider blocks clicks while the button stays visible.
						ui.toWarButton.GetComponent<Collider>().enabled = false;
						ui.toWarButton.tweenTarget.GetComponent<UISprite>().color = toWarButtonDisabledColor;
				} else {
						ui.toWarButton.GetComponent<Collider>().enabled = true;
						ui.toWarButton.tweenTarget.GetComponent<UISprite>().color = toWarButtonEnabledColor;
				}
		}

		#endregion

		[System.Serializable]
		public class UI
		{
				public UISprite gangIconSprite1;
				public UISprite gangIconSprite2;
				public UISprite gangIconSprite3;
				public UISprite gangIconSprite4;
				public UILabel rewardLabel;
				public UIButton toWarButton;
		}
}
