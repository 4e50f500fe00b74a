using UnityEngine;

namespace ZalreLia.Utilities {
    public static class ZalreLiaLogs {
        // Turned on by ZalreLiaConfig.txt (see PluginsManager.ManageZalreLiaDebugger)
        public static bool isZalreLiaDebugOn = false;

        public static void Log(string message) {
            if (isZalreLiaDebugOn) {
                Debug.Log("ZalreLia: " + message);
            }
        }

        public static void LogImportant(string message) {
            Debug.Log("ZalreLia: " + message);
        }
    }
}
