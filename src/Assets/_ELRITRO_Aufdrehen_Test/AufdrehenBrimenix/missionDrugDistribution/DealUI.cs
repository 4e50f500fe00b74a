/*
 * Modal dialog that offers a TraffickingDeal. show pauses the game, fills the labels and makes the
 * panel fully opaque. Accepting calls manager.StartDeal and starts the scene fade, while declining
 * calls manager.StopDeal. Both choices unpause and begin a fade-out, which Update carries out each
 * frame until the object deactivates. The first instance to run Start becomes Singleton.
 */
using UnityEngine;

public class DealUI : StoryDialog {

	public static DealUI Singleton { get; private set; }

    public UILabel investment;
    public UILabel payout;
    public UILabel title;
    public UILabel description;
    public UISprite picture;
    public GameObject btnDecline;
    public GameObject btnDeal;
    public bool canDecline;
    private UIPanel panel;
    public TraffickingManager manager;

    protected TraffickingDeal _deal;
    protected float _currentRaceStartTime;
	public float fadeSpeed = 0.05f;
	private bool fadein=true;

    protected void Start()
    {
		if (Singleton == null) {
			Singleton = this;		
		}

        // The deal button is wired only when both buttons are assigned; with canDecline off, the
        // decline button is hidden and the deal can't be refused.
        if (btnDecline != null && btnDeal != null)
        {
            UIEventListener.Get(btnDeal).onClick += OnButtonDealClicked;
            if (canDecline)
            {
                UIEventListener.Get(btnDecline).onClick += OnButtonDeclineClicked;
            }
            else
            {
                NGUITools.SetActive(btnDecline, false);
            }
        }

        panel = GetComponentInChildren<UIPanel>();
       
    }

    void OnEnable()
    {
        if(panel == null)
            panel = GetComponentInChildren<UIPanel>();
    }

	void Update()
	{
		// Fading in has no step of its own; show sets alpha straight to 1, so only the fade-out
		// branch changes alpha.
		if(panel.alpha<1 && fadein)
		{

		}
		else if(!fadein && panel.alpha>0)
		{

			// Example: with fadeSpeed 0.05 the panel goes from alpha 1 to 0 in about 20 frames,
			// then deactivates.
			panel.alpha-=fadeSpeed;
			if(panel.alpha<=0)
			{
				gameObject.SetActive(false);
			}
		}

        updateUI();
    }

    protected void OnButtonDeclineClicked(GameObject go)
    {
		GameManager.Pause.setState (false, 1.0f);
		manager.StopDeal();
		fadein=false;
    }

    public void AcceptDeal()
    {
        OnButtonDealClicked(null);
    }

    protected void OnButtonDealClicked(GameObject go)
    {
        GameManager.Pause.setState(false, 1.0f);
        manager.StartDeal();
		fadein=false;
		SceneFadeInOut.Singleton.state = SceneFadeInOut.State.SceneStarting;
    }

    public void show(TraffickingDeal _deal)
    {
		GameManager.Pause.setState (true, 1.0f);

        // The countdown starts from the manager's RaceStartTime and is run down in updateUI.
        _currentRaceStartTime = manager.RaceStartTime;
        this._deal = _deal;
        title.text = _deal.offer.title.ToUpper();
        description.text = _deal.offer.description;
        // Example: an investment of 500 shows as "$500,-".
        investment.text = "$" + _deal.investment + ",-";
        payout.text = "$" + _deal.payout + ",-";
        fadein = true;
        gameObject.SetActive(true);
        panel.alpha = 1;
    }

	protected void updateUI()
    {
        if (_deal == null)
            return;

        // Uses the pause system's real delta time and clamps the value, e.g. 3 minus a 0.5 step
        // gives 2.5, and it never drops below 0 or rises above RaceStartTime.
        _currentRaceStartTime = Mathf.Clamp(_currentRaceStartTime - GameManager.Pause.realDeltaTime, 0, manager.RaceStartTime);
    }
}
