/*
 * Carries a page redirect across a scene load. The object survives the load and listens for the
 * next RedirectEvent. If that event targets another page, it raises one for toPage a frame later,
 * optionally moving the dealer to carName, and then destroys itself.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RedirectOnSceneLoad : MonoBehaviour 
{
	public string toPage = "main_menu";
	[HideInInspector]
	public string carName = string.Empty;

	void Awake()
	{
		DontDestroyOnLoad(gameObject);
	}

	void OnLevelWasLoaded()
	{
		Events.instance.AddListener<RedirectEvent>(Redirect);
	}

	void Redirect(RedirectEvent e)
	{
		Events.instance.RemoveListener<RedirectEvent>(Redirect);

		StartCoroutine(DoRedirect(e));
	}

	IEnumerator DoRedirect(RedirectEvent e)
	{
		yield return new WaitForEndOfFrame();

		if(!e.page.Equals(toPage))
		{
			Events.instance.Raise(new RedirectEvent(toPage, false, false));
			if(carName != string.Empty)
				CarDealerManager.Singleton.next(carName);
		}

		Destroy(gameObject);
	}
}
