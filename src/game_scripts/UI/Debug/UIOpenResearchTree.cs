/*
 * On click, raises ShowUIResearchTreeViewEvent with a null node, so no topic is passed to the tree
 * view.
 */
using UnityEngine;

public class UIOpenResearchTree : MonoBehaviour {

		private void OnClick()
		{
			Events.instance.Raise(new ShowUIResearchTreeViewEvent(null));
		}
}
