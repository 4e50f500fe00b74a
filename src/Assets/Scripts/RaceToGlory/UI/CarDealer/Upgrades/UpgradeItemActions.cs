/*
 * Forwards a click to the linked UpgradeItem as an upgrade, confirm or cancel request, chosen by
 * the inspector-set action.
 */
using UnityEngine;

public class UpgradeItemActions : MonoBehaviour
{
		public UpgradeItem upgradeItem;
		public Actions action;
	
		void OnClick ()
		{
			switch (action) {
			case Actions.Upgrade:
				upgradeItem.upgradeClick();
				break;
			case Actions.Confirm:
				upgradeItem.confirmClick();
				break;
			case Actions.Cancel:
				upgradeItem.cancelClick();
				break;

			}
		}
		
		public enum Actions {
			Upgrade,
			Confirm,
			Cancel
		}
}
