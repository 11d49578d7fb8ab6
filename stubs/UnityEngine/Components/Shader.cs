// Stand-in for UnityEngine's Shader (headless: a name; Find always answers; see README).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> found = new Dictionary<string, Shader>();

        public Shader() { }

        public static Shader Find(string name)
        {
            lock (found) {
                Shader s;
                if (!found.TryGetValue(name ?? "", out s)) {
                    s = new Shader { name = name ?? "" };
                    found[name ?? ""] = s;
                }
                return s;
            }
        }
    }
}
