/*
 * Holds a car's component groups and finds a group by category or the current upgrade step within
 * one. Both current-step methods walk the components in order, skip upgraded ones, and stop at the
 * first component that is not upgraded.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class CarComponentList
{
	public CarComponentGroup[] groups = new CarComponentGroup[] {
	};

	public CarComponentGroup getComponentGroupByCategory (string category)
	{
		// Linq First throws when no group has the category, unlike Car's category searches, which
		// return null.
		return groups.First (x => x.category == category);
	}

	/// <summary>
	/// Returns the first non-upgraded, unlocked component; a locked one, or a fully upgraded group,
	/// gives null. count is j + 1, so the count == Length test only matches the last component.
	/// </summary>
	public CarComponent getCurrentCarComponentByCategory (string category)
	{
		CarComponentGroup group = getComponentGroupByCategory (category);

		CarComponent prevComponent = null;

		int count = 0;
		for (int j = 0; j < group.components.Length; j++) {
			count++;
			if (group.components [j].isUpgraded && count != group.components.Length) {
				continue;
			} else if (group.components [j].isLocked || (group.components [j].isUpgraded && count == group.components.Length)) {
				break;
			} else {
				prevComponent = group.components [j];
				break;
			}
		}
		return prevComponent;
	}

	/// <summary>
	/// Returns up to three components ending at the current step: all visited ones, then the next
	/// component if the walk stopped early and that component has a research topic, trimmed from
	/// the front. Example: with 5 components, 0 and 1 upgraded and 2 open, components 0 to 2 are
	/// visited, 3 is added, and trimming leaves 1, 2 and 3.
	/// </summary>
	public List<CarComponent> getCurrentCarLasttwoComponentsByCategory (string category)
	{
		List<CarComponent> componentsList = new List<CarComponent> ();

		if (category == string.Empty)
			return componentsList;

		CarComponentGroup group = getComponentGroupByCategory (category);

		CarComponent prevComponent = null;

		int count = 0;
		for (int j = 0; j < group.components.Length; j++) {
			//add all components
			componentsList.Add (group.components [j]);

			count++;
			if (group.components [j].isUpgraded && count != group.components.Length) {
				continue;
			} else if (group.components [j].isLocked || (group.components [j].isUpgraded && count == group.components.Length)) {
				break;
			} else {
				prevComponent = group.components [j];
				break;
			} 
		}

		//Add locked Component
		if (count < group.components.Length && group.components [count].researchTopic != null) {
			componentsList.Add (group.components [count]);
		}

		//Remove first components
		while (componentsList.Count > 3) {
			componentsList.RemoveAt (0);
		}

		return componentsList;
	}

	/// <summary>
	/// Compares topics by reference and returns the owning group's category, or an empty string
	/// when no group has the topic.
	/// </summary>
	public string getCategoryBy (ResearchTopic researchTopic)
	{
		for (int i = 0; i < groups.Length; i++) {
			for (int j = 0; j < groups [i].components.Length; j++) {
				if (groups [i].components [j].researchTopic != null && 
					groups [i].components [j].researchTopic == researchTopic) {
					return groups [i].category;
				}
			}		
		}

		return string.Empty;
	}
}
