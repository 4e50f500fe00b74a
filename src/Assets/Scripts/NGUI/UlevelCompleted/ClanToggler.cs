/*
 * Shows the noClan objects and hides the inClan objects when the clan is null, or the reverse when
 * it is not. Awake applies this from the handler's currentClan, and Start subscribes so that later
 * ClanLoaded events reapply it.
 */
using UnityEngine;

public class ClanToggler : MonoBehaviour {
		
	public ClanServerHandler serverHandler;
	public GameObject[] noClan;
	public GameObject[] inClan;

	void Start () {
		serverHandler.ClanLoaded+=clanLoadedHandler;
		
	}
	
	void clanLoadedHandler (SrvClan clan) {
		toggle(clan);
	}
	
	/// <summary>
	/// Sets the state from whatever clan the handler already holds, before any load event arrives.
	/// </summary>
	void Awake () {
		toggle(serverHandler.currentClan);
	}
	
	void toggle (SrvClan clan) {
		if (clan==null) {
			foreach (GameObject root in noClan) {
				NGUITools.SetActive(root,true);
			}
			foreach (GameObject root in inClan) {
				NGUITools.SetActive(root,false);
			}

		} else {
			foreach (GameObject root in noClan) {
				NGUITools.SetActive(root,false);
			}
			foreach (GameObject root in inClan) {
				NGUITools.SetActive(root,true);
			}
		}
		
	}
	
	public void toggleNow () {
		toggle(serverHandler.currentClan);
	}
}
