/*
 * Loading indicator whose visibility is exposed through the static IsActive property and whose
 * loadingObject spins each frame.
 */
using UnityEngine;

public class UILoading:MonoBehaviour{
	public GameObject loadingObject;
	void Awake ()
	{
		Singleton = this;
		// Starts hidden; until an instance has woken, IsActive reads false and ignores writes.
		IsActive =  false;
	}
	
	public static UILoading Singleton{get;private set;}
	
	public static bool IsActive{
		get{
			return Singleton==null?false:Singleton.gameObject.activeSelf;
		}set{
			if(Singleton!=null)
			{
				Singleton.gameObject.SetActive(value);
			}
		}
	}
	
	void Update ()
	{
		if (loadingObject != null) {
			// Rotates about z by 50 degrees per unit of GameManager.Pause.realDeltaTime rather
			// than Time.deltaTime.
			loadingObject.transform.eulerAngles -= Vector3.forward * GameManager.Pause.realDeltaTime * 50;	
		} 
	}

}
