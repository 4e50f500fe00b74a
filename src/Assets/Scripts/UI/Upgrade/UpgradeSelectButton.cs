/*
 * Drives one upgrade-category button. It counts the player's car components in its category,
 * paints the slot rows and the available or maxed look, and keeps one button active at a time. All
 * instances share a static list, so activating one calls Deactivate on the rest, and each of those
 * recounts its own slots. Car, refresh and category events all end in RefreshSlots. A completed
 * upgrade research topic is remembered so that closing the research tree dialog can reselect its
 * category.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Linq;
using System.Collections.Generic;

public class UpgradeSelectButton : MonoBehaviour
{

    public UI ui;
    public string category;
    public bool selectOnEnable = false;
    public string description;

    /// <summary>
    /// Filled in Start and never pruned, so destroyed buttons stay listed. Unity's overloaded null
    /// comparison makes them equal null, which is why each loop checks for null.
    /// </summary>
    protected static List<UpgradeSelectButton> buttons = new List<UpgradeSelectButton>();

    /// <summary>
    /// Number of upgraded, non-default components seen before the count stops.
    /// </summary>
    private int active = 0;
    /// <summary>
    /// Number of non-default components before the first locked one, upgraded or not. The category
    /// reads as maxed when this is not above active.
    /// </summary>
    private int inactive = 0;

    /// <summary>
    /// Never cleared, so every later close of the tree dialog reselects this topic's category.
    /// </summary>
    private ResearchTopic _lastResearchTopic = null;

    [Serializable]
    public class UI
    {
        public GameObject active;
        public GameObject inactive;
        public GameObject maxed;
        public GameObject Max;
        public UpgradeSlots activeSlots;
        public UpgradeSlots inactiveSlots;
        public UpgradeSlots maxedSlots;
        public UISprite availabilityActive;
        public UISprite availabilityInactive;
        public UILabel descriptionLabel;
        public UISprite notificationDot;
        public GameObject upgradeInfo;
        public MiniUIResearchTreeView miniUIResearchTreeView;
    }

    /// <summary>
    /// SendMessage reaches the private OnClick on each matching button's GameObject, so duplicate
    /// buttons for one category are all clicked.
    /// </summary>
    public static void Activate(string category)
    {
        foreach (UpgradeSelectButton button in UpgradeSelectButton.buttons)
        {
            if (button != null)
            {
                if (button.category == category)
                {
                    button.gameObject.SendMessage("OnClick");
                }
            }
        }
    }

    public static void DeactivateAll()
    {
        foreach (UpgradeSelectButton button in UpgradeSelectButton.buttons)
        {
            if (button != null)
            {
                button.Deactivate();
            }
        }
    }

    /// <summary>
    /// Example: components default, upgraded, upgraded, plain, locked give active 2 and inactive 3.
    /// The active row then shows slots 0 and 1 active and slot 2 highlighted, and the button stays
    /// available.
    /// </summary>
    public void RefreshSlots()
    {
        // The counts are zeroed before the early return, so without a player car OnClick treats
        // the button as maxed.
        this.active = 0;
        this.inactive = 0;

        if (GameManager.Player == null || GameManager.Player.car == null)
        {
            return;
        }

        Events.instance.Raise(new RefreshUpgradeSlotEvent(this.category));

        CarComponentGroup g = GameManager.Player.car.componentList.groups.First(x => x.category == this.category);

        foreach (CarComponent c in g.components)
        {
            if (c.isDefault == true)
                continue;

            // Counted before the lock check, so an upgraded locked component adds to active but
            // not to inactive. The loop then stops there, even if later components are unlocked.
            if (c.isUpgraded == true)
                this.active++;

            if (c.isLocked == true)
            {
                break;
            }
            else
            {
                this.inactive++;
            }
        }

        // Highlight index active is the slot just after the upgraded ones.
        ui.activeSlots.UpdateState(active, inactive, active);

        // A highlight of -1 matches no index. When active is not below inactive, 0 is passed so
        // every slot up to inactive shows the inactive sprite.
        if (active < inactive)
        {
            ui.inactiveSlots.UpdateState(active, inactive, -1);

        }
        else
        {
            ui.inactiveSlots.UpdateState(0, inactive, -1);
        }

        ui.maxedSlots.UpdateState(0, inactive, -1);



        if (ui.availabilityActive != null)
        {
            ui.availabilityActive.alpha = (inactive <= active || inactive <= 0) ? 0 : 1;
        }

        if (ui.availabilityInactive != null)
        {
            ui.availabilityInactive.alpha = (inactive <= active || inactive <= 0) ? 1 : 0;
        }

        if (ui.notificationDot)
            NGUITools.SetActive(ui.notificationDot.gameObject, false);

        // Maxed when every counted slot is upgraded or nothing was counted.
        if (inactive <= active || inactive <= 0)
        {
            NGUITools.SetActive(this.ui.active, false);
            NGUITools.SetActive(this.ui.inactive, false);
            NGUITools.SetActive(this.ui.maxed, true);

            if (ui.Max != null)
            {
                NGUITools.SetActive(this.ui.Max, true);

            }

            NGUITools.SetActive(this.ui.upgradeInfo, false);


            //************ we deactive the navigation of UI when upgrades are maxed out


            SelectUIByInput test = this.GetComponent<SelectUIByInput>();
            if (test != null)
            {
                test.enabled = false;
            }


        }
        else
        {
            //**** we activate navigation of UI again.
            SelectUIByInput test = this.GetComponent<SelectUIByInput>();
            if (test != null)
            {
                test.enabled = true;
            }


            NGUITools.SetActive(this.ui.maxed, false);
            NGUITools.SetActive(this.ui.inactive, true);

            if (ui.Max != null)
            {
                NGUITools.SetActive(this.ui.Max, false);
            }

            NGUITools.SetActive(this.ui.upgradeInfo, true);

            if (ui.notificationDot)
            {
                CarComponent cc = GameManager.Player.car.componentList.getCurrentCarComponentByCategory(category);
                // This isLocked means research is unlocked but not yet done. The dot shows in
                // every other case, including a null component.
                bool isLocked = (cc != null && cc.isResearchUnlocked && !cc.isResearched);

                NGUITools.SetActive(ui.notificationDot.gameObject, !isLocked);

                // A pending delay on the topic swaps in the timer sprite unless delays are
                // globally ignored.
                if (cc != null && DelayManager.Singleton != null && !DelayManager.Singleton.ignoreAllDelays && DelayManager.Singleton.checkDelay(cc.researchTopic.ID))
                {
                    ui.notificationDot.spriteName = "timer_blue_icon";
                }
                else
                    ui.notificationDot.spriteName = "exclamation_mark_white_icon";
            }
        }

        StartCoroutine(IE_ShowTree());

    }

    /// <summary>
    /// Waits two end-of-frame points, then shows the car pattern's research subtree filtered by
    /// this category.
    /// </summary>
    private IEnumerator IE_ShowTree()
    {
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();

        if (ui.miniUIResearchTreeView != null)
        {
            ResearchTopicTree tree = ResearchManager.Singleton.getSelectedResearchTopicNodeByID(GameManager.Player.car.pattern.researchTopic.ID).subTree;
            ui.miniUIResearchTreeView.show(tree, category);
        }
    }

    public void OnSelectComponentCategory(SelectComponentCategoryEvent e)
    {
        if (this.category == e.category)
        {
            OnClick();
        }
    }

    private void Start()
    {
        UpgradeSelectButton.buttons.Add(this);

        RefreshSlots();
    }

    /// <summary>
    /// RefreshSlots runs first, then this button turns active and every other live button is
    /// deactivated, recounting its own slots.
    /// </summary>
    private void Activate()
    {
        RefreshSlots();

        NGUITools.SetActive(this.ui.active, true);
        NGUITools.SetActive(this.ui.inactive, false);

        foreach (UpgradeSelectButton button in UpgradeSelectButton.buttons)
        {
            if (button != this)
            {
                if (button != null)
                {
                    button.Deactivate();
                }
            }
        }

        if (ui.descriptionLabel)
            ui.descriptionLabel.text = this.description;
    }

    private void Deactivate()
    {
        if (ui.descriptionLabel)
            ui.descriptionLabel.text = string.Empty;
        NGUITools.SetActive(this.ui.inactive, true);
        NGUITools.SetActive(this.ui.active, false);
        RefreshSlots();
    }

    /// <summary>
    /// Uses the counts from the last refresh. The selection event is raised even when maxed. After
    /// Activate, the extra RefreshSlots switches ui.inactive back on through its available branch.
    /// </summary>
    private void OnClick()
    {
        if (inactive > active && inactive > 0)
        {
            Activate();
        }

        RefreshSlots();

        Events.instance.Raise(new ComponentCategorySelectedEvent(category));
    }

    private IEnumerator IEselectOnEnable()
    {
        // wait really till all UpgradeSelectButtons have been activated
        yield return new WaitForEndOfFrame();

        if (selectOnEnable)
        {
            Events.instance.Raise(new RefreshUpgradeUIEvent());
        }
    }

    private void OnEnable()
    {
        Events.instance.AddListener<SelectComponentCategoryEvent>(OnSelectComponentCategory);
        Events.instance.AddListener<CarSelectedEvent>(OnCarSelected);
        Events.instance.AddListener<RefreshUpgradeUIEvent>(OnRefreshUpgradeUI);
        Events.instance.AddListener<UIHideDialogEvent>(OnHideDialog);
        Events.instance.AddListener<ResearchTopicCompletedEvent>(OnResearchTopicCompleted);

        StartCoroutine(IEselectOnEnable());
    }

    private void OnDisable()
    {
        Events.instance.RemoveListener<SelectComponentCategoryEvent>(OnSelectComponentCategory);
        Events.instance.RemoveListener<CarSelectedEvent>(OnCarSelected);
        Events.instance.RemoveListener<RefreshUpgradeUIEvent>(OnRefreshUpgradeUI);
        Events.instance.RemoveListener<UIHideDialogEvent>(OnHideDialog);
        Events.instance.RemoveListener<ResearchTopicCompletedEvent>(OnResearchTopicCompleted);

    }

    /// <summary>
    /// Redirects to the upgrade page, then reselects the last completed upgrade topic's category
    /// through the static Activate.
    /// </summary>
    private void OnHideDialog(UIHideDialogEvent e)
    {

        if (e.ID == "research_upgrades_tree")
        {
            Events.instance.Raise(new RedirectEvent("upgrade"));
            if (_lastResearchTopic != null)
            {
                Activate(_lastResearchTopic.upgradeCategory);

            }

        }
    }
    private void OnResearchTopicCompleted(ResearchTopicCompletedEvent e)
    {

        if (e.topic.topicType == ResearchTopic.TopicType.Upgrade)
        {
            _lastResearchTopic = e.topic;
        }

    }

    private void OnRefreshUpgradeUI(RefreshUpgradeUIEvent e)
    {
        RefreshSlots();
    }

    private void OnCarSelected(CarSelectedEvent e)
    {
        RefreshSlots();
    }
}
