/*
 * Upgrade panel for the player's car. Each frame while active, it follows the menu wheel's current
 * button; a different UpgradeCategoryUI there becomes the selected category, resets the stage to 0
 * and redraws. refreshUI shows the chosen stage's description and the category's fitted stage. It
 * also shows a price or an UPGRADED or LOCKED state, with the button enabled or greyed, plus
 * power, weight and grip bars. Upgrade goes through the category, which advances the car's saved
 * upgrade index and redraws, and then deducts the price.
 */
using UnityEngine;

public class UpgradeUI : MonoBehaviour
{
    [System.Serializable]
    public class UI
    {
        public MenuWheel menuWheel;

        public UILabel powerLabel;
        public UILabel weightLabel;
        public UILabel gripLabel;
        public UILabel gearboxLabel;
        public UILabel stageLabel;
        public UILabel priceLabel;
        public UILabel descriptionLabel;
        public UILabel topMessageLabel;

        public UISprite upgradeSprite;

        public ProgressBar powerProgressBar;
        public ProgressBar weightProgressBar;
        public ProgressBar gripProgressBar;

        public UIButton upgradeButton;

    }

    public int selectedStage = 0;
    public UpgradeCategoryUI selectedUpgradeCategory;
    public UI ui = new UI();
    public TopPanel topPanel;

    public CarData carData = new CarData();

    public string cashFormat = "${0:n0}";
    public string topMessageFormat = "{0} - STAGE {1} FITTED";

    private float currentPower;
    private float currentWeight;
    private float currentGrip;
    private float price;
    private string description;

    private CarComponent currentComponent;

    public void refreshUI()
    {
        Car _car = GameManager.Player.car;

        // The base figures shown on every refresh are these fixed values, whatever car or stage is
        // selected.
        currentPower = 225f;
        currentWeight = 1300f;
        currentGrip = 2500f;

        currentComponent = selectedUpgradeCategory.GetCarComponent(selectedStage);

        ui.descriptionLabel.text = currentComponent.description;
        CarComponentGroup compG = _car.componentList.groups[selectedUpgradeCategory.index];

        string typeTop = compG.category;
        int current = -1;

        // Picks the last fitted stage whose next stage is not fitted, or the final stage if it is
        // fitted, and stays -1 when no stage is fitted. Example: fitted flags true, true, false
        // give 1.
        for (int i = 0; i < compG.components.Length; i++) {
            if (compG.components.Length == 1 || i == compG.components.Length - 1) {
                if (compG.components[i].isUpgraded)
                    current = i;
            } else if (compG.components[i].isUpgraded && !compG.components[i + 1].isUpgraded) {
                current = i;
            }
        }

        // With no stage fitted, the stage number in this message is -1.
        ui.topMessageLabel.text = string.Format (topMessageFormat, typeTop, current );

        ui.stageLabel.text = "STAGE " + selectedStage;
        // A fitted stage shows UPGRADED. Stage 0, or a stage whose previous stage is fitted, can
        // be bought when cash strictly exceeds its price. Otherwise the price is shown greyed, or
        // LOCKED if the previous stage is not fitted.
        if (currentComponent.isUpgraded)
        {

            ui.upgradeButton.GetComponent<Collider>().enabled = false;
            ui.upgradeButton.enabled = false;
            ui.priceLabel.text = "UPGRADED";
            ui.upgradeButton.tweenTarget.GetComponent<UISprite> ().color = Color.grey;
        }
        else
        {
            if (selectedStage == 0)
            {
                // The comparison is strict: with cash 500 and price 500, the button stays
                // disabled.
                if (GameManager.Player.cash > currentComponent.cash)
                {
                    ui.upgradeButton.GetComponent<Collider>().enabled = true;
                    ui.upgradeButton.enabled = true;
                    ui.priceLabel.text = string.Format (cashFormat, currentComponent.cash);
                    ui.upgradeButton.tweenTarget.GetComponent<UISprite> ().color = Color.white;
                }
                else
                {
                    ui.upgradeButton.GetComponent<Collider>().enabled = false;
                    ui.upgradeButton.enabled = false;
                    ui.priceLabel.text = string.Format (cashFormat, currentComponent.cash);
                    ui.upgradeButton.tweenTarget.GetComponent<UISprite> ().color = Color.grey;
                }

            }
            else
            {

                if (selectedUpgradeCategory.GetCarComponent(selectedStage - 1).isUpgraded)
                {
                    if (GameManager.Player.cash > currentComponent.cash)
                    {
                        ui.upgradeButton.GetComponent<Collider>().enabled = true;
                        ui.upgradeButton.enabled = true;
                        ui.priceLabel.text = string.Format (cashFormat, currentComponent.cash);
                        ui.upgradeButton.tweenTarget.GetComponent<UISprite> ().color = Color.white;
                    }
                    else
                    {
                        ui.upgradeButton.GetComponent<Collider>().enabled = false;
                        ui.upgradeButton.enabled = false;
                        ui.priceLabel.text = string.Format (cashFormat, currentComponent.cash);
                        ui.upgradeButton.tweenTarget.GetComponent<UISprite> ().color = Color.grey;
                    }
                }
                else
                {
                    ui.upgradeButton.GetComponent<Collider>().enabled = false;
                    ui.upgradeButton.enabled = false;
                    ui.priceLabel.text = "LOCKED";
                    ui.upgradeButton.tweenTarget.GetComponent<UISprite> ().color = Color.grey;
                }
            }
        }

    
        // The UPGRADED label text doubles as the branch flag, so changing that string changes
        // which stat view is drawn.
        if(ui.priceLabel.text != "UPGRADED")
        {
            bool plus = true;

            // plus sets each bar's direction: power counts as a gain unless negative, weight only
            // when zero or negative, and grip only when positive.
            if (currentComponent.power < 0)
                plus = false;

            ui.powerLabel.text = currentPower + " +" + currentComponent.power;
            // Bars are scaled to fixed maxima of 2000, 5000 and 15000, so base power 225 fills
            // about 0.11 of the power bar.
            ui.powerProgressBar.setValue (currentPower / 2000, currentComponent.power / 2000, plus);

            if (currentComponent.weight > 0)
                plus = false;
            else
                plus = true;

            ui.weightLabel.text = currentWeight + " +" + currentComponent.weight;
            ui.weightProgressBar.setValue (currentWeight / 5000, currentComponent.weight / 5000, plus);

            if (currentComponent.grip > 0)
                plus = true;
            else
                plus = false;

            ui.gripLabel.text = currentGrip + " +" + currentComponent.grip;
            ui.gripProgressBar.setValue (currentGrip / 15000, currentComponent.grip / 15000, plus);
        }
        else
        {
            ui.powerLabel.text = currentPower + "";
            ui.powerProgressBar.setValue (currentPower / 2000);

            ui.weightLabel.text = currentWeight + "";
            ui.weightProgressBar.setValue (currentWeight / 5000);

            ui.gripLabel.text = currentGrip + "";
            ui.gripProgressBar.setValue (currentGrip / 15000);
        }



    }

    /// <summary>
    /// Indices outside 0 to stageCount-1 are ignored; stageCount is set in the category's Start.
    /// </summary>
    public void SelectStage(int index)
    {
        if (index < 0 || index >= selectedUpgradeCategory.stageCount)
        {
            return;
        }
        selectedStage = index;

        refreshUI();
    }

    public void Upgrade()
    {
        // This uses currentComponent from the last refresh, with the same strict cash rule as the
        // button. The category's Upgrade redraws the panel before the price is deducted below, so
        // that redraw still sees the old cash.
        if (GameManager.Player.cash > currentComponent.cash)
        {
            selectedUpgradeCategory.Upgrade(selectedStage);
            GameManager.Player.cash -= currentComponent.cash;
        }
    }

    private void Update()
    {
        //outside play mode, don't do this
        if (!Application.isPlaying) return;

        //automatically find out which SelectedUpgrade should be selected based on the currently selected ingame
        if (gameObject.activeInHierarchy)
        {
            // Compares the category component by reference, so only a change of category resets
            // the stage to 0 and redraws.
            if (ui.menuWheel.currentButton.GetComponent<UpgradeCategoryUI>() != selectedUpgradeCategory)
            {
                selectedUpgradeCategory = ui.menuWheel.currentButton.GetComponent<UpgradeCategoryUI>();
                selectedStage = 0;
                refreshUI();
            }
        }
    }

    private void Start()
    {
    }
}
