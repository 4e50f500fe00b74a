/*
 * Dialog shown when a deal succeeds. show pauses the game, stores the deal, activates itself and
 * fills payout, title, description and picture from the deal's completed text. The button
 * unpauses, hides the dialog, calls the manager's DealCompleteTrigger and moves a running tutorial
 * on a step.
 */
using UnityEngine;

public class MissionCompleteUI : StoryDialog {

	public UILabel payout;
	public UILabel title;
	public UILabel description;
	public UISprite picture;
    public GameObject btnDeal;
    public TraffickingManager manager;
	
	protected TraffickingDeal _deal;

    protected void Start()
    {
        if (btnDeal != null)
        {
            UIEventListener.Get(btnDeal).onClick += OnButtonDealClicked;
        }
    }

    protected void OnButtonDealClicked(GameObject go)
    {
		GameManager.Pause.setState (false, 1.0f);		
        gameObject.SetActive(false);        
        
        manager.DealCompleteTrigger();
        
        if (TutorialManager.Singleton != null)
        {
            TutorialManager.Singleton.nextStep();
        }
    }

    public void show(TraffickingDeal _deal)
    {
		GameManager.Pause.setState (true, 1.0f);

        this._deal = _deal;
        gameObject.SetActive(true);
        updateUI();
    }

	protected void updateUI()
    {
        if (_deal == null)
            return;
        
        payout.text = "$" + _deal.payout + ",-";
        title.text = _deal.completed.title.ToUpper();
        description.text = _deal.completed.description;

		// An empty picture name keeps whatever sprite is already set.
		if(_deal.completed.picture != string.Empty){
			picture.spriteName = _deal.completed.picture;
		}
    }
}
