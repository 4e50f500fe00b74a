/*
 * Adds 1000 research points to the ResearchManager singleton each time the NGUI OnClick message
 * reaches this object.
 */
using UnityEngine;

public class UIAddResearchPoints : MonoBehaviour {
		private void OnClick()
		{
			ResearchManager.Singleton.points+=1000;
		}
}
