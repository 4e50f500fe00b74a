/*
 * Groups named sets of MonoBehaviours so that each set can be switched on or off together through
 * enable.
 */
using UnityEngine;

public class ComponentSwitcher : MonoBehaviour {
	
	public componentCollection[] componentCollections;

	[System.Serializable]
	public class componentCollection{
		public string name;
		public MonoBehaviour[] components;

		public void enable(bool value){
			foreach(MonoBehaviour c in components){
				c.enabled = value;
			}
		}
	}
}
