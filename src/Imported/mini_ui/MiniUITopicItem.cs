/*
 * Drives one cell of the research tree view, showing a topic node's name, tier, point progress,
 * icon and check mark. check() decides whether the node is unlocked from the parent nodes it has
 * seen, then shows exactly one of the lock, use, upgrades or check buttons, with the check button
 * added for researched car topics that are not yet completed. It then recurses into every output
 * item, passing its own node as their parent. Holding the use button runs a coroutine that
 * repeatedly raises fill events until the topic is researched, the button is released or the point
 * balance is zero. Event listeners exist only while the component is enabled.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;


public class MiniUITopicItem : MonoBehaviour
{
    /// <summary>
    /// Set from outside; the parent view itself is not read in this class.
    /// </summary>
    [HideInInspector]
    public MiniUIResearchTreeView parent;
    [HideInInspector]
    public List<MiniUITopicItem> outputs;

    public UISprite BG_Car;
    public UISprite BG_Upgrade;
    public UISprite BG_Active;

    public UISprite border;

    public UIButton lockButton;
    public UIButton useButton;
    public UIButton upgradesButton;
    public UIButton checkButton;

    public UISprite checkMarkIcon;

    public UILabel lbName;
    public UILabel lbTier;
    public UILabel lbPoints;

    public UISprite pointsProgresBar;
    public UISprite pointsProgressBarBaground;

    public UISprite icon_sprite;
    public UIAtlas[] iconAtlases;
    public Vector2 icon_size;
     

    [HideInInspector]
    public bool showArrow = true;

    public string goldenCheckMarkSpriteName = "max_tick_icon";

    public Color defaultColor = Color.white;
    public Color selectedColor = Color.cyan;
    public Color noticeColor = Color.yellow;
    public Color lockedColor = Color.red;
    public Color unlockedColor = Color.green;

    public string default_icon_name = "car_icon";

    /// <summary>
    /// Alpha given to the icon while the node is locked; unlocked states restore it to 1.
    /// </summary>
    public float icon_locked_Alpha = 0.7f;
    
    /// <summary>
    /// Every parent node ever passed to check() for the current topicNode, null included. Any one
    /// of them can unlock this item.
    /// </summary>
    private List<ResearchTopicNode> parentTopicNodes = new List<ResearchTopicNode>();

    /// <summary>
    /// Filled in step with UIWidgets by GetAllChilds, one UIWidgetDepth per distinct widget found
    /// under this item.
    /// </summary>
    private List<UIWidgetDepth> UIWidgetDepths = new List<UIWidgetDepth>();
    private List<UIWidget> UIWidgets = new List<UIWidget>();

        

    #region properties

    private ResearchTopicNode _topicNode;
    public ResearchTopicNode topicNode
    {
        get { return _topicNode; }
        set {
            // Clears the gathered parents before the node changes, so parents seen for an earlier
            // node cannot unlock the new one.
            parentTopicNodes.Clear();
            _topicNode = value;
        }
    }

    
    #endregion
    // events
    
    public void OnNoticeUITopicItem(NoticeUITopicItemEvent e)
    {
        Debug.Log(e.selectedTopicNode.ID);
        if (e.selectedTopicNode == topicNode)
        {
            // Highlight state: the active background, the glowing icon variant (icon_name plus
            // "_glow") and the border. The car and upgrade backgrounds are hidden. The next
            // check() call reverses all of this.
            BG_Active.gameObject.SetActive(true);
            icon_sprite.spriteName = topicNode.icon_name+"_glow";
            BG_Car.gameObject.SetActive(false);
            BG_Upgrade.gameObject.SetActive(false);
            
            border.gameObject.SetActive(true);
            if (transform.localPosition.x > 1300)
            {
                centerWithBounds();
            }
        }

    }

    

    /// <summary>
    /// parentTopicNode is recorded for the unlock test, and a null value counts as unlocked. The
    /// labels are refreshed first. The check mark, buttons, colours and icon then follow from the
    /// node's state, and each output is checked last.
    /// </summary>
    public void check(ResearchTopicNode parentTopicNode)
    {
        


        // The refresh handler ignores its event argument, so passing null only updates the labels
        // and progress bar.
        OnRefreshAllUITopicItems(null);

        bool isUnlocked = checkIsUnlocked(parentTopicNode);




        

        


        // An upgrade topic always gets the green tick. A car topic gets the golden tick once every
        // upgrade in its tree is researched: the whole parent tree for the first node, or its own
        // subtree otherwise.
        if (_topicNode.researchTopic.topicType == ResearchTopic.TopicType.Upgrade)
        {
            checkMarkIcon.spriteName = "tick_green_icon";
            

        }
        else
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
        

        


        // lock button
        if (!isUnlocked)
        {
            lockButton.gameObject.SetActive(true);
            useButton.gameObject.SetActive(false);
            upgradesButton.gameObject.SetActive(false);
            checkButton.gameObject.SetActive(false);

            BG_Upgrade.color = lockedColor;
            BG_Car.color = lockedColor;
            icon_sprite.alpha = icon_locked_Alpha;
        }
        // use button 
        else if (isUnlocked && !topicNode.researchTopic.isResearched)
        {
            lockButton.gameObject.SetActive(false);
            useButton.gameObject.SetActive(true);
            upgradesButton.gameObject.SetActive(false);
            checkButton.gameObject.SetActive(false);

            BG_Upgrade.color = unlockedColor;
            BG_Car.color = unlockedColor;
            icon_sprite.alpha = 1;
        }
        // upgrades button 
        else if (isUnlocked && topicNode.researchTopic.isResearched && !topicNode.isCompleted)
        {
            lockButton.gameObject.SetActive(false);
            useButton.gameObject.SetActive(false);
            upgradesButton.gameObject.SetActive(true);
            checkButton.gameObject.SetActive(false);

            

            BG_Upgrade.color = unlockedColor;
            BG_Car.color = unlockedColor;
            // A researched but incomplete car shows both the upgrades and check buttons.
            if (topicNode.researchTopic.topicType == ResearchTopic.TopicType.Car)
            {
                checkButton.gameObject.SetActive(true);
            }
            icon_sprite.alpha = 1;
        }
        // check button 
        else if (isUnlocked && topicNode.researchTopic.isResearched && topicNode.isCompleted)
        {
            lockButton.gameObject.SetActive(false);
            useButton.gameObject.SetActive(false);
            upgradesButton.gameObject.SetActive(false);
            checkButton.gameObject.SetActive(true);

            BG_Upgrade.color = unlockedColor;
            BG_Car.color = unlockedColor;
            icon_sprite.alpha = 1;
        }


        //border 
        border.gameObject.SetActive(false);
        //BG_Active 
        BG_Active.gameObject.SetActive(false);

        
        BG_Car.gameObject.SetActive(topicNode.researchTopic.topicType == ResearchTopic.TopicType.Car);
        BG_Upgrade.gameObject.SetActive(topicNode.researchTopic.topicType == ResearchTopic.TopicType.Upgrade);

        lbTier.gameObject.SetActive(topicNode.researchTopic.topicType == ResearchTopic.TopicType.Car);

        // An empty icon name falls back to default_icon_name with this item's icon_size; otherwise
        // the node's own size is used. The current z scale is kept in both cases.
        if (topicNode.icon_name == string.Empty)
        {
            setIconSprite(default_icon_name, new Vector3(icon_size.x, icon_size.y, icon_sprite.transform.localScale.z));
        }
        else
        {
            setIconSprite(topicNode.icon_name,new Vector3(topicNode.icon_size.x, topicNode.icon_size.y, icon_sprite.transform.localScale.z));
        }


        // Each output adds this node to its own parent list, so an item unlocks once any node
        // feeding into it is researched.
        foreach (MiniUITopicItem output in outputs)
        {
            if (output != null)
            {
                output.check(topicNode);
            }
        }
    }

    #region event handler


    /// <summary>
    /// The use button listens to onPress, which reports both press and release, so holding it
    /// drives IEFillPoints. The other buttons react to a single click.
    /// </summary>
    void OnEnable()
    {
        // manager events
        Events.instance.AddListener<RefreshAllUITopicItemsEvent>(OnRefreshAllUITopicItems);
        Events.instance.AddListener<NoticeUITopicItemEvent>(OnNoticeUITopicItem);

        // add event listeners
        UIEventListener.Get(useButton.gameObject).onPress += OnUseClick;
        UIEventListener.Get(upgradesButton.gameObject).onClick += OnUpgradesClick;
        UIEventListener.Get(checkButton.gameObject).onClick += OnCheckClick;
        UIEventListener.Get(lockButton.gameObject).onClick += OnLockClick;
        

        


    }
    void OnDisable()
    {
        // manager events
        Events.instance.RemoveListener<RefreshAllUITopicItemsEvent>(OnRefreshAllUITopicItems);
        Events.instance.RemoveListener<NoticeUITopicItemEvent>(OnNoticeUITopicItem);

        // remove event listeners
        UIEventListener.Get(useButton.gameObject).onPress -= OnUseClick;
        UIEventListener.Get(upgradesButton.gameObject).onClick -= OnUpgradesClick;
        UIEventListener.Get(checkButton.gameObject).onClick -= OnCheckClick;
        UIEventListener.Get(lockButton.gameObject).onClick -= OnLockClick;
        
        // Stops a running IEFillPoints, since a disabled button can no longer deliver the release
        // that clears onPress.
        StopAllCoroutines();


    }

    /// <summary>
    /// onPress keeps the fill loop running. The two balances bracket one press so the points spent
    /// can be reported; both are zeroed after each report.
    /// </summary>
    bool onPress = false;
    int initialResearchPointBalance = 0;
    int onFinishResearchPointBalance = 0;


    void OnRefreshAllUITopicItems(RefreshAllUITopicItemsEvent e)
    {
        lbName.text = topicNode.researchTopic.topicName;
        lbTier.text = topicNode.researchTopic.tier.ToString();

        lbPoints.text = string.Format("{0}/{1}", topicNode.researchTopic.currentPoints.ToString(), topicNode.researchTopic.points.ToString());
        // currentPointsInPercent is written straight into fillAmount, which UISprite treats as a 0
        // to 1 fraction.
        pointsProgresBar.fillAmount = topicNode.researchTopic.currentPointsInPercent;
        
        checkSelectionCollor();
    }

    void OnUseClick(GameObject go, bool state)
    {
        if (state)
        {
            onPress = true;
            // Balance taken at press time, later subtracted from the balance at finish.
            initialResearchPointBalance = ResearchManager.Singleton.points;
            StartCoroutine(IEFillPoints());
        }
        else
        {
            onPress = false;
        }
    }

    IEnumerator IEFillPoints()
    {
        // category and level stay empty for car topics and are filled only for upgrades, so car
        // reports carry empty strings.
        topicNode.researchTopic.resetFillSteps();

        string category = string.Empty;
        string level = string.Empty;
        if (topicNode.researchTopic.topicType == ResearchTopic.TopicType.Upgrade)
        {
            category = topicNode.researchTopic.upgradeCategory;
            level = topicNode.researchTopic.topicName;
        }

        while (onPress)
        {
            // Each step raises a fill event, and ResearchManager.OnFillResearchPoint offers the
            // whole balance to this topic. check(null) then redraws, also recording null as a
            // parent, which counts as unlocked.
            if (ResearchManager.Singleton.points != 0)
            {
                Events.instance.Raise(new FillResearchPointsEvent(topicNode));
               

                check(null);

                if (topicNode.researchTopic.isResearched)
                {

                    onPress = false;
                    onFinishResearchPointBalance = ResearchManager.Singleton.points;
                    // Spent amount is start minus finish balance, e.g. 500 at press and 320 at
                    // completion reports 180.
                    EventTrackingManager.FuseEventTracking.RegisterSpentRPOnUpgradeEvent(category, level, initialResearchPointBalance - onFinishResearchPointBalance);
                    onFinishResearchPointBalance = 0;
                    initialResearchPointBalance = 0;
                }

                yield return new WaitForSeconds(0.01f);
            }
            else
            {
                // Balance is zero: report what was spent so far, then raise an exchange event for
                // the topic's remainingPoints and end the loop.
                onFinishResearchPointBalance = ResearchManager.Singleton.points;
                EventTrackingManager.FuseEventTracking.RegisterSpentRPOnUpgradeEvent(category, level, initialResearchPointBalance - onFinishResearchPointBalance);
                onFinishResearchPointBalance = 0;
                initialResearchPointBalance = 0;

                Events.instance.Raise(new ExchangeGoldToResearchPointsEvent(topicNode.researchTopic.remainingPoints, category, level));

                onPress = false;
                
                yield return null;
            }
        }
    }

    void OnUpgradesClick(GameObject go)
    {
        // Opens this node's subtree in the tree view.
        Events.instance.Raise(new SwitchTreeUIResearchTreeViewEvent(topicNode.subTree, true));
    }

    private void OnCheckClick(GameObject go)
    {
    }

    private void OnLockClick(GameObject go)
    {
    }

    /// <summary>
    /// Only a selected node triggers center().
    /// </summary>
    private void checkSelectionCollor()
    {
        if (topicNode.isSelected)
        {
            center();
        }
    }

    void center()
    {

    }

    void centerWithBounds()
    {
        
        

    }

    #endregion



    /// <summary>
    /// Returns true as soon as one gathered parent unlocks this item. A null parent unlocks it;
    /// otherwise the parent's topic must be researched. If the parent has a subtree that holds a
    /// node for this same topic, that node's own checkIsUnlocked() result replaces the researched
    /// test.
    /// </summary>
    bool checkIsUnlocked(ResearchTopicNode parentTopicNode)
    {

        

        if (!parentTopicNodes.Contains(parentTopicNode))
        {
            parentTopicNodes.Add(parentTopicNode);
        }
        // any of parents are unlocked
        bool result = false;

       
        foreach (ResearchTopicNode p in parentTopicNodes)
        {
           
            result = p == null ? true : (p != null ? p.researchTopic.isResearched : false);

            if (p != null && p.subTree != null)
            {
                ResearchTopicNode n = p.subTree.getResearchTopicNodeByResearchTopic(_topicNode.researchTopic);
                if (n != null)
                {
                    result = n.checkIsUnlocked();
                }
            }
            if (result)
            {
                return result;
            }
        }
        


        return result;
    }

    void setIconSprite(string _spriteName, Vector3 _size)
    {
        // The atlas lookup must happen before the sprite name is set, so the name is resolved
        // against the atlas that contains it.
        icon_sprite.atlas = getAtlaseBySpriteName(_spriteName);
        icon_sprite.spriteName = _spriteName;
        icon_sprite.transform.localScale = _size;
    }

    /// <summary>
    /// Searches iconAtlases in array order and returns the first atlas that has the sprite, or null
    /// if none has it.
    /// </summary>
    UIAtlas getAtlaseBySpriteName(string _spriteName)
    {
        foreach (UIAtlas a in iconAtlases)
        {
            if (a.GetSprite(_spriteName) != null)
            {
                return a;
            }
        }
        return null;
    }


    /// <summary>
    /// Walks all descendants depth-first and adds each new UIWidget to UIWidgets and
    /// UIWidgetDepths. The returned list stays empty, so callers rely on those fields. The
    /// transform passed in is not itself inspected.
    /// </summary>
    List<Transform> GetAllChilds(Transform transformForSearch)
    {
        List<Transform> result = new List<Transform>();

        foreach (Transform item in transformForSearch)
        {
            GetAllChilds(item);
            UIWidget uiWidget = item.GetComponent<UIWidget>();
            if (uiWidget != null && !UIWidgets.Contains(uiWidget))
            {
                UIWidgets.Add(uiWidget);
                UIWidgetDepths.Add(new UIWidgetDepth(uiWidget));
            }
        }


        return result;
    }

    /// <summary>
    /// Depth last passed to setDepth, used as the base for refreshDepth.
    /// </summary>
    int lastDepth;

    public void setDepth(int value)
    {
        lastDepth = value;
        


        // Widgets already listed are skipped, so repeated calls do not duplicate entries, and
        // widgets added since the last call are picked up.
        GetAllChilds(transform);

        

        foreach (UIWidgetDepth uIWidgetDepth in UIWidgetDepths)
        {
            uIWidgetDepth.setDepth(value);
        }
    }

    /// <summary>
    /// Offsets from the last depth and stores the result, so offsets accumulate: lastDepth 10,
    /// refreshDepth(5) gives 15, and a second refreshDepth(5) gives 20.
    /// </summary>
    public void refreshDepth(int value)
    {
        setDepth(lastDepth + value);
    }

    
}
