using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class SkipDeliveryTests : UpgradeTest
    {
        // DELAY-2: an ordered part announces its delivery; while it runs the upgrade button offers to skip it for gold
        // (120 s a gold, at least 1): the gold is taken, the delivery completes and the part is installed at once.
        [Theory]
        [InlineData(660, "[G] 5", 7, 2)]
        [InlineData(100, "[G] 1", 7, 6)]
        public void ARunningDeliveryIsSkippedForGoldByTheTimeLeft(int deliverySeconds, string skipLabel, int gold, int goldAfter)
        {
            BuildUpgradeScreen();
            var skipDialog = Make<ShowSkipUpgradeDelayDialog>("ShowSkipUpgradeDelayDialog", d => d.dialog = new UIShowDialogEvent { ID = "skip_upgrade_delay" });
            delays.componentUpgradeDelays = Enumerable.Repeat((ObscuredInt)deliverySeconds, 4).ToList();
            player.cash = 1000;
            player.gold = gold;
            Record<UIShowDialogEvent>();
            Record<RealTimeDelayComplitedEvent>();
            Record<RefreshUpgradeUIEvent>();

            UICamera.Click(upgradeButton.gameObject);
            EngineDriver.Frame();
            var announced = raised.OfType<UIShowDialogEvent>().Single(e => e.ID == "skip_upgrade_delay");
            Assert.Equal("ENGINE engine_2 PARTS DELIVERY IN PROGRESS", announced.text);
            Assert.Equal(skipLabel, upgradeButton.skipDelayPrice.text);
            Assert.Equal("SKIP DELIVERY COST", upgradeButton.buttonText.text);
            Assert.Empty(raised.OfType<RealTimeDelayComplitedEvent>());

            raised.Clear();
            UICamera.Click(upgradeButton.gameObject);

            Assert.Equal(goldAfter, PlayerLocalData.Gold);
            Assert.Equal("engine_2", Assert.Single(raised.OfType<RealTimeDelayComplitedEvent>()).sender.ID);
            Assert.NotEmpty(raised.OfType<RefreshUpgradeUIEvent>());
            Assert.True(player.car.componentList.groups[0].components[1].isUpgraded);
            Assert.DoesNotContain("engine_2", ObscuredPrefs.GetString("RealTime_Delay_Manager_Delays", ""));
            Assert.False(upgradeButton.deliveryInProgress);
        }
    }

    public class FirstCarTutorialTests : GarageTest
    {
        const string TopSpeed = "11692_Tier_1_Max_Speed_001";
        ResearchTopicTree carTree, upgradeTree;

        static string Bubble { get { return TutorialDialogV2.Singleton.label.text; } }

        /// <summary>Frames until the tutorial shows its next bubble.</summary>
        static void NextBubble() { Assert.True(EngineDriver.RunUntil(() => TutorialDialogV2.Singleton.enabled, 10)); }

        ResearchTopic TopSpeedTopic { get { return upgradeTree.windows[0].researchTopic; } }

        /// <summary>The tutorial's first car to buy: its top-speed part waits on the tutorial's research topic.</summary>
        PlayerCarPattern Cruiser()
        {
            var carTopic = Topic("car_cruiser", 0, ResearchTopic.TopicType.Car);
            var speedTopic = Topic(TopSpeed, 30, category: "Engine");
            carTree = ScriptableObject.CreateInstance<ResearchTopicTree>();
            upgradeTree = ScriptableObject.CreateInstance<ResearchTopicTree>();
            carTree.windows.Add(new ResearchTopicNode(carTree) { ID = 1, researchTopic = carTopic, subTree = upgradeTree, parents = { -1 } });
            upgradeTree.windows.Add(new ResearchTopicNode(upgradeTree) { ID = 1, researchTopic = speedTopic, parents = { -1 } });
            carTopic.parentTree = carTree; carTopic.parentResearchTopicNodeID = 1;
            speedTopic.parentTree = upgradeTree; speedTopic.parentResearchTopicNodeID = 0;
            var stock = Part(0, 20f, upgraded: true);
            stock.isDefault = true;
            return Pattern("", "Cruiser", Car.Tier.T1, cash: 4500, topic: carTopic, engine: new[] { stock, Part(1000, 30f, speedTopic) });
        }

        /// <summary>The dialogs the scene keeps (made before the garage loads, kept across scenes): the upgrade-research
        /// result, whose Go button ("button_go") is a tutorial step.</summary>
        static void DialogTemplates()
        {
            var prefabs = new GameObject("Prefabs");
            prefabs.SetActive(false);
            var prefab = new GameObject("Anchor_Dialog_Upgrade_Research_Complete");
            prefab.transform.SetParent(prefabs.transform, false);
            var d = prefab.AddComponent<Dialog>();
            d.panel = prefab.AddComponent<UIPanel>();
            d.bg = new GameObject("Bg").AddComponent<UISprite>();
            d.bg.transform.SetParent(prefab.transform, false);
            d.bg.gameObject.AddComponent<BoxCollider>();
            d.text = new GameObject("Text").AddComponent<UILabel>();
            d.text.transform.SetParent(prefab.transform, false);
            d.buttonGo = new GameObject("button_go") { tag = "TutorialStep" };
            d.buttonGo.transform.SetParent(prefab.transform, false);
            d.buttonGo.AddComponent<TutorialClickButtonUiStep>().enabled = false;
            d.content = new DialogContentController { contents = new DialogContent[0] };
            d.morePanels = new UIPanel[0];
            d.moreButtons = new DialogButton[0];
            d.colliders = new BoxCollider[0];
            d.fadeInCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
            d.fadeOutCurve = AnimationCurve.Linear(0f, 1f, 1f, 0f);
            Make<DialogManager>("DialogManager", m =>
            {
                m.parent = m.transform;
                m.templates.Add(new DialogTemplateHolder { dialogID = "upgrade_research_complete", dialogPrefab = prefab });
            });
        }

        /// <summary>The upgrade screen's mini research tree, made from its "Tree_Item" prefab.</summary>
        static MiniUIResearchTreeView MiniTree()
        {
            var prefabs = new GameObject("TreePrefabs");
            prefabs.SetActive(false);
            var item = new GameObject("Tree_Item");
            item.transform.SetParent(prefabs.transform, false);
            var t = item.AddComponent<MiniUITopicItem>();
            UISprite Sprite(string n) { var s = new GameObject(n).AddComponent<UISprite>(); s.transform.SetParent(item.transform, false); return s; }
            UIButton Button(string n) { var b = new GameObject(n).AddComponent<UIButton>(); b.transform.SetParent(item.transform, false); return b; }
            UILabel Text(string n) { var l = new GameObject(n).AddComponent<UILabel>(); l.transform.SetParent(item.transform, false); return l; }
            t.BG_Car = Sprite("BG_Car"); t.BG_Upgrade = Sprite("BG_Upgrade"); t.BG_Active = Sprite("BG_Active"); t.border = Sprite("Border");
            t.lockButton = Button("Lock"); t.useButton = Button("Use"); t.upgradesButton = Button("Upgrades"); t.checkButton = Button("Check");
            t.checkMarkIcon = Sprite("CheckMark"); t.icon_sprite = Sprite("Icon"); t.pointsProgresBar = Sprite("Progress");
            t.pointsProgressBarBaground = Sprite("ProgressBg");
            t.lbName = Text("Name"); t.lbTier = Text("Tier"); t.lbPoints = Text("Points");
            t.iconAtlases = new UIAtlas[0];
            t.outputs = new System.Collections.Generic.List<MiniUITopicItem>();
            var arrow = new GameObject("Arrow");
            arrow.transform.SetParent(prefabs.transform, false);
            arrow.AddComponent<UITopicItemArrow>();
            return Make<MiniUIResearchTreeView>("MiniTree", v =>
            {
                v.panel = new GameObject("Panel");
                v.container = new GameObject("Container");
                v.topicItemPrefab = item;
                v.topicItemArrowPrefab = arrow;
            });
        }

        // TUT-3: in the garage the tutorial gives 10000 cash, opens the dealer at the Cruiser, takes the "Tutorial"
        // car back, points at the top-speed research; once it is researched and its result confirmed, the tutorial
        // moves on to Multiplayer and queues the "create profile" dialog.
        [Fact]
        public void FirstCarTutorialBuysTheCruiserResearchesTopSpeedAndMovesToMultiplayer()
        {
            PlayerLocalData.CurrentTutorial = Player.Tutorials.PurchaseAndResearch;
            DialogTemplates();
            BuildGarage(CarDealerManager.Show.Dealer, Pattern("", "Tutorial", Car.Tier.T1), Cruiser());
            Make<ResearchManager>("ResearchManager", r =>
            {
                r.trees = new System.Collections.Generic.List<ResearchTopicTree> { carTree };
                r.carUpgradeResearchCompletedDialog = new UIShowDialogEvent { ID = "upgrade_research_complete", buttonGoEnabled = true };
                r.carResearchCompletedDialog = new UIShowDialogEvent { ID = "car_research_complete" };
            });
            PlayerLocalData.ResearchPoints = 100;
            Scene.Bubble();
            var map = Scene.Add<MGMapContainer>("Map", m =>
            {
                m.container = Scene.Add<UIPanel>("Panel", null, m.transform);
                m.content = Scene.Object("Content", m.transform).transform;
            });
            var multiplayer = Scene.Add<MultiplayerTutorialManager>("MultiplayerTutorial", t =>
            {
                t.blinking = Scene.Object("Blink");
                t.dialogs = Scene.Dialogs("Tap multiplayer", "Ready for street racing", "Earn cash", "Start a race");
            });
            var dealerButton = Make<TutorialClickButtonUiStep>("DealerButton", b => b.uiWidgets.Add(new TutorialClickButtonUiStep.TargetWidget { widget = Label("DealerLabel") }));
            dealerButton.enabled = false;
            var dialogs = Scene.Dialogs(Enumerable.Range(0, 18).Select(i => "bubble " + i).ToArray());
            dialogs[1].targetButton.button = dealerButton;
            var tutorial = Make<PurchaseResearchTutorialManager>("PurchaseResearchTutorial", t =>
            {
                t.mgMapContainer = map;
                t.multiplayerTutorial = multiplayer;
                t.dialogs = dialogs;
            });
            var tree = MiniTree();
            Record<UIShowDialogEvent>();
            NextBubble();
            Assert.Equal("bubble 0", Bubble);
            Assert.True(map.disableScrolling);

            Scene.TapBubble();
            NextBubble();
            Assert.Equal(10000, PlayerLocalData.Cash);
            Assert.Equal("bubble 1", Bubble);
            Assert.Equal(Color.white, dealerButton.uiWidgets[0].widget.color);

            // The dealer button, not the bubble, moves on: the dealer shows the Cruiser.
            Scene.TapBubble();
            Assert.True(TutorialDialogV2.Singleton.enabled);
            UICamera.Click(dealerButton.gameObject);
            NextBubble();
            Assert.Equal("bubble 2", Bubble);
            Assert.Equal("CRUISER", carNameLabel.text);
            Assert.False(SwipeSelector.active);

            Scene.TapBubble();
            NextBubble();
            Assert.Equal("bubble 3", Bubble);
            Assert.DoesNotContain("Tutorial", SavedCell(PlayerCarCollection.PURCHASED_CARS_TABLE_NAME, PlayerCarCollection.PURCHASED_CARS_TABLE_FIELD_NAME));
            Assert.Null(dealer.getCarByName("Tutorial"));

            // Bubbles 4 to 7, then "hold to research" (bubble 10).
            foreach (var text in new[] { "bubble 4", "bubble 5", "bubble 6", "bubble 7", "bubble 10" })
            {
                Scene.TapBubble();
                NextBubble();
                Assert.Equal(text, Bubble);
            }

            // The upgrade screen shows the mini tree: its top-speed tile becomes the step the next bubble points at.
            tree.show(upgradeTree, "Engine");
            var tile = GameObject.Find("Tree_Item(Clone)").GetComponent<MiniUITopicItem>();
            Scene.TapBubble();
            NextBubble();
            Assert.Equal("bubble 11", Bubble);
            Assert.True(tile.GetComponent<TutorialClickButtonUiStep>().enabled);

            // Holding "use" researches it; the result dialog's Go button is the next step.
            UICamera.Press(tile.useButton.gameObject, true);
            Assert.True(EngineDriver.RunUntil(() => TopSpeedTopic.isResearched, 300));
            UICamera.Press(tile.useButton.gameObject, false);
            NextBubble();
            Assert.Equal("bubble 12", Bubble);
            Assert.Contains(raised.OfType<UIShowDialogEvent>(), e => e.ID == "upgrade_research_complete");

            UICamera.Click(GameObject.Find("button_go"));
            foreach (var text in new[] { "bubble 13", "bubble 14", "bubble 15", "bubble 16", "bubble 17" })
            {
                NextBubble();
                Assert.Equal(text, Bubble);
                Scene.TapBubble();
            }
            EngineDriver.Frame();

            Assert.Equal(Player.Tutorials.Multiplayer, GameManager.Player.CurrentTutorial);
            Assert.Equal((int)Player.Tutorials.Multiplayer, ObscuredPrefs.GetInt("current_tutorial_state", 0));
            Assert.False(map.disableScrolling);
            Assert.True(multiplayer.active);
            Assert.Equal("create_profile", DialogStackManager.Singleton.stackList[0].ID);
        }
    }
}
