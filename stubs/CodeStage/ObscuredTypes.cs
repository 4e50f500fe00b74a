// Stand-in for the CodeStage Anti-Cheat Toolkit's obscured types (CodeStage.AntiCheat.ObscuredTypes):
// ObscuredInt, ObscuredFloat, ObscuredBool, ObscuredString. Each keeps its value XOR-ed with a random
// key of its own and converts to and from its plain type. A plain copy is kept beside it as a honeypot,
// as the toolkit does: if that copy no longer matches, ObscuredCheatingDetector is told.
using System;
using CodeStage.AntiCheat.Detectors;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    internal static class ObscuredKey
    {
        public static int Next() { return Random.Shared.Next(1, int.MaxValue); }
    }

    [Serializable]
    public struct ObscuredInt : IEquatable<ObscuredInt>
    {
        private int currentCryptoKey;
        private int hiddenValue;
        private int fakeValue;

        public ObscuredInt(int value)
        {
            currentCryptoKey = ObscuredKey.Next();
            hiddenValue = value ^ currentCryptoKey;
            fakeValue = value;
        }

        private int GetDecrypted()
        {
            int value = hiddenValue ^ currentCryptoKey;
            if (value != fakeValue) ObscuredCheatingDetector.ReportCheat();
            return value;
        }

        public static implicit operator ObscuredInt(int value) { return new ObscuredInt(value); }
        public static implicit operator int(ObscuredInt value) { return value.GetDecrypted(); }
        public static ObscuredInt operator ++(ObscuredInt input) { return new ObscuredInt(input.GetDecrypted() + 1); }
        public static ObscuredInt operator --(ObscuredInt input) { return new ObscuredInt(input.GetDecrypted() - 1); }

        public bool Equals(ObscuredInt other) { return GetDecrypted() == other.GetDecrypted(); }
        public override bool Equals(object obj) { return obj is ObscuredInt o && Equals(o); }
        public override int GetHashCode() { return GetDecrypted().GetHashCode(); }
        public override string ToString() { return GetDecrypted().ToString(); }
    }

    [Serializable]
    public struct ObscuredFloat : IEquatable<ObscuredFloat>
    {
        private int currentCryptoKey;
        private int hiddenValue;
        private float fakeValue;

        public ObscuredFloat(float value)
        {
            currentCryptoKey = ObscuredKey.Next();
            hiddenValue = BitConverter.SingleToInt32Bits(value) ^ currentCryptoKey;
            fakeValue = value;
        }

        private float GetDecrypted()
        {
            float value = BitConverter.Int32BitsToSingle(hiddenValue ^ currentCryptoKey);
            if (!value.Equals(fakeValue)) ObscuredCheatingDetector.ReportCheat();
            return value;
        }

        public static implicit operator ObscuredFloat(float value) { return new ObscuredFloat(value); }
        public static implicit operator float(ObscuredFloat value) { return value.GetDecrypted(); }
        public static ObscuredFloat operator ++(ObscuredFloat input) { return new ObscuredFloat(input.GetDecrypted() + 1f); }
        public static ObscuredFloat operator --(ObscuredFloat input) { return new ObscuredFloat(input.GetDecrypted() - 1f); }

        public bool Equals(ObscuredFloat other) { return GetDecrypted().Equals(other.GetDecrypted()); }
        public override bool Equals(object obj) { return obj is ObscuredFloat o && Equals(o); }
        public override int GetHashCode() { return GetDecrypted().GetHashCode(); }
        public override string ToString() { return GetDecrypted().ToString(); }
    }

    [Serializable]
    public struct ObscuredBool : IEquatable<ObscuredBool>
    {
        private int currentCryptoKey;
        private int hiddenValue;
        private bool fakeValue;

        public ObscuredBool(bool value)
        {
            currentCryptoKey = ObscuredKey.Next();
            hiddenValue = (value ? 1 : 0) ^ currentCryptoKey;
            fakeValue = value;
        }

        private bool GetDecrypted()
        {
            bool value = (hiddenValue ^ currentCryptoKey) != 0;
            if (value != fakeValue) ObscuredCheatingDetector.ReportCheat();
            return value;
        }

        public static implicit operator ObscuredBool(bool value) { return new ObscuredBool(value); }
        public static implicit operator bool(ObscuredBool value) { return value.GetDecrypted(); }

        public bool Equals(ObscuredBool other) { return GetDecrypted() == other.GetDecrypted(); }
        public override bool Equals(object obj) { return obj is ObscuredBool o && Equals(o); }
        public override int GetHashCode() { return GetDecrypted().GetHashCode(); }
        public override string ToString() { return GetDecrypted().ToString(); }
    }

    [Serializable]
    public sealed class ObscuredString : IEquatable<ObscuredString>
    {
        private readonly int currentCryptoKey;
        private readonly char[] hiddenValue;
        private readonly string fakeValue;

        private ObscuredString(string value)
        {
            currentCryptoKey = ObscuredKey.Next();
            hiddenValue = Crypt(value.ToCharArray(), currentCryptoKey);
            fakeValue = value;
        }

        private static char[] Crypt(char[] chars, int key)
        {
            for (int i = 0; i < chars.Length; i++)
                chars[i] = (char)(chars[i] ^ (char)((key >> (i % 4 * 8)) & 0xFF));
            return chars;
        }

        private string GetDecrypted()
        {
            string value = new string(Crypt((char[])hiddenValue.Clone(), currentCryptoKey));
            if (value != fakeValue) ObscuredCheatingDetector.ReportCheat();
            return value;
        }

        public static implicit operator ObscuredString(string value) { return value == null ? null : new ObscuredString(value); }
        public static implicit operator string(ObscuredString value) { return value == null ? null : value.GetDecrypted(); }

        public bool Equals(ObscuredString other) { return other != null && GetDecrypted() == other.GetDecrypted(); }
        public override bool Equals(object obj) { return Equals(obj as ObscuredString); }
        public override int GetHashCode() { return GetDecrypted().GetHashCode(); }
        public override string ToString() { return GetDecrypted(); }
    }
}
