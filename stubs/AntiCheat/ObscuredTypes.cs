// Stand-in for Anti-Cheat Toolkit's obscured types (CodeStage.AntiCheat.ObscuredTypes): values kept
// XOR-encrypted with a per-value key beside a plain decoy copy; a read whose decoy no longer matches
// is reported to the cheating detector. JSON carries the plain value.
using System;
using System.Reflection;
using CodeStage.AntiCheat.Detectors;
using Newtonsoft.Json;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    interface IObscured { object Value { get; } }

    /// <summary>Writes an obscured value as its plain value and reads it back through the type's implicit conversion.</summary>
    sealed class ObscuredJsonConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType) { return typeof(IObscured).IsAssignableFrom(objectType); }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            serializer.Serialize(writer, value == null ? null : ((IObscured)value).Value);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            foreach (var m in objectType.GetMethods(BindingFlags.Public | BindingFlags.Static))
                if (m.Name == "op_Implicit" && m.ReturnType == objectType)
                {
                    if (reader.TokenType == JsonToken.Null && !objectType.IsValueType) return null;
                    return m.Invoke(null, new[] { serializer.Deserialize(reader, m.GetParameters()[0].ParameterType) });
                }
            throw new JsonSerializationException("No conversion to " + objectType);
        }
    }

    [JsonConverter(typeof(ObscuredJsonConverter))]
    public struct ObscuredInt : IObscured
    {
        static int s_cryptoKey = 444444;
        int m_key, m_hidden, m_fake;

        public static void SetNewCryptoKey(int newKey) { s_cryptoKey = newKey; }

        int Decrypt() { int v = m_hidden ^ m_key; ObscuredCheatingDetector.Check(v != m_fake); return v; }
        object IObscured.Value { get { return Decrypt(); } }
        public override string ToString() { return Decrypt().ToString(); }

        public static implicit operator ObscuredInt(int value) { return new ObscuredInt { m_key = s_cryptoKey, m_hidden = value ^ s_cryptoKey, m_fake = value }; }
        public static implicit operator int(ObscuredInt value) { return value.Decrypt(); }
    }

    [JsonConverter(typeof(ObscuredJsonConverter))]
    public struct ObscuredUInt : IObscured
    {
        static uint s_cryptoKey = 240513;
        uint m_key, m_hidden, m_fake;

        uint Decrypt() { uint v = m_hidden ^ m_key; ObscuredCheatingDetector.Check(v != m_fake); return v; }
        object IObscured.Value { get { return Decrypt(); } }
        public override string ToString() { return Decrypt().ToString(); }

        public static implicit operator ObscuredUInt(uint value) { return new ObscuredUInt { m_key = s_cryptoKey, m_hidden = value ^ s_cryptoKey, m_fake = value }; }
        public static implicit operator uint(ObscuredUInt value) { return value.Decrypt(); }
    }

    [JsonConverter(typeof(ObscuredJsonConverter))]
    public struct ObscuredLong : IObscured
    {
        static long s_cryptoKey = 444442L;
        long m_key, m_hidden, m_fake;

        long Decrypt() { long v = m_hidden ^ m_key; ObscuredCheatingDetector.Check(v != m_fake); return v; }
        object IObscured.Value { get { return Decrypt(); } }
        public override string ToString() { return Decrypt().ToString(); }

        public static implicit operator ObscuredLong(long value) { return new ObscuredLong { m_key = s_cryptoKey, m_hidden = value ^ s_cryptoKey, m_fake = value }; }
        public static implicit operator long(ObscuredLong value) { return value.Decrypt(); }
    }

    [JsonConverter(typeof(ObscuredJsonConverter))]
    public struct ObscuredBool : IObscured
    {
        static byte s_cryptoKey = 215;
        int m_hidden; byte m_key; bool m_fake;

        bool Decrypt() { bool v = (m_hidden ^ m_key) != 0; ObscuredCheatingDetector.Check(v != m_fake); return v; }
        object IObscured.Value { get { return Decrypt(); } }
        public override string ToString() { return Decrypt().ToString(); }

        public static implicit operator ObscuredBool(bool value) { return new ObscuredBool { m_key = s_cryptoKey, m_hidden = (value ? 1 : 0) ^ s_cryptoKey, m_fake = value }; }
        public static implicit operator bool(ObscuredBool value) { return value.Decrypt(); }
    }

    /// <summary>Only the key is set by the game; it is kept for floats made after SetNewCryptoKey.</summary>
    public struct ObscuredFloat
    {
        static int s_cryptoKey = 230887;
        /// <summary>
        /// In Anti-Cheat Toolkit, ObscuredFloat is a struct holding an encrypted float with
        /// conversions to and from float; this stub holds no value at all, so a key passed here is
        /// stored and never read.
        /// </summary>
        public static void SetNewCryptoKey(int newKey) { s_cryptoKey = newKey; }
    }

    [JsonConverter(typeof(ObscuredJsonConverter))]
    public sealed class ObscuredString : IObscured
    {
        static string s_cryptoKey = "4441";
        readonly string m_key, m_fake;
        readonly char[] m_hidden;

        ObscuredString(string value)
        {
            m_key = s_cryptoKey;
            m_hidden = Xor(value.ToCharArray(), m_key);
            m_fake = value;
        }

        public static void SetNewCryptoKey(string newKey) { s_cryptoKey = string.IsNullOrEmpty(newKey) ? "4441" : newKey; }

        static char[] Xor(char[] chars, string key)
        {
            for (int i = 0; i < chars.Length; i++) chars[i] = (char)(chars[i] ^ key[i % key.Length]);
            return chars;
        }

        string Decrypt() { string v = new string(Xor((char[])m_hidden.Clone(), m_key)); ObscuredCheatingDetector.Check(v != m_fake); return v; }
        object IObscured.Value { get { return Decrypt(); } }
        public override string ToString() { return Decrypt(); }

        public static implicit operator ObscuredString(string value) { return value == null ? null : new ObscuredString(value); }
        public static implicit operator string(ObscuredString value) { return value == null ? null : value.Decrypt(); }
    }
}
