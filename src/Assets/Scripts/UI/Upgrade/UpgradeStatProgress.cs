/*
 * Draws one car stat as an upgrade progress bar that shows the current value, a highlighted delta
 * up to the next upgrade's value, and a marker for the car's best reachable value. Upgrade and
 * selection events, and enabling the object, all rebuild the bar through updateState. updateState
 * picks the next upgradable component in the group for this category and passes the stat values to
 * UpdateStatProgress. UpdateStatProgress sets the range, then the current value, then the preview,
 * then the limit marker. The preview and the limit marker both read the fill amounts set just
 * before them, so this order matters.
 */
using System;
using UnityEngine;
using System.Linq;

public class UpgradeStatProgress : MonoBehaviour
{

    /// <summary>
    /// Group name that is matched against the car's component groups and against event categories
    /// and page names; variable is checked only for "Impact", to choose armor or max damage.
    /// </summary>
    public string category;
    public string variable;
    public UI ui;
    public float minValue = 0.0f;
    public float maxValue;
    public float currentValue = 0.0f;

    private float previewValue = 0.0f;
    private bool isSelected = false;
    private bool hasUpgrade = false;
    /// <summary>
    /// Padding in local units: the delta sprite is widened by twice this value and moved left by
    /// it, so it overlaps the end of the active fill.
    /// </summary>
    private float deltaOffset = 5.0f;


    [Serializable]
    public class UI
    {
        public GameObject active;
        public GameObject inactive;
        public UISprite progressActive;
        public UISprite progressInactive;
        public UISprite progressDelta;
        public UISprite progressMaxView;
        public UISprite stripeMaxView;
    }

    public float CurrentValue
    {
        get
        {
            return currentValue;
        }

        set
        {
            currentValue = value;
            // The fill is a 0..1 ratio within the range from setMinMax, so setMinMax must run
            // first; both sprites get the same fill so the bar matches in either state.
            ui.progressActive.fillAmount = (value - minValue) / (maxValue - minValue);
            ui.progressInactive.fillAmount = (value - minValue) / (maxValue - minValue);
        }
    }

    public float PreviewValue
    {
        get
        {
            return previewValue;
        }

        set
        {
            // The delta sprite's width and position follow the active sprite's x scale, so they
            // stay in the same units as the fill.
            Transform aTrans = ui.progressActive.transform;
            previewValue = value;

            Vector3 pos = ui.progressDelta.transform.localScale;
            // Width is the preview gain as a share of the range, times the bar width, plus
            // padding; e.g. bar scale 200, range 100, gain 10 gives 200*10/100+10 = 30.
            pos.x = aTrans.localScale.x * (value - currentValue) / (maxValue - minValue) + deltaOffset * 2;
            ui.progressDelta.transform.localScale = pos;

            pos = ui.progressDelta.transform.localPosition;
            // The delta starts where the active fill ends, so CurrentValue must be set before
            // this.
            pos.x = aTrans.localPosition.x + (aTrans.localScale.x * ui.progressActive.fillAmount) - deltaOffset;
            ui.progressDelta.transform.localPosition = pos;
        }
    }

    public void setMinMax(float _minValue, float _maxValue)
    {
        // Lowers the minimum by 1% of the span so a stat at the global minimum still shows a
        // sliver; e.g. 10..110 becomes 9..110, and a value of 10 fills 1/101.
        float deltaValue = (_maxValue - _minValue) * 0.01f;
        minValue = _minValue - deltaValue;
        maxValue = _maxValue;
    }

    public void setProgressLimitView(float value)
    {
        if (ui.progressMaxView)
        {
            // Marks how far this car could go in this stat, on the same scale as the current fill.
            ui.progressMaxView.fillAmount = (value - minValue) / (maxValue - minValue);
        }

        if (ui.stripeMaxView)
        {
            Transform aTrans = ui.progressActive.transform;
            Vector3 pos = ui.stripeMaxView.transform.localPosition;
            // Places the stripe at the end of the max-view fill, which is set just above. It is
            // moved right by its own x scale and left by the padding.
            pos.x = aTrans.localPosition.x + (aTrans.localScale.x * ui.progressMaxView.fillAmount) - deltaOffset + ui.stripeMaxView.transform.localScale.x;
            ui.stripeMaxView.transform.localPosition = pos;
        }
    }

    public void Activate()
    {
        // Each bar receives category events, so every bar switches to its active look when any
        // category is picked.
        NGUITools.SetActive(this.ui.active, true);
        NGUITools.SetActive(this.ui.inactive, false);
    }

    public void Deactivate()
    {
        NGUITools.SetActive(this.ui.inactive, true);
        NGUITools.SetActive(this.ui.active, false);
    }

    void OnEnable()
    {
        Events.instance.AddListener<ComponentCategorySelectedEvent>(OnComponentCategorySelected);
        Events.instance.AddListener<CarSelectedEvent>(OnCarSelected);
        Events.instance.AddListener<RefreshUpgradeUIEvent>(OnRefreshUpgradeUI);
        Events.instance.AddListener<AfterRedirectEvent>(OnAfterRedirect);
        Events.instance.AddListener<ComponentUpgradeEvent>(OnComponentUpgrade);
        // Refreshes right away from the player's car, because events sent while the object was
        // disabled were not received.
        updateState(GameManager.Player.car);
    }

    void OnDisable()
    {
        // Removes exactly the five handlers added in OnEnable, so a disabled bar does not react to
        // events.
        Events.instance.RemoveListener<ComponentCategorySelectedEvent>(OnComponentCategorySelected);
        Events.instance.RemoveListener<CarSelectedEvent>(OnCarSelected);
        Events.instance.RemoveListener<RefreshUpgradeUIEvent>(OnRefreshUpgradeUI);
        Events.instance.RemoveListener<AfterRedirectEvent>(OnAfterRedirect);
        Events.instance.RemoveListener<ComponentUpgradeEvent>(OnComponentUpgrade);
    }

    private void OnRefreshUpgradeUI(RefreshUpgradeUIEvent e)
    {
        updateState(GameManager.Player.car);
    }

    private void OnComponentUpgrade(ComponentUpgradeEvent e)
    {
        updateState(GameManager.Player.car);
    }

    private void OnCarSelected(CarSelectedEvent e)
    {
        updateState(e.car);
    }

    private void OnComponentCategorySelected(ComponentCategorySelectedEvent e)
    {
        // An empty category is ignored and leaves the look and selection unchanged.
        if (e.category == string.Empty) { return; }
        Activate();
        // Only the bar whose category matches is selected, and only a selected bar shows its delta
        // sprite.
        isSelected = (e.category == this.category);
        updateState(e.car, e.showMaxValues);
    }

    private void OnAfterRedirect(AfterRedirectEvent e)
    {
        // Only changes the flag. The delta sprite's visibility is updated at the next updateState.
        if (e.page == "upgrade")
        {
            isSelected = false;
        }
        if (e.page == category)
        {
            isSelected = true;
        }
    }

    private void updateState(Car car, bool showMaxValues = false)
    {
        Car c = car;
        // First throws InvalidOperationException if the car has no group for this category.
        CarComponentGroup g = c.componentList.groups.First(x => x.category == category);

        bool haveComponentUpgrades = false;

        foreach (CarComponent cc in g.components)
        {


            // Components are walked in list order. Upgraded ones are skipped, and a locked one
            // ends the search. The first component that is neither becomes the next upgrade to
            // preview.
            if (cc.isUpgraded == true) { continue; }
            if (cc.isLocked == true)
            {
                break;
            }


            if (category == "Impact" && variable == "Armor")
            {
                float mValue = cc.armor;

                // With showMaxValues, the preview shows the car's best component for the category
                // rather than the next one.
                if (showMaxValues)
                {
                    CarComponent maxValue = c.getImpactMaxComponent();
                    mValue = maxValue.armor;
                }

                // The range comes from the global min and max components. The limit marker comes
                // from this car's max component.
                UpdateStatProgress(c.getArmor(), mValue, c.getGlobalImpactMinComponent().armor, c.getGlobalImpactMaxComponent().armor, c.getImpactMaxComponent().armor);
            }
            else if (category == "Impact" && variable == "MaxDamage")
            {
                float mValue = cc.maxDamage;

                if (showMaxValues)
                {
                    CarComponent maxValue = c.getImpactMaxComponent();
                    mValue = maxValue.maxDamage;
                }

                UpdateStatProgress(c.getMaxDamage(), mValue, c.getGlobalImpactMinComponent().maxDamage, c.getGlobalImpactMaxComponent().maxDamage, c.getImpactMaxComponent().maxDamage);
            }
            else if (category == "Grip")
            {
                float mValue = cc.grip;
                if (showMaxValues)
                {
                    CarComponent maxValue = c.getGripMaxComponent();
                    mValue = maxValue.grip;
                }

                UpdateStatProgress(c.getGrip(), mValue, c.getGlobalGripMinComponent().grip, c.getGlobalGripMaxComponent().grip, c.getGripMaxComponent().grip);
            }
            else if (category == "Engine")
            {
                float mValue = cc.maxSpeed;
                if (showMaxValues)
                {
                    CarComponent maxValue = c.getEngineMaxComponent();
                    mValue = maxValue.maxSpeed;
                }


                UpdateStatProgress(c.getEngineMaxSpeed(), mValue, c.getGlobalEngineMinComponent().maxSpeed, c.getGlobalEngineMaxComponent().maxSpeed, c.getEngineMaxComponent().maxSpeed);
            }
            else if (category == "Nitro")
            {
                float mValue = cc.nitroProperties.duration;

                if (showMaxValues)
                {
                    CarComponent maxValue = c.getNitroMaxComponent();
                    mValue = maxValue.nitroProperties.duration;
                }

                UpdateStatProgress(c.getNitroProperties().duration, mValue, c.getGlobalNitroMinComponent().nitroProperties.duration, c.getGlobalNitroMaxComponent().nitroProperties.duration, c.getNitroMaxComponent().nitroProperties.duration);
            }
            else if (category == "Acceleration")
            {
                float mValue = cc.motorMax;

                if (showMaxValues)
                {
                    CarComponent maxValue = c.getAccelerationMaxComponent();
                    mValue = maxValue.motorMax;
                }

                UpdateStatProgress(c.getEngineMotorMax(), mValue, c.getGlobalAccelerationMinComponent().motorMax, c.getGlobalAccelarationMaxComponent().motorMax, c.getAccelerationMaxComponent().motorMax);
            }

            // Set for any unlocked, not-yet-upgraded component, even if no branch above matched
            // this category and variable.
            haveComponentUpgrades = true;
            break;
        }

        // If nothing is left to upgrade, the preview equals the current value, so the delta
        // shrinks to just its padding.
        if (!haveComponentUpgrades)
        {
            if (category == "Impact" && variable == "Armor")
            {
                UpdateStatProgress(c.getArmor(), c.getArmor(), c.getGlobalImpactMinComponent().armor, c.getGlobalImpactMaxComponent().armor, c.getImpactMaxComponent().armor);
            }
            else if (category == "Impact" && variable == "MaxDamage")
            {
                UpdateStatProgress(c.getMaxDamage(), c.getMaxDamage(), c.getGlobalImpactMinComponent().maxDamage, c.getGlobalImpactMaxComponent().maxDamage, c.getImpactMaxComponent().maxDamage);
            }
            else if (category == "Grip")
            {
                UpdateStatProgress(c.getGrip(), c.getGrip(), c.getGlobalGripMinComponent().grip, c.getGlobalGripMaxComponent().grip, c.getGripMaxComponent().grip);
            }
            else if (category == "Engine")
            {
                UpdateStatProgress(c.getEngineMaxSpeed(), c.getEngineMaxSpeed(), c.getGlobalEngineMinComponent().maxSpeed, c.getGlobalEngineMaxComponent().maxSpeed, c.getEngineMaxComponent().maxSpeed);
            }
            else if (category == "Nitro")
            {
                UpdateStatProgress(c.getNitroProperties().duration, c.getNitroProperties().duration, c.getGlobalNitroMinComponent().nitroProperties.duration, c.getGlobalNitroMaxComponent().nitroProperties.duration, c.getNitroMaxComponent().nitroProperties.duration);
            }
            else if (category == "Acceleration")
            {
                UpdateStatProgress(c.getEngineMotorMax(), c.getEngineMotorMax(), c.getGlobalAccelerationMinComponent().motorMax, c.getGlobalAccelarationMaxComponent().motorMax, c.getAccelerationMaxComponent().motorMax);
            }
        }
    }

    private void UpdateStatProgress(float value, float preview, float min, float max, float limit = 0.0f)
    {

        this.setMinMax(min, max);

        // A preview that is not above the value is replaced by the value, so the delta width never
        // goes below the padding.
        if (preview > value)
        {
            this.CurrentValue = value;
            this.PreviewValue = preview;

            this.setProgressLimitView(limit);
        }
        else
        {
            this.CurrentValue = value;
            this.PreviewValue = value;

            this.setProgressLimitView(limit);
        }

        // The delta is shown only on the selected bar, whatever its width.
        NGUITools.SetActive(this.ui.progressDelta.gameObject, isSelected);
    }
}
