// Stand-in for the CodeStage Anti-Cheat Toolkit's ObscuredPrefs (in CodeStage.AntiCheat.ObscuredTypes,
// where the game's callers find it). Keys and values are XOR-ed with a crypto key and kept as Base64
// strings in UnityEngine.PlayerPrefs, so the saves last between starts as PlayerPrefs do.
using System;
using System.Globalization;
using System.Text;
using UnityEngine;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    public static class ObscuredPrefs
    {
        private const string CryptoKey = "e806f6";

        private static byte[] Crypt(byte[] data, string key)
        {
            byte[] k = Encoding.UTF8.GetBytes(key);
            for (int i = 0; i < data.Length; i++)
                data[i] ^= k[i % k.Length];
            return data;
        }

        private static string PrefsKey(string key)
        {
            return Convert.ToBase64String(Crypt(Encoding.UTF8.GetBytes(key), CryptoKey));
        }

        private static void SetRaw(string key, string value)
        {
            PlayerPrefs.SetString(PrefsKey(key), Convert.ToBase64String(Crypt(Encoding.UTF8.GetBytes(value), key + CryptoKey)));
        }

        private static string GetRaw(string key)
        {
            string prefsKey = PrefsKey(key);
            if (!PlayerPrefs.HasKey(prefsKey)) return null;
            try
            {
                return Encoding.UTF8.GetString(Crypt(Convert.FromBase64String(PlayerPrefs.GetString(prefsKey)), key + CryptoKey));
            }
            catch (FormatException)
            {
                return null;
            }
        }

        public static void SetInt(string key, int value) { SetRaw(key, value.ToString(CultureInfo.InvariantCulture)); }

        public static int GetInt(string key, int defaultValue = 0)
        {
            int value;
            return int.TryParse(GetRaw(key), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
        }

        public static void SetFloat(string key, float value) { SetRaw(key, value.ToString("R", CultureInfo.InvariantCulture)); }

        public static float GetFloat(string key, float defaultValue = 0f)
        {
            float value;
            return float.TryParse(GetRaw(key), NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
        }

        public static void SetString(string key, string value) { SetRaw(key, value ?? string.Empty); }

        public static string GetString(string key, string defaultValue = "")
        {
            return GetRaw(key) ?? defaultValue;
        }

        public static bool HasKey(string key) { return PlayerPrefs.HasKey(PrefsKey(key)); }

        public static void DeleteKey(string key) { PlayerPrefs.DeleteKey(PrefsKey(key)); }

        public static void Save() { PlayerPrefs.Save(); }
    }
}
