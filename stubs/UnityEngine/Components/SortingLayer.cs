// Stand-in for UnityEngine's SortingLayer (headless: names get ids in the order first seen, "Default" is 0; see README).
using System.Collections.Generic;

namespace UnityEngine
{
    public struct SortingLayer
    {
        static readonly List<string> names = new List<string> { "Default" };

        public static int NameToID(string name)
        {
            if (string.IsNullOrEmpty(name))
                return 0;
            lock (names) {
                int i = names.IndexOf(name);
                if (i < 0) {
                    names.Add(name);
                    i = names.Count - 1;
                }
                return i;
            }
        }

        public static string IDToName(int id)
        {
            lock (names)
                return id >= 0 && id < names.Count ? names[id] : "";
        }
    }
}
