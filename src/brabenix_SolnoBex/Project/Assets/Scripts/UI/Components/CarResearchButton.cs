/*
 * Drives the car research button. It reads the car research nodes from a research subtree held in
 * a static field that all instances share. It sorts those nodes into locked, researchable and
 * researched, then sets the label, icons, panel and collider to match. The subtree is fetched
 * again for the player's current car when a RefreshUpgradeSlotEvent or CarSelectedEvent arrives,
 * and on Start once the tutorial is completed or disabled; each of these calls
 * OnRefreshUpgradeSlot, which then calls Refresh. A click waits for the end of the frame, then
 * raises a notice event for the single node set by Refresh(carNode), or for every unlocked node
 * collected by the last Refresh().
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CarResearchButton : MonoBehaviour
{
    /// <summary>
    /// Static, so every instance reads the same tree. OnRefreshUpgradeSlot replaces it for all of
    /// them, and Refresh() hides the button while it is still null.
    /// </summary>
    public static ResearchTopicTree research_tree;
    public UIPanel panel;
    public UILabel lb_button;
    UIButton button;
    public GameObject unlockedIcon;
    public GameObject lockedIcon;
    public GameObject researchIcon;
    public GameObject unlockedCarIcon;
    public GameObject lockedCarIcon; 
    /// <summary>
    /// Set only by Refresh(carNode) and cleared by Refresh(). While it is null, a click notifies
    /// every node in _carNodes instead of one node.
    /// </summary>
    ResearchTopicNode _carNode = null;
    private List<ResearchTopicNode> _carNodes = new List<ResearchTopicNode>();

    // Use this for initialization
    private void Awake()
    {
        button = this.gameObject.GetComponent<UIButton>();
    }

    private void Start()
    {
        // Before the tutorial ends, Start does not fill the button; it still refreshes later on
        // the selection and slot events it listens to.
        if (GameManager.Player.CurrentTutorial == Player.Tutorials.Completed ||
            GameManager.Player.CurrentTutorial == Player.Tutorials.Disabled)
        {
            OnRefreshUpgradeSlot( null);
        }
    }

    private void OnClick()
    {
        StartCoroutine(IENotice());
    }

    public void Refresh(ResearchTopicNode carNode)
    {
        // Shows the lock state for a single node and makes clicks target only that node. The
        // label, research icon and panel keep whatever state they had.
        _carNode = carNode;
        var isUnlocked = carNode.checkIsUnlocked();
        unlockedIcon.SetActive(isUnlocked);
        unlockedCarIcon.SetActive(isUnlocked);    
        lockedIcon.SetActive(!isUnlocked);
        lockedCarIcon.SetActive(!isUnlocked);  
    }

    public void Refresh()
    {

        // Resets state so that nodes from an earlier tree do not stay in the notice list or remain
        // the single-node target.
        lockedIcon.SetActive(false);
        lockedCarIcon.SetActive(false);
        _carNodes.Clear();
        _carNode = null;
        var carNodes = new List<ResearchTopicNode>();
        if(research_tree != null)
        {
            carNodes = research_tree.getCarResearchTopicNodes();
        }
        else
        {
            // Deactivating the object also runs OnDisable, so it stops listening for refresh
            // events until something activates it again.
            this.gameObject.SetActive(false);
            Debug.LogError("Failed to get research tree for Car Research Button");
            return;
        }
        var lockedCars = new List<ResearchTopicNode>();
        var researchableCars = new List<ResearchTopicNode>();
        var researchedCars = new List<ResearchTopicNode>();
        foreach (var carNode in carNodes)
        {
            if (carNode.checkIsUnlocked()) //check if this car has been unlocked
            {
                if (carNode.researchTopic.isResearched)
                {
                    researchedCars.Add(carNode);
                }
                else
                {
                    researchableCars.Add(carNode);
                }
                // Only unlocked nodes, researched or not, are kept for the click notice.
                _carNodes.Add(carNode);
            }
            else
            {
                lockedCars.Add(carNode);
            }
        }
        var hasLockedCars = lockedCars.Count > 0;
        var hasResearchableCars = researchableCars.Count > 0;
        var hasResearchedCars = researchedCars.Count > 0;
        // True when something can be researched now or every node is already researched. For an
        // empty list, 0 == 0 also makes it true.
        var areAllCarsResearchable = hasResearchableCars || researchedCars.Count == carNodes.Count;
        unlockedCarIcon.SetActive(areAllCarsResearchable);
        lockedCarIcon.SetActive(!areAllCarsResearchable);
        var isAllResearched = !hasResearchableCars && !hasLockedCars;
        var isResearchable = hasResearchableCars;
        // Reduces to hasLockedCars && !hasResearchableCars. Example: 2 researched and 1 locked
        // gives hasResearchableCars false, areAllCarsResearchable false (2 != 3), isAllResearched
        // false and this true, so the label reads locked and the locked icons show.
        var hasLockedCarsButNoResearchable = (hasResearchableCars || hasLockedCars) && !hasResearchableCars;
        // The three cases are checked in priority order. Researchable wins even when locked or
        // researched nodes also exist.
        if(isResearchable)
        {
            lb_button.text = "Next car is researchable";
        }
        else if(isAllResearched)
        {
            lb_button.text = "Next car is researched";        
        }
        else if(hasLockedCarsButNoResearchable)
        {
            lb_button.text = "Next car is locked";          
        }
        unlockedIcon.SetActive(isAllResearched);
        researchIcon.SetActive(isResearchable);
        lockedIcon.SetActive(hasLockedCarsButNoResearchable);
        // With no nodes at all, the panel is hidden and the collider disabled, even though
        // isAllResearched is true in that case.
        panel.gameObject.SetActive(hasResearchableCars || hasResearchedCars || hasLockedCars);        
        var collider = this.gameObject.GetComponent<BoxCollider>();
        if (collider != null)
        {
            collider.enabled = hasResearchableCars || hasResearchedCars || hasLockedCars;
        }
    }

    private IEnumerator IENotice()
    {
        yield return new WaitForEndOfFrame();
        if (_carNode == null)
        {
            foreach (var carNode in _carNodes)
            {
                if (carNode.researchTopic != null)
                {
                    Events.instance.Raise(new NoticeUITopicItemEvent(carNode));
                }
            }
        }
        else
        {
            if (_carNode.researchTopic != null)
            {
                Events.instance.Raise(new NoticeUITopicItemEvent(_carNode));
            }

        }
    }
    private void OnEnable()
    {
        Events.instance.AddListener<RefreshUpgradeSlotEvent>(OnRefreshUpgradeSlot);
        Events.instance.AddListener<CarSelectedEvent>(OnCarSelected);
    }

    private void OnDisable()
    {
        Events.instance.RemoveListener<RefreshUpgradeSlotEvent>(OnRefreshUpgradeSlot);
        Events.instance.RemoveListener<CarSelectedEvent>(OnCarSelected);
    }

    private void OnCarSelected(CarSelectedEvent e)
    {
        OnRefreshUpgradeSlot( null);

    }


    void OnRefreshUpgradeSlot( RefreshUpgradeSlotEvent e)
    {
        if (GameManager.Player == null || GameManager.Player.car == null)
        {
            return;
        }
        // Looks up the node for the research topic of the player's current car pattern and takes
        // its subtree. The lookup is expected to return a node, because subTree is read from it
        // directly.
        var tree = ResearchManager.Singleton.getSelectedResearchTopicNodeByID(GameManager.Player.car.pattern.researchTopic.ID).subTree;
        if (research_tree != tree)
        {
            research_tree = tree;
        }
        Refresh();
    }
}
