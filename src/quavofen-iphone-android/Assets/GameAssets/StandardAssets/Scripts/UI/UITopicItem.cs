/*
 * Displays one research topic node as a tree card: name, tier, point progress, icon, a background
 * by topic type, and a button set showing whether the topic is locked, available, researched or
 * completed. check() refreshes this card, decides its state, then recurses into every item in
 * outputs with this node as parent, so one call on the root refreshes the whole reachable tree. An
 * item reached from several parents remembers each of them and counts as unlocked when any of them
 * allows it. Every button sends the player to the dealer or upgrade screen for the matching car.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class UITopicItem : MonoBehaviour {
	[HideInInspector] public UIResearchTreeView parent;
	/// <summary>
	/// Filled by the tree view from the node's input IDs; may hold nulls, which check skips.
	/// </summary>
	[HideInInspector] public List<UITopicItem> outputs;
	
	public UISprite BG_Car;
	public UISprite BG_Upgrade;
	public UISprite BG_Active;
	public UISprite border;
	
	public UIButton lockButton;
	public UIButton useButton;
	public UIButton upgradesButton;
	public UIButton checkButton;
	
	public UISprite checkMarkIcon;
	public string goldenCheckMarkSpriteName = "max_tick_icon";
	
	public UILabel lbName;
	public UILabel lbTier;
	public UILabel lbPoints;
	
	//in childtree of car topic - points of topic and all upgrade topics 
	public UISprite pointsProgresBar; 
	public UISprite pointsProgressBarBaground;
	
	public UISprite icon_sprite;
	public UIAtlas[] iconAtlases;
	public Vector2 icon_size;
	
	
	public Color defaultColor = Color.white;
	public Color selectedColor = Color.cyan;
	public Color noticeColor = Color.yellow;
	public Color lockedColor = Color.red;
	public Color unlockedColor = Color.green;
	
	public string default_icon_name = "car_icon";
	
	public float icon_locked_Alpha = 0.7f;
	
	ResearchTopicNode _topicNode;
	
	/// <summary>
	/// Parents seen by checkIsUnlocked since topicNode was last assigned; a null entry stands for
	/// the tree root.
	/// </summary>
	List<ResearchTopicNode> parentTopicNodes = new List<ResearchTopicNode>();
	
	
	public ResearchTopicNode topicNode {
		get { 
			return this._topicNode;
		}
		set {
			this.parentTopicNodes.Clear();
			this._topicNode = value;
		}
	}
	
	bool onPress = false;
	
	/// <summary>
	/// Highlights this card when the event names its node: active background, glow icon and border,
	/// with the type backgrounds hidden. The next check() clears this highlight. The event's node
	/// is read before the comparison, so it must not be null.
	/// </summary>
	public void OnNoticeUITopicItem (NoticeUITopicItemEvent e)
	{
		Debug.Log(e.selectedTopicNode.ID);
		
		if (e.selectedTopicNode == topicNode) {
			BG_Active.gameObject.SetActive(true);
			
			icon_sprite.spriteName = topicNode.icon_name + "_glow";
			
			BG_Car.gameObject.SetActive(false);
			BG_Upgrade.gameObject.SetActive(false);
			
			border.gameObject.SetActive(true);
		}
	}
	
	public void check (ResearchTopicNode parentTopicNode) {
		OnRefreshAllUITopicItems(null);
		
		bool isUnlocked = checkIsUnlocked(parentTopicNode);
		
		// Car cards get the golden tick when every upgrade is researched, checked in parentTree
		// for the first node of a tree and in subTree otherwise; every other case uses the green
		// tick.
		if (topicNode.researchTopic.topicType == ResearchTopic.TopicType.Car)
		{		
			if (_topicNode.isFirstInTree)
			{
				if (_topicNode.parentTree.AllUpgradesResearched())
				{
					checkMarkIcon.spriteName = goldenCheckMarkSpriteName;
				}
				else
				{
					checkMarkIcon.spriteName = "tick_green_icon";
				}
			}
			else
			{
				if (_topicNode.subTree.AllUpgradesResearched())
				{
					checkMarkIcon.spriteName = goldenCheckMarkSpriteName;
				}
				else
				{
					checkMarkIcon.spriteName = "tick_green_icon";
				}
			}

		}
		else
		{
			checkMarkIcon.spriteName = "tick_green_icon";
		}
		
		// Locked (not researched, is locked)
		if(!isUnlocked)
		{
			lockButton.gameObject.SetActive(true);
			
			useButton.gameObject.SetActive(false);
			upgradesButton.gameObject.SetActive(false);
			
			checkButton.gameObject.SetActive(false);
			
			BG_Upgrade.color = lockedColor;
			BG_Car.color = lockedColor;
			
			icon_sprite.alpha = icon_locked_Alpha;
		}
		//unlocked
		else if (isUnlocked && !topicNode.researchTopic.isResearched) 
		{			
			lockButton.gameObject.SetActive(false);
			
			//show use button
			useButton.gameObject.SetActive(true);
			
			//hide upgrades button and check mark
			upgradesButton.gameObject.SetActive(false);
			checkButton.gameObject.SetActive(false);
			
			//set color
			BG_Upgrade.color = unlockedColor;
			BG_Car.color = unlockedColor;
			
			icon_sprite.alpha = 1f;
		}
		//researched
		else if (isUnlocked && topicNode.researchTopic.isResearched && !topicNode.isCompleted) 
		{
			lockButton.gameObject.SetActive(false);
			useButton.gameObject.SetActive(false);
			
			// Upgrade topics show only the upgrades button in this state; Car topics also get
			// checkButton just below.
			upgradesButton.gameObject.SetActive(true);
			
			checkButton.gameObject.SetActive(false);
			
			//set color
			BG_Upgrade.color = unlockedColor;
			BG_Car.color = unlockedColor;
			
			//show check mark for car
			if (topicNode.researchTopic.topicType == ResearchTopic.TopicType.Car) {
				checkButton.gameObject.SetActive(true);
			}
			
			icon_sprite.alpha = 1f;
		}
		// completed
		else  if (isUnlocked && topicNode.researchTopic.isResearched && topicNode.isCompleted) 
		{
			lockButton.gameObject.SetActive(false);
			useButton.gameObject.SetActive(false);
			
			upgradesButton.gameObject.SetActive(false);
			
			checkButton.gameObject.SetActive(true);

			BG_Upgrade.color = unlockedColor;
			BG_Car.color = unlockedColor;
			
			icon_sprite.alpha = 1f;
		}	
		
		// Clears any highlight from OnNoticeUITopicItem and shows only the background that matches
		// the topic type.
		border.gameObject.SetActive(false);
		BG_Active.gameObject.SetActive(false);
		
		BG_Car.gameObject.SetActive(topicNode.researchTopic.topicType == ResearchTopic.TopicType.Car);
		BG_Upgrade.gameObject.SetActive(topicNode.researchTopic.topicType == ResearchTopic.TopicType.Upgrade);
		lbTier.gameObject.SetActive(topicNode.researchTopic.topicType == ResearchTopic.TopicType.Car);
		
		// set icon
		// check if not set
		if (topicNode.icon_name == string.Empty)
		{
			// An empty icon name falls back to default_icon_name at this item's own icon_size;
			// otherwise the node's icon and size are used, keeping the current z scale.
			setIconSprite(default_icon_name, new Vector3(icon_size.x, icon_size.y, icon_sprite.transform.localScale.z));
		}
		else
		{
			setIconSprite(topicNode.icon_name, new Vector3(topicNode.icon_size.x, topicNode.icon_size.y, icon_sprite.transform.localScale.z));
		}
		
		// Passing this node as parent lets each child decide its unlock state; a child with
		// several parents is visited once per parent.
		foreach (UITopicItem item in outputs) {
			if (item != null)
				item.check(topicNode);
		}
	}
	
	void OnEnable () {
		Events.instance.AddListener<RefreshAllUITopicItemsEvent>(OnRefreshAllUITopicItems);
		Events.instance.AddListener<NoticeUITopicItemEvent>(OnNoticeUITopicItem);
		// useButton responds to press events while the others respond to clicks; each handler is
		// removed again in OnDisable.
		UIEventListener.Get(useButton.gameObject).onPress += this.OnUseClick;
		UIEventListener.Get(upgradesButton.gameObject).onClick += this.OnUpgradesClick;
		UIEventListener.Get(checkButton.gameObject).onClick += this.OnCheckClick;
		UIEventListener.Get(lockButton.gameObject).onClick += this.OnLockClick;
	}
	
	void OnDisable () {
		Events.instance.RemoveListener<RefreshAllUITopicItemsEvent>(OnRefreshAllUITopicItems);
		Events.instance.RemoveListener<NoticeUITopicItemEvent>(OnNoticeUITopicItem);
		UIEventListener.Get(useButton.gameObject).onPress -= this.OnUseClick;
		UIEventListener.Get(upgradesButton.gameObject).onClick -= this.OnUpgradesClick;
		UIEventListener.Get(checkButton.gameObject).onClick -= this.OnCheckClick;
		UIEventListener.Get(lockButton.gameObject).onClick -= this.OnLockClick;
	}
	
	void OnRefreshAllUITopicItems (RefreshAllUITopicItemsEvent e) {
		lbName.text = topicNode.researchTopic.topicName;
		lbTier.text = topicNode.researchTopic.tier.ToString();
		// Shows current over total points, for example 30 of 100 gives 30/100.
		lbPoints.text = string.Format("{0}/{1}", topicNode.researchTopic.currentPoints.ToString(),topicNode.researchTopic.points.ToString());
		pointsProgresBar.fillAmount = topicNode.researchTopic.currentPointsInPercent;
		checkSelectionCollor();
	}
	
	/// <summary>
	/// Brings user to either dealer (to show car) or upgrade (to show upgrade)
	/// </summary>
	void goToDealer () {
		ResearchTopic res = topicNode.researchTopic;
		
		// If topic type is upgrade, go to upgrades for that car type
		if (res.topicType == ResearchTopic.TopicType.Upgrade)
		{
			// Upgrade topics open the upgrade screen for the owning car, hide both research
			// dialogs, select the car, then jump to the stat for the component category. A null or
			// unmatched category adds no stat redirect, and no car means nothing happens.
			Car car = CarDealerManager.Singleton.getCarByResearchTopic(res);
			bool isCarPurchased = (car != null && CarDealerManager.Singleton.isCarPurchased(car)); 
			
			if (car) {
				if (isCarPurchased)
				{
					Events.instance.Raise(new RedirectEvent("upgrade", false)); 
					Events.instance.Raise(new UIHideDialogEvent("research_upgrades_tree"));
					Events.instance.Raise(new UIHideDialogEvent("research_tree"));
					CarDealerManager.Singleton.next(car.fullName);
				}
				else
				{
					Events.instance.Raise(new RedirectEvent("upgrade", false)); 
					Events.instance.Raise(new UIHideDialogEvent("research_upgrades_tree"));
					Events.instance.Raise(new UIHideDialogEvent("research_tree"));
					CarDealerManager.Singleton.next(car.fullName);
				}
				string componentCategory = car.componentList.getCategoryBy(res);
				if (componentCategory != null)
				{
					switch(componentCategory) {
						case "Engine": {
							Events.instance.Raise(new RedirectEvent("top_speed", false));
							break;	
						}
						case "Grip": {
							Events.instance.Raise(new RedirectEvent("wheel_grip", false));
							break;	
						}
						case "Impact": {
							Events.instance.Raise(new RedirectEvent("power", false));
							break;	
						}
						case "Acceleration": {
							Events.instance.Raise(new RedirectEvent("acceleration", false));
							break;	
						}
						case "Nitro": {
							Events.instance.Raise(new RedirectEvent("nitro", false));
							break;	
						}
						default: {
							break;	
						}
					}
				}
				
			}
		}
		
		// If topic type is car, show that car in the dealer
		if (res.topicType == ResearchTopic.TopicType.Car)
		{
			Car car = CarDealerManager.Singleton.getCarByResearchTopic(res);
			
			// Without a matching car nothing is raised.
			if (car) {
				Events.instance.Raise(new RedirectEvent("dealer", false)); 
				Events.instance.Raise(new UIHideDialogEvent("research_upgrades_tree"));
				Events.instance.Raise(new UIHideDialogEvent("research_tree"));
				CarDealerManager.Singleton.next(car.fullName);
			}
		}
	}
	
	void OnUseClick (GameObject go, bool state) {
		goToDealer();
	}
	
	/// <summary>
	/// While onPress stays true, spends points on this topic every 0.01 s and re-checks the card,
	/// stopping once the topic is researched. With zero points it raises a gold exchange for the
	/// remaining points and stops.
	/// </summary>
	IEnumerator IEFillPoints () {
		topicNode.researchTopic.resetFillSteps();
		
		while (onPress) {
			if (ResearchManager.Singleton.points != 0) {
				Events.instance.Raise(new FillResearchPointsEvent(this.topicNode));
				
				check(null);
				
				if (topicNode.researchTopic.isResearched) {
					onPress = false;
				}
				
				yield return new WaitForSeconds(0.01f);
			} else {
				Events.instance.Raise(new ExchangeGoldToResearchPointsEvent(topicNode.researchTopic.remainingPoints, string.Empty, string.Empty));
				onPress = false;
				yield return null;
			}
		}
	}
	
	void OnUpgradesClick (GameObject go) {
		// teleports user to upgrade shop
		goToDealer();
	}
	
	void OnCheckClick (GameObject go) {
		goToDealer();		
	}
		
	void OnLockClick (GameObject go) {
		// teleports user to the upgrade corresponding to locked car stat
		goToDealer();
	}
	
	void checkSelectionCollor () {
		if (topicNode.isSelected) {
		}
	}
	
	void center () {
		 // Scrolls the spring panel toward this card; for example localPosition.x 400 with
		 // cellWidth 200 gives target.x -500.
		 parent.springPanel.target.x = -(transform.localPosition.x + parent.cellWidth / 2);
		 parent.springPanel.enabled = true;
	}
	
	void centerWithBounds () {
		// Halves the card's x before offsetting, so x 400 with cellWidth 200 gives -300.
		parent.springPanel.target.x = -transform.localPosition.x / 2 - parent.cellWidth / 2;
		parent.springPanel.enabled = true;
	}
	
	/// <summary>
	/// Records the parent without duplicates, then tests each remembered parent. A null parent (the
	/// tree root) unlocks; otherwise the parent must be researched, unless its subTree contains
	/// this topic, in which case that subtree node's own check decides. Returns true at the first
	/// parent that unlocks, otherwise the result for the last one.
	/// </summary>
	bool checkIsUnlocked (ResearchTopicNode parentTopicNode) {
		if (!parentTopicNodes.Contains(parentTopicNode))
			parentTopicNodes.Add(parentTopicNode);
		
		bool res = false;
		
		foreach (ResearchTopicNode n in parentTopicNodes) {
			res = n == null || (n != null && n.researchTopic.isResearched);
			
			if (n != null && n.subTree != null) {
				var subTreeNode = n.subTree.getResearchTopicNodeByResearchTopic(topicNode.researchTopic);
				
				if (subTreeNode != null)
					res = subTreeNode.checkIsUnlocked();
			}
			
			if (res)
				return res;
		}
		
		return res;
	}
	
	void setIconSprite(string _spriteName, Vector3 _size)
	{
		icon_sprite.atlas = getAtlaseBySpriteName(_spriteName);
		icon_sprite.spriteName = _spriteName;
		icon_sprite.transform.localScale = _size;
	}
	
	/// <summary>
	/// Returns the first atlas in iconAtlases that holds the sprite, or null when none does.
	/// </summary>
	UIAtlas getAtlaseBySpriteName(string _spriteName)
	{
		foreach (UIAtlas atlas in iconAtlases)
		{
			if (atlas.GetSprite(_spriteName) != null)
			{
				return atlas;
			}
		}
		return null;
	}
}
