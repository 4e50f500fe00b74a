/*
 * Failure screen that fades in when enabled and fills its labels from the deal passed to show, or
 * from the defaults when that deal is null. Either button unpauses the game, fades the panel out
 * and asks SceneFadeInOut to end the scene toward toScene. Restart first sets toScene to the
 * current level.
 */
using UnityEngine;

public class MissionFailedUI : StoryDialog
{
	public UILabel title;
	public UILabel description;
	public UISprite picture;
	
	public GameObject btnDeal;
	public GameObject btnRestart;

	private UIPanel panel;
	
	public string defaultTitle				= string.Empty;
	public string defaultDescription		= string.Empty;
	public string defaultPicture			= string.Empty;
	
	public float fadeSpeed					= 0.05f;
	private bool fadein						= true;
	
	public string toScene					= "garage";

	private bool _transitionDone;
	
	public TraffickingManager manager;
	protected TraffickingDeal _deal;
	
	protected void Start()
	{
		panel = GetComponentInChildren<UIPanel>();
		
		if (btnDeal != null)
		{
			UIEventListener.Get(btnDeal).onClick 		+= OnButtonDealClicked;
			UIEventListener.Get(btnRestart).onClick 	+= OnButtonRestartClicked;
		}
	}
	
	void OnEnable()
	{
		if (panel == null)
		{
			panel = GetComponentInChildren<UIPanel>();
		}
		
		// Starting transparent lets Update fade the panel in.
		panel.alpha = 0;
	}
	
	private void Update()
	{
		if (panel.alpha < 1 && fadein)
		{
			// Steps by fadeSpeed each frame, e.g. 0.05 reaches full alpha in 20 frames.
			panel.alpha += fadeSpeed;
		}
		else if (!fadein && panel.alpha > 0)
		{
			panel.alpha -= fadeSpeed;
		}
	}
	
	protected void OnButtonRestartClicked(GameObject go)
	{
		toScene = Application.loadedLevelName;
		
		OnButtonDealClicked(null);
	}
	
	protected void OnButtonDealClicked(GameObject go)
	{
		GameManager.Pause.setState(false);
		fadein = false;

		// The flag is set only once a fader exists, so repeat clicks do not restart the
		// transition.
		if (!_transitionDone)
		{
			SceneFadeInOut fader = SceneFadeInOut.Singleton;
			if (fader)
			{
				fader.toScene = toScene;
				
				fader.showUIBySceneEnding = false;
				fader.showUIBySceneStarting = false;
				fader.setState(SceneFadeInOut.State.SceneEnding);
				_transitionDone = true;
			}
		}
	}
	
	public void show(TraffickingDeal _deal)
	{
		this._deal = _deal;
		gameObject.SetActive(true);
		
		updateUI();
	}
	
	protected void updateUI()
	{
		if (_deal == null)
		{
			title.text 			= defaultTitle;
			description.text 	= defaultDescription;
			picture.spriteName 	= defaultPicture;
		}
		else
		{
			title.text = _deal.failed.title.ToUpper();
			description.text = _deal.failed.description;
			
			// With an empty picture name the sprite stays as it was.
			if (_deal.failed.picture != string.Empty)
			{
				picture.spriteName = _deal.failed.picture;
			}
		}
	}
}
