using System.Linq;
using System.Threading;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The upgrade screen over the garage: the player's car with a research tree, the upgrade button and its driver.</summary>
    public abstract class UpgradeTest : GarageTest
    {
        protected ResearchTopic carTopic, engineTopic;
        protected ResearchTopicTree carTree, upgradeTree;
        protected CarUpgradeButton upgradeButton;
        protected UIComponentUpgradeButtonController upgradeButtons;

        /// <summary>A car whose Engine has a stock part, a next part (1000 cash, topic "engine_2" of the given points) and a locked one.</summary>
        protected PlayerCarPattern UpgradableCar(int researchPoints = 0)
        {
            carTopic = Topic("car_bmw", 0, ResearchTopic.TopicType.Car);
            engineTopic = Topic("engine_2", researchPoints, category: "Engine");
            carTree = ScriptableObject.CreateInstance<ResearchTopicTree>();
            upgradeTree = ScriptableObject.CreateInstance<ResearchTopicTree>();
            carTree.windows.Add(new ResearchTopicNode(carTree) { ID = 1, researchTopic = carTopic, icon_name = "bmw_icon", subTree = upgradeTree, parents = { -1 } });
            upgradeTree.windows.Add(new ResearchTopicNode(upgradeTree) { ID = 1, researchTopic = engineTopic, icon_name = "engine_icon", parents = { -1 } });
            carTopic.parentTree = carTree; carTopic.parentResearchTopicNodeID = 1;
            engineTopic.parentTree = upgradeTree; engineTopic.parentResearchTopicNodeID = 0;

            var locked = Part(2000, 40f, Topic("engine_3", 100, category: "Engine"));
            locked.isLocked = true;
            locked.researchTopic.parentTree = upgradeTree;
            return Pattern("BMW", "M3", Car.Tier.T1, topic: carTopic, engine: new[] { Stock(), Part(1000, 30f, engineTopic), locked });
        }

        static CarComponent Stock()
        {
            var stock = Part(0, 20f, upgraded: true);
            stock.isDefault = true;
            return stock;
        }

        protected void BuildUpgradeScreen(int researchPoints = 0)
        {
            BuildGarage(CarDealerManager.Show.MyCars, UpgradableCar(researchPoints));
            Make<LevelManager>("LevelManager", l => l.levels.Add(new LevelData { toScene = "City", sceneOption = "default", name = "City" }));
            LevelManager.LastCompletedLevelID = "City_default";
            Make<UpgradeCarDelayCompletionDialog>("UpgradeCarDelayCompletionDialog", d => d.dialog = new UIShowDialogEvent { ID = "upgrade_delivery_complete" });
            upgradeButton = Make<CarUpgradeButton>("UpgradeButton", b =>
            {
                b.lb_price = Label("Price"); b.skipDelayPrice = Label("SkipPrice"); b.timeLabel = Label("Time"); b.buttonText = Label("ButtonText");
            });
            upgradeButtons = Make<UIComponentUpgradeButtonController>("UpgradeButtons", c =>
            {
                c.category = "Engine";
                c.upgradeButton = upgradeButton;
                c.researchButton = new GameObject("ResearchButton");
                c.researchProgressBar = Make<CarUpgradeResearchProgressBar>("ResearchProgress", p =>
                    p.ui = new CarUpgradeResearchProgressBar.UI { lbValue = Label("Points"), progressBar = new GameObject("Bar").AddComponent<UISprite>() });
            });
            EngineDriver.Frame();
            Events.instance.Raise(new RefreshUpgradeUIEvent());
        }

        protected string SavedCarData()
        {
            var row = MGData.db.getTable("player_car").getRow(new MGCell("player_car_player_id", PlayerLocalData.ID), new MGCell("player_car_car_name", "BMW_M3"));
            return row.getCell("player_car_car_data").value;
        }
    }

    public class UpgradeTests : UpgradeTest
    {
        // UPGRADE-2, UPGRADE-3: the upgrade is paid at once, ordered with a delivery time, and installed when the delivery ends.
        [Fact]
        public void AnUpgradeBoughtWithCashIsInstalledWhenItsDeliveryEnds()
        {
            BuildUpgradeScreen();
            player.cash = 1500;
            Record<ComponentUpgradeEvent>();
            Record<UIShowDialogEvent>();
            Record<RedirectEvent>();
            Assert.Equal("[$] 1,000", upgradeButton.lb_price.text);
            Assert.True(upgradeButton.isActive);

            UICamera.Click(upgradeButton.gameObject);
            Assert.Equal(500, PlayerLocalData.Cash);
            var ordered = Assert.Single(raised.OfType<ComponentUpgradeEvent>());
            Assert.Equal(("BMW_M3", "Engine", 0), (ordered.carName, ordered.componentCategory, ordered.componentIndex));
            Assert.Contains("engine_2", ObscuredPrefs.GetString("RealTime_Delay_Manager_Delays", ""));
            Assert.Equal("SKIP DELIVERY COST", upgradeButton.buttonText.text);
            Assert.False(player.car.componentList.groups[0].components[1].isUpgraded);

            Thread.Sleep(1100);
            EngineDriver.Frame();
            EngineDriver.Frame();
            Assert.True(player.car.componentList.groups[0].components[1].isUpgraded);
            Assert.Contains("\"upgradedIndex\":1", SavedCarData());
            Assert.DoesNotContain("engine_2", ObscuredPrefs.GetString("RealTime_Delay_Manager_Delays", ""));
            var delivered = raised.OfType<UIShowDialogEvent>().Single(e => e.ID == "upgrade_delivery_complete");
            Assert.Equal("Engine", delivered.data["componentCategory"]);

            // Its Go button opens the page of the upgraded stat.
            Answer(delivered, UIDialogActionEvent.Action.Confirm);
            EngineDriver.Frame();
            EngineDriver.Frame();
            Assert.Equal("top_speed", Assert.Single(raised.OfType<RedirectEvent>()).page);
        }

        // UPGRADE-3: the in-game toast names the car and the upgraded category when the delivery ends.
        [Fact]
        public void TheToastShowsTheUpgradedCarWhenItsDeliveryEnds()
        {
            BuildUpgradeScreen();
            player.cash = 1500;
            var toast = Make<UIInGameUpgradeNotification>("UpgradeNotification", n =>
            {
                n.panel = Child<UIPanel>(n, "Panel"); n.title = Label("ToastTitle"); n.text = Label("ToastText");
                n.alphaCurve = AnimationCurve.Linear(0, 0, 1, 1);
            });
            EngineDriver.Frame();
            Assert.False(toast.panel.gameObject.activeSelf);

            UICamera.Click(upgradeButton.gameObject);
            Thread.Sleep(1100);
            EngineDriver.Frame();
            EngineDriver.Frame();
            Assert.True(toast.panel.gameObject.activeSelf);
            Assert.Equal("BMW M3", toast.title.text);
            Assert.Equal("Engine is upgraded!", toast.text.text);
        }

        // UPGRADE-2: short of cash the shop is offered; during a delivery the button skips it for gold, or offers gold when short.
        [Theory]
        [InlineData(999, 0, false, Currency.Cash, 999, 0)]
        [InlineData(1000, 5, true, null, 0, 4)]
        [InlineData(1000, 0, true, Currency.Gold, 0, 0)]
        [InlineData(1000, 0, false, null, 0, 0, true)]
        public void TheUpgradeButtonTakesCashThenGoldToSkipTheDelivery(int cash, int gold, bool clickAgain, Currency? outOf, int cashAfter, int goldAfter, bool delaysOff = false)
        {
            BuildUpgradeScreen();
            player.cash = cash;
            player.gold = gold;
            delays.ignoreAllDelays = delaysOff;
            Record<OutOfResourceEvent>();
            var thrown = new System.Collections.Generic.List<string>();
            Application.LogCallback onThrow = (message, stack, type) => { if (type == LogType.Exception) thrown.Add(message); };
            Application.logMessageReceived += onThrow;

            UICamera.Click(upgradeButton.gameObject);
            if (clickAgain)
                UICamera.Click(upgradeButton.gameObject);
            Application.logMessageReceived -= onThrow;

            Assert.Equal(outOf, raised.OfType<OutOfResourceEvent>().Select(e => (Currency?)e.currency).SingleOrDefault());
            Assert.Equal(cashAfter, PlayerLocalData.Cash);
            Assert.Equal(goldAfter, PlayerLocalData.Gold);
            // Installed at once only when the delivery was skipped, or with delays off (the tutorial's first garage visit).
            Assert.Equal(goldAfter < gold || delaysOff, player.car.componentList.groups[0].components[1].isUpgraded);
            // The clicks throw nothing.
            Assert.Empty(thrown);
        }

        // UPGRADE-2: the older upgrade screen leaves the player's cash as it was when it starts, and takes the next part's price.
        [Fact]
        public void TheOlderUpgradeScreenTakesThePriceOfTheNextPart()
        {
            BuildGarage(CarDealerManager.Show.MyCars, UpgradableCar());
            player.cash = 1500;
            ProgressBar Bar(string n) { return Make<ProgressBar>(n, p => { p.background = new GameObject(n + "Back").transform; p.foreground = new GameObject(n + "Front").transform; }); }
            var engine = Make<UpgradeCategoryUI>("Engine", c => c.index = 0);
            var button = Make<UpgradeButton>("UpgradeButton", b =>
            {
                b.gameObject.AddComponent<BoxCollider>();
                b.gameObject.AddComponent<UIButton>().tweenTarget = new GameObject("ButtonSprite").AddComponent<UISprite>().gameObject;
            });
            var screen = Make<UpgradeUI>("UpgradeUI", u => u.ui = new UpgradeUI.UI
            {
                menuWheel = Make<MenuWheel>("MenuWheel", w => { w.gameObject.AddComponent<UIRoot>(); w.moveSelectionSprite = true; w.currentButton = engine.gameObject; }),
                powerLabel = Label("Power"), weightLabel = Label("Weight"), gripLabel = Label("Grip"), gearboxLabel = Label("Gearbox"), stageLabel = Label("Stage"),
                priceLabel = Label("Price"), descriptionLabel = Label("Description"), topMessageLabel = Label("TopMessage"),
                powerProgressBar = Bar("PowerBar"), weightProgressBar = Bar("WeightBar"), gripProgressBar = Bar("GripBar"),
                upgradeButton = button.GetComponent<UIButton>(),
            });
            engine.upgradeUI = button.upgradeUI = screen;
            EngineDriver.Frame();
            Assert.Equal(1500, PlayerLocalData.Cash);

            screen.SelectStage(1);
            Assert.Equal("$1,000", screen.ui.priceLabel.text);
            UICamera.Click(button.gameObject);
            Assert.Equal(500, PlayerLocalData.Cash);
            Assert.True(player.car.componentList.groups[0].components[1].isUpgraded);
            Assert.Equal("UPGRADED", screen.ui.priceLabel.text);
        }

        static UpgradeSlots Slots(string name)
        {
            return Make<UpgradeSlots>(name, u =>
            {
                u.sprites = Enumerable.Range(0, 2).Select(i => new GameObject(name + i).AddComponent<UISprite>()).ToList();
                u.activeSprite = "on"; u.inactiveSprite = "off"; u.emptySprite = ""; u.highlightSprite = "next";
            });
        }

        // UPGRADE-1: choosing the Engine category lights its slots and shows the top speed now and after the next part.
        [Fact]
        public void ChoosingACategoryShowsItsSlotsAndTheStatBeforeAndAfter()
        {
            BuildGarage(CarDealerManager.Show.MyCars, UpgradableCar());
            Record<ComponentCategorySelectedEvent>();
            var engine = Make<UpgradeSelectButton>("Engine", b =>
            {
                b.category = "Engine";
                b.description = "TOP SPEED";
                b.ui = new UpgradeSelectButton.UI
                {
                    active = new GameObject("Active"), inactive = new GameObject("Inactive"), maxed = new GameObject("Maxed"), upgradeInfo = new GameObject("Info"),
                    activeSlots = Slots("ActiveSlots"), inactiveSlots = Slots("InactiveSlots"), maxedSlots = Slots("MaxedSlots"), descriptionLabel = Label("Description"),
                };
            });
            var speed = Make<UpgradeStatInfo>("Speed", i =>
            {
                i.category = "Engine";
                i.ui = new UpgradeStatInfo.UI { lb_from = Label("From"), lb_to = Label("To"), from_format = "{0:0} MPH", to_format = "{0:0} MPH" };
            });
            UISprite Bar(string n) { return new GameObject(n).AddComponent<UISprite>(); }
            var speedBar = Make<UpgradeStatProgress>("SpeedBar", p =>
            {
                p.category = "Engine";
                p.ui = new UpgradeStatProgress.UI { active = new GameObject("BarOn"), inactive = new GameObject("BarOff"), progressActive = Bar("Now"), progressInactive = Bar("NowOff"), progressDelta = Bar("Gain") };
            });
            EngineDriver.Frame();

            UICamera.Click(engine.gameObject);

            Assert.Equal("Engine", Assert.Single(raised.OfType<ComponentCategorySelectedEvent>()).category);
            Assert.True(engine.ui.active.activeSelf);
            Assert.False(engine.ui.maxed.activeSelf);
            Assert.Equal("TOP SPEED", engine.ui.descriptionLabel.text);
            Assert.Equal(new[] { "next", "" }, engine.ui.activeSlots.sprites.Select(x => x.spriteName));
            Assert.Equal(new[] { "off", "" }, engine.ui.inactiveSlots.sprites.Select(x => x.spriteName));
            Assert.Equal(("45 MPH", "67 MPH"), (speed.ui.lb_from.text, speed.ui.lb_to.text));
            Assert.True(speedBar.ui.progressDelta.gameObject.activeSelf); // the chosen category's bar shows the gain
        }

        // UPGRADE-1: the preview offers the next part for cash once researched, and its research while not.
        [Theory]
        [InlineData(0, true, false, "[$] 1,000")]
        [InlineData(50, false, true, "0/50")]
        public void PreviewOffersTheNextPartOrItsResearch(int researchPoints, bool upgradeShown, bool researchShown, string label)
        {
            BuildGarage(CarDealerManager.Show.MyCars, UpgradableCar(researchPoints));
            var upgrade = Make<CarUpgradeButton>("UpgradeButton", b =>
            {
                b.lb_price = Label("Price"); b.skipDelayPrice = Label("SkipPrice"); b.timeLabel = Label("Time"); b.buttonText = Label("ButtonText");
            });
            var research = Make<CarUpgradeResearchButton>("ResearchButton", b => b.ui = new CarUpgradeResearchButton.UI
            {
                lbValue = Label("Points"), progressBar = new GameObject("Bar").AddComponent<UISprite>(),
                researchIcon = new GameObject("Research").AddComponent<UISprite>(), lockIcon = new GameObject("Lock").AddComponent<UISprite>(),
            });
            var screen = Make<CarUpgradeUI>("CarUpgradeUI", u => u.ui = new CarUpgradeUI.UI { upgradeButton = upgrade, researchButton = research });
            EngineDriver.Frame();

            screen.PreviewUpgrade("Engine");

            Assert.Equal(upgradeShown, upgrade.isActive);
            Assert.Equal(researchShown, research.isActive);
            if (upgradeShown) Assert.Equal(label, upgrade.lb_price.text);
            if (researchShown) Assert.Equal(label, research.ui.lbValue.text);
            Assert.Equal("Engine", screen.CurrentCategory);
        }
    }

    public class ResearchTests : UpgradeTest
    {
        ResearchManager research;
        ResourceManager resources;

        void BuildResearch(int researchPoints, int topicPoints)
        {
            BuildGarage(CarDealerManager.Show.MyCars, UpgradableCar(topicPoints));
            PlayerLocalData.ResearchPoints = researchPoints;
            Make<LevelManager>("LevelManager", l => { });
            research = Make<ResearchManager>("ResearchManager", r =>
            {
                r.trees = new System.Collections.Generic.List<ResearchTopicTree> { carTree };
                r.carResearchCompletedDialog = new UIShowDialogEvent { ID = "car_research_complete" };
                r.carUpgradeResearchCompletedDialog = new UIShowDialogEvent { ID = "upgrade_research_complete" };
            });
            resources = Make<ResourceManager>("ResourceManager", r =>
            {
                r.exchangeRate = new ExchangeRate();
                r.OutOfResourceGoldDialog = new UIShowDialogEvent { ID = "out_of_resource" };
                r.OutOfResourceCashDialog = new UIShowDialogEvent { ID = "out_of_resource" };
                r.ExchangeGoldToResearchPointsDialog = new UIShowDialogEvent { ID = "exchange_gold_to_researchpoints" };
            });
            Record<UIShowDialogEvent>();
            Record<OutOfResourceEvent>();
        }

        /// <summary>The topic's tile in the upgrade screen's mini research tree, as MiniUIResearchTreeView lays it out.</summary>
        MiniUITopicItem TopicTile(ResearchTopicNode node)
        {
            UISprite Sprite(string n) { return new GameObject(n).AddComponent<UISprite>(); }
            UIButton Button(string n) { return new GameObject(n).AddComponent<UIButton>(); }
            var tile = Make<MiniUITopicItem>("Topic " + node.researchTopic.ID, t =>
            {
                t.BG_Car = Sprite("BG_Car"); t.BG_Upgrade = Sprite("BG_Upgrade"); t.BG_Active = Sprite("BG_Active"); t.border = Sprite("Border");
                t.lockButton = Button("Lock"); t.useButton = Button("Use"); t.upgradesButton = Button("Upgrades"); t.checkButton = Button("Check");
                t.checkMarkIcon = Sprite("Check"); t.icon_sprite = Sprite("Icon"); t.pointsProgresBar = Sprite("Progress");
                t.lbName = Label("Name"); t.lbTier = Label("Tier"); t.lbPoints = Label("Points");
                t.iconAtlases = new UIAtlas[0];
                t.outputs = new System.Collections.Generic.List<MiniUITopicItem>();
            });
            tile.topicNode = node;
            tile.check(null);
            return tile;
        }

        // RESEARCH-1: holding "use" pours the player's research points into the topic until it is researched, taking
        // no more than it needs.
        [Fact]
        public void HoldingUseFillsTheTopicWithResearchPointsUntilItIsResearched()
        {
            BuildResearch(120, 50);
            var tile = TopicTile(upgradeTree.windows[0]);
            Assert.True(tile.useButton.gameObject.activeSelf);
            Assert.Equal("0/50", tile.lbPoints.text);

            UICamera.Press(tile.useButton.gameObject, true);
            Assert.True(EngineDriver.RunUntil(() => engineTopic.isResearched, 200));
            UICamera.Press(tile.useButton.gameObject, false);

            Assert.Equal(50, ObscuredPrefs.GetInt("ResearchTopic_engine_2", 0));
            Assert.Equal(70, PlayerLocalData.ResearchPoints);
            Assert.Equal("50/50", tile.lbPoints.text);
            Assert.False(tile.useButton.gameObject.activeSelf);
            var done = raised.OfType<UIShowDialogEvent>().Single(e => e.ID == "upgrade_research_complete");
            Assert.Equal("engine_2 ORDERED", done.text);
        }

        // RESEARCH-1: with no research points, the missing points are offered for gold (15 points a gold, rounded up).
        [Theory]
        [InlineData(5, 1, 60, false)]
        [InlineData(3, 3, 0, true)]
        public void WithoutResearchPointsTheMissingOnesAreBoughtWithGold(int gold, int goldAfter, int pointsAfter, bool outOfGold)
        {
            BuildResearch(0, 46);
            player.gold = gold;
            var tile = TopicTile(upgradeTree.windows[0]);

            UICamera.Press(tile.useButton.gameObject, true);
            EngineDriver.Frame();
            var offer = raised.OfType<UIShowDialogEvent>().Single(e => e.ID == "exchange_gold_to_researchpoints");
            Assert.Equal("[G] 4", offer.buttonGoText);

            Answer(offer, UIDialogActionEvent.Action.Confirm);
            Assert.Equal(goldAfter, PlayerLocalData.Gold);
            Assert.Equal(pointsAfter, PlayerLocalData.ResearchPoints);
            Assert.Equal(outOfGold, raised.OfType<OutOfResourceEvent>().Any(e => e.currency == Currency.Gold));
            Assert.Equal(0, engineTopic.currentPoints);
        }

        // RESEARCH-2: the research tree opens at the car tree with the current car's topic pointed out, or at that car's upgrades.
        [Theory]
        [InlineData("research_tree", false, true)]
        [InlineData("research_upgrades_tree", true, false)]
        public void TheResearchTreeOpensAtTheCurrentCar(string dialog, bool upgrades, bool carNoticed)
        {
            BuildResearch(0, 45);
            ResearchManager.SelectedResearchTopicID = "engine_2";
            Record<ShowUIResearchTreeViewEvent>();
            Record<SwitchTreeUIResearchTreeViewEvent>();
            Record<NoticeUITopicItemEvent>();

            Events.instance.Raise(new UIShowDialogEvent { ID = dialog });
            EngineDriver.Frame();

            Assert.Single(raised.OfType<ShowUIResearchTreeViewEvent>());
            Assert.Equal("-1", ResearchManager.SelectedResearchTopicID);
            Assert.Same(upgrades ? upgradeTree : carTree, Assert.Single(raised.OfType<SwitchTreeUIResearchTreeViewEvent>()).topicTree);
            Assert.Equal(carNoticed, raised.OfType<NoticeUITopicItemEvent>().Any(e => e.selectedTopicNode.researchTopic == carTopic));
        }
    }
}
