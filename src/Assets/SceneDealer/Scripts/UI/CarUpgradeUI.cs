using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;

public class CarUpgradeUI : MonoBehaviour {
    [Serializable]
    public class UI
    {
        public UpgradeStatProgress speedProgress;
        public UpgradeStatProgress accelerationProgress;
        public UpgradeStatProgress gripProgress;
        public UpgradeStatProgress powerProgress;
        public UpgradeStatProgress armorProgress;

        public CarUpgradeButton upgradeButton;
        public CarUpgradeResearchButton researchButton;
        public ResearchTopicButton researchTopicButton;
    }

    public static CarUpgradeUI Singleton { get; private set; }

    public UI ui;

    private CarComponent currentComponent;
    private string currentCategory = string.Empty;
    private bool refresh;
    private int selectDefault;
    private ResearchTopic lastResearchedTopic;
    public int getCurrentComponentIndex
    {
        get
        {
            var currentCarGroup = GameManager.Player.car.componentList.groups.First(x => x.category == currentCategory);
            return currentCarGroup.components.ToList().IndexOf(currentComponent);
        }
    }

    public CarComponent CurrentComponent
    {
        get
        {
            return currentComponent;
        }
    }

    public string CurrentCategory
    {
        get
        {
            return currentCategory;
        }
    }

    public void UpdateStats() {
    }

    public void PreviewUpgrade(string category, bool goToDefault = false) {
        Car currentCar = GameManager.Player.car;
        UpdateStats();
        CarComponentGroup currentComponentGroup = currentCar.componentList.groups.First(x => x.category == category);
        bool isfind = false;

        int cindex = 0;
        foreach (CarComponent cc in currentComponentGroup.components)
        {
            cindex++;
            if (cc.isUpgraded && cindex != currentComponentGroup.components.Length) continue;

            if (cc.isLocked || (cc.isUpgraded && cindex == currentComponentGroup.components.Length))
            {
                ui.researchButton.isActive = false;
                ui.upgradeButton.isActive = false;
                break;
            }

            ui.upgradeButton.Price = cc.cash;
            ui.upgradeButton.Category = category;
            currentComponent = cc;
            currentCategory = category;
            isfind = true;

            bool research_locked = !currentComponent.isResearchUnlocked;
            bool research_unresearched = !currentComponent.isResearched;
            bool show_research = research_locked || research_unresearched;

            ui.researchButton.researchTopic = currentComponent.researchTopic;
            ui.researchButton.isActive = show_research;
            ui.researchButton.isLocked = research_locked;
            ui.upgradeButton.isActive = !show_research;

            break;
        }

        if (!isfind)
        {
            currentCategory = null;
            if (goToDefault)
            {
                SelectDefaultUpgrade();
            }
            else
            {
                UnselectUpgrade();
            }
        }
    }

    public void UnselectUpgrade() {
        UpgradeSelectButton.DeactivateAll();
        Car currentCar = GameManager.Player.car;
        UpdateStatProgress(ui.armorProgress, currentCar.getArmor(0), 0, currentCar.getGlobalImpactMinComponent().armor, currentCar.getGlobalImpactMaxComponent().armor, currentCar.getImpactMaxComponent().armor);
        UpdateStatProgress(ui.powerProgress, currentCar.getMaxDamage(0), 0, currentCar.getGlobalImpactMinComponent().maxDamage, currentCar.getGlobalImpactMaxComponent().maxDamage, currentCar.getImpactMaxComponent().maxDamage);
        UpdateStatProgress(ui.gripProgress, currentCar.getGrip(0), 0, currentCar.getGlobalGripMinComponent().grip, currentCar.getGlobalGripMaxComponent().grip, currentCar.getGripMaxComponent().grip);
        UpdateStatProgress(ui.accelerationProgress, currentCar.getEngineMotorMax(0), 0, currentCar.getGlobalAccelerationMinComponent().motorMax, currentCar.getGlobalAccelarationMaxComponent().motorMax, currentCar.getEngineMotorMax(0));
        UpdateStatProgress(ui.speedProgress, currentCar.getEngineMaxSpeed(0), 0, currentCar.getGlobalEngineMinComponent().maxSpeed, currentCar.getGlobalEngineMaxComponent().maxSpeed, currentCar.getEngineMaxComponent().maxSpeed);
        ui.upgradeButton.Price = 0;
        ui.upgradeButton.Category = string.Empty;
        currentCategory = string.Empty;
        currentComponent = null;
    }

    public void OnEnable() {
        Events.instance.AddListener<UIDialogActionEvent>(OnUIDialogAction);
        Events.instance.AddListener<ResearchTopicCompletedEvent>(OnResearchTopicCompleted);
        StartCoroutine(ShowPreview());
    }

    private IEnumerator ShowPreview()
    {
        yield return new WaitForEndOfFrame();
        Events.instance.Raise(new ComponentCategorySelectedEvent(string.Empty));
            
    }

	public void SelectDefaultUpgrade() {
	    UpgradeSelectButton.Activate("Engine");
	    if (currentCategory == string.Empty) {
	        UpgradeSelectButton.Activate("Grip");
	    }
	    if (currentCategory == string.Empty) {
	        UpgradeSelectButton.Activate("Impact");
	    }
	}
	
	void Start() {
	    if (Singleton == null) {
	        Singleton = this;
	    }
	}
	
    private void UpdateStatProgress(UpgradeStatProgress progress, float value, float preview, float min, float max, float limit = 0)
    {
        progress.setMinMax(min, max);
		if (preview > value)
		{
			progress.CurrentValue = value;
			progress.PreviewValue = preview;
	        progress.setProgressLimitView(limit);
		}
		else
		{
			progress.CurrentValue = value;
			progress.PreviewValue = value;
	        progress.setProgressLimitView(limit);
		}
    }
	
    private void OnDisable()
    {
        Events.instance.RemoveListener<UIDialogActionEvent>(OnUIDialogAction);
        Events.instance.RemoveListener<ResearchTopicCompletedEvent>(OnResearchTopicCompleted);
    }
    
    private void OnUIDialogAction(UIDialogActionEvent e){
        if (e.sender.ID == "car_research_complete")
        {
            if (e.action == UIDialogActionEvent.Action.Confirm)
            {
                Car car = CarDealerManager.Singleton.getCarByResearchTopic(lastResearchedTopic);
                if (lastResearchedTopic)
                {
                    Events.instance.Raise(new RedirectEvent("dealer", false, false));
                    Events.instance.Raise(new UIHideDialogEvent("research_upgrades_tree"));

                    if (car != null)
                    {
                        CarDealerManager.Singleton.next(car.fullName);
                    }
                }
            }
        }

        if (e.sender.ID == "upgrade_research_complete")
        {
            if (e.action == UIDialogActionEvent.Action.Confirm)
            {
                Car car = CarDealerManager.Singleton.getCarByResearchTopic(lastResearchedTopic);

                bool car_is_purchased = car != null && CarDealerManager.Singleton.isCarPurchased(car);
                if (lastResearchedTopic)
                {
                    if (car_is_purchased)
                    {
                        Events.instance.Raise(new UIHideDialogEvent("research_tree"));
						CarDealerManager.Singleton.next(car.fullName);
                    }
                    else
                    {
                        Events.instance.Raise(new RedirectEvent("dealer", false, false));
                        Events.instance.Raise(new UIHideDialogEvent("research_upgrades_tree"));

                        if (car != null)
                        {
                            CarDealerManager.Singleton.next(car.fullName);
                        }
                    }
                }
            }
        }
    }

    private void OnResearchTopicCompleted(ResearchTopicCompletedEvent e)
    {
        lastResearchedTopic = e.topic;
    }

    private void goTo(RedirectEvent e)
    {
        if (e.page == "dealer")
        {
            UpdateStats();
            SelectDefaultUpgrade();
        }
    }

    private void OnCarSelected(CarSelectedEvent e)
    {
        UpdateStats();
        SelectDefaultUpgrade();
    }
}
