/*
 * Fills an NGUI grid with one clone of an item template per fake profile image and ties a scroll
 * bar to it. Refresh runs once from Start and then initialises the scroll bar, whose extents
 * depend on the grid's child count. OnEnable and OnDisable add and remove the press listener, so
 * it is bound only while this component is enabled.
 */
using UnityEngine;
using System.Collections;

public class ProfilePictureSelctorGrid : MonoBehaviour
{
	public GameObject profilePictureItemPrefab;
	public UIGrid grid;
	public ProfilePictureSelectorScrollBar scrollBar;

	void Start ()
	{
		Refresh ();
	}

	void OnEnable ()
	{
		grid.Reposition ();
		UIEventListener.Get (scrollBar.foreground).onPress += OnScrollBarPressed;
	}

	void OnDisable ()
	{
		UIEventListener.Get (scrollBar.foreground).onPress -= OnScrollBarPressed;
	}

	private void Refresh ()
	{		
		// The template is activated and given index 0 so the clones inherit both. Afterwards it
		// gets -1 to set it apart from the clones.
		profilePictureItemPrefab.gameObject.SetActive (true);
		profilePictureItemPrefab.GetComponent<UIProfilePictureItem> ().index = 0;
		for (int i = 0; i < GameManager.Singleton.fakeProfileImages.Length; i++) 
		{
			GameObject item = Instantiate (profilePictureItemPrefab, profilePictureItemPrefab.transform.position, profilePictureItemPrefab.transform.rotation) as GameObject;
			UIProfilePictureItem profilePictureItem = item.GetComponent<UIProfilePictureItem> ();
			if (profilePictureItem != null)
			{
				profilePictureItem.SetTexture (GameManager.Singleton.fakeProfileImages [i].name);
				profilePictureItem.index = i;
			}
			item.transform.parent = grid.transform;
			item.transform.localScale = Vector3.one;

		}
		profilePictureItemPrefab.GetComponent<UIProfilePictureItem> ().index = -1;
		grid.Reposition ();
		scrollBar.init ();
	}

	private void OnScrollBarPressed (GameObject go, bool state)
	{
		// Acts only on release of the scroll bar knob, not on press.
		if (!state)
			StartCoroutine (ie_Fix_Depth ());
	}

	private IEnumerator ie_Fix_Depth ()
	{
		// Waits until the end of the frame, then raises each item image's depth by one.
		yield return new WaitForEndOfFrame ();

		UIProfilePictureItem[] itemsArray = grid.transform.GetComponentsInChildren<UIProfilePictureItem> ();
		foreach (UIProfilePictureItem item in itemsArray) 
		{
			item.uitProfileImage.depth += 1;
		}
	}
}
