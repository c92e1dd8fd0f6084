// Stand-in for Anti-Cheat Toolkit's ObscuredPrefs (CodeStage.AntiCheat.ObscuredTypes): string
// encryption with a key (XOR with a key-derived pad, checksum, Base64) and its share of PlayerPrefs.
using System;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    public static class ObscuredPrefs
    {
        public static string EncryptStringValue(string key, string value)
        {
            byte[] plain = Encoding.UTF8.GetBytes(value ?? "");
            byte[] data = new byte[plain.Length + 4];
            plain.CopyTo(data, 0);
            Array.Copy(SHA256.HashData(plain), 0, data, plain.Length, 4);
            return Convert.ToBase64String(Xor(data, key));
        }

        /// <summary>Returns null when the input is empty or was not encrypted with this key.</summary>
        public static string DecryptStringValue(string key, string encryptedInput)
        {
            if (string.IsNullOrEmpty(encryptedInput)) return null;
            byte[] data;
            try { data = Xor(Convert.FromBase64String(encryptedInput), key); }
            catch (FormatException) { return null; }
            if (data.Length < 4) return null;
            byte[] check = SHA256.HashData(new ReadOnlySpan<byte>(data, 0, data.Length - 4));
            for (int i = 0; i < 4; i++) if (check[i] != data[data.Length - 4 + i]) return null;
            return Encoding.UTF8.GetString(data, 0, data.Length - 4);
        }

        /// <summary>ObscuredPrefs live in PlayerPrefs, so deleting all of them clears PlayerPrefs.</summary>
        public static void DeleteAll() { PlayerPrefs.DeleteAll(); }

        static byte[] Xor(byte[] data, string key)
        {
            byte[] pad = SHA256.HashData(Encoding.UTF8.GetBytes(key ?? ""));
            for (int i = 0; i < data.Length; i++) data[i] ^= pad[i % pad.Length];
            return data;
        }
    }
}
