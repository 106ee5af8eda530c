// Stand-in for the anti-cheat prefs library: ObscuredPrefs keeps plain values through PlayerPrefs
// (no encoding), and the obscured value types hold plain values with the conversions the game uses.
using UnityEngine;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    public static class ObscuredPrefs
    {
        /// <summary>
        /// Never read in this stub; the real library uses its crypto key to encrypt what it stores.
        /// </summary>
        public static string CryptoKey;

        public static int GetInt(string key, int defaultValue = 0)
        {
            return PlayerPrefs.GetInt(key, defaultValue);
        }

        public static void SetInt(string key, int value)
        {
            PlayerPrefs.SetInt(key, value);
        }

        public static bool GetBool(string key, bool defaultValue = false)
        {
            // A bool is a plain PlayerPrefs integer here, so only a stored 1 reads as true.
            return PlayerPrefs.GetInt(key, defaultValue ? 1 : 0) == 1;
        }

        public static void SetBool(string key, bool value)
        {
            PlayerPrefs.SetInt(key, value ? 1 : 0);
        }

        public static float GetFloat(string key, float defaultValue = 0)
        {
            return PlayerPrefs.GetFloat(key, defaultValue);
        }

        public static void SetFloat(string key, float value)
        {
            PlayerPrefs.SetFloat(key, value);
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return PlayerPrefs.GetString(key, defaultValue);
        }

        public static void SetString(string key, string value)
        {
            PlayerPrefs.SetString(key, value);
        }

        public static bool HasKey(string key)
        {
            return PlayerPrefs.HasKey(key);
        }

        public static void DeleteKey(string key)
        {
            PlayerPrefs.DeleteKey(key);
        }

        public static void Save()
        {
            PlayerPrefs.Save();
        }
    }

    public struct ObscuredInt
    {
        int value;

        public static implicit operator ObscuredInt(int value)
        {
            return new ObscuredInt { value = value };
        }

        public static implicit operator int(ObscuredInt obscured)
        {
            return obscured.value;
        }

        public static ObscuredInt operator ++(ObscuredInt obscured)
        {
            return obscured.value + 1;
        }

        public static ObscuredInt operator --(ObscuredInt obscured)
        {
            return obscured.value - 1;
        }

        public override string ToString()
        {
            return value.ToString();
        }
    }

    public struct ObscuredBool
    {
        bool value;

        public static implicit operator ObscuredBool(bool value)
        {
            return new ObscuredBool { value = value };
        }

        public static implicit operator bool(ObscuredBool obscured)
        {
            return obscured.value;
        }

        public override string ToString()
        {
            return value.ToString();
        }
    }

    public struct ObscuredString
    {
        string value;

        public static implicit operator ObscuredString(string value)
        {
            return new ObscuredString { value = value };
        }

        public static implicit operator string(ObscuredString obscured)
        {
            return obscured.value;
        }

        public static bool operator ==(ObscuredString a, ObscuredString b)
        {
            return a.value == b.value;
        }

        public static bool operator !=(ObscuredString a, ObscuredString b)
        {
            return a.value != b.value;
        }

        public override bool Equals(object obj)
        {
            return obj is ObscuredString && ((ObscuredString)obj).value == value;
        }

        public override int GetHashCode()
        {
            return value == null ? 0 : value.GetHashCode();
        }

        public override string ToString()
        {
            return value ?? string.Empty;
        }
    }
}
