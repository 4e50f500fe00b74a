using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;
using ZalreLia.GameVariables;
using ZalreLia.IAPVerification;
using ZalreLia.Utilities;

namespace ZalreLia {
    public abstract class PluginsManager : MonoBehaviour {
        //Attribute & Objects

        private const string CLASS_NAME = "PluginsManager.";
        private const string FILE_NAME_GAME_VARIABLES = "rg_game_variables.txt";

        protected static PluginsManager _instance = null;
        protected static Plateform selectedPlateform = Plateform.Android;

        private static Dictionary<string, string> gameVariables = null;
        private static int gameVariableFileDownloadTimeOut = 10;

        //MonoBehaviour's Function
        protected virtual void Awake() {
            if (_instance != null && _instance != this) {
                ZalreLiaLogs.Log(CLASS_NAME + "Awake()->>Already exists, destroying the copy");
                Destroy(gameObject);
                return;
            }
            _instance = this;
            DontDestroyOnLoad(gameObject);
        }

        //Functions
        protected virtual void InitializeAllZalreLia() {
            selectedPlateform = GetPlatform();
            ZalreLiaLogs.Log(CLASS_NAME + "InitializeAllZalreLia()->>Platform: " + selectedPlateform);
        }

        protected abstract UnityEngine.Object LoadAssetBundle(AssetBundle ab, string name, Type type);
        protected abstract void SetPushNotificationStateForIOS(bool state);
        public abstract Plateform GetPlatform();
        public abstract string GetZalreLiaDataFolder();

        // Config read from external storage, e.g. {"debug": true}
        protected void ManageZalreLiaDebugger(string config) {
            Dictionary<string, object> configDict =
                string.IsNullOrEmpty(config) ? null : Json.Deserialize(config) as Dictionary<string, object>;
            ZalreLiaLogs.isZalreLiaDebugOn = Util.GetObjectFromJson(configDict, "debug", false) is bool debug && debug;
        }

        // A file of the plugins: the downloaded copy in the data folder, else the one shipped in Resources.
        public static string GetFileData(string fileName) {
            string folder = _instance != null ? _instance.GetZalreLiaDataFolder() : null;
            if (!string.IsNullOrEmpty(folder) && File.Exists(Path.Combine(folder, fileName))) {
                ZalreLiaLogs.Log(CLASS_NAME + "GetFileData()->>From data folder: " + fileName);
                return File.ReadAllText(Path.Combine(folder, fileName));
            }
            TextAsset asset = Resources.Load(Path.GetFileNameWithoutExtension(fileName)) as TextAsset;
            ZalreLiaLogs.Log(CLASS_NAME + "GetFileData()->>From Resources: " + fileName + (asset != null ? "" : " (not found)"));
            return asset != null ? asset.text : null;
        }

        public static string GetVariableValue(string name) {
            string value = null;
            if (gameVariables != null && name != null) {
                gameVariables.TryGetValue(name, out value);
            }
            return value;
        }

        public static void SetGameVariableFileDownloadTimeOut(int seconds) {
            gameVariableFileDownloadTimeOut = seconds;
            ZalreLiaLogs.Log(CLASS_NAME + "SetGameVariableFileDownloadTimeOut()->>" + seconds);
        }

        public static void InitializeRGGameVariablesPlugin() {
            Dictionary<string, object> fileDict = null;
            string data = GetFileData(FILE_NAME_GAME_VARIABLES);
            if (!string.IsNullOrEmpty(data)) {
                fileDict = Json.Deserialize(data) as Dictionary<string, object>;
            }
            gameVariables = new Dictionary<string, string>();
            if (fileDict == null) {
                ZalreLiaLogs.LogImportant(CLASS_NAME + "InitializeRGGameVariablesPlugin()->>No game variables in " + FILE_NAME_GAME_VARIABLES);
                return;
            }
            foreach (var item in fileDict) {
                gameVariables[item.Key] = Convert.ToString(item.Value, CultureInfo.InvariantCulture);
            }
            ZalreLiaLogs.Log(CLASS_NAME + "InitializeRGGameVariablesPlugin()->>Variables: " + Json.Serialize(fileDict));
            GameVariableAPI.FileDownloadComplete(FILE_NAME_GAME_VARIABLES);
        }

        public static void InitializeRGPricingTool() {
            ZalreLiaLogs.Log(CLASS_NAME + "InitializeRGPricingTool()->>Initialized");
        }

        public static void InitializeRGAnalytics() {
            RGAnalytics.Initialize();
        }

        protected static class IAPVerificationManager {
            public static bool IsReceiptAuthentic(string productIdentifier, string purchaseToken,
                PurchaseDetails purchaseDetails, int timeoutInSeconds) {
                bool authentic = ReceiptVerificationServer.IsReceiptAuthentic(productIdentifier, purchaseToken, timeoutInSeconds);
                ZalreLiaLogs.Log(CLASS_NAME + "IsReceiptAuthentic()->>" + productIdentifier + ": " + authentic);
                return authentic;
            }
        }
    }
}
