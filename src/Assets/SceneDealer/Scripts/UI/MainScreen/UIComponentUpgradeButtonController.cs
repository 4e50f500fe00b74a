using UnityEngine;
using System.Collections;
using System.Linq;

public class UIComponentUpgradeButtonController : MonoBehaviour {
	public CarUpgradeButton upgradeButton;
    public GameObject researchButton;
    public GameObject researchTree;

    public CarUpgradeResearchProgressBar researchProgressBar;

    private CarComponent currentComponent;
    public string category = string.Empty;

	public bool isFading;

    void OnEnable() {
        Events.instance.AddListener<RefreshUpgradeUIEvent>(OnRefreshUpgradeUI);
        Events.instance.AddListener<HideUIResearchTreeViewEvent>(OnHideUIResearchTreeView);
        Events.instance.AddListener<CarSelectedEvent>(OnCarSelected);
        Events.instance.AddListener<UIDialogActionEvent>(OnUIDialogAction);
    }

    void OnDisable() {
        Events.instance.RemoveListener<RefreshUpgradeUIEvent>(OnRefreshUpgradeUI);
        Events.instance.RemoveListener<HideUIResearchTreeViewEvent>(OnHideUIResearchTreeView);
        Events.instance.RemoveListener<CarSelectedEvent>(OnCarSelected);
        Events.instance.RemoveListener<UIDialogActionEvent>(OnUIDialogAction);
    }
    
    private void OnUIDialogAction(UIDialogActionEvent e)
    {
        if (e.sender.ID == "research_tree" || e.sender.ID=="research_upgrades_tree")
        {
            if (e.action == UIDialogActionEvent.Action.Cancel)
            {
                updateState(category); 
            }
        }

        if (e.sender.ID == "upgrade_research_complete" && e.action == UIDialogActionEvent.Action.Confirm) {
            updateState(category);
        }
    }

    private void OnCarSelected(CarSelectedEvent e)
    {
        updateState(category);
    }

    private void OnHideUIResearchTreeView(HideUIResearchTreeViewEvent e)
    {
        updateState(category);
    }

	private void OnRefreshUpgradeUI(RefreshUpgradeUIEvent e){
        updateState(category);
    }

	public void updateState(string category){
		researchButton.SetActive(false);
        
		Car currentCar = GameManager.Player.car;
        CarComponentGroup currentComponentGroup = currentCar.componentList.groups.First(x => x.category == category);
        
		int cindex=0;
		
		foreach (CarComponent cc in currentComponentGroup.components)
        {
			cindex++;
			if(cc.isUpgraded && cindex!=currentComponentGroup.components.Length)continue;
			
			if (cc.isLocked || (cc.isUpgraded && cindex==currentComponentGroup.components.Length))
            {
                researchProgressBar.isActive = false;
                upgradeButton.isActive = false;
                if (researchTree)
                {
                    researchTree.SetActive(false);
                }
                break;
            }

            currentComponent = cc;
            upgradeButton.CurrentResearchTopic = currentComponent.researchTopic;
            
			// DELIVERY
			if(DelayManager.Singleton!=null 
               && !DelayManager.Singleton.ignoreAllDelays 
               && DelayManager.Singleton.checkDelay(currentComponent.researchTopic.ID)){
				
				upgradeButton.deliveryInProgress=true;
			}else
				upgradeButton.deliveryInProgress=false;
			
			
			if(!upgradeButton.deliveryInProgress  ){
				upgradeButton.Price = cc.cash;
				if(DelayManager.Singleton!=null){
					int timestep = DelayManager.Singleton.GetUpgradeDelayByComponentIndex(cindex-1);
					upgradeButton.RefreshDeliveryUi(timestep ,true);
				}
			}else{
				RealTimeDelay rt=DelayManager.Singleton.getDelay(currentComponent.researchTopic.ID);
				int seconds= rt==null ? 0: rt.remainingSeconds;
				if(rt==null){
					Debug.LogError("Haven't found delivery delay for "+currentComponent.researchTopic.ID +" ||| CURRENT CAR = "+currentCar.fullName);
					 
				}else{
                    upgradeButton.RefreshDeliveryUi(seconds, false);
				}
			}

			upgradeButton.Category = category;
            upgradeButton.currentComponent = cc;
			bool research_locked = !currentComponent.isResearchUnlocked;
			bool research_unresearched = !currentComponent.isResearched;
			bool show_research = research_locked || research_unresearched;
			
			researchProgressBar.researchTopic = currentComponent.researchTopic;
			researchProgressBar.isActive = show_research;
			researchProgressBar.isLocked = research_locked;
			
			upgradeButton.isActive = !show_research;
			
			if(researchTree)researchTree.SetActive(show_research);
			
			break;
        }
    }
	
	
	IEnumerator fadeIn(){
		isFading=true;
		UIButton btn= upgradeButton.GetComponent<UIButton>();
		UISprite btnsprite=btn.tweenTarget.GetComponent<UISprite>();
		CarUpgradeButton cub= upgradeButton.GetComponent<CarUpgradeButton>();
		
		
		btnsprite.alpha=0; 
		cub.lb_price.alpha=0; 

		yield return new WaitForSeconds(.5f);

		
		while(btnsprite.alpha<1 || cub.lb_price.alpha<1) {

			if (cub.lb_price.alpha==0 && btnsprite.alpha!=1) {
				btnsprite.alpha=0;
			}

			Debug.Log("gg");

			if(btnsprite.alpha<1) btnsprite.alpha  += Time.deltaTime*2;
			if(cub.lb_price.alpha<1) cub.lb_price.alpha  += Time.deltaTime*2;

			
			yield return new WaitForEndOfFrame();
		}
		
		
		btnsprite.alpha=1;
		cub.lb_price.alpha=1; 
		
		isFading=false;
	}
}
