/*
 * Keeps the list of research trees and the player's research point balance, which lives in
 * PlayerLocalData. Lookups scan the trees in list order. Through the global event hub it handles
 * adding points, filling a topic, resetting the balance and reporting completion with a dialog.
 * Dialog requests with the research IDs open the tree view on the player's car tree or its
 * upgrades subtree. Other components reach it through the Singleton set in Awake.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using CodeStage.AntiCheat.ObscuredTypes;

public class ResearchManager : MonoBehaviour
{
    #region singleton
    public static ResearchManager Singleton { get; private set; }
    #endregion

    public GameObject UIResearchTreeViewPrefab;
    public List<ResearchTopicTree> trees;

    #region properties

    /// <summary>
    /// "-1" stands for no selected topic. It is reset whenever the view is shown and when the
    /// selected topic becomes researched.
    /// </summary>
    static string _selectedResearchTopicID = "-1";
    public static string SelectedResearchTopicID
    {
        get { return _selectedResearchTopicID; }

        set
        {
            _selectedResearchTopicID = value;
        }
    }

    /// <summary>
    /// Reads and writes PlayerLocalData.ResearchPoints directly; no copy is kept here.
    /// </summary>
    public int points
    {
        get { return PlayerLocalData.ResearchPoints; }
        set { PlayerLocalData.ResearchPoints = value; }
    }

    UIResearchTreeView _treeView;
    #endregion
    /// <summary>
    /// Returns the first matching node, or null. It also sets that node's parentTree to the tree it
    /// was found in, which OnUIShowDialog relies on.
    /// </summary>
    public ResearchTopicNode getSelectedResearchTopicNodeByID(string ID)
    {
        ResearchTopicNode researchTopicNode = null;

        for (int i = 0; i < trees.Count; i++)
        {
            researchTopicNode = trees[i].getResearchTopicNodeByID(ID);

            if (researchTopicNode != null)
            {
                researchTopicNode.parentTree = trees[i];
                return researchTopicNode;
            }
        }
        return researchTopicNode;
    }

    /// <summary>
    /// Same search as above, but it returns the containing tree and leaves the node unchanged.
    /// </summary>
    public ResearchTopicTree getSelectedResearchTopicTreeByID(string ID)
    {
        ResearchTopicNode researchTopicNode = null;

        for (int i = 0; i < trees.Count; i++)
        {
            researchTopicNode = trees[i].getResearchTopicNodeByID(ID);

            if (researchTopicNode != null)
            {

                return trees[i];
            }
        }
        return null;
    }



    #region Events handler
    public void OnShowUIResearchTreeView(ShowUIResearchTreeViewEvent e)
    {
        SelectedResearchTopicID = "-1";
    }

    public void OnHideUIResearchTreeView(HideUIResearchTreeViewEvent e)
    {
    }

    /// <summary>
    /// Takes a comma-separated path: the first name is found globally, each later one as a child of
    /// the previous match. For example, "UI Root (2D),Camera" finds the Camera child of the UI Root
    /// (2D) object. Once a step misses, the result stays null.
    /// </summary>
    public Transform getParent(string transformName)
    {
        string[] _names = transformName.Split(',');
        Transform result = null;
        for (int i = 0; i < _names.Length; i++)
        {
            if (i == 0)
            {
                GameObject _go = GameObject.Find(_names[i]);
                result = _go == null ? null : _go.transform;

            }
            else if (result != null)
            {
                result = result.FindChild(_names[i]);
            }
        }


        return result;
    }

    #endregion
    #region Unity Evenets

    public string parentTransformName = "UI Root (2D),Camera";

    void Awake()
    {
        // A later instance's Awake replaces the reference.
        Singleton = this;
    }

    void Start()
    {
        
    }

    #endregion
    #region event listeners
    public UIShowDialogEvent carResearchCompletedDialog;
    public UIShowDialogEvent carUpgradeResearchCompletedDialog;
    public UIShowDialogEvent loseResearchPointsWarningDialog;
    public UIShowDialogEvent chooseANewTopicDialog;





    void OnEnable()
    {
        Events.instance.AddListener<AddResearchPointsEvent>(OnAddResearchPoint);
        Events.instance.AddListener<ResearchTopicCompletedEvent>(OnResearchTopicCompleted);
        Events.instance.AddListener<FillResearchPointsEvent>(OnFillResearchPoint);
        Events.instance.AddListener<ShowUIResearchTreeViewEvent>(OnShowUIResearchTreeView);
        Events.instance.AddListener<HideUIResearchTreeViewEvent>(OnHideUIResearchTreeView);
        Events.instance.AddListener<ResetResearchPointsEvent>(OnResetResearchPoints);
        Events.instance.AddListener<UIDialogActionEvent>(OnUIDialogAction);
        Events.instance.AddListener<AfterRedirectEvent>(OnAfterRedirect);
        
        Events.instance.AddListener<ComponentCategorySelectedEvent>(OnComponentCategorySelected);
        Events.instance.AddListener<UIShowDialogEvent>(OnUIShowDialog);



        



    }
    void OnDisable()
    {
        Events.instance.RemoveListener<AddResearchPointsEvent>(OnAddResearchPoint);
        Events.instance.RemoveListener<ResearchTopicCompletedEvent>(OnResearchTopicCompleted);
        Events.instance.RemoveListener<FillResearchPointsEvent>(OnFillResearchPoint);
        Events.instance.RemoveListener<ShowUIResearchTreeViewEvent>(OnShowUIResearchTreeView);
        Events.instance.RemoveListener<HideUIResearchTreeViewEvent>(OnHideUIResearchTreeView);
        Events.instance.RemoveListener<ResetResearchPointsEvent>(OnResetResearchPoints);
        Events.instance.RemoveListener<UIDialogActionEvent>(OnUIDialogAction);
        Events.instance.RemoveListener<AfterRedirectEvent>(OnAfterRedirect);
        Events.instance.RemoveListener<ComponentCategorySelectedEvent>(OnComponentCategorySelected);
        Events.instance.RemoveListener<UIShowDialogEvent>(OnUIShowDialog);
    }



    void OnComponentCategorySelected(ComponentCategorySelectedEvent e)
    {
    }

    void OnAfterRedirect(AfterRedirectEvent e)
    {

    }

    /// <summary>
    /// The tree dialog looks up the player's car topic, shows its parent tree, then highlights it
    /// after the end of the frame through IENoticeUITopicItem. The upgrades dialog shows the
    /// subtree with no highlight. Both assume the lookup succeeds.
    /// </summary>
    void OnUIShowDialog(UIShowDialogEvent e)
    {
        if (e.ID == "research_tree")
        {

            Events.instance.Raise(new ShowUIResearchTreeViewEvent(null));


            ResearchTopicNode topicNode = ResearchManager.Singleton.getSelectedResearchTopicNodeByID(GameManager.Player.car.pattern.researchTopic.ID);
            Events.instance.Raise(new SwitchTreeUIResearchTreeViewEvent(topicNode.parentTree, true));
            DialogManager.Singleton.updateDialogDepth();
            StartCoroutine(IENoticeUITopicItem(topicNode));
        }
        else if (e.ID == "research_upgrades_tree")
        {
            Events.instance.Raise(new ShowUIResearchTreeViewEvent(null));


            ResearchTopicNode topicNode = ResearchManager.Singleton.getSelectedResearchTopicNodeByID(GameManager.Player.car.pattern.researchTopic.ID);
            Events.instance.Raise(new SwitchTreeUIResearchTreeViewEvent(topicNode.subTree, true));
            DialogManager.Singleton.updateDialogDepth();
        }
    }

    /// <summary>
    /// Acts only on dialogs from sender "research_completed". Confirm chains to the choose-topic
    /// dialog, and either action then hides the sender.
    /// </summary>
    void OnUIDialogAction(UIDialogActionEvent e)
    {

        // make new selection 
        if (e.sender.senderID == "research_completed")
        {


            switch (e.action)
            {
                case UIDialogActionEvent.Action.Confirm:
                    Events.instance.Raise(chooseANewTopicDialog);
                    break;
                case UIDialogActionEvent.Action.Cancel:

                    break;
            }
            e.sender.hide();
        }
        
    }

    void OnResearchTopicCompleted(ResearchTopicCompletedEvent e)
    {

        switch (e.topic.topicType)
        {
            case ResearchTopic.TopicType.Car:
                carResearchCompletedDialog.text = e.topic.description;
                Events.instance.Raise(carResearchCompletedDialog);
                break;
            case ResearchTopic.TopicType.Upgrade:
                // When a DelayManager exists and delays are not ignored, "INSTALLED" in the
                // description becomes "ORDERED".
                carUpgradeResearchCompletedDialog.text = DelayManager.Singleton != null && !DelayManager.Singleton.ignoreAllDelays ? e.topic.description.Replace("INSTALLED","ORDERED") : e.topic.description;
                Events.instance.Raise(carUpgradeResearchCompletedDialog);
                break;
        }
        
        
    }



    /// <summary>
    /// With a selected topic, zero in the event means offer the whole balance. Whatever fillPoints
    /// returns becomes the new balance, and a finished topic clears the selection. Without a
    /// selection, the amount is simply added to the balance.
    /// </summary>
    void OnAddResearchPoint(AddResearchPointsEvent e)
    {
        ResearchTopicNode topicNode = getSelectedResearchTopicNodeByID(SelectedResearchTopicID);
        if (topicNode != null)
        {
            int _amountRP = e.points == 0 ? points : e.points;
            points = topicNode.researchTopic.fillPoints(_amountRP);
            Debug.Log(points);
            if (topicNode.researchTopic.isResearched)
            {
                SelectedResearchTopicID = "-1";
            }
        }
        else
        {
            points += e.points;
        }

    }

    void OnFillResearchPoint(FillResearchPointsEvent e)
    {
        if (e.sender != null)
        {
            // The full balance goes to the sender's topic, and fillPoints' return value becomes
            // the balance.
            points = e.sender.researchTopic.fillPoints(points);
        }
    }



    void OnResetResearchPoints(ResetResearchPointsEvent e)
    {
        points = 0;
    }
    #endregion

    #region coroutines


    IEnumerator IEUpdateUIResearchTreeView(ResearchTopicNode selectedTopicNode)
    {
        // Waits until the end of the current frame before raising the update event.
        yield return new WaitForEndOfFrame();
        Events.instance.Raise(new UpdateUIResearchTreeViewEvent(selectedTopicNode));
    }

    IEnumerator IENoticeUITopicItem(ResearchTopicNode selectedTopicNode)
    {
        yield return new WaitForEndOfFrame();
        Events.instance.Raise(new NoticeUITopicItemEvent(selectedTopicNode));
    }

    #endregion
}
