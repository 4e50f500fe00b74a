/*
 * Switches between named UI pages in one scene in response to RedirectEvent. Every page's shown
 * objects are hidden and the target page's objects are shown. A fader panel is set to alpha 1 and
 * then faded down, and AfterRedirectEvent reports the result. A history of up to five earlier
 * pages supports back navigation, and Singleton points at the instance that woke most recently.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class RedirectUIManager : MonoBehaviour 
{
	public UIPanel fader;

	[Serializable]
	public class Page
	{
		public string name;
		public GameObject[] showUis;
		public GameObject[] hideUis;
		public bool editorToggle;

		public void go()
		{
			foreach(GameObject ui in hideUis)
			{
				ui.SetActive(false);
			}

			foreach(GameObject ui in showUis)
			{
				ui.SetActive(true);
			}
        }

		public void hide()
		{
			foreach(GameObject ui in showUis)
			{
				if(ui == null)
				{
					Debug.Log("hide: " + name);
					continue;
				}
				ui.SetActive(false);
			}
		}

		public void show()
		{
			foreach(GameObject ui in showUis)
			{
				if(ui == null)
				{
					Debug.Log("show: " + name);
					continue;
				}
				ui.SetActive(true);
			}
		}
	}
	public string redirectToPageOnReturn = "main_menu";
	public static System.Action OnReturnToGarageAction;
	public Page[] pages;

	Page selectedPage;

    List<Page> previousPages = new List<Page>();
	/// <summary>
	/// Pages in this list are never pushed onto the history, so going back never lands on them.
	/// </summary>
	List<string> ignorePreviousPages = new List<string>(){"acceleration", "top_speed", "wheel_grip", "nitro", "power"};

	public static RedirectUIManager Singleton
	{
		get;
		private set;
	}
	string _selectedPageName = string.Empty;
	public string selectedPageName
	{
		get
		{
			return _selectedPageName;
		}
	}

	void Awake()
	{
		Singleton = this;
    }

	void Start()
	{
        if (GameManager.previewSceneData.SceneName != string.Empty)
        {
			Events.instance.Raise(new RedirectEvent(redirectToPageOnReturn, false, false));
        }

        // The static action runs once, in the first Start after it is set, and is then cleared.
        if(OnReturnToGarageAction != null)
        {
            OnReturnToGarageAction();
            OnReturnToGarageAction = null;
        }
    }
    
    void OnEnable()
	{
		Events.instance.AddListener<RedirectEvent>(goTo);
	}

	void OnDisable()
	{
		Events.instance.RemoveListener<RedirectEvent>(goTo);
	}

	void disableFader()
	{
		if(fader != null)
			fader.alpha = 1f;
	}

	void enableFader()
	{
        StartCoroutine(IE_enableFader());
	}

	IEnumerator IE_enableFader()
	{
		while(fader.alpha > 0)
		{
			// At 3 per second, the fade from 1 to 0 takes about a third of a second.
			fader.alpha -= Time.deltaTime * 3f;
			yield return new WaitForEndOfFrame();
		}
	}

	void goTo(RedirectEvent e)
	{
		disableFader();

		foreach(Page page in pages)
		{
			page.hide();
		}

		// Going back pops the newest history entry without pushing the current page. If the
		// history is empty, the event falls through to a normal lookup by e.page.
		if(e.goToPreviousPage && previousPages.Count > 0)
		{
			selectedPage = previousPages[previousPages.Count - 1];
			previousPages.RemoveAt(previousPages.Count - 1);
			selectedPage.show();
			enableFader();

			_selectedPageName = selectedPage.name;
			Events.instance.Raise(new AfterRedirectEvent(selectedPage.name, previousPages, e.goToPreviousPage, e.canSelectNextNotPurchasedCar));
			return;
		}


		if(selectedPage != null && !e.goToPreviousPage)
		{
            if (!ignorePreviousPages.Contains(selectedPage.name))
            {
                previousPages.Add(selectedPage);
            }
			// Beyond five entries, the oldest entry is dropped.
			if(previousPages.Count > 5)
			{
				previousPages.RemoveAt(0);
			}
		}

		selectedPage = pages.Where(page => page.name == e.page).FirstOrDefault();

		// An unknown page name leaves every page hidden, raises no AfterRedirectEvent and keeps
		// the old selectedPageName.
		if(selectedPage != null)
		{
			selectedPage.show();
			enableFader();

			_selectedPageName = selectedPage.name;
			Events.instance.Raise(new AfterRedirectEvent(selectedPage.name, previousPages, e.goToPreviousPage, e.canSelectNextNotPurchasedCar));
		}
	}
}
