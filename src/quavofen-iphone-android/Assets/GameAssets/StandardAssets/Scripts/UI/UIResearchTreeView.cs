/*
 * Shows a research topic tree as a grid of pooled topic items joined by pooled arrow widgets,
 * rebuilding it whenever a switch-tree event arrives. OnSwitchTopicTree binds one item per tree
 * node, findOutputs links each item to the items its node lists as inputs and grows the arrow
 * pool, and reposition places the items and then has drawArrows lay out the arrows. An update
 * event is turned into a switch event that this same component handles, so every rebuild takes
 * that one path. The items and arrows lists persist across switches and are reused by index.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class UIResearchTreeView : MonoBehaviour {
	public GameObject panel;
	public SpringPanel springPanel;
	public ResearchTopicTree topicTree;
	/// <summary>
	/// Set only when a switch asks for the back button; being non-null makes check show the second
	/// title.
	/// </summary>
	ResearchTopicTree previousTopicTree;
	
	public GameObject topicItemPrefab;
	public GameObject topicItemArrowPrefab;
	
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public Vector2 cellScale = new Vector2(1.6f, 1.4f);
	
	/// <summary>
	/// check uses index 0 for a tree shown without a back button and index 1 otherwise, so at least
	/// two entries are needed.
	/// </summary>
	public string[] titles = new[]{ "Research Cars", "Research Upgrades" };
	
	[Serializable]
	public class UiSettingsByResolutionRatio
	{
		public UIResolutionController.Resolutions resolutionRatio;
		public Vector2 cellscale;
		public Vector3 carTreeSpringPanelTargetPos;
		public bool enableScrollingInCarResearchTree;
	}
	
	/// <summary>
	/// The first entry whose enum name equals UIResolutionController.currentResolution replaces
	/// cellScale in reposition and sets up the spring panel in center.
	/// </summary>
	public List<UiSettingsByResolutionRatio> uiSettingsByResolutionRatio = new List<UiSettingsByResolutionRatio>();
	
	public UILabel lbTitle;
	public UILabel lb_points;
		
	/// <summary>
	/// Pool of topic items; index i is bound to node i of the current tree, and extra entries are
	/// hidden rather than destroyed.
	/// </summary>
	List<UITopicItem> items = new List<UITopicItem>();
	List<UITopicItemArrow> arrows = new List<UITopicItemArrow>();
	
	/// <summary>
	/// Added to every item position after scaling, lifting the whole grid by 80 units.
	/// </summary>
	Vector3 offset = new Vector3(0,80, 0);
	
	void OnSwitchTopicTree (SwitchTreeUIResearchTreeViewEvent e)
	{
		if (e.enableBackBtn) previousTopicTree = topicTree;
		else previousTopicTree = null;
		
		topicTree = e.topicTree;
		// Instantiated clones copy the prefab's active state, so the prefab is switched on while
		// items are cloned and off again afterwards.
		topicItemPrefab.SetActive(true);
				
		for (int i = 0; i < topicTree.windows.Count; ++i) {
			ResearchTopicNode node = (ResearchTopicNode)topicTree.windows[i];
			// Only one fixed topic ID, and only during the PurchaseAndResearch tutorial, gets the
			// tutorial step.
			bool tutorialTopic = GameManager.Player.CurrentTutorial == Player.Tutorials.PurchaseAndResearch && node.researchTopic.ID == "11692_Tier_1_Max_Speed_001";
			
		    // a pooled item is made anew when it holds the tutorial step and should not, or should and does not
		    if (i >= this.items.Count || (this.items[i].tag == "TutorialStep") != tutorialTopic) {
				GameObject loadItem = (GameObject)GameObject.Instantiate(topicItemPrefab, this.panel.transform.position, Quaternion.identity);
				loadItem.transform.parent = this.panel.transform;
				loadItem.transform.localScale = this.topicItemPrefab.transform.localScale;
				
				// Enable tutorial
				if (tutorialTopic)
				{					
					// Add tutorial step
					TutorialClickButtonUiStep tutorialStep = loadItem.AddComponent<TutorialClickButtonUiStep>();
					tutorialStep.zOffset = -40f;
					tutorialStep.enabled = false;
					tutorialStep.move = TutorialClickButtonUiStep.Move.Position;					
					tutorialStep.depthOffset  = 0;
					tutorialStep.increaseDepth  = true;
					tutorialStep.dontCompleteOnClick = true;
					
					UITopicItem uiTopicItem = loadItem.GetComponent<UITopicItem>();
					if (uiTopicItem)
					{						
						TutorialClickButtonUiStep.TargetWidget bG_ActiveWidget = new TutorialClickButtonUiStep.TargetWidget();
						bG_ActiveWidget.widget = uiTopicItem.BG_Active;
						
						TutorialClickButtonUiStep.TargetWidget bG_UpgradeWidget = new TutorialClickButtonUiStep.TargetWidget();
						bG_UpgradeWidget.widget = uiTopicItem.BG_Upgrade;
						
						TutorialClickButtonUiStep.TargetWidget nameLabel = new TutorialClickButtonUiStep.TargetWidget();
						nameLabel.widget = uiTopicItem.lbName;
						
						TutorialClickButtonUiStep.TargetWidget pointsLabel = new TutorialClickButtonUiStep.TargetWidget();
						pointsLabel.widget = uiTopicItem.lbPoints;
						
						TutorialClickButtonUiStep.TargetWidget pointsProgresBarWidget = new TutorialClickButtonUiStep.TargetWidget();
						pointsProgresBarWidget.widget = uiTopicItem.pointsProgresBar;
						
						TutorialClickButtonUiStep.TargetWidget iconSprite = new TutorialClickButtonUiStep.TargetWidget();
						iconSprite.widget = uiTopicItem.icon_sprite;
						
						TutorialClickButtonUiStep.TargetWidget pointsProgressBarBaground = new TutorialClickButtonUiStep.TargetWidget();
						pointsProgressBarBaground.widget = uiTopicItem.pointsProgressBarBaground;
						
						TutorialClickButtonUiStep.TargetWidget border = new TutorialClickButtonUiStep.TargetWidget();
						border.widget = uiTopicItem.border;
						
						tutorialStep.uiWidgets.Add(bG_ActiveWidget);
						tutorialStep.uiWidgets.Add(bG_UpgradeWidget);
						tutorialStep.uiWidgets.Add(nameLabel);
						tutorialStep.uiWidgets.Add(pointsLabel);
						tutorialStep.uiWidgets.Add(pointsProgresBarWidget);
						tutorialStep.uiWidgets.Add(iconSprite);
						tutorialStep.uiWidgets.Add(pointsProgressBarBaground);
						tutorialStep.uiWidgets.Add(border);
					}
					
					// To hide widgets untill tutorial step active
					loadItem.tag = "TutorialStep";
				}
				
				// A replaced item is destroyed and its slot reused, so indexes keep lining up with
				// the tree's nodes.
				if (i < this.items.Count) {
					GameObject.Destroy(this.items[i].gameObject);
					this.items[i] = loadItem.GetComponent<UITopicItem>();
				} else {
					this.items.Add(loadItem.GetComponent<UITopicItem>());
				}
		    }
			
		    // The node is rebound on every switch, including reused items, so an item always
		    // reflects the current tree.
		    this.items[i].parent = this;
		    this.items[i].topicNode = node;

		    this.items[i].gameObject.SetActive(true);
		}
						
		// Surplus pooled items from a larger earlier tree are hidden; their stale nodes still take
		// part in findOutputs and reposition.
		if (this.topicTree.windows.Count < this.items.Count) {
		    for (int i = this.topicTree.windows.Count; i < this.items.Count; i++) {
		        this.items[i].gameObject.SetActive(false);
		    }
		}
		
		topicItemPrefab.SetActive(false);
		
		// findOutputs must run first: reposition ends in drawArrows, which reads the outputs and
		// the arrow pool built here.
		findOutputs();
		reposition();
		check();
		
		lb_points.text = ResearchManager.Singleton.points.ToString();
		
		center();
		
		// Started last so the depth refresh happens after the panel's own updates of the coming
		// frames.
		StartCoroutine(refreshOrder());
	}
	
	private IEnumerator refreshOrder()
	{
		// wait 1 frames, beacouse UIDraggablePanel in springPanel refreshs depth and moves it on the top level
		yield return new WaitForEndOfFrame();
		// UIWidget update depth only after EndOfFrame
		yield return new WaitForEndOfFrame();
		
		// Depth is refreshed only when the grandparent has a Dialog.
		if (transform.parent != null && transform.parent.parent != null) 
		{
			Dialog dialog = transform.parent.parent.GetComponent<Dialog>();
			
			if (dialog != null)
			{
				dialog.refreshDepth();
			}
		}
	}
	
	/// <summary>
	/// Applies the spring panel settings of each UIResolutionController on the spring panel, with
	/// extra setup in the research_tree dialog.
	/// </summary>
	void center() {
		// set resolution settings for spring panel
		UIResolutionController[] uiResControllers = springPanel.GetComponents<UIResolutionController>();

		Dialog dialog = transform.parent.parent.GetComponent<Dialog>();

		// The match compares the enum's name as a string, so a settings entry applies only if its
		// name equals currentResolution exactly.
		UiSettingsByResolutionRatio resolutionSettings = uiSettingsByResolutionRatio.Find(  c=> c.resolutionRatio.ToString() == UIResolutionController.currentResolution );
		foreach (UIResolutionController ui in uiResControllers)
		{
			// Scrolling and the target position are changed only inside the research_tree dialog
			// and only when a matching settings entry exists.
			if (dialog != null && dialog.ID == "research_tree" && resolutionSettings != null)
			{
				// set draggable panel enable or disable
				UIDraggablePanel draggPanel = springPanel.gameObject.GetComponent<UIDraggablePanel>();
				if (draggPanel != null)
				{
					draggPanel.enabled = resolutionSettings.enableScrollingInCarResearchTree;
				}


				if (ui.resolution == resolutionSettings.resolutionRatio)
				{
					if (ui.uiItems.Length > 0)
					{
						// Only the first ui item of the matching controller gets the tree's target
						// position.
						ui.uiItems[0].springPanelTarget  = resolutionSettings.carTreeSpringPanelTargetPos;
						
					}
				}
			}
			// Runs for every controller, whether or not its target was changed above.
			ui.ApplaySpringPanelOnly();
		}
	}
	
	/// <summary>
	/// Refreshes the item state starting from the first item, then picks the title by whether the
	/// back button was enabled.
	/// </summary>
	public void check() {
		items[0].check(null);
		
		if(previousTopicTree == null)
		{
			lbTitle.text = titles[0].ToUpper();
		}
		else
		{
			lbTitle.text = titles[1].ToUpper();
		}
	}
	
	/// <summary>
	/// Rebuilds every item's output list from its node's input IDs and grows the arrow pool to one
	/// arrow per link, then hides all arrows so drawArrows can show only those it uses.
	/// </summary>
	public void findOutputs() {	
		topicItemArrowPrefab.SetActive(true);
		
		// Counts links across all items, hidden ones included, so the pool is at least as large as
		// drawArrows needs.
		int arrowIndex = 0;
		
		for (int i = 0; i < items.Count; i++) {
			UITopicItem t = items[i];
			
			t.outputs.Clear();
			
			foreach (int id in t.topicNode.inputs) {
				// May add null when no item has that ID; drawArrows logs and skips such links.
				t.outputs.Add(getUITopicItemByTopicNodeID(id));
				
				if (arrowIndex >= arrows.Count) {
					GameObject loadItem = (GameObject)GameObject.Instantiate(topicItemArrowPrefab, this.panel.transform.position, Quaternion.identity);
					loadItem.transform.parent = this.panel.transform;
					loadItem.transform.localScale = this.topicItemArrowPrefab.transform.localScale;
					
					this.arrows.Add(loadItem.GetComponent<UITopicItemArrow>());
					loadItem.SetActive(false);
				}
				arrowIndex++;
			}
		}
		for (int i = 0; i < arrows.Count; ++i) {
			arrows[i].gameObject.SetActive(false);
		}
		
		topicItemArrowPrefab.SetActive(false);
	}
	
	UITopicItem getUITopicItemByTopicNodeID(int ID) {
		// Returns the first item whose node has this ID, or null when none does.
		return (UITopicItem)items.FirstOrDefault(n => n.topicNode.ID == ID);
	}
	
	/// <summary>
	/// Places each item at its node's windowRect scaled by the cell scale, with y flipped. For
	/// example, a rect at (100, 50) with scale (1.6, 1.4) gives (160, -70, 0), plus the tree offset
	/// and (0, 80, 0).
	/// </summary>
	public void reposition() {
		for (int i = 0 ; i < items.Count ; ++i) {
			UITopicItem t = items[i];
			
			// This one topic is hidden and skipped, so drawArrows draws no arrows from it.
			if (t.topicNode.researchTopic.ID == "11706_T1_POLICIA_MAVERICK") {
				t.gameObject.SetActive(false);
				continue;
			}
			Vector3 pos;
			// Looked up anew for each item; a match overrides the inspector cellScale.
			UiSettingsByResolutionRatio resolutionSettings = uiSettingsByResolutionRatio.Find(  c=> c.resolutionRatio.ToString() == UIResolutionController.currentResolution );
			if (resolutionSettings != null)
			{
				pos = new Vector3(t.topicNode.windowRect.x * resolutionSettings.cellscale.x, -t.topicNode.windowRect.y * resolutionSettings.cellscale.y, 0f) + topicTree.offset + offset;
			}
			else
			{
				pos = new Vector3(t.topicNode.windowRect.x * cellScale.x, -t.topicNode.windowRect.y * cellScale.y, 0f) + topicTree.offset + offset;
			}
			
			t.transform.localPosition = pos;
		}
		
		drawArrows();
	}
	
	/// <summary>
	/// Uses arrows in pool order, one per non-null link from an active item; arrows beyond the last
	/// one used stay hidden from findOutputs.
	/// </summary>
	public void drawArrows() {
		int arrowIndex = 0;
		for (int i = 0; i < items.Count; i++) {
			UITopicItem t = items[i];
			
			if (t.gameObject.activeSelf == false)
				continue;
			
			for (int j = 0; j < t.outputs.Count; j++) {
				if (t.outputs[j] == null) {
					Debug.LogError(t.topicNode.getResult() + " output is not linked!!");
					continue;
				}
				
				Vector3 p1 = t.transform.localPosition;
				Vector3 p2 = t.outputs[j].transform.localPosition;
				
				// The arrow state is set from the source and target nodes before it is laid out
				// between their positions.
				arrows[arrowIndex].setState(t.topicNode, t.outputs[j].topicNode);
				arrows[arrowIndex].setPosition(p1, p2, cellWidth, cellHeight);
				arrows[arrowIndex].gameObject.SetActive(true);
				arrowIndex++;
			}
		}
	}
	
	public bool isActive {
		get {
			return this.gameObject.activeSelf;
		}
		set {
			this.gameObject.SetActive(value);
		}
	}
	
	/// <summary>
	/// Listeners are registered only while enabled, so events raised while the view is inactive do
	/// not rebuild it.
	/// </summary>
	void OnEnable () {
		Events.instance.AddListener<UpdateUIResearchTreeViewEvent>(OnUpdateUIResearchTreeView);
		Events.instance.AddListener<ResearchPointsChangedEvent>(OnResearchPointsChanged);
		Events.instance.AddListener<SwitchTreeUIResearchTreeViewEvent>(OnSwitchTopicTree);
		Events.instance.AddListener<UIResearchTreeViewSetDragActiveEvent>(OnSetDragActive);
	}
	
	void OnDisable () {
		Events.instance.RemoveListener<UpdateUIResearchTreeViewEvent>(OnUpdateUIResearchTreeView);
		Events.instance.RemoveListener<ResearchPointsChangedEvent>(OnResearchPointsChanged);
		Events.instance.RemoveListener<SwitchTreeUIResearchTreeViewEvent>(OnSwitchTopicTree);
		Events.instance.RemoveListener<UIResearchTreeViewSetDragActiveEvent>(OnSetDragActive);
	}
	
	/// <summary>
	/// Scrolling is turned on or off directly, regardless of the resolution setting applied in
	/// center.
	/// </summary>
	void OnSetDragActive (UIResearchTreeViewSetDragActiveEvent e)
	{
		springPanel.GetComponent<UIDraggablePanel>().enabled = e.isActive;
	}
	
	void OnResearchPointsChanged (ResearchPointsChangedEvent e) {
		lb_points.text = ResearchManager.Singleton.points.ToString(); 
	}
	
	/// <summary>
	/// Shows the tree belonging to the selected node with the back button enabled when there is
	/// one; otherwise re-raises the current tree without it, which clears previousTopicTree.
	/// </summary>
	void OnUpdateUIResearchTreeView (UpdateUIResearchTreeViewEvent e) {
		ResearchTopicTree topicTreeViewToShow = null;
		
		if (e.selectedTopicNode != null) {
			topicTreeViewToShow = ResearchManager.Singleton.getSelectedResearchTopicTreeByID(e.selectedTopicNode.researchTopic.ID);
		}
		 
		if (topicTreeViewToShow != null) {
			Events.instance.Raise(new SwitchTreeUIResearchTreeViewEvent(topicTreeViewToShow, true));
		} else {		
			Events.instance.Raise(new SwitchTreeUIResearchTreeViewEvent(topicTree, false));
		}
	}
}
