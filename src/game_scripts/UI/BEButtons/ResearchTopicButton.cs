/*
 * Drives one entry of a research tree view and defines the serializable node that entry displays.
 * While enabled, the button listens for global refresh and notice events. check() is its entry
 * point: it binds a node, refreshes the labels and progress bar, then picks which of the lock,
 * use, upgrades and check buttons to show from the node's unlock, researched and completed state.
 * Holding the use button runs a coroutine that raises fill-points events step by step until points
 * run out or the topic is researched. The node holds editor layout data (window rect, input slots)
 * plus the parent IDs that decide unlocking, and it reads selection from ResearchManager.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;


public class ResearchTopicButton : MonoBehaviour
{
	public UISprite BG_Car;
	public UISprite BG_Upgrade;
	public UISprite BG_Active;
	public UISprite border;

	public UIButton lockButton;

	public UIButton useButton;

	public UIButton upgradesButton;
	public UIButton checkButton;

	//checkButton icon
	public UISprite checkMarkIcon;
	/// <summary>
	/// check() uses this sprite for the check-mark icon when every upgrade in the relevant tree is
	/// researched; otherwise it uses a green tick sprite.
	/// </summary>
	public string goldenCheckMarkSpriteName = "max_tick_icon";
	
	public UILabel lbName;
	public UILabel lbTier;
	public UILabel lbPoints;
	public UISprite pointsProgresBar;
	public UISprite pointsProgressBarBaground;
	
	public UISprite icon_sprite;
	/// <summary>
	/// getAtlaseBySpriteName searches these in order, and the first atlas that holds the sprite
	/// wins; if none does, the icon gets a null atlas.
	/// </summary>
	public UIAtlas[] iconAtlases;
	/// <summary>
	/// Scale used only together with default_icon_name, when the node's icon_name is empty.
	/// </summary>
	public Vector2 icon_size;
	
	public Color defaultColor=Color.white;
	public Color selectedColor=Color.cyan;
	public Color noticeColor=Color.yellow;
	public Color lockedColor=Color.red;
	public Color unlockedColor=Color.green;
	
	public string default_icon_name="car_icon";
	
	/// <summary>
	/// Icon alpha while the topic is locked; every other state sets the alpha back to 1.
	/// </summary>
	public float icon_locked_Alpha=0.7f;
	
	private ResearchTopicNode _topicNode;
	/// <summary>
	/// Assigning a node clears the parent cache kept by the private checkIsUnlocked, so entries
	/// from a previously bound node do not carry over.
	/// </summary>
	public ResearchTopicNode topicNode{
		get{ 
			return _topicNode;}
		set{
			parentTopicNodes.Clear();//for checkIsUnlocked
			_topicNode=value;
		}
	}
	
	private List<ResearchTopicNode> parentTopicNodes=new List<ResearchTopicNode>();
	
	/// <summary>
	/// True while the use button is held down; the fill coroutine loops on this flag and ends once
	/// it turns false.
	/// </summary>
	bool onPress;

	
	public UIShowDialogEvent dialog;
	
	[HideInInspector]
	public bool showArrow=true;

	// Depths
	private List<UIWidgetDepth> UIWidgetDepths = new List<UIWidgetDepth>();
	
	/// <summary>
	/// Keeps each widget from being recorded twice across repeated setDepth scans.
	/// </summary>
	List<UIWidget> UIWidgets = new List<UIWidget>();

	/// <summary>
	/// Base depth that refreshDepth offsets from.
	/// </summary>
	private int lastDepth;
	
	
	/// <summary>
	/// Highlights this entry only when the noticed node is the bound one: it switches to the
	/// "_glow" variant of the icon and shows the car background whatever the topic type. Entries
	/// whose local x is past 1300 also call centerWithBounds.
	/// </summary>
	public void OnNoticeUITopicItem(NoticeUITopicItemEvent e)
	{
		if(e.selectedTopicNode==topicNode){
			BG_Active.gameObject.SetActive(false);
			icon_sprite.spriteName=topicNode.icon_name+"_glow";
			BG_Car.gameObject.SetActive(true);
			BG_Upgrade.gameObject.SetActive(false);
			
			if(this.transform.localPosition.x>1300){
				centerWithBounds();
			}
		}
	}
	
	/// <summary>
	/// A null node leaves the button unchanged. The refresh call must come after topicNode is
	/// assigned because it reads it.
	/// </summary>
	public void check(ResearchTopicNode parentTopicNode)
	{
		if(parentTopicNode==null){
			return;
		}

		topicNode = parentTopicNode;

		OnRefreshAllUITopicItems(null);

		bool isUnlocked=topicNode.checkIsUnlocked();


		// For the first car in a tree, the golden tick depends on the whole parent tree; for any
		// other car, it depends on that car's own subtree. Upgrades always get the green tick.
		if(topicNode.researchTopic.topicType == ResearchTopic.TopicType.Car)
		{
			if(topicNode.isFirstInTree)
			{
				//All upgrades for any cars researched
				if(topicNode.parentTree.AllUpgradesResearched())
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
				//All upgrades for this car researched
				if(topicNode.subTree.AllUpgradesResearched())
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

		
		// The four branches cover the states in turn: locked (lock button), unlocked but not
		// researched (use button), researched with a subtree left (upgrades, plus check for cars),
		// and researched with no subtree (check only).
		if(!isUnlocked){
			lockButton.gameObject.SetActive(true);
			useButton.gameObject.SetActive(false);
			upgradesButton.gameObject.SetActive(false);
			checkButton.gameObject.SetActive(false);
			BG_Upgrade.color=lockedColor;
			BG_Car.color=lockedColor;
			icon_sprite.alpha=icon_locked_Alpha;//not researched
		}else if(isUnlocked && !topicNode.researchTopic.isResearched){//unlocked item for fill points
			lockButton.gameObject.SetActive(false);
			useButton.gameObject.SetActive(true);
			upgradesButton.gameObject.SetActive(false);
			checkButton.gameObject.SetActive(false);
			BG_Upgrade.color=unlockedColor;
			BG_Car.color=unlockedColor;
			icon_sprite.alpha=1;//researched
		}else if(isUnlocked && topicNode.researchTopic.isResearched && !topicNode.isCompleted){
			lockButton.gameObject.SetActive(false);
			useButton.gameObject.SetActive(false);
			upgradesButton.gameObject.SetActive(true);
			checkButton.gameObject.SetActive(false);
			BG_Upgrade.color=unlockedColor;
			BG_Car.color=unlockedColor;
			
			if(topicNode.researchTopic.topicType == ResearchTopic.TopicType.Car)
			{
				checkButton.gameObject.SetActive(true);
			}
			
			icon_sprite.alpha=1;//researched
		}else if(isUnlocked && topicNode.researchTopic.isResearched && topicNode.isCompleted){
			lockButton.gameObject.SetActive(false);
			useButton.gameObject.SetActive(false);
			upgradesButton.gameObject.SetActive(false);
			checkButton.gameObject.SetActive(true);
			BG_Upgrade.color=unlockedColor;
			BG_Car.color=unlockedColor;
			icon_sprite.alpha=1;//researched
		}
		
		// Backgrounds and the tier label are toggled by topic type after the colours are set, so a
		// topic that is neither Car nor Upgrade shows neither background.
		border.gameObject.SetActive(false);
		BG_Active.gameObject.SetActive(false);
		BG_Car.gameObject.SetActive(topicNode.researchTopic.topicType==ResearchTopic.TopicType.Car);
		BG_Upgrade.gameObject.SetActive(topicNode.researchTopic.topicType==ResearchTopic.TopicType.Upgrade);
		lbTier.gameObject.SetActive(topicNode.researchTopic.topicType==ResearchTopic.TopicType.Car);
		
		if(topicNode.icon_name==string.Empty){
			setIconSprite(default_icon_name, new Vector3(icon_size.x,icon_size.y,icon_sprite.transform.localScale.z));
		}else{
			setIconSprite(topicNode.icon_name,new Vector3(topicNode.icon_size.x,topicNode.icon_size.y,icon_sprite.transform.localScale.z));
		}
	}
	
	void OnEnable()
	{
		
		// Every subscription here is removed in OnDisable. The use button hooks onPress rather
		// than onClick so that holding it down can be tracked.
		Events.instance.AddListener<RefreshAllUITopicItemsEvent>(OnRefreshAllUITopicItems);
		Events.instance.AddListener<NoticeUITopicItemEvent>(OnNoticeUITopicItem);
			
		UIEventListener.Get(useButton.gameObject).onPress += OnUseClick;
		UIEventListener.Get(upgradesButton.gameObject).onClick += OnUpgradesClick;
		UIEventListener.Get(checkButton.gameObject).onClick += OnCheckClick;
		UIEventListener.Get(lockButton.gameObject).onClick += OnLockClick;
	}
	
	void OnDisable()
	{
		
		Events.instance.RemoveListener<RefreshAllUITopicItemsEvent>(OnRefreshAllUITopicItems);
		Events.instance.RemoveListener<NoticeUITopicItemEvent>(OnNoticeUITopicItem);
			UIEventListener.Get(useButton.gameObject).onPress -= OnUseClick;
		UIEventListener.Get(upgradesButton.gameObject).onClick -= OnUpgradesClick;
		UIEventListener.Get(checkButton.gameObject).onClick -= OnCheckClick;
		UIEventListener.Get(lockButton.gameObject).onClick -= OnLockClick;
		// Ends any fill loop still running if the entry is disabled while the button is held.
		StopAllCoroutines();
	}
	
	/// <summary>
	/// Accepts a null event because check() calls it directly. The points label reads like
	/// "30/100", and the bar fill comes from currentPointsInPercent.
	/// </summary>
	void OnRefreshAllUITopicItems(RefreshAllUITopicItemsEvent e)
	{
		if(topicNode==null){
			return;
		}
		
		lbName.text=topicNode.researchTopic.topicName;
		lbTier.text=topicNode.researchTopic.tier.ToString();
		lbPoints.text=string.Format("{0}/{1}",topicNode.researchTopic.currentPoints.ToString(),topicNode.researchTopic.points.ToString());
		pointsProgresBar.fillAmount=topicNode.researchTopic.currentPointsInPercent;
		
		checkSelectionCollor();
	}
	
	void OnUseClick(GameObject go, bool state)
	{
		// A press starts a new fill coroutine; a release only clears the flag, and the running
		// loop exits at its next check.
		if(state){
			onPress=true;
			StartCoroutine(IEFillPoints());
		}else{
			onPress=false;
		}
	}
	
	/// <summary>
	/// Resets the fill steps once. Then, on each pass: with zero manager points, it raises a gold
	/// exchange for the remaining points and stops. Otherwise it raises a fill event, re-runs
	/// check() to redraw, stops once the topic is researched, and waits 0.01 s before the next
	/// step.
	/// </summary>
	IEnumerator IEFillPoints()
	{

		topicNode.researchTopic.resetFillSteps();
		while(onPress){

			if(ResearchManager.Singleton.points==0)
			{
				Events.instance.Raise(new ExchangeGoldToResearchPointsEvent(topicNode.researchTopic.remainingPoints,string.Empty,string.Empty));
				onPress=false;
				yield return null;
			}else{
				Events.instance.Raise(new FillResearchPointsEvent(topicNode));
				check(topicNode);
				if(topicNode.researchTopic.isResearched){
					onPress=false;
				}
				yield return new WaitForSeconds(0.01f);
			}

		}
	}
	
	void OnUpgradesClick(GameObject go)
	{
		// Asks the tree view to switch to this node's subtree.
		Events.instance.Raise(new SwitchTreeUIResearchTreeViewEvent(topicNode.subTree,true));
	}
	
	void OnCheckClick(GameObject go)
	{
		
	}
	
	void OnLockClick(GameObject go)
	{
		Debug.LogError("OnLockClick"+topicNode);
		// Raises the configured dialog first, then asks for the tree view focused on this node.
		Events.instance.Raise(dialog);
		Events.instance.Raise(new ShowUIResearchTreeViewEvent(topicNode));
	}
	
	void checkSelectionCollor()
	{
		if(topicNode.isSelected){
			center();
		}
	}
	

	
	void center()
	{
	}
	
	void centerWithBounds()
	{
	}
	
	/// <summary>
	/// Adds the parent to a cache that lasts until topicNode is reassigned, then walks every cached
	/// parent. A null parent counts as unlocked; otherwise the parent must be researched. If the
	/// parent's subtree holds this same topic, that copy's own unlock result decides instead.
	/// Returns on the first true; otherwise returns the last parent's result.
	/// </summary>
	bool checkIsUnlocked(ResearchTopicNode parentTopicNode)
	{
	
		//check if is already checked for REF error
		if(!parentTopicNodes.Contains(parentTopicNode)){
			parentTopicNodes.Add(parentTopicNode);
		}
		
		bool state=false;
		foreach (ResearchTopicNode topicNode in parentTopicNodes) {
			state=(topicNode==null)?true:(topicNode!=null && topicNode.researchTopic.isResearched);
			
			if(topicNode!=null && topicNode.subTree!=null){
				ResearchTopicNode theOtherTopicNode=topicNode.subTree.getResearchTopicNodeByResearchTopic(this.topicNode.researchTopic);
				if(theOtherTopicNode!=null){
					state=theOtherTopicNode.checkIsUnlocked();
				}
			}
			if(state){
				return state;
			}
		}
		return state;
	}
	
	/// <summary>
	/// The atlas is assigned before the sprite name so that the name is resolved in the atlas that
	/// contains it.
	/// </summary>
	void setIconSprite(string _spriteName,Vector3 _size)
	{
		icon_sprite.atlas=getAtlaseBySpriteName( _spriteName );
		icon_sprite.spriteName=_spriteName;
		icon_sprite.transform.localScale=_size;
	}
	
	UIAtlas getAtlaseBySpriteName(string _spriteName){
		foreach (UIAtlas atlas in iconAtlases) {
			if(atlas.GetSprite(_spriteName)!=null){
				return atlas;
			}
		}	
		return null;
	}

	/// <summary>
	/// Recurses through all descendants and records each UIWidget once in UIWidgets, along with a
	/// UIWidgetDepth wrapper in UIWidgetDepths; a repeated call adds only widgets not seen before.
	/// </summary>
	private List<Transform> GetAllChilds(Transform transformForSearch)
	{
		List<Transform> transforms = new List<Transform>(); // all the childs of "transormForSearch"
		
		foreach (Transform child in transformForSearch)
		{
			GetAllChilds(child);
			
			UIWidget widget = child.GetComponent<UIWidget>();
			
			if (widget != null && !UIWidgets.Contains(widget))
			{
				UIWidgets.Add(widget);
				UIWidgetDepths.Add(new UIWidgetDepth(widget));
			}
		}
		
		return transforms;
	}

	/// <summary>
	/// Stores the value as the base for refreshDepth, rescans the children so newly added widgets
	/// are included, then passes the value to each wrapper.
	/// </summary>
	public void setDepth(int value) 
	{
		lastDepth = value;
		
		GetAllChilds(transform);

		foreach (UIWidgetDepth widgetDepth in UIWidgetDepths) {
			widgetDepth.setDepth(value);
		}
	}

	/// <summary>
	/// Offsets from the last base: setDepth(10) followed by refreshDepth(5) applies 15 and makes 15
	/// the new base.
	/// </summary>
	public void refreshDepth(int value)
	{
		setDepth(lastDepth+value);
	}
}



/// <summary>
/// Serializable node of a ResearchTopicTree that links one ResearchTopic to its editor window, its
/// input slots, its parent node IDs and an optional subtree, and works out whether it is unlocked,
/// selected or completed.
/// </summary>
[System.Serializable]
public class ResearchTopicNode
{
	
	public int ID;
	

	public bool isEndOfTree;//can have subtree or not
	
	public Rect windowRect; 
	public bool hasInputs; //if is endpoint of tree set this to false
	
	public ResearchTopic researchTopic;
	
	public ResearchTopicTree parentTree;
	public ResearchTopicTree subTree;

	
	
	/// <summary>
	/// Parallel to inputRects by index; each entry holds a node ID, and -1 marks an empty slot.
	/// </summary>
	public List<int> inputs=new List<int>();
	public List<Rect> inputRects=new List<Rect>();
	
	public string windowTitle=string.Empty;
	
	
	public ResearchTopicNode(ResearchTopicTree _parentTree){
		parentTree = _parentTree;
		windowTitle = "Research Topic Node";
		hasInputs = true;
	}
	
	/******************/
	
	public string nodeResult="None";
	
	public string icon_name="car_icon";
	public Vector2 icon_size=new Vector2(40,40);
	
	/// <summary>
	/// Node IDs looked up in parentTree by checkIsUnlocked.
	/// </summary>
	public List<int> parents=new List<int>();

	
	/******************/
	
	public bool isSelected{
		// Selection is stored globally in ResearchManager, so only one topic ID is selected at a
		// time. Setting true also raises a refresh for all entries; setting false does nothing.
		get{ return ResearchManager.SelectedResearchTopicID==researchTopic.ID;}
		set{
			if(value){
				ResearchManager.SelectedResearchTopicID=researchTopic.ID;
				Events.instance.Raise(new RefreshAllUITopicItemsEvent());
			}
		}
	}
	
	//last upgrade of car, no next subtree
	public bool isCompleted{
		get{ return subTree==null;}
	}
	
	//fist upgrade in tree is car
	public bool isFirstInTree{
		get{ 
			// Only the node at index 0 of the parent tree's windows list counts as first.
			if(parentTree!=null && parentTree.windows.Count>0 && parentTree.windows[0]==this)
			{
				return true;
			}
			return false;}
	}
	
	
	
	/// <summary>
	/// Converts the click to window-local coordinates, then writes the clicked node's ID into every
	/// slot whose rect contains the point. inputRects must be at least as long as inputs.
	/// </summary>
	public void SetInput(ResearchTopicNode _currentTopicNode, Vector2 _clickPos)
	{
		int nodeID = _currentTopicNode.ID;

		_clickPos.x = _clickPos.x - windowRect.x;
		_clickPos.y = _clickPos.y - windowRect.y;
		for (int i = 0; i < inputs.Count; i++)
		{
			if (inputRects[i].Contains(_clickPos))
			{
				Debug.Log(nodeID);
				inputs[i] = nodeID;
			}
		}
	}
	
	
	
	/// <summary>
	/// Clears every slot that refers to the deleted node by setting it to -1.
	/// </summary>
	public void NodeDeleted(ResearchTopicNode node)
	{
		for (int i = 0; i < inputs.Count; i++)
		{
			int parentId = inputs[i];
			
			if (node.ID == parentId)
			{
				inputs[i] = -1;
			}
		}
	}
	
	/// <summary>
	/// Returns the ID held by the last slot hit, clearing each hit slot. Returns -1 when no slot is
	/// hit or the hit slot was already empty.
	/// </summary>
	public int ClickedOnInput(Vector2 pos)
	{
		int index = -1;
		
		pos.x = pos.x - windowRect.x;
		pos.y = pos.y - windowRect.y;
		
		for (int i = 0; i < inputs.Count; i++)
		{
			int nodeID = inputs[i];
			
			if (inputRects[i].Contains(pos))
			{
				index = nodeID;
				inputs[i] = -1;
			}
		}
		
		return index;
	}
	
	/// <summary>
	/// For tier 2 this gives "(2) topicName (name)". With no topic, it returns the previously built
	/// text, which starts as "None".
	/// </summary>
	public string getResult()
	{
		if(researchTopic!=null){
			nodeResult="("+researchTopic.tier+") "+researchTopic.topicName+" ("+researchTopic.name+")";
		}
		return nodeResult;
	}

	/// <summary>
	/// Same rule as the button's version, but it walks parents by ID in parentTree. A node with an
	/// empty parents list returns false.
	/// </summary>
	public bool checkIsUnlocked()
	{
		bool state=false;

		for(int i=0;i<parents.Count;i++)
		{
			int parentId=parents[i];
			ResearchTopicNode parentTopicNode=parentTree.getResearchTopicNodeByNodeID(parentId);

			state=(parentTopicNode==null)?true:(parentTopicNode!=null && parentTopicNode.researchTopic.isResearched);
			
			if(parentTopicNode!=null && parentTopicNode.subTree!=null)
			{
			ResearchTopicNode theOtherTopicNode=parentTopicNode.subTree.getResearchTopicNodeByResearchTopic(researchTopic); //Check dublicated Topic Node
				if(theOtherTopicNode!=null){
					state=theOtherTopicNode.checkIsUnlocked();
				}
			}
			
			
			if(state){
				return state;
			}
		}
		return state;
	}
	
	public bool isChildNode(int parentNodeId){
		for(int i=0;i<parents.Count;i++)
		{
			int mParentId=parents[i];
			if(mParentId==parentNodeId){
				return true;
			}
		}
		return false;
	}
	
}
