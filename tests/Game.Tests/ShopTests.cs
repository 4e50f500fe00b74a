using System;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>What the shop, fuel, ad and delay jobs share: the player, scene objects built as the scene holds them,
    /// and events caught off the game's bus.</summary>
    public abstract class ShopTest : GameTest
    {

        protected static UILabel Label(string name) { return new GameObject(name).AddComponent<UILabel>(); }

        protected static Player NewPlayer(int cash = 0, int gold = 0)
        {
            var player = new GameObject("Player").AddComponent<Player>();
            player.cash = cash;
            player.gold = gold;
            return player;
        }

        /// <summary>The scene's DialogManager with one dialog per id, made from one dialog prefab (title, text, Go and
        /// Cancel buttons), as the scene's template list holds them.</summary>
        protected static Dictionary<string, Dialog> Dialogs(params string[] ids)
        {
            var prefab = DialogPrefab();

            var manager = Make<DialogManager>("DialogManager", m =>
            {
                m.parent = new GameObject("UI Root (2D)").transform;
                foreach (string id in ids) m.templates.Add(new DialogTemplateHolder { dialogID = id, dialogPrefab = prefab });
            });
            EngineDriver.Frame();
            var dialogs = new Dictionary<string, Dialog>();
            foreach (var t in manager.templates) dialogs[t.dialogID] = t.dialog;
            return dialogs;
        }

        /// <summary>A dialog as a scene sets it on a manager's field; no page to go to.</summary>
        protected static UIShowDialogEvent DialogEvent(string id, string title)
        {
            return new UIShowDialogEvent(id, title, title + "?", string.Empty, string.Empty, true, "OK", true, "CANCEL", string.Empty);
        }

        protected static bool Shown(Dialog dialog) { return dialog.buttonGo.activeSelf; }

        /// <summary>Events of one type raised on the game's bus while it is held.</summary>
        protected sealed class Caught<T> : IDisposable where T : GameEvent
        {
            public readonly List<T> all = new List<T>();
            public Caught() { Events.instance.AddListener<T>(On); }
            void On(T e) { all.Add(e); }
            public void Dispose() { Events.instance.RemoveListener<T>(On); }
        }
    }

    public class ShopTests : ShopTest
    {
        const string CashPackId = "com.rg.racingwars.stackofcash";

        /// <summary>The shop scene's economy (one cash pack for real money), billing and resource managers, and a buy
        /// button for the pack or for a pack priced in gold.</summary>
        static BuyResourcesButton Shop(BuyResourcesButton.Resource payWith, float price)
        {
            var pack = new EconomyManager.Product
            {
                name = "Stack of cash",
                IAPProductId = CashPackId,
                payAmount = 1.99f,
                buyInGameCurrency = new Price { currency = Currency.Cash, cash = 5000 },
            };
            Make<EconomyManager>("EconomyManager", e => e.products = new EconomyManager.Products
            {
                cashProducts = new List<EconomyManager.Product> { pack },
                goldProducts = new List<EconomyManager.Product>(),
                offerProducts = new List<EconomyManager.Product>(),
                discountProducts = new List<EconomyManager.Product>(),
            });
            Make<AndroidIAPManager>("AndroidIAPManager");
            Make<ResourceManager>("ResourceManager", r =>
            {
                r.exchangeRate = new ExchangeRate();
                r.OutOfResourceGoldDialog = DialogEvent("out_of_resource", "NOT ENOUGH GOLD");
                r.OutOfResourceGoldDialog.goToPage = "shop_gold";
            });
            return Make<BuyResourcesButton>("BuyPack", b =>
            {
                b.defaultUI = new BuyResourcesButton.UIGroup { parent = new GameObject("Default") };
                b.defaultUI.lbPrice = Child<UILabel>(b.defaultUI.parent.transform, "Price");
                b.discountUI = new BuyResourcesButton.UIGroup { parent = new GameObject("Discount") };
                b.amountLabel = Child<UILabel>(b, "Amount");
                b.buyButton = new GameObject("Buy");
                b.resourceUsed = payWith;
                b.price = price;
                b.IAPProductId = payWith == BuyResourcesButton.Resource.Real ? CashPackId : string.Empty;
                b.product = pack;
            });
        }

        // SHOP-1: a cash pack for real money shows its cash and price; a paid purchase is consumed and adds the pack's
        // cash and counts an IAP, an unpaid one changes nothing.
        [Theory]
        [InlineData(true, 5100, 1)]
        [InlineData(false, 100, 0)]
        public void CashPackAddsItsCashOnlyWhenPaid(bool paid, int cashAfter, int iaps)
        {
            NewPlayer(cash: 100);
            var button = Shop(BuyResourcesButton.Resource.Real, 0f);
            EngineDriver.Frame();
            Assert.Equal(string.Format("${0:n0}", 5000), button.amountLabel.text);
            Assert.Equal(1.99f.ToString(), button.defaultUI.lbPrice.text);

            Prime31.GoogleIAB.SetTestPurchasesSucceed(paid);
            try
            {
                UICamera.Click(button.buyButton);
                EngineDriver.Frame();
            }
            finally { Prime31.GoogleIAB.SetTestPurchasesSucceed(false); }

            Assert.Equal(cashAfter, PlayerLocalData.Cash);
            Assert.Equal(iaps, EventTrackingManager.FuseEventTracking.TotalIAPs);
        }

        // SHOP-1: a pack priced in gold takes its gold and hands out its cash; short of gold, the out-of-gold dialog
        // comes up and the gold and cash stay.
        [Theory]
        [InlineData(50, 20, 5100, false)]
        [InlineData(10, 10, 100, true)]
        public void GoldPricedPackTakesGoldOrShowsOutOfGold(int gold, int goldAfter, int cashAfter, bool outOfGold)
        {
            NewPlayer(cash: 100, gold: gold);
            var dialogs = Dialogs("out_of_resource");
            var button = Shop(BuyResourcesButton.Resource.Gold, 30f);
            EngineDriver.Frame();
            Assert.Equal("G30", button.defaultUI.lbPrice.text);

            UICamera.Click(button.buyButton);

            Assert.Equal(goldAfter, PlayerLocalData.Gold);
            Assert.Equal(cashAfter, PlayerLocalData.Cash);
            Assert.Equal(outOfGold, Shown(dialogs["out_of_resource"]));
            if (outOfGold) Assert.Equal("NOT ENOUGH GOLD", dialogs["out_of_resource"].title.text);
        }

        // SHOP-1: confirming the out-of-gold dialog in a race loads the garage, which then opens the gold shop page.
        [Fact]
        public void OutOfGoldInARaceGoesToTheGarageGoldShop()
        {
            Application.LoadLevel("race");
            EngineDriver.Frame();
            NewPlayer(gold: 0);
            Make<LevelManager>("LevelManager");
            var dialogs = Dialogs("out_of_resource");
            var button = Shop(BuyResourcesButton.Resource.Gold, 30f);
            EngineDriver.RunFor(0.5f);
            UICamera.Click(button.buyButton);

            UICamera.Click(dialogs["out_of_resource"].buttonGo);
            Assert.True(EngineDriver.RunUntil(() => Application.loadedLevelName == "garage", 10));

            using var redirects = new Caught<RedirectEvent>();
            Make<ResourceManager>("ResourceManager", r => r.exchangeRate = new ExchangeRate());
            EngineDriver.Frame();
            EngineDriver.Frame();
            Assert.Equal(new[] { "shop_gold" }, redirects.all.ConvertAll(e => e.page).ToArray());
        }

        // SHOP-1: the shop opened offline says so; closing that dialog leaves the shop for the main page.
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void ShopOpenedOfflineSaysSoAndGoesBackToMain(bool online)
        {
            Application.internetReachability = online ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable;
            var dialogs = Dialogs("internet_reachability");
            using var redirects = new Caught<RedirectEvent>();
            var shop = Make<MainShopUI>("MainShop");

            Assert.Equal(!online, Shown(dialogs["internet_reachability"]));
            if (online) return;
            UICamera.Click(dialogs["internet_reachability"].buttonCancel);
            Assert.False(shop.gameObject.activeSelf);
            Assert.Equal(new[] { "main" }, redirects.all.ConvertAll(e => e.page).ToArray());
        }

        // SHOP-2: the offer's timer counts down from 48 hours; the offer button opens the offer dialog, which shows what
        // the pack holds; a paid offer gives its cash and gold, starts its free fuel and closes the offer (its timer
        // stops showing), an unpaid one leaves all as it was.
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void LimitedTimeOfferShowsItsTimeAndGivesFreeFuelWhenPaid(bool paid)
        {
            NewPlayer();
            var fuel = Make<FuelManager>("FuelManager");
            var offerPack = new EconomyManager.Product
            {
                IAPProductId = "com.rg.racingwars.offer",
                payAmount = 4.99f,
                buyInGameCurrency = new Price { currency = Currency.CashAndGold, cash = 20000, gold = 50, freeFuelTime = 86400 },
            };
            Make<EconomyManager>("EconomyManager", e => e.products = new EconomyManager.Products
            {
                cashProducts = new List<EconomyManager.Product>(),
                goldProducts = new List<EconomyManager.Product>(),
                offerProducts = new List<EconomyManager.Product> { offerPack },
                discountProducts = new List<EconomyManager.Product>(),
            });
            Make<AndroidIAPManager>("AndroidIAPManager");
            var offer = Make<LimitedTimeOfferManager>("LimitedTimeOfferManager");
            var timer = Make<SpecialOfferTimerUI>("OfferTimer", t => t.lbTime = Child<UILabel>(t, "Time"));
            var dialog = Dialogs("limited_time_offer")["limited_time_offer"];
            var controller = Make<LimitdTimeOfferDialogController>("OfferDialogController", c =>
            {
                c.dialog = dialog;
                c.buyButton = new GameObject("Buy");
                c.lbCash = Child<UILabel>(c, "Cash");
                c.lbGold = Child<UILabel>(c, "Gold");
                c.lbFuel = Child<UILabel>(c, "Fuel");
                c.btnLabel = Child<UILabel>(c, "Price");
            });
            var button = Make<SpecialTimeOfferButton>("OfferButton", b => b.button = new GameObject("Button"));
            EngineDriver.Frame();
            Assert.Matches("^47:59:5[0-9]$", timer.lbTime.text);

            UICamera.Click(button.button);
            Assert.Equal("LIMITED TIME OFFER", dialog.title.text);
            Assert.Equal("4.99", controller.btnLabel.text);
            Assert.Equal("[$] 20000", controller.lbCash.text);
            Assert.Equal("[G] 50", controller.lbGold.text);
            Assert.Equal("[F] 24h Free Fuel", controller.lbFuel.text);

            Prime31.GoogleIAB.SetTestPurchasesSucceed(paid);
            try { UICamera.Click(controller.buyButton); }
            finally { Prime31.GoogleIAB.SetTestPurchasesSucceed(false); }
            timer.lbTime.text = string.Empty;
            EngineDriver.Frame();

            Assert.Equal(paid, fuel.isFreeFuel);
            Assert.InRange(fuel.freeFuelRemainingSeconds, paid ? 86398 : 0, paid ? 86400 : 0);
            Assert.Equal(!paid, offer.canGetOffer());
            Assert.Matches(paid ? "^$" : "^47:59:5[0-9]$", timer.lbTime.text);
            Assert.Equal(paid ? 20000 : 0, PlayerLocalData.Cash);
            Assert.Equal(paid ? 50 : 0, PlayerLocalData.Gold);
        }

        // SHOP-3: the exchange button turns gold into cash at its rate, less its cash fee; short of gold it asks for more.
        [Theory]
        [InlineData(10, 3, 7, 2500, false)]
        [InlineData(2, 3, 2, 0, true)]
        public void ExchangeButtonTurnsGoldIntoCashOrSaysGoldIsShort(int gold, int amount, int goldAfter, int cashAfter, bool outOfGold)
        {
            NewPlayer(cash: 0, gold: gold);
            var exchange = Make<CashToGold>("CashToGold", c => { c.amount = amount; c.amountCash = 500; c.cashPerGold = 1000; });
            using var shortOf = new Caught<OutOfResourceEvent>();

            Assert.True(UICamera.Click(exchange.gameObject));

            Assert.Equal(goldAfter, PlayerLocalData.Gold);
            Assert.Equal(cashAfter, PlayerLocalData.Cash);
            Assert.Equal(outOfGold ? new[] { Currency.Gold } : new Currency[0], shortOf.all.ConvertAll(e => e.currency).ToArray());
        }

        // SHOP-3: a cash spend button takes its amount.
        [Fact]
        public void SpendButtonTakesItsCash()
        {
            NewPlayer(cash: 1000);
            var spend = Make<CashSpend>("CashSpend", c => c.amount = 300);
            UICamera.Click(spend.gameObject);
            Assert.Equal(700, PlayerLocalData.Cash);
        }

        // SHOP-4 (gold; cash is in CoreTests): the gold bar shows the gold and follows gains and spends.
        [Fact]
        public void GoldBarFollowsGoldGainedAndSpent()
        {
            var player = NewPlayer(gold: 40);
            var bar = Make<UIGoldBar>("GoldBar", b => b.lb_value = Label("Value"));
            Assert.Equal("[G] 40", bar.lb_value.text);

            player.gold += 25;
            EngineDriver.Frame();
            EngineDriver.Frame();
            Assert.Equal("[G] 65", bar.lb_value.text);

            player.gold -= 60;
            EngineDriver.Frame();
            EngineDriver.Frame();
            Assert.Equal("[G] 5", bar.lb_value.text);
        }

        // SHOP-4: earned cash floats up as "[$] n" from the feedback spot and goes; nothing floats for no cash.
        [Fact]
        public void EarnedCashFloatsUpAndGoes()
        {
            var prefabs = new GameObject("Prefabs");
            prefabs.SetActive(false);
            var earnPrefab = new GameObject("CashEarn");
            earnPrefab.transform.SetParent(prefabs.transform, false);
            var earn = earnPrefab.AddComponent<UIEarnCash>();
            earn.panel = Child<UIPanel>(earn, "Panel");
            earn.label = Child<UILabel>(earn.panel, "Label");
            var hud = new GameObject("HUD");
            Make<UICashEarnFeedback>("CashEarnFeedback", f => f.cashEarnPrefab = earnPrefab, hud.transform);

            Events.instance.Raise(new AddCashEvent(0));
            Events.instance.Raise(new AddCashEvent(750));
            EngineDriver.Frame();

            var floating = UnityEngine.Object.FindObjectsOfType<UIEarnCash>();
            Assert.Single(floating);
            Assert.Equal("[$] 750", floating[0].label.text);
            Assert.Same(hud.transform, floating[0].transform.parent);
            Assert.True(EngineDriver.RunUntil(() => UnityEngine.Object.FindObjectsOfType<UIEarnCash>().Length == 0));
        }
    }

    public class FuelTests : ShopTest
    {
        static FuelManager Fuel(float fuel)
        {
            ObscuredPrefs.SetFloat("Player_Fuel", fuel);
            return Make<FuelManager>("FuelManager", f => { f.maxFuel = 100; f.costPerLevel = 20; f.secondsPerUnit = 60f; });
        }

        // FUEL-1: the bar shows fuel/max and READY while a race is paid for; a race start shows "-cost", and below the
        // cost the time until the next race.
        [Fact]
        public void FuelBarShowsFuelAndTheTimeUntilTheNextRace()
        {
            var fuel = Fuel(30f);
            var barObject = new GameObject("FuelBar");
            barObject.SetActive(false);
            var progress = barObject.AddComponent<UIProgressbar>();
            progress.bar = Child<UISprite>(progress, "Bar");
            progress.text = Child<UILabel>(progress, "Value");
            var bar = barObject.AddComponent<UIFuelProgressbar>();
            bar.timeToFill = Child<UILabel>(bar, "TimeToFill");
            bar.blinkCurve = new AnimationFloatCurve();
            bar.feedback = Make<UITextInfoFeedback>("Feedback", f =>
            {
                f.lable = Child<UILabel>(f, "Label");
                f.scaleCurve = new AnimationFloatCurve { speed = 1f };
                f.yPositionOffsetCurve = new AnimationFloatCurve { speed = 1f };
            }, barObject.transform);
            barObject.SetActive(true);
            EngineDriver.Frame();

            Assert.Equal("30/100", progress.text.text);
            Assert.Equal(0.3f, progress.fillAmount, 3);
            Assert.Equal("READY", bar.timeToFill.text);

            fuel.useFuel();
            Assert.Equal("-20", bar.feedback.lable.text);
            Assert.True(bar.feedback.lable.gameObject.activeSelf);
            Assert.Equal("10/100", progress.text.text);
            Assert.Equal("10:00", bar.timeToFill.text);
        }

        // FUEL-1: the free-fuel button shows the free time left as dd:hh:mm:ss, or its plain label when there is none.
        [Theory]
        [InlineData(0, null)]
        [InlineData(90000, "01:01:00:00")]
        public void FreeFuelButtonShowsTheFreeTimeLeft(int freeSeconds, string shown)
        {
            var fuel = Fuel(50f);
            if (freeSeconds > 0) fuel.startFreeFuel(freeSeconds);
            var button = Make<FreeFuelTimeButton>("FreeFuelButton", b =>
            {
                b.timeGroup = new GameObject("TimeGroup");
                b.lbTime = Child<UILabel>(b.timeGroup.transform, "Time");
                b.lbBtn = Child<UILabel>(b, "Label");
            });
            EngineDriver.Frame();

            Assert.Equal(shown != null, button.timeGroup.activeSelf);
            Assert.Equal(shown == null, button.lbBtn.gameObject.activeSelf);
            if (shown != null) Assert.Equal(shown, button.lbTime.text);
        }

        // FUEL-2: fuel bought with gold fills the tank; short of gold it asks for more and the tank stays.
        [Theory]
        [InlineData(7, 5, 2, 100f, false)]
        [InlineData(1, 2, 1, 30f, true)]
        public void BuyingFuelWithGoldFillsTheTankOrSaysGoldIsShort(int gold, int price, int goldAfter, float fuelAfter, bool outOfGold)
        {
            NewPlayer(gold: gold);
            Fuel(30f);
            var buy = Make<UIBuyFuel>("BuyFuel", b => b.price = price);
            using var shortOf = new Caught<OutOfResourceEvent>();

            UICamera.Click(buy.gameObject);

            Assert.Equal(goldAfter, PlayerLocalData.Gold);
            Assert.Equal(fuelAfter, ObscuredPrefs.GetFloat("Player_Fuel", -1f));
            Assert.Equal(outOfGold, shortOf.all.Count == 1);
        }
    }
}

namespace Game.Tests
{
    public class AdsTests : ShopTest
    {
        Dictionary<string, Dialog> dialogs;
        AdsManager ads;

        /// <summary>The first scene's start of the plugin set (ad mediation, game variables, launch count), then the
        /// garage's ad objects: timers, Fuse, the dialogs and AdsManager with the dialogs the scene gives it.</summary>
        void Scene(int adsOnConsecutiveLaunch, System.Action goActions)
        {
            System.IO.File.WriteAllText(System.IO.Path.Combine(Application.persistentDataPath, "rg_game_variables.txt"),
                "{\"AdsOnConsecutiveLaunch\": \"" + adsOnConsecutiveLaunch + "\"}");
            Make<Terms>("Terms", t => { t.ageSlider = Child<Slider>(t, "AgeSlider"); t.ageLabel = Child<InputField>(t, "AgeInput"); });
            EngineDriver.Frame();

            Make<UnbiasedTimerManager>("UnbiasedTimerManager", m =>
            {
                m.timers.Add(new UnbiasedTimer("free_cash_timer", 3600));
                m.timers.Add(new UnbiasedTimer("free_fuel_time", 3600));
            });
            Make<FuseManager>("FuseManager");
            dialogs = Dialogs("free_cash", "earn_cash_completed", "get_free_fuel", "refill_fuel_completed", "no_ad_to_watch");
            ads = Make<AdsManager>("AdsManager", a =>
            {
                a.freeCashDialog = DialogEvent("free_cash", "FREE CASH");
                a.earnCashCompletedDialog = DialogEvent("earn_cash_completed", "CASH EARNED");
                a.getFreeFuelDialog = DialogEvent("get_free_fuel", "FREE FUEL");
                a.refillFuelCompletedDialog = DialogEvent("refill_fuel_completed", "FUEL REFILLED");
                a.noAdToWatchDialog = DialogEvent("no_ad_to_watch", "NO AD");
            });
            goActions();
        }

        // ADS-1: in an ad session the free-cash button offers a video; Go plays it and pays the placement's cash, starts
        // the free-cash timer (the red "!" goes) and says so; before the ad sessions it says there is no ad.
        [Theory]
        [InlineData(0, true)]
        [InlineData(5, false)]
        public void FreeCashVideoPaysCashAndWaitsForTheTimer(int adsOnConsecutiveLaunch, bool adSession)
        {
            NewPlayer(cash: 100);
            Scene(adsOnConsecutiveLaunch, () =>
                ads.freeCashDialog.goAction = Make<ShowAdRewardsCashAction>("ShowAdRewardsCash"));
            var button = Make<UIShowRewardsCashAdOffer>("FreeCashButton", b =>
            {
                b.gameObject.AddComponent<UIButton>();
                b.exlMark = Child<UISprite>(b, "ExclamationMark");
            });
            EngineDriver.Frame();
            Assert.True(button.exlMark.enabled);

            UICamera.Click(button.gameObject);
            Assert.Equal(!adSession, Shown(dialogs["no_ad_to_watch"]));
            Assert.Equal(adSession, Shown(dialogs["free_cash"]));
            if (!adSession) return;

            Assert.Equal("FREE CASH", dialogs["free_cash"].title.text);
            UICamera.Click(dialogs["free_cash"].buttonGo);
            EngineDriver.Frame();

            Assert.Equal(1100, PlayerLocalData.Cash);
            Assert.True(UnbiasedTimerManager.Singleton.getTimerByKey("free_cash_timer").isActive);
            Assert.True(Shown(dialogs["earn_cash_completed"]));
            Assert.False(button.exlMark.enabled);
        }

        // ADS-3: an ad action waits for the current Fuse zone's ad: a loaded ad plays with the sound muted and ends the
        // action when it closes; with no ad the action gives up after two seconds.
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void AdActionPlaysTheZonesAdMutedOrGivesUpAfterTwoSeconds(bool adLoaded)
        {
            var camera = new GameObject("Main Camera");
            camera.tag = "MainCamera";
            camera.AddComponent<Camera>();
            Make<FMODManager>("FMODManager");
            var fuse = Make<FuseManager>("FuseManager", f => f.zones.Add(new FuseZone { name = "RACE_END", androidId = "race_end" }));
            fuse.selectZoneByName("RACE_END");
            var action = Make<ShowAdAction>("ShowAd", a => a.zoneName = "RACE_END");
            var mutedWhileShown = new List<bool>();
            Events.EventDelegate<FuseAdDidShowEvent> onShow = e => mutedWhileShown.Add(FMODManager.Mute);
            Events.instance.AddListener(onShow);
            try
            {
                if (adLoaded) FuseManager.preloadAd();
                action.Enter();
                EngineDriver.RunFor(1.5f);
                Assert.Equal(adLoaded, action.isDone);
                EngineDriver.RunFor(1f);
                Assert.True(action.isDone);
            }
            finally
            {
                Events.instance.RemoveListener(onShow);
                fuse.zones[0].disable(); // the SDK's events outlive this scene in the test process
            }

            Assert.Equal(adLoaded ? new[] { true } : new bool[0], mutedWhileShown.ToArray());
            Assert.False(FMODManager.Mute);
        }

        // ADS-2: the free-fuel button offers a video; Go plays it and adds the placement's fuel, starts the free-fuel
        // timer and says the tank was refilled.
        [Fact]
        public void FreeFuelVideoAddsFuelAndStartsItsTimer()
        {
            NewPlayer();
            ObscuredPrefs.SetFloat("Player_Fuel", 30f);
            Make<FuelManager>("FuelManager");
            Scene(0, () => ads.getFreeFuelDialog.goAction = Make<ShowAdRewardsFuelAction>("ShowAdRewardsFuel"));
            var button = Make<UIBuyFuelWithVideo>("FreeFuelButton", b => b.gameObject.AddComponent<UIImageButton>());

            UICamera.Click(button.gameObject);
            Assert.True(Shown(dialogs["get_free_fuel"]));
            UICamera.Click(dialogs["get_free_fuel"].buttonGo);

            Assert.Equal(50f, ObscuredPrefs.GetFloat("Player_Fuel", -1f));
            Assert.True(UnbiasedTimerManager.Singleton.getTimerByKey("free_fuel_time").isActive);
            Assert.False(ads.CanEarnFreeFuel());
            Assert.True(Shown(dialogs["refill_fuel_completed"]));
        }
    }
}

namespace Game.Tests
{
    public class DelayTests : ShopTest
    {
        static DelayManager Scene()
        {
            Make<UnbiasedTimerManager>("UnbiasedTimerManager");
            return Make<DelayManager>("DelayManager");
        }

        static bool WaitFor(System.Func<bool> condition)
        {
            return EngineDriver.RunUntil(() => { System.Threading.Thread.Sleep(10); return condition(); }, 500);
        }

        // DELAY-1: a special car offer runs as a saved delay: each second it tells the time left as dd:hh:mm:ss, it is
        // still running after a restart, and it ends after its time and leaves the save.
        [Fact]
        public void CarOfferDelayTicksThroughARestartAndEnds()
        {
            Scene();
            var shown = new List<string>();
            Events.EventDelegate<RealTimeDelayTickEvent> onTick = e => shown.Add(e.sender.getRemainingTime);
            Events.instance.AddListener(onTick);
            using var ends = new Caught<RealTimeDelayComplitedEvent>();
            Events.instance.Raise(new CarOfferEvent("Viper", 25, 3));
            Assert.Contains("Viper", ObscuredPrefs.GetString("RealTime_Delay_Manager_Delays", string.Empty));

            Assert.True(WaitFor(() => shown.Count > 0));
            Events.instance.RemoveListener(onTick);
            Assert.Equal("00:00:00:01", shown[0]);
            Assert.Empty(ends.all);

            Restart();
            var delays = Scene();
            Assert.True(delays.checkDelay("Viper"));
            Assert.True(WaitFor(() => ends.all.Count > 0));
            Assert.Equal("Viper", ends.all[0].sender.ID);
            Assert.False(delays.checkDelay("Viper"));
            Assert.DoesNotContain("Viper", ObscuredPrefs.GetString("RealTime_Delay_Manager_Delays", string.Empty));
        }
    }
}
