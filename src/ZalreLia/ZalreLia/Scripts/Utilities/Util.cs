using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

namespace ZalreLia.Utilities {
    public static class Util {
        public static bool IsNetworkAvailable() {
            return Application.internetReachability != NetworkReachability.NotReachable;
        }

        // Text of a file on the device's external storage (the app's external files folder), or null.
        public static string ReadFromExternalStorage_Android(string fileName) {
            string folder = Application.persistentDataPath;
            if (string.IsNullOrEmpty(folder) || !File.Exists(Path.Combine(folder, fileName))) {
                return null;
            }
            return File.ReadAllText(Path.Combine(folder, fileName));
        }

        public static object GetObjectFromJson(Dictionary<string, object> dict, string key, object defaultValue) {
            object value;
            if (dict != null && key != null && dict.TryGetValue(key, out value) && value != null) {
                return value;
            }
            return defaultValue;
        }

        public static string GetStringFromJson(Dictionary<string, object> dict, string key, string defaultValue) {
            object value = GetObjectFromJson(dict, key, null);
            return value != null ? Convert.ToString(value, CultureInfo.InvariantCulture) : defaultValue;
        }

        public static int GetIntFromJson(Dictionary<string, object> dict, string key, int defaultValue) {
            object value = GetObjectFromJson(dict, key, null);
            try {
                return value != null ? Convert.ToInt32(value, CultureInfo.InvariantCulture) : defaultValue;
            } catch (Exception) {
                return defaultValue;
            }
        }
    }
}
