using UnityEngine;
using System.Linq;

public class UIComponentUpgradeButtons : MonoBehaviour {
	public CarUpgradeButton upgradeButton;
    public CarUpgradeResearchButton researchButton;
	public ResearchTopicButton researchTopicButton;

	private CarComponent currentComponent;
    private string currentCategory = string.Empty;

    void OnEnable() {
        Events.instance.AddListener<ComponentCategorySelectedEvent>(OnComponentCategorySelected);
        Events.instance.AddListener<HideUIResearchTreeViewEvent>(OnHideUIResearchTreeView);
    }

    void OnDisable() {
        Events.instance.RemoveListener<ComponentCategorySelectedEvent>(OnComponentCategorySelected);
        Events.instance.RemoveListener<HideUIResearchTreeViewEvent>(OnHideUIResearchTreeView);
    }

    private void OnHideUIResearchTreeView(HideUIResearchTreeViewEvent e)
    {
        updateState(currentCategory);
    }

    private void OnComponentCategorySelected(ComponentCategorySelectedEvent e)
    {
        updateState(e.category);
    }

	public void updateState(string category){
        Car currentCar = GameManager.Player.car;
        CarComponentGroup currentComponentGroup = currentCar.componentList.groups.First(x => x.category == category);
        
		int cindex=0;
		
		foreach (CarComponent cc in currentComponentGroup.components)
        {
			cindex++;
			
			if(cc.isUpgraded && cindex!=currentComponentGroup.components.Length)continue;
			
			if (cc.isLocked || (cc.isUpgraded && cindex==currentComponentGroup.components.Length))
            {
                researchButton.isActive = false;
                upgradeButton.isActive = false;
                break;
            }

			upgradeButton.Price = cc.cash;
            upgradeButton.Category = category;
            upgradeButton.currentComponent = cc;
            currentComponent = cc;
            currentCategory = category;

			bool research_locked = !currentComponent.isResearchUnlocked;
			bool research_unresearched = !currentComponent.isResearched;
			bool show_research = research_locked || research_unresearched;
			
			researchButton.researchTopic = currentComponent.researchTopic;
			researchButton.isActive = show_research;
            researchButton.isLocked = research_locked;
			upgradeButton.isActive = !show_research;

            break;
        }
    }
}
