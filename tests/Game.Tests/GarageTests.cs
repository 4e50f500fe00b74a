using System.Collections.Generic;
using System.Linq;
using System.Threading;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The garage scene's objects: the player with its car collection, the top panel, the dealer, the delays.</summary>
    public abstract class GarageTest : GameTest
    {
        protected Player player;
        protected CarDealerManager dealer;
        protected DelayManager delays;
        protected UILabel carNameLabel, carTierLabel, carPowerLabel;
        protected readonly List<GameEvent> raised = new List<GameEvent>();

        protected static UILabel Label(string name) { return new GameObject(name).AddComponent<UILabel>(); }

        protected static ResearchTopic Topic(string id, int points, ResearchTopic.TopicType type = ResearchTopic.TopicType.Upgrade, string category = "")
        {
            var t = ScriptableObject.CreateInstance<ResearchTopic>();
            t.ID = id; t.points = points; t.topicType = type; t.upgradeCategory = category;
            t.topicName = id; t.description = id + " INSTALLED";
            return t;
        }

        protected internal static CarComponent Part(int cash, float maxSpeed = 0f, ResearchTopic topic = null, bool upgraded = false)
        {
            return new CarComponent { cash = cash, maxSpeed = maxSpeed, researchTopic = topic, isUpgraded = upgraded, description = "part " + cash, price = new Price() };
        }

        /// <summary>A car as the designers set it up: five upgrade groups (Engine has the given parts).</summary>
        protected internal static PlayerCarPattern Pattern(string merk, string model, Car.Tier tier, int cash = 1200, int gold = 20, ResearchTopic topic = null, params CarComponent[] engine)
        {
            var p = ScriptableObject.CreateInstance<PlayerCarPattern>();
            p.merk = merk; p.model = model; p.tier = tier; p.mass = 1300;
            p.price = new Price { cash = cash, gold = gold };
            p.researchTopic = topic;
            p.carSkins = new CarSkin[0];
            p.componentList = new CarComponentList
            {
                groups = new[] { "Engine", "Grip", "Impact", "Acceleration", "Nitro" }
                    .Select((c, i) => new CarComponentGroup { category = c, components = i == 0 && engine.Length > 0 ? engine : new[] { Part(100, upgraded: true), Part(0) } })
                    .ToArray()
            };
            return p;
        }

        /// <summary>The car's garage model: its body painted with the atlas of the car's first skin, if it has skins.</summary>
        protected static GameObject CarPrefab(PlayerCarPattern p)
        {
            var prefab = new GameObject(p.fullName);
            prefab.SetActive(false);
            prefab.AddComponent<Car>();
            if (p.carSkins.Length > 0)
            {
                var body = new GameObject("Body").AddComponent<MeshRenderer>();
                body.transform.SetParent(prefab.transform, false);
                body.sharedMaterials = new[] { p.carSkins[0].garageCarAtlas };
                prefab.AddComponent<CarSkinController>().carParts = new[] { body };
            }
            return prefab;
        }

        /// <summary>The garage scene with the player's cars for sale; the first one is the player's free car.</summary>
        protected void BuildGarage(CarDealerManager.Show show, params PlayerCarPattern[] cars)
        {
            Application.LoadLevel("garage_Zenroza_Test");
            EngineDriver.Frame();
            carNameLabel = Label("CarName"); carTierLabel = Label("CarTier"); carPowerLabel = Label("CarPower");

            Make<UnbiasedTimerManager>("UnbiasedTimerManager", t => { });
            delays = Make<DelayManager>("DelayManager", d =>
            {
                d.componentUpgradeDelays = new List<ObscuredInt> { 1, 1, 1, 1 };
                d.carDeliveryDelays = cars.Select(c => new CarDeliveryDelay { carName = c.fullName, delayInSeconds = 1 }).ToList();
            });
            Make<DialogManager>("DialogManager", d => { });
            Make<DialogStackManager>("DialogStackManager", d => { });
            Make<BuyCarDelayCompletionDialog>("BuyCarDelayCompletionDialog", d => d.dialog = new UIShowDialogEvent { ID = "car_delivery_complete" });
            player = Make<Player>("Player", p =>
            {
                p.carCollection = ScriptableObject.CreateInstance<PlayerCarCollection>();
                foreach (var c in cars)
                    p.carCollection.holders.Add(new PlayerCarHolder { pattern = c, highPolyPrefab = CarPrefab(c) });
            });
            Make<TopPanel>("TopPanel", t =>
            {
                t.settings.ui.carNameLabel = carNameLabel;
                t.settings.ui.carTierLabel = carTierLabel;
                t.settings.ui.carPowerLabel = carPowerLabel;
                t.settings.ui.level = new TopPanel.UILevel();
            });
            dealer = Make<CarDealerManager>("CarDealerManager", d =>
            {
                d.player = player;
                d.show = show;
                d.pages = new string[0];
                d.dialogIdList = new string[0];
            });
            EngineDriver.Frame();
        }

        protected void Record<T>() where T : GameEvent { Events.instance.AddListener<T>(e => raised.Add(e)); }

        /// <summary>What a dialog's Go or Cancel button raises (Dialog.OnClickGo / OnClickCancel) for a shown dialog.</summary>
        protected static void Answer(UIShowDialogEvent shown, UIDialogActionEvent.Action action)
        {
            var go = new GameObject("Dialog " + shown.ID);
            go.SetActive(false);
            var dialog = go.AddComponent<Dialog>();
            dialog.ID = shown.ID;
            dialog.senderID = shown.senderID;
            dialog.data = shown.data;
            Events.instance.Raise(new UIDialogActionEvent(dialog, action));
        }

        protected static string SavedCell(string table, string field)
        {
            return MGData.getCell(table, 0, field, string.Empty).value;
        }
    }

    public class GarageTests : GarageTest
    {
        static CarDealerActions DealerButton(CarDealerActions.Action action, System.Action<CarDealerActions> set = null)
        {
            return Make<CarDealerActions>(action.ToString(), a =>
            {
                a.action = action;
                a.trigger = CarDealerActions.Trigger.OnClick;
                a.showUIs = new GameObject[0];
                a.hideUIs = new GameObject[0];
                a.selectButton = new GameObject("Select");
                a.SelectedButton = new GameObject("Selected");
                if (set != null) set(a);
            });
        }

        // GARAGE-1: the dealer shows the next car with its name, tier and power, and announces it; the "can afford" dot
        // lights for a researched car the player can pay, and remembers that it was looked at.
        [Fact]
        public void NextCarShowsItsNameTierAndPowerInTheTopPanel()
        {
            BuildGarage(CarDealerManager.Show.Dealer,
                Pattern("Audi", "A1", Car.Tier.T1), Pattern("BMW", "M3", Car.Tier.T2, topic: Topic("car_bmw", 0, ResearchTopic.TopicType.Car)), Pattern("Ford", "GT", Car.Tier.T3));
            player.cash = 5000;
            Record<CarSelectedEvent>();
            var dot = Make<UINotificationDot>("CanAfford", d => { d.sprite = Child<UISprite>(d, "Dot"); d.checkHaveEnoughCashOrGoldToBuySelectedCar = true; });
            Assert.Equal("AUDI A1", carNameLabel.text);
            Assert.False(dot.isActive);

            var next = DealerButton(CarDealerActions.Action.NextCar);
            EngineDriver.Frame();
            UICamera.Click(next.gameObject);

            Assert.Equal("BMW M3", carNameLabel.text);
            Assert.Equal("2", carTierLabel.text);
            Assert.Equal(player.car.getHP().ToString(), carPowerLabel.text);
            Assert.True(player.car.gameObject.activeSelf);
            Assert.Equal("BMW_M3", Assert.IsType<CarSelectedEvent>(Assert.Single(raised)).car.fullName);
            Assert.True(dot.isActive);
            Assert.Equal(1, ObscuredPrefs.GetInt("Looked_BMW_M3", -1));
            // A car not owned yet: the select buttons stay hidden.
            Assert.False(next.selectButton.activeSelf);
            Assert.False(next.SelectedButton.activeSelf);
        }

        // GARAGE-1: "my cars" skips the cars not owned; choosing a car keeps it as the one to drive, an unowned one is refused.
        [Theory]
        [InlineData(CarDealerManager.Show.MyCars, "AUDI A1", "Audi_A1")]
        [InlineData(CarDealerManager.Show.Dealer, "BMW M3", "Audi_A1")]
        public void SelectingTheNextCarKeepsItOnlyIfItIsOwned(CarDealerManager.Show show, string shown, string selected)
        {
            BuildGarage(show, Pattern("Audi", "A1", Car.Tier.T1), Pattern("BMW", "M3", Car.Tier.T2));

            var next = DealerButton(CarDealerActions.Action.NextCar);
            var select = DealerButton(CarDealerActions.Action.SelectCar);
            EngineDriver.Frame();
            UICamera.Click(next.gameObject);
            UICamera.Click(select.gameObject);

            Assert.Equal(shown, carNameLabel.text);
            Assert.Equal(selected, SavedCell(PlayerCarCollection.PURCHASED_CARS_TABLE_NAME, PlayerCarCollection.PURCHASED_CARS_TABLE_FIELD_SELECTED_CAR));
        }

        // GARAGE-2: paying cash takes the price at once; the car is the player's only when its delivery ends.
        [Fact]
        public void ACarBoughtWithCashIsDeliveredAfterItsDelay()
        {
            BuildGarage(CarDealerManager.Show.Dealer, Pattern("Audi", "A1", Car.Tier.T1), Pattern("BMW", "M3", Car.Tier.T2, cash: 1200));
            player.cash = 5000;
            Record<UIShowDialogEvent>();
            var next = DealerButton(CarDealerActions.Action.NextCar);
            var check = DealerButton(CarDealerActions.Action.CheckCash, a => a.cashButtonPriceLabel = Label("CashPrice"));
            var buy = DealerButton(CarDealerActions.Action.BuyWithCash);
            EngineDriver.Frame();

            UICamera.Click(next.gameObject);
            UICamera.Click(check.gameObject);
            Assert.Equal("$1200", check.cashButtonPriceLabel.text);
            UICamera.Click(buy.gameObject);
            Assert.Equal(3800, PlayerLocalData.Cash);
            Assert.DoesNotContain("BMW_M3", SavedCell(PlayerCarCollection.PURCHASED_CARS_TABLE_NAME, PlayerCarCollection.PURCHASED_CARS_TABLE_FIELD_NAME));
            Assert.Contains("BMW_M3", ObscuredPrefs.GetString("RealTime_Delay_Manager_Delays", ""));

            // DELAY-1, DELAY-2: the running delivery shows its row in the info box, and the skip button offers to skip it.
            var rows = new GameObject("Rows");
            var row = Make<UIInfoBoxItem>("Row", r => { r.title = Label("Title"); r.timeInfo = Label("Info"); r.time = Label("Time"); r.bg = Child<UISprite>(r, "Bg"); }, rows.transform);
            Make<UIBuyCarDelayInfoBox>("BuyCarDelays", b => { b.grid = rows.AddComponent<UIGrid>(); b.cloneItem = row.gameObject; b.title = "DELIVERY"; });
            var deliveryRow = rows.transform.GetChild(1).gameObject;
            Assert.True(deliveryRow.activeSelf);
            Record<ShowSkipBuyCarDelayDialogEvent>();
            UICamera.Click(Make<ShowSkipBuyCarDelayDialogButton>("Skip").gameObject);
            Assert.Single(raised.OfType<ShowSkipBuyCarDelayDialogEvent>());
            Thread.Sleep(1100);
            EngineDriver.Frame();
            EngineDriver.Frame();

            Assert.Contains("BMW_M3", SavedCell(PlayerCarCollection.PURCHASED_CARS_TABLE_NAME, PlayerCarCollection.PURCHASED_CARS_TABLE_FIELD_NAME));
            Assert.Equal("BMW_M3", SavedCell(PlayerCarCollection.PURCHASED_CARS_TABLE_NAME, PlayerCarCollection.PURCHASED_CARS_TABLE_FIELD_SELECTED_CAR));
            Assert.DoesNotContain("BMW_M3", ObscuredPrefs.GetString("RealTime_Delay_Manager_Delays", ""));
            Assert.False(deliveryRow.activeSelf);
            var delivered = raised.OfType<UIShowDialogEvent>().Single(e => e.ID == "car_delivery_complete");
            Assert.Equal("BMW_M3", delivered.data["carName"]);

            // Its Go button takes the player to the delivered car.
            UICamera.Click(next.gameObject);
            Assert.Equal("AUDI A1", carNameLabel.text);
            Answer(delivered, UIDialogActionEvent.Action.Confirm);
            Assert.Equal("BMW M3", carNameLabel.text);
        }

        // GARAGE-2: short of cash, the dealer offers to make up the difference with gold (1 gold = 1000 cash).
        [Fact]
        public void ShortOfCashTheMissingCashIsBoughtWithGold()
        {
            BuildGarage(CarDealerManager.Show.Dealer, Pattern("Audi", "A1", Car.Tier.T1), Pattern("BMW", "M3", Car.Tier.T2, cash: 1200));
            player.cash = 500;
            player.gold = 3;
            var exchange = Make<ResourceDialog>("ResourceDialog", d =>
            {
                d.window = new GameObject("Window");
                d.messageLabel = Label("Message");
                d.confirmButton = new GameObject("Confirm").AddComponent<CashToGold>();
                d.confirmButton.goldLabel = Label("Gold");
            });
            var next = DealerButton(CarDealerActions.Action.NextCar);
            var buy = DealerButton(CarDealerActions.Action.BuyWithCash);
            EngineDriver.Frame();

            UICamera.Click(next.gameObject);
            UICamera.Click(buy.gameObject);
            Assert.True(exchange.window.activeSelf);
            Assert.Equal("You need [$] 700 more. Exchange 1 gold?", exchange.messageLabel.text);
            Assert.Equal(500, PlayerLocalData.Cash);

            UICamera.Click(exchange.confirmButton.gameObject);
            Assert.Equal(2, PlayerLocalData.Gold);
            Assert.Equal(300, PlayerLocalData.Cash);
            Assert.False(exchange.window.activeSelf);
            Assert.Contains("BMW_M3", ObscuredPrefs.GetString("RealTime_Delay_Manager_Delays", ""));
        }

        // GARAGE-2: gold: the price shows only when the player has enough; short of gold, the shop is offered and nothing is taken.
        [Theory]
        [InlineData(50, "G20", 30, false)]
        [InlineData(10, "", 10, true)]
        public void BuyingWithGoldTakesThePriceOrAsksForMoreGold(int gold, string label, int goldAfter, bool outOfGold)
        {
            BuildGarage(CarDealerManager.Show.Dealer, Pattern("Audi", "A1", Car.Tier.T1), Pattern("BMW", "M3", Car.Tier.T2, gold: 20));
            player.gold = gold;
            Record<OutOfResourceEvent>();
            var next = DealerButton(CarDealerActions.Action.NextCar);
            var check = DealerButton(CarDealerActions.Action.CheckGold, a => a.goldButtonPriceLabel = Label("GoldPrice"));
            var buy = DealerButton(CarDealerActions.Action.BuyWithGold);
            EngineDriver.Frame();

            UICamera.Click(next.gameObject);
            UICamera.Click(check.gameObject);
            Assert.Equal(label, check.goldButtonPriceLabel.text);
            Assert.Equal(outOfGold, raised.OfType<OutOfResourceEvent>().Any(e => e.currency == Currency.Gold));
            UICamera.Click(buy.gameObject);
            Assert.Equal(goldAfter, PlayerLocalData.Gold);
            Assert.Equal(!outOfGold, ObscuredPrefs.GetString("RealTime_Delay_Manager_Delays", "").Contains("BMW_M3"));
        }
    }

    public class CustomizeTests : GarageTest
    {
        static CarSkin Skin(string id, Currency currency, int price, bool isDefault = false)
        {
            return new CarSkin
            {
                id = id, name = id.ToUpper(), isActive = true, isDefault = isDefault, isPurchased = isDefault, isSelected = isDefault,
                garageCarAtlas = new Material((Shader)null) { name = id + "_atlas" },
                price = new Price { currency = currency, cash = currency == Currency.Cash ? price : 0, gold = currency == Currency.Gold ? price : 0 },
            };
        }

        // CUSTOM-1: the screen lists the car's skins; previewing one paints the car with it and shows its price; buying takes
        // the price and puts the skin on for good (still owned and selected after a restart), or offers the shop when short.
        [Theory]
        [InlineData(Currency.Cash, 800, 1000, "[$] 800", true, 200)]
        [InlineData(Currency.Cash, 800, 500, "[$] 800", false, 500)]
        [InlineData(Currency.Gold, 30, 10, "[G] 30", false, 10)]
        public void APreviewedSkinIsPaintedOnTheCarAndBoughtForItsPrice(Currency currency, int price, int have, string label, bool bought, int left)
        {
            var bmw = Pattern("BMW", "M3", Car.Tier.T1);
            bmw.carSkins = new[] { Skin("stock", Currency.Cash, 0, isDefault: true), Skin("flames", currency, price) };
            BuildGarage(CarDealerManager.Show.MyCars, bmw);
            if (currency == Currency.Cash) player.cash = have; else player.gold = have;
            Record<CarSkinPurchasedEvent>();
            Record<OutOfResourceEvent>();
            var flames = player.car.pattern.carSkins[1];
            var buy = Make<CarSkinBuyButton>("Buy", b => { b.priceLabel = Label("Price"); b.tokenGoldPricePlaceHolder = new GameObject("Tokens"); });
            var previews = new[] { "Stock", "Flames" }.Select(n => Make<CarSkinPreviewButton>(n, b => b.ui = new CarSkinPreviewButton.UI
            {
                skinIcon = Child<UISprite>(b, "Icon"), installedIcon = Child<UISprite>(b, "Installed"), availableIcon = Child<UISprite>(b, "Available"), lockedIcon = Child<UISprite>(b, "Locked"),
            })).ToArray();
            var screen = Make<CarCustomizeUI>("Customize", c => { c.skinNameLabel = Label("SkinName"); c.buyButton = buy; c.previewButtons = previews; });
            var preview = previews[1];
            EngineDriver.Frame();
            Assert.Same(flames, preview.carSkin);
            var body = player.car.GetComponentInChildren<MeshRenderer>();
            Assert.Equal("stock_atlas", body.sharedMaterials[0].name);
            Assert.True(preview.ui.lockedIcon.gameObject.activeSelf);

            UICamera.Click(preview.gameObject);
            Assert.Equal("flames_atlas", body.sharedMaterials[0].name);
            Assert.Equal("FLAMES", screen.skinNameLabel.text);
            Assert.True(buy.gameObject.activeSelf);
            Assert.Equal(label, buy.priceLabel.text);

            UICamera.Click(buy.gameObject);
            Assert.Equal(bought, flames.isPurchased);
            Assert.Equal(bought, flames.isSelected);
            Assert.Equal(left, currency == Currency.Cash ? PlayerLocalData.Cash : PlayerLocalData.Gold);
            if (bought)
                Assert.Same(flames, Assert.Single(raised.OfType<CarSkinPurchasedEvent>()).skin);
            else
                Assert.Equal(currency, Assert.Single(raised.OfType<OutOfResourceEvent>()).currency);

            Restart();
            bmw = Pattern("BMW", "M3", Car.Tier.T1);
            bmw.carSkins = new[] { Skin("stock", Currency.Cash, 0, isDefault: true), Skin("flames", currency, price) };
            BuildGarage(CarDealerManager.Show.MyCars, bmw);
            Assert.Equal(bought, player.car.pattern.carSkins[1].isPurchased);
            Assert.Equal(bought ? "flames" : "stock", player.car.pattern.getSelectedCarSkin().id);
        }

        // CUSTOM-1: a skin on sale is checked, shown and paid at its discounted price.
        [Fact]
        public void ADiscountedSkinIsBoughtForItsDiscountedPrice()
        {
            var bmw = Pattern("BMW", "M3", Car.Tier.T1);
            bmw.carSkins = new[] { Skin("flames", Currency.Cash, 1000), Skin("stock", Currency.Cash, 0, isDefault: true) };
            bmw.carSkins[0].price.discount = 20;
            BuildGarage(CarDealerManager.Show.MyCars, bmw);
            player.cash = 900;
            var buy = Make<CarSkinBuyButton>("Buy", b => { b.priceLabel = Label("Price"); b.tokenGoldPricePlaceHolder = new GameObject("Tokens"); });
            var preview = Make<CarSkinPreviewButton>("Flames", b => b.ui = new CarSkinPreviewButton.UI
            {
                skinIcon = Child<UISprite>(b, "Icon"), installedIcon = Child<UISprite>(b, "Installed"), availableIcon = Child<UISprite>(b, "Available"), lockedIcon = Child<UISprite>(b, "Locked"),
            });
            Make<CarCustomizeUI>("Customize", c => { c.buyButton = buy; c.previewButtons = new[] { preview }; });
            EngineDriver.Frame();

            UICamera.Click(preview.gameObject);
            Assert.Equal("[$] 800", buy.priceLabel.text);
            UICamera.Click(buy.gameObject);
            Assert.True(player.car.pattern.carSkins[0].isPurchased);
            Assert.Equal(100, PlayerLocalData.Cash);
        }
    }
}
