/*
 * Stores a research tree as a ScriptableObject: a list of nodes (windows) plus a counter for
 * handing out IDs. Lookups return the first matching node, or null, by topic ID, node ID or topic
 * reference. Buttons use AllUpgradesResearched to choose the golden check mark, and
 * getCarResearchTopicNodes lists every car node except the tree's first one.
 */
using UnityEngine;
using System.Linq;

[System.Serializable]
public class ResearchTopicTree: ScriptableObject
{
	public int index=0;

	public Vector3 offset=new Vector3(0,-40,0);
	
	public System.Collections.Generic.List<ResearchTopicNode> windows=new System.Collections.Generic.List<ResearchTopicNode>();
	
	public int getUniqueIndex{
		// Reading this increments the counter and returns the new value, so starting from 0 the
		// first read gives 1 and the next gives 2.
		get{ index++;return index;}
	}

	public ResearchTopicNode getResearchTopicNodeByID(string ID){

		
		// Nodes without a topic are skipped, so they are never dereferenced.
		return windows.FirstOrDefault(n => n.researchTopic!=null && n.researchTopic.ID == ID);
	}

	public ResearchTopicNode getResearchTopicNodeByNodeID(int ID){
		return windows.FirstOrDefault(n => n.ID == ID);
	}

	public ResearchTopicNode getResearchTopicNodeByResearchTopic(ResearchTopic researchTopic){
		return windows.FirstOrDefault(n => n.researchTopic==researchTopic);
	}

	/// <summary>
	/// Only Upgrade topics count, so a tree with no upgrades returns true. Every node must have a
	/// researchTopic here.
	/// </summary>
	public bool AllUpgradesResearched()
	{
		bool AllUpgradesResearched =  true;
	
		foreach(ResearchTopicNode researchTopicNode in windows)
		{
			if((researchTopicNode.researchTopic.topicType == ResearchTopic.TopicType.Upgrade)
			   && (!researchTopicNode.researchTopic.isResearched))
			{
				AllUpgradesResearched = false; break;
			}
		}

		return AllUpgradesResearched;
	}


	public System.Collections.Generic.List<ResearchTopicNode> getCarResearchTopicNodes()
	{
		System.Collections.Generic.List<ResearchTopicNode> researchTopicNodes = new System.Collections.Generic.List<ResearchTopicNode>();
	
		foreach(ResearchTopicNode researchTopicNode in windows)
		{
			// The first node is excluded even when it is a car.
			if((researchTopicNode.researchTopic.topicType == ResearchTopic.TopicType.Car)
			   && !researchTopicNode.isFirstInTree)
			{
				researchTopicNodes.Add(researchTopicNode);
			}
		}
		
		return researchTopicNodes;
	}
}
