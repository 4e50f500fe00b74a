/*
 * Creates every UIPrefabs entry under the camera with a zeroed local pose and exposes itself as
 * Singleton; the last instance to wake is the one stored.
 */
using UnityEngine;

public class UIManager : MonoBehaviour 
{
	public Camera camera;

	public GameObject[] UIPrefabs;
	public static UIManager Singleton{ get; private set; }
	
	void Awake()
	{
		Singleton = this;
		
		foreach(GameObject prefab in UIPrefabs)
		{
			GameObject newUIGameObject = Instantiate(prefab, camera.transform.position, camera.transform.rotation) as GameObject;
			newUIGameObject.transform.parent = camera.transform;
			newUIGameObject.transform.localScale = Vector3.one;
			newUIGameObject.transform.localPosition = Vector3.zero;
			newUIGameObject.transform.localEulerAngles = Vector3.zero;
		}
	}

	public static void AddUIGameObjectToCamera(GameObject UIGameObject)
	{
		// Does nothing before any UIManager has woken; otherwise it reparents the object to the
		// camera and resets its local transform.
		if(Singleton)
		{
			UIGameObject.transform.parent = Singleton.camera.transform;
			UIGameObject.transform.localScale = Vector3.one;
			UIGameObject.transform.localPosition = Vector3.zero;
			UIGameObject.transform.localEulerAngles = Vector3.zero;
		}
	}

}
