// Stand-in for UnityEngine's PlayerPrefs: kept in <persistentDataPath>/PlayerPrefs.xml (headless; see README).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static Dictionary<string, object> prefs;

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.xml"); } }

        static Dictionary<string, object> Prefs { get { if (prefs == null) Reload(); return prefs; } }

        /// <summary>
        /// Not part of Unity's API: rereads the XML file, starting from an empty set. A missing
        /// file leaves the set empty. A read or parse failure is logged as a warning and keeps the
        /// entries read before it.
        /// </summary>
        internal static void Reload()
        {
            prefs = new Dictionary<string, object>();
            if (!File.Exists(FilePath)) return;
            try {
                var doc = new XmlDocument();
                doc.Load(FilePath);
                foreach (XmlNode n in doc.DocumentElement.ChildNodes) {
                    var e = n as XmlElement;
                    if (e == null) continue;
                    string key = e.GetAttribute("key"), v = e.InnerText;
                    if (e.Name == "int") prefs[key] = int.Parse(v, CultureInfo.InvariantCulture);
                    else if (e.Name == "float") prefs[key] = float.Parse(v, CultureInfo.InvariantCulture);
                    else prefs[key] = v;
                }
            } catch (Exception e) {
                Debug.LogWarning("PlayerPrefs: cannot read " + FilePath + ": " + e.Message);
            }
        }

        public static void Save()
        {
            var doc = new XmlDocument();
            XmlElement root = doc.CreateElement("PlayerPrefs");
            doc.AppendChild(root);
            foreach (var p in Prefs) {
                XmlElement e = doc.CreateElement(p.Value is int ? "int" : p.Value is float ? "float" : "string");
                e.SetAttribute("key", p.Key);
                e.InnerText = p.Value is float ? ((float)p.Value).ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(p.Value, CultureInfo.InvariantCulture);
                root.AppendChild(e);
            }
            doc.Save(FilePath);
        }

        static T Get<T>(string key, T defaultValue)
        {
            object v;
            return Prefs.TryGetValue(key, out v) && v is T ? (T)v : defaultValue;
        }

        public static int GetInt(string key) { return Get(key, 0); }
        public static int GetInt(string key, int defaultValue) { return Get(key, defaultValue); }
        public static float GetFloat(string key) { return Get(key, 0f); }
        public static float GetFloat(string key, float defaultValue) { return Get(key, defaultValue); }
        public static string GetString(string key) { return Get(key, ""); }
        public static string GetString(string key, string defaultValue) { return Get(key, defaultValue); }
        public static void SetInt(string key, int value) { Prefs[key] = value; }
        public static void SetFloat(string key, float value) { Prefs[key] = value; }
        public static void SetString(string key, string value) { Prefs[key] = value ?? ""; }
        public static bool HasKey(string key) { return Prefs.ContainsKey(key); }
        public static void DeleteKey(string key) { Prefs.Remove(key); }
        public static void DeleteAll() { Prefs.Clear(); }
    }
}
