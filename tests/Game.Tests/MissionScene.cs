using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Game.Tests
{
    /// <summary>The objects a mission scene holds: managers, the player's car, the HUD timer, the result screen and the fader.</summary>
    public class MissionScene
    {
        public LevelData level;
        public GameObject carObject;
        public Car car;
        public HealthController health;
        public CruiseChaseController chase;
        public TimerUI timer;
        public TopPanel topPanel;
        public ChaseSpawnManager chaseSpawn;
        public MissionResultUI result;
        public SceneFadeInOut fade;
        public MissionText missionText;
        public UIRankUP rankUp;
        public GameObject tutorialUI;
        public readonly List<string> exceptions = new List<string>();

        public static T Make<T>(string name, Action<T> setup = null, Transform parent = null) where T : Component
        {
            var go = new GameObject(name);
            go.SetActive(false);
            if (parent != null) go.transform.parent = parent;
            var c = go.AddComponent<T>();
            setup?.Invoke(c);
            go.SetActive(true);
            return c;
        }

        static GameObject Child(string name, Transform parent)
        {
            var go = new GameObject(name);
            go.transform.parent = parent;
            return go;
        }

        static UILabel Label(string name, Transform parent) { return Child(name, parent).AddComponent<UILabel>(); }
        static UISprite Sprite(string name, Transform parent) { return Child(name, parent).AddComponent<UISprite>(); }

        /// <summary>A scene loaded as the given level, with 4 star rewards and a 20% cash-pool bonus while the pool is full.</summary>
        public static MissionScene Build(string scene, string levelName, Action<MissionScene> before = null)
        {
            GameManager.Pause = new Pause();
            Application.LoadLevel(scene);
            EngineDriver.Frame();

            var s = new MissionScene();
            Application.logMessageReceived += (m, st, t) => { if (t == LogType.Exception) s.exceptions.Add(m); };
            s.level = new LevelData
            {
                name = levelName, toScene = scene, cashPool = 10000,
                missionGoal = new MissionGoal
                {
                    healthGoal = new MissionGoal.Goal { bronze = 0.2f, silver = 0.5f, gold = 1f },
                    timeGoal = new MissionGoal.Goal { bronze = 120, silver = 90, gold = 60 },
                    xpGoal = new MissionGoal.Goal { bronze = 0, silver = 50, gold = 100 },
                },
            };
            LevelManager.CurrentLevelData = s.level;
            Make<LevelManager>("LevelManager", m => { m.levels.Add(new LevelData { name = "Tutorial", toScene = "Tutorial", missionGoal = new MissionGoal() }); m.levels.Add(s.level); });
            Make<StarManager>("StarManager", m =>
            {
                m.starTitles.Add(new StarManager.StarTitle { name = "Rookie", minStars = 0 });
                m.starTitles.Add(new StarManager.StarTitle { name = "Street Racer", minStars = 3 });
                for (int i = 1; i <= 5; i++) m.starScores.Add(new StarManager.StarScore(0, i * 100, i) { researchPoints = i * 10 });
            });
            Make<DryOutManager>("DryOutManager", m => m.rewardMaps = new[]
            {
                new RewardMap { cashPoolPercentFrom = 50, cashPoolPercentTo = 100, rewardMultiplierPercent = 20 },
            });
            Make<EventTrackingManager>("EventTrackingManager");
            Make<GameManager>("GameManager", m => m._interfaceSettings = new GameManager.InterfaceSettings());
            Make<CameraManager>("CameraManager", m => m.zoom.zooms.Add(new CameraManager.CameraZoom.Zoom { curve = AnimationCurve.Linear(0, 0, 1, 1) }));
            s.missionText = Make<MissionText>("MissionText", m => m.label = Label("Text", m.transform));

            s.carObject = new GameObject("PlayerCar");
            s.carObject.tag = "Player";
            s.carObject.SetActive(false);
            s.carObject.AddComponent<Rigidbody>();
            s.carObject.AddComponent<EVP.VehicleController>();
            s.car = s.carObject.AddComponent<Car>();
            s.car.pattern = ScriptableObject.CreateInstance<PlayerCarPattern>();
            s.car.pattern.model = "Tutorial";
            s.car.pattern.carSkins = new CarSkin[0];
            s.health = s.carObject.AddComponent<HealthController>();
            s.carObject.AddComponent<CruiseCamera>();
            s.chase = s.carObject.AddComponent<CruiseChaseController>();
            s.carObject.AddComponent<CBController>();
            s.carObject.SetActive(true);
            Make<Player>("Player", p => { p.car = s.car; p.ignoreCarPattern = true; p.carCollection = ScriptableObject.CreateInstance<PlayerCarCollection>(); });

            s.topPanel = Make<TopPanel>("TopPanel", t => t.settings.ui.level = new TopPanel.UILevel());
            s.timer = Make<TimerUI>("TimerUI", t =>
            {
                t.uiPanel = t.gameObject.AddComponent<UIPanel>();
                t.time = Label("Time", t.transform);
                t.fullScreenTime = Label("FullScreenTime", t.transform);
                t.timeBg = Sprite("TimeBg", t.transform);
                t.timeIcon = Sprite("TimeIcon", t.transform);
            });

            s.rankUp = Make<UIRankUP>("RankUp", r =>
            {
                r.panel = Child("Panel", r.transform).AddComponent<UIPanel>();
                r.uiTitle = Label("Title", r.panel.transform);
                r.uiReward = Label("Reward", r.panel.transform);
            });

            var fader = Make<UIFader>("UIFader", f =>
            {
                f.panel = f.gameObject.AddComponent<UIPanel>();
                f.fadeInCurve = AnimationCurve.Linear(0, 0, 1, 1);
                f.fadeOutCurve = AnimationCurve.Linear(0, 1, 1, 0);
            });
            s.fade = Make<SceneFadeInOut>("SceneFadeInOut", f =>
            {
                f.uiFader = fader;
                f.UILoadScenePrefabs = new GameObject[0];
                f.UIHideOnFade = new GameObject[0];
                f.UIShowOnTransition = new GameObject[0];
                f.UIFadeInOnStart = new GameObject[0];
                f.UIHideOnPause = new GameObject[0];
            });

            s.chaseSpawn = Make<ChaseSpawnManager>("ChaseSpawnManager", m => m.prefabs = new List<GameObject>());
            s.tutorialUI = new GameObject("TutorialUI");
            s.tutorialUI.SetActive(false);
            before?.Invoke(s);
            s.result = Make<MissionResultUI>("MissionResultUI", r => { r.ui = ResultScreen(r.transform); r.formats = new MissionResultUI.Formats(); });
            return s;
        }

        static MissionResultUI.UI ResultScreen(Transform root)
        {
            var ui = new MissionResultUI.UI();
            Child("Panel", root).AddComponent<UIPanel>();
            MissionResultUI.SuccessResultUI Success(string n) => new MissionResultUI.SuccessResultUI
            {
                container = Child(n, root), damageLabel = Label(n + "Damage", root), timeLabel = Label(n + "Time", root), smashLabel = Label(n + "Smash", root),
            };
            MissionResultUI.ResultUI Fail(string n) => new MissionResultUI.ResultUI
            {
                container = Child(n, root), damageLabel = Label(n + "Damage", root), timeLabel = Label(n + "Time", root), smashLabel = Label(n + "Smash", root),
            };
            ui.successDamage = Success("SuccessDamage");
            ui.successTime = Success("SuccessTime");
            ui.successSmash = Success("SuccessSmash");
            ui.failTime = Fail("FailTime");
            ui.failDamage = Fail("FailDamage");
            foreach (var r in new MissionResultUI.ResultUI[] { ui.successDamage, ui.successTime, ui.successSmash, ui.failTime, ui.failDamage }) r.container.SetActive(false);
            ui.payoutCash = Label("PayoutCash", root);
            ui.payoutGold = Label("PayoutGold", root);
            ui.payoutResearch = Label("PayoutResearch", root);
            ui.confirmButton = Child("Continue", root);
            ui.restartButton = Child("Restart", root);
            ui.stars = new UISprite[5];
            ui.bonusStars = new UISprite[5];
            for (int i = 0; i < 5; i++) { ui.stars[i] = Sprite("Star" + i, root); ui.bonusStars[i] = Sprite("BonusStar" + i, root); }
            ui.successShields = Child("SuccessShields", root);
            ui.bonusShield = Child("BonusShield", root);
            ui.cashPoollabel = Label("CashPool", root);
            ui.shields = new[] { "Center", "Left", "Right" }.Select(n => new MissionResultUI.UIShield
            {
                name = n, goldShield = Child(n + "Gold", root), silverShield = Child(n + "Silver", root),
                bronzeShield = Child(n + "Bronze", root), brokenShield = Child(n + "Broken", root),
            }).ToArray();
            return ui;
        }

        public static List<MissionWaypoint> Route(string name, int count)
        {
            return Enumerable.Range(0, count).Select(i => Make<MissionWaypoint>(name + i)).ToList();
        }

        /// <summary>The player's car drives into a trigger: the engine calls the trigger's OnTriggerEnter with the car's collider.</summary>
        public Collider CarCollider => carObject.GetComponent<Collider>() ?? carObject.AddComponent<BoxCollider>();

        public static void Enter(MonoBehaviour trigger, Collider other)
        {
            var m = trigger.GetType().GetMethod("OnTriggerEnter", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
            m.Invoke(trigger, new object[] { other });
        }
    }
}
