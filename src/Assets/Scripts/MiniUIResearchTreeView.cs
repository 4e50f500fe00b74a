/*
 * Builds a horizontal strip of research topic items for one car component category, showing only
 * the topics that match the car's current components in that category. It keeps the spawned items
 * and arrows in pools across calls. show is the entry point and runs findOutputs, reposition
 * (which draws the arrows), check and center in that order. findOutputs must come before the
 * arrows are drawn, because it fills each item's links and grows the arrow pool to fit them.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class MiniUIResearchTreeView : MonoBehaviour
{
    public GameObject panel;
    public GameObject container;
    public ResearchTopicTree topicTree;
    public GameObject topicItemPrefab;
    public GameObject topicItemArrowPrefab;
    public float cellWidth = 200;
    public float cellHeight = 200;

    /// <summary>
    /// Item pool indexed in parallel with topicTree.windows; entries past the current window count
    /// are kept but hidden.
    /// </summary>
    List<MiniUITopicItem> items = new List<MiniUITopicItem>();
    /// <summary>
    /// Arrow pool sized by findOutputs to the total number of links, with one arrow per entry in
    /// each item's topic node inputs.
    /// </summary>
    List<UITopicItemArrow> arrows = new List<UITopicItemArrow>();



    /// <summary>
    /// Multiplies cellWidth for horizontal spacing; only x is used here.
    /// </summary>
    public Vector2 cellScale = new Vector2(1.6f, 1.4f);
    public Vector3 offset = new Vector3(-150, 0, 0);

    private ResearchTopicTree previousTopicTree;

    /// <summary>
    /// Does nothing while the view is inactive in the hierarchy, so calls made while hidden are
    /// dropped rather than queued.
    /// </summary>
    public void show(ResearchTopicTree _topicTree, string _category)
    {
        if(!gameObject.activeInHierarchy)
        {
            return;
        }
        List<CarComponent> componentUpgrades = GameManager.Player.car.componentList.getCurrentCarLasttwoComponentsByCategory(_category);

        topicTree = _topicTree;

        // The prefab is switched on only while cloning so that new items start active, then
        // switched off again at the end of show.
        topicItemPrefab.SetActive(true);
        for (int i = 0; i < topicTree.windows.Count; i++)
        {
            ResearchTopicNode node = topicTree.windows[i];
            // Only the topic with this fixed ID, during the PurchaseAndResearch tutorial, gets the
            // tutorial setup.
            bool tutorialTopic = GameManager.Player.CurrentTutorial == Player.Tutorials.PurchaseAndResearch && node.researchTopic.ID == "11692_Tier_1_Max_Speed_001";
            // a pooled item is made anew when it holds the tutorial step and should not, or should and does not
            if (i >= items.Count || (items[i].tag == "TutorialStep") != tutorialTopic)
            {
                GameObject go = GameObject.Instantiate(topicItemPrefab, panel.transform.position, Quaternion.identity) as GameObject;
                go.transform.parent = panel.transform;
                go.transform.localScale = topicItemPrefab.transform.localScale;

                //if it is tutorial add Tutorial component and change tag
                if (tutorialTopic)
                {
                    // The tutorial step is added disabled and set not to complete on click, so it
                    // stays inert until something else enables it.
                    TutorialClickButtonUiStep tut = go.AddComponent<TutorialClickButtonUiStep>();
                    tut.zOffset = -800;
                    tut.enabled = false;
                    tut.move = TutorialClickButtonUiStep.Move.Position;
                    tut.depthOffset = 3000;
                    tut.increaseDepth = true;
                    tut.dontCompleteOnClick = true;
                    var uiTopic = go.GetComponent<MiniUITopicItem>();
                    if (uiTopic)
                    {
                        var bg = new TutorialClickButtonUiStep.TargetWidget();
                        bg.widget = uiTopic.BG_Active;
                        var bg1 = new TutorialClickButtonUiStep.TargetWidget();
                        bg1.widget = uiTopic.BG_Upgrade;
                        var name = new TutorialClickButtonUiStep.TargetWidget();
                        name.widget = uiTopic.lbName;
                        var points = new TutorialClickButtonUiStep.TargetWidget();
                        points.widget = uiTopic.lbPoints;
                        var pointsProgresBar = new TutorialClickButtonUiStep.TargetWidget();
                        pointsProgresBar.widget = uiTopic.pointsProgresBar;
                        var icon_sprite = new TutorialClickButtonUiStep.TargetWidget();
                        icon_sprite.widget = uiTopic.icon_sprite;
                        var pointsProgressBarBaground = new TutorialClickButtonUiStep.TargetWidget();
                        pointsProgressBarBaground.widget = uiTopic.pointsProgressBarBaground;
                        var bord = new TutorialClickButtonUiStep.TargetWidget();
                        bord.widget = uiTopic.border;

                        tut.uiWidgets.Add(bg);
                        tut.uiWidgets.Add(bg1);
                        tut.uiWidgets.Add(name);
                        tut.uiWidgets.Add(points);
                        tut.uiWidgets.Add(pointsProgresBar);
                        tut.uiWidgets.Add(icon_sprite);
                        tut.uiWidgets.Add(pointsProgressBarBaground);
                        tut.uiWidgets.Add(bord);
                    }

                    // tut.gameObject is the new clone, so this removes the clone's own
                    // BoxCollider.
                    GameObject.Destroy(tut.gameObject.GetComponent<BoxCollider>());
                    go.tag = "TutorialStep";
                }
                // A replaced entry's old GameObject is destroyed so the pool keeps one object per
                // index.
                if (i < items.Count)
                {
                    GameObject.Destroy(items[i].gameObject);
                    items[i] = go.GetComponent<MiniUITopicItem>();
                }
                else
                {
                    items.Add(go.GetComponent<MiniUITopicItem>());
                }
            }         

            items[i].parent = this;
            items[i].topicNode = node;

            bool isActive = false;

            // An item is shown only if its topic equals the research topic of one of the component
            // upgrades. Matching the last entry in that list also hides the item's arrow.
            foreach (var comp in componentUpgrades)
            {
                if(comp.researchTopic != null && node.researchTopic == comp.researchTopic)
                {
                    isActive = true;
                    if (componentUpgrades.IndexOf(comp) == (componentUpgrades.Count - 1)) items[i].showArrow = false;
                }
            }

            items[i].gameObject.SetActive(isActive);

        }

        // Leftover pooled items from a larger earlier tree are hidden rather than destroyed.
        if (topicTree.windows.Count < items.Count)
        {
            for(int i = topicTree.windows.Count; i < items.Count; i++)
            {
                items[i].gameObject.SetActive(false);
            }
        }

        topicItemPrefab.SetActive(false);
        findOutputs();
        reposition();
        check();
        center();
        
    }

    /// <summary>
    /// Applies the spring-panel step of every UIResolutionController on the container to re-centre
    /// the strip after layout.
    /// </summary>
    void center()
    {
        UIResolutionController[] controls = container.GetComponents<UIResolutionController>();

        foreach(var c in controls)
        {
            c.ApplaySpringPanelOnly();
        }

    }


    /// <summary>
    /// Starts the check chain from the first item with a null argument, so items must hold at least
    /// one entry.
    /// </summary>
    public void check()
    {
        items[0].check(null);
    }

    /// <summary>
    /// Each item's outputs are rebuilt from its topic node's inputs. Arrows are only created here
    /// and all left inactive; drawArrows decides which ones to show.
    /// </summary>
    public void findOutputs()
    {
        topicItemArrowPrefab.SetActive(true);
        int linkIndex = 0;

        for (int i = 0; i < items.Count; i++)
        {
            MiniUITopicItem item = items[i];
            item.outputs.Clear();
            foreach (var id in item.topicNode.inputs)
            {
                // Stores null when no item carries that node ID; drawArrows logs and skips such
                // links.
                item.outputs.Add(getUITopicItemByTopicNodeID(id));
                if (linkIndex >= arrows.Count)
                {
                    GameObject go = GameObject.Instantiate(topicItemArrowPrefab, panel.transform.position, Quaternion.identity) as GameObject;
                    go.transform.parent = panel.transform;
                    go.transform.localScale = topicItemArrowPrefab.transform.localScale;
                    arrows.Add(go.GetComponent<UITopicItemArrow>());
                    go.SetActive(false);
                }
                linkIndex++;
            }
        }
        for (int j = 0; j < arrows.Count; j++)
        {
            arrows[j].gameObject.SetActive(false);
        }
        topicItemArrowPrefab.SetActive(false);
    }

    private MiniUITopicItem getUITopicItemByTopicNodeID(int ID)
    {
        // Returns the first item whose node matches, or null if none does.
        return items.FirstOrDefault(n => n.topicNode.ID == ID);
    }

    public void reposition()
    {
        // xIndex advances only past active items, so a hidden item sits at the same slot as the
        // next visible one. With cellWidth 200 and cellScale.x 1.6, an active, hidden, active
        // sequence gets x = 0, 320, 320, before both offsets are added.
        int xIndex = 0;
        for (int i = 0; i < items.Count; i++)
        {
            MiniUITopicItem item = items[i];
            Vector3 pos = new Vector3(xIndex * cellWidth * cellScale.x, 0, 0) + topicTree.offset + this.offset;
            item.transform.localPosition = pos;
            if (item.gameObject.activeSelf)
            {
                xIndex++;
            }
        }
        // Arrows are drawn after positioning because they read the items' new local positions.
        drawArrows();
        //wait two frames, force widget to be redrawed twice and refresh depth
        StartCoroutine(ie_refreshDepth());
    }

    /// <summary>
    /// Across two end-of-frame waits, shifts every item's depth by +1 and then by -1, returning it
    /// to its starting value.
    /// </summary>
    IEnumerator ie_refreshDepth()
    {
        yield return new WaitForEndOfFrame();
        for (int i = 0; i < items.Count; i++)
        {
            items[i].refreshDepth(1);

        }
        yield return new WaitForEndOfFrame();
        for (int i = 0; i < items.Count; i++)
        {
            items[i].refreshDepth(-1);
        }
    }

    public void drawArrows()
    {

        // linkIndex counts only the links actually drawn, so arrows are filled from the front of
        // the pool. findOutputs made at least as many arrows as there are links.
        int linkIndex = 0;
        for (int i = 0; i < items.Count; i++)
        {
            MiniUITopicItem item = items[i];
            // Hidden items draw no arrows, but an active item may still point at a hidden one.
            if (!item.gameObject.activeSelf) continue;
            for (int o = 0; o < item.outputs.Count; o++)
            {
                if (item.outputs[o] == null)
                {
                    Debug.LogError(item.topicNode.getResult() + " output is not linked!!");
                    continue;
                }
                Vector3 start = item.transform.localPosition;
                Vector3 end = item.outputs[o].transform.localPosition;
                arrows[linkIndex].setState(item.topicNode, item.outputs[o].topicNode);
                arrows[linkIndex].setPosition(start, end, cellWidth, cellHeight);
                // Arrow visibility follows the source item's showArrow flag, not the target's.
                arrows[linkIndex].gameObject.SetActive(item.showArrow);
                linkIndex++;
            }
        }
    }
    /// <summary>
    /// Reads and sets the active state of this view's own GameObject.
    /// </summary>
    public bool isActive { get { return this.gameObject.activeSelf; } set { this.gameObject.SetActive(value); } }
}
