// Stand-in for the studio's Android native plugin (Java side): nothing to bind; the app data folder is
// Application.persistentDataPath.
using UnityEngine;

namespace ZalreLia {
    public static class RGAndroidNativeManager {
        public static void Initilize() {
        }
    }

    public static class DeviceInfoAndroid {
        public static void Initialize() {
        }
    }

    public static class AndroidNativeManager {
        public static string GetAppDataDir() {
            return Application.persistentDataPath;
        }
    }
}
