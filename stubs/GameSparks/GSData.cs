// Stand-in for the GameSparks SDK's GSData: a keyed data tree (strings, numbers, booleans, objects, lists).
using System;
using System.Collections;
using System.Collections.Generic;

namespace GameSparks.Core
{
    public class GSData
    {
        protected readonly Dictionary<string, object> data;

        public GSData() : this(null) {}

        public GSData(IDictionary<string, object> source)
        {
            data = source as Dictionary<string, object> ?? (source != null ? new Dictionary<string, object>(source) : new Dictionary<string, object>());
        }

        public IDictionary<string, object> BaseData { get { return data; } }

        public bool ContainsKey(string key) { return data.ContainsKey(key); }

        public object Get(string key)
        {
            object value;
            return key != null && data.TryGetValue(key, out value) ? value : null;
        }

        public string GetString(string key) { return Get(key) as string; }
        public bool? GetBoolean(string key) { return Get(key) as bool?; }
        public long? GetNumber(string key) { object v = Get(key); return IsNumber(v) ? Convert.ToInt64(v) : (long?)null; }
        public long? GetLong(string key) { return GetNumber(key); }
        public int? GetInt(string key) { object v = Get(key); return IsNumber(v) ? Convert.ToInt32(v) : (int?)null; }
        public float? GetFloat(string key) { object v = Get(key); return IsNumber(v) ? Convert.ToSingle(v) : (float?)null; }

        public GSData GetGSData(string key) { return Wrap(Get(key)); }

        public List<object> GetObjectList(string key) { return Get(key) as List<object>; }

        public List<GSData> GetGSDataList(string key)
        {
            var list = Get(key) as List<object>;
            return list == null ? null : list.ConvertAll(Wrap).FindAll(d => d != null);
        }

        public static GSData Wrap(object value)
        {
            if (value is GSData) return (GSData)value;
            var dict = value as IDictionary<string, object>;
            return dict != null ? new GSData(dict) : null;
        }

        public static bool IsNumber(object v)
        {
            return v is long || v is int || v is double || v is float || v is short || v is byte || v is decimal || v is uint || v is ulong;
        }

        // Plain values for the tree: nested GSData and dictionaries become Dictionary<string, object>, sequences List<object>.
        public static object Plain(object value)
        {
            if (value == null || value is string || value is bool || IsNumber(value)) return value;
            if (value is GSData) value = ((GSData)value).data;
            var dict = value as IDictionary;
            if (dict != null) {
                var result = new Dictionary<string, object>();
                foreach (DictionaryEntry e in dict)
                    if (e.Value != null) result[e.Key.ToString()] = Plain(e.Value);
                return result;
            }
            var seq = value as IEnumerable;
            if (seq != null) {
                var result = new List<object>();
                foreach (object o in seq) result.Add(Plain(o));
                return result;
            }
            return value.ToString();
        }
    }
}
