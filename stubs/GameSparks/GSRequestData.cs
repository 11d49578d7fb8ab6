// Stand-in for the GameSparks SDK's GSRequestData: the writable data of a request.
using System.Collections.Generic;

namespace GameSparks.Core
{
    public class GSRequestData : GSData
    {
        public GSRequestData() {}
        public GSRequestData(System.Collections.IDictionary source) : base((IDictionary<string, object>)Plain(source)) {}

        public GSRequestData AddString(string key, string value) { return Put(key, value); }
        public GSRequestData AddNumber(string key, long value) { return Put(key, value); }
        public GSRequestData AddNumber(string key, double value) { return Put(key, value); }
        public GSRequestData AddBoolean(string key, bool value) { return Put(key, value); }
        public GSRequestData AddObject(string key, GSData value) { return Put(key, value); }
        public GSRequestData AddStringList(string key, List<string> value) { return Put(key, value); }

        GSRequestData Put(string key, object value)
        {
            if (value == null) data.Remove(key);
            else data[key] = Plain(value);
            return this;
        }
    }
}
