// Stand-in for UnityEngine's Resources: text files under <base dir>/Resources, blank placeholders for art (headless; see README).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly string[] TextExtensions = { ".xml", ".txt", ".json", ".bytes", ".csv", ".html", ".htm", ".yaml", ".fnt" };
        static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

        internal static void Clear() { cache.Clear(); }

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

        public static Object Load(string path, Type type)
        {
            string key = type.FullName + ":" + path.ToLowerInvariant();
            Object found;
            if (cache.TryGetValue(key, out found) && found) return found;
            found = Find(path, type);
            if (found != null) cache[key] = found;
            return found;
        }

        public static ResourceRequest LoadAsync(string path) { return LoadAsync(path, typeof(Object)); }
        public static ResourceRequest LoadAsync<T>(string path) where T : Object { return LoadAsync(path, typeof(T)); }
        public static ResourceRequest LoadAsync(string path, Type type) { return new ResourceRequest { loaded = Load(path, type) }; }

        public static void UnloadAsset(Object assetToUnload)
        {
            foreach (var e in new List<KeyValuePair<string, Object>>(cache))
                if (ReferenceEquals(e.Value, assetToUnload)) cache.Remove(e.Key);
        }

        /// <summary>
        /// Unity frees unreferenced assets here, but this stub unloads nothing and returns a new
        /// AsyncOperation.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }

        /// <summary>
        /// Unity returns null when no asset is at the path. Here only a TextAsset request or an
        /// abstract type gives null. Any other type gets a blank placeholder named after the last
        /// path part, whether a file exists or not.
        /// </summary>
        static Object Find(string path, Type type)
        {
            string file = FindFile(path);
            string name = Path.GetFileName(path);
            if (file != null && type.IsAssignableFrom(typeof(TextAsset))
                && Array.IndexOf(TextExtensions, Path.GetExtension(file).ToLowerInvariant()) >= 0)
                return new TextAsset(File.ReadAllBytes(file)) { name = name };
            if (type == typeof(TextAsset)) return null;
            // An untyped load of art is taken as a sprite, what the game's untyped loads ask for.
            if (type == typeof(Object)) type = Type.GetType("UnityEngine.Sprite") ?? type;
            if (type == typeof(GameObject)) return Engine.CreatePrefab(name);
            if (typeof(Component).IsAssignableFrom(type)) return Engine.CreatePrefab(name).AddComponent(type);
            if (type.IsAbstract) return null;
            var placeholder = (Object)Activator.CreateInstance(type, true);
            placeholder.name = name;
            return placeholder;
        }

        // The file whose path without extension matches, case-insensitively, under <base dir>/Resources.
        static string FindFile(string path)
        {
            string dir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources");
            string[] parts = path.Replace('\\', '/').Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < parts.Length && Directory.Exists(dir); i++) {
                bool last = i == parts.Length - 1;
                string match = null;
                foreach (string entry in last ? Directory.GetFiles(dir) : Directory.GetDirectories(dir)) {
                    string n = last ? Path.GetFileNameWithoutExtension(entry) : Path.GetFileName(entry);
                    if (!string.Equals(n, parts[i], StringComparison.OrdinalIgnoreCase) || entry.EndsWith(".meta")) continue;
                    if (match == null || Array.IndexOf(TextExtensions, Path.GetExtension(entry).ToLowerInvariant()) >= 0) match = entry;
                }
                if (match == null) return null;
                if (last) return match;
                dir = match;
            }
            return null;
        }
    }
}
