/*
 * Shows the upgrade level of one car component category in a label. It refreshes on car selection,
 * upgrade refreshes and closing of the research tree. updateState finds the first component that
 * is not upgraded, or the last component, and builds the label from that component's or the
 * previous upgraded component's research topic name with "LVL" removed.
 */
using System.Linq;
using UnityEngine;

public class UICarComponentLevelInfo : MonoBehaviour
{
	public enum Target
	{
		Current,
		NextOrCurrent,
		NextOnly
	}

	public Target target = Target.NextOrCurrent;

	public string category = string.Empty;

	public UILabel lb_LVL_value;

	private CarComponent currentComponent;

	private void OnEnable()
	{
		Events.instance.AddListener<RefreshUpgradeUIEvent>(OnRefreshUpgradeUI);
		Events.instance.AddListener<HideUIResearchTreeViewEvent>(OnHideUIResearchTreeView);
		Events.instance.AddListener<CarSelectedEvent>(OnCarSelected);
	}

	private void OnDisable()
	{
		Events.instance.RemoveListener<RefreshUpgradeUIEvent>(OnRefreshUpgradeUI);
		Events.instance.RemoveListener<HideUIResearchTreeViewEvent>(OnHideUIResearchTreeView);
		Events.instance.RemoveListener<CarSelectedEvent>(OnCarSelected);
	}

	private void OnCarSelected(CarSelectedEvent e)
	{
		updateState(category);
	}

	private void OnHideUIResearchTreeView(HideUIResearchTreeViewEvent e)
	{
		updateState(category);
	}

	private void OnRefreshUpgradeUI(RefreshUpgradeUIEvent e)
	{
		updateState(category);
	}

	public void updateState(string category)
	{
		Car car = GameManager.Player.car;
		// First throws if the car has no group with this category.
		CarComponentGroup componentGroup = car.componentList.groups.First((CarComponentGroup x) => x.category == category);
		int componentNumber = 0;
		CarComponent lastUpgraded = null;
		foreach (CarComponent component in componentGroup.components)
		{
			componentNumber++;
			// Upgraded components are skipped except the last, which always becomes current.
			// Example: with A and B upgraded and C not, lastUpgraded is B and current is C.
			if (component.isUpgraded && componentNumber != componentGroup.components.Length)
			{
				lastUpgraded = component;
				continue;
			}
			currentComponent = component;
			if (!lb_LVL_value)
			{
				Debug.LogError("Value label is not set. Category = " + this.category);
				break;
			}
			// With a topic, the Next targets show the current component's level, and Current shows
			// the last upgraded one, or 0 if none. Example: "LVL 3" becomes "3".
			if (currentComponent.researchTopic != null)
			{
				if (target == Target.NextOrCurrent || target == Target.NextOnly)
				{
					lb_LVL_value.text = currentComponent.researchTopic.topicName.Replace("LVL", string.Empty).Trim();
				}
				else if (lastUpgraded != null && lastUpgraded.researchTopic != null)
				{
					lb_LVL_value.text = lastUpgraded.researchTopic.topicName.Replace("LVL", string.Empty).Trim();
				}
				else
				{
					lb_LVL_value.text = "0";
				}
			}
			else if ((target == Target.Current || target == Target.NextOrCurrent) && lastUpgraded != null)
			{
				lb_LVL_value.text = lastUpgraded.researchTopic.topicName.Replace("LVL", string.Empty).Trim();
			}
			else
			{
				lb_LVL_value.text = "0";
			}
			// Only one component is ever labelled.
			break;
		}
	}
}
