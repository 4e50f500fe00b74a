/*
 * Chooses the active Fuse zone when the game changes page. While enabled, it listens for
 * AfterRedirectEvent and builds a "from=>to" key from the last previous page name and the new
 * page. It then walks redirectToZones in list order. The first rule that matches selects its zone
 * through FuseManager and may preload an ad or request offer info.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

public class FuseZoneSwitcher : MonoBehaviour {

	[Serializable]
	public class RedirectToZone : System.Object
	{
		public enum Option {
			OnPage,
			OnFromToPage
		};
		public Option option = Option.OnPage;
		public string page;
		public string zone;
		public bool preloadAdOnSwitch = false;

		public string fromToPage = "[from page name]=>[to page name]";
		public bool getIAPOfferInfoForZone = true;

		public bool contains(string _pageName, string _fromToPageName)
		{
			switch (option)
			{
				case Option.OnPage:
					if (page == _pageName)
						return true;
					break;
				
				case Option.OnFromToPage:
					// A from-to rule needs the exact "[from]=>[to]" text; with no previous page
					// the key is empty, so such rules never match.
					if (fromToPage != String.Empty)
					{
						if (fromToPage.Contains("=>") == false)
						{
							Debug.LogError("fromToPage is set incorrectly check example:[from page name]=>[to page name]");
						}
						else
						{
							if (fromToPage == _fromToPageName)
							{
								return true;
							}
						}
					}
					break;
			}				

			return false;
		}

		public void select()
		{
            // The preload and offer calls use currentZone, so they run after the selection.
            FuseManager.Singleton.selectZoneByName(zone);
            if (preloadAdOnSwitch)
            {
                Debug.Log("FuseZoneSwitcher: preload ad on switch");
                FuseManager.Singleton.currentZone.preloadAd();
            }
            if (getIAPOfferInfoForZone)
            {
                FuseManager.Singleton.currentZone.GetIAPOfferInfoForZone();
            }
		}
	}

	public List<RedirectToZone> redirectToZones;

	private void OnEnable()
	{
		Events.instance.AddListener<AfterRedirectEvent>(OnAfterRedirect);
	}

	private void OnDisable()
	{
		Events.instance.RemoveListener<AfterRedirectEvent>(OnAfterRedirect);
	}

	private void OnAfterRedirect(AfterRedirectEvent e)
	{
		string fromToPageName = string.Empty;
		if (e.previousPages.Count > 0)
		{
			fromToPageName = e.previousPages[e.previousPages.Count - 1].name + "=>" + e.page;
		}
		switchToZone(e.page, fromToPageName);
	}

	public void switchToZone(string _pageName, string _fromToPageName)
	{
		for (int i = 0; i < redirectToZones.Count; i++)
		{
			if (redirectToZones[i].contains(_pageName, _fromToPageName) == true)
			{
				redirectToZones[i].select();
				// Only the first matching rule applies, so list order sets priority.
				break;
			}
		}
	}
}
