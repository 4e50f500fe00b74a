using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using LitJson;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // SERVER-1 (the game-service account), SERVER-2 (car upgrades synced with the service).
    public class ServerTests : ChatAndUsersServiceTest
    {
        // ---- SERVER-1 ----

        public enum StoredKey { None, Unknown, Unnamed, Named }

        /// <summary>The scene's account check: the name window (hidden by its Start, the player has a local name), whose
        /// input submits to UserAuthentication.setUserName, and UserAuthentication.</summary>
        SetNameWindow Authenticate()
        {
            ServerBehaviour.isAuthenticated = false;
            Make<Player>("Player");
            var window = Make<SetNameWindow>("SetNameWindow", w =>
            {
                w.panel = w.gameObject.AddComponent<UIPanel>();
                w.nameInput = Child<UIInput>(w, "NameInput");
            });
            window.nameInput.eventReceiver = Make<UserAuthentication>("UserAuthentication", PointAtService).gameObject;
            window.nameInput.functionName = "setUserName";
            return window;
        }

        [Theory]
        [InlineData(StoredKey.None, true, true)]
        [InlineData(StoredKey.Unknown, true, true)]
        [InlineData(StoredKey.Unnamed, false, true)]
        [InlineData(StoredKey.Named, false, false)]
        public void AccountIsCheckedMadeWhenMissingAndTheNameWindowAsksForAName(StoredKey stored, bool newKey, bool nameWindow)
        {
            string key = stored == StoredKey.Unknown ? "0123456789abcdef0123456789abcdef"
                : stored == StoredKey.Unnamed ? Send("users/create/Android")
                : stored == StoredKey.Named ? Account("Ace") : null;
            if (key != null) ObscuredPrefs.SetString("ServerUserKey", key);

            var window = Authenticate();
            Assert.True(EngineDriver.RunUntil(() => ServerBehaviour.isAuthenticated));
            EngineDriver.Frame();

            string now = ObscuredPrefs.GetString("ServerUserKey");
            Assert.False(string.IsNullOrEmpty(now));
            Assert.Equal(newKey, now != key);
            Assert.Equal(nameWindow, window.gameObject.activeSelf);
            Assert.Contains("GET /unityws/users/verify/Android/" + (key ?? "new"), server.requests);
            if (!nameWindow) return;

            window.nameInput.Insert("Ace");
            window.nameInput.Submit();
            Answered("users/name/" + now + "/Ace");
            Assert.Equal("true", Send("users/verify/Android/" + now));
            Assert.Equal("Ace", (string)Newtonsoft.Json.Linq.JObject.Parse(Send("users/get/" + now))["name"]);
        }

        // ---- SERVER-2 ----

        const string CarName = "Tutorial", SecondCar = "Audi_A1";

        static CarData Upgrades(int engine, int grip)
        {
            var data = new CarData();
            data.componentUpgrades[0].upgradedIndex = engine;
            data.componentUpgrades[1].upgradedIndex = grip;
            data.carSkins.Add(new CarSkinData(true, true, "red"));
            return data;
        }

        /// <summary>The player's row of a car in MGData player_car, as CarType.saveData keeps it.</summary>
        static void StoreLocally(CarData data, string carName = CarName)
        {
            var table = MGData.db.getTable("player_car");
            if (table == null)
            {
                table = new MGDataTable("player_car");
                MGData.db.addTable(table);
            }
            var row = table.getRow(new MGCell("player_car_player_id", PlayerLocalData.ID), new MGCell("player_car_car_name", carName));
            if (row == null)
            {
                row = new MGRow();
                row.addCell(new MGCell("player_car_player_id", PlayerLocalData.ID));
                row.addCell(new MGCell("player_car_car_name", carName));
                row.addCell(new MGCell("player_car_car_data", string.Empty));
                table.addRow(row);
            }
            row.getCell("player_car_car_data").value = JsonMapper.ToJson(data);
            MGData.Save(MGData.db);
        }

        static MGRow[] LocalRows()
        {
            return MGData.db.getTable("player_car").getRows(new MGCell("player_car_player_id", PlayerLocalData.ID));
        }

        /// <summary>The garage's sync object: CarDataServerSync with its save and load actions, and the UI action it runs after a load.</summary>
        (SaveToServerAction save, LoadFromServerAction load, GameObject refreshed) SyncScene()
        {
            var player = Make<Player>("Player");
            var pattern = ScriptableObject.CreateInstance<PlayerCarPattern>();
            pattern.merk = string.Empty;
            pattern.model = CarName;
            pattern.carSkins = new CarSkin[0];
            var car = new GameObject("PlayerCar");
            car.SetActive(false);
            player.car = car.AddComponent<Car>();
            player.car.pattern = pattern;

            var refreshed = new GameObject("UpgradesRefreshed");
            refreshed.SetActive(false);
            var sync = Make<CarDataServerSync>("CarDataServerSync", s =>
            {
                PointAtService(s);
                var show = s.gameObject.AddComponent<ActiveDeactiveGameObjectsAction>();
                show.items = new[] { new ActiveDeactiveGameObjectsAction.Item { gameObject = refreshed, action = ActiveDeactiveGameObjectsAction.Item.Action.Show } };
                s.updateUiActions = new System.Collections.Generic.List<Action> { show };
                s.gameObject.AddComponent<SaveToServerAction>();
                s.gameObject.AddComponent<LoadFromServerAction>();
            });
            return (sync.GetComponent<SaveToServerAction>(), sync.GetComponent<LoadFromServerAction>(), refreshed);
        }

        [Fact]
        public void CarUpgradesOfTwoCarsSavedToTheServerReplaceTheLocalOnesOnLoad()
        {
            MyAccount("Ace");
            StoreLocally(Upgrades(engine: 2, grip: 1));
            StoreLocally(Upgrades(engine: 0, grip: 3), SecondCar);
            var scene = SyncScene();

            scene.save.OnEnter();
            Answered("carData/update/");
            StoreLocally(Upgrades(engine: -1, grip: -1));
            StoreLocally(Upgrades(engine: -1, grip: -1), SecondCar);

            scene.load.OnEnter();
            Assert.True(EngineDriver.RunUntil(() => scene.refreshed.activeSelf));
            var cars = LocalRows().ToDictionary(r => r.getCell("player_car_car_name").value, r => JsonMapper.ToObject<CarData>(r.getCell("player_car_car_data").value));
            Assert.Equal(new[] { SecondCar, CarName }, cars.Keys.OrderBy(k => k));
            Assert.Equal(new[] { 2, 1 }, cars[CarName].componentUpgrades.Take(2).Select(c => c.upgradedIndex));
            Assert.Equal(new[] { 0, 3 }, cars[SecondCar].componentUpgrades.Take(2).Select(c => c.upgradedIndex));
            Assert.Equal("red", cars[CarName].carSkins.Single().id);
        }
    }
}
