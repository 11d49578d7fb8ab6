// Stand-in for the GameSparks SDK's GSEnumerable: typed rows over a list of response objects.
using System;
using System.Collections;
using System.Collections.Generic;

namespace GameSparks.Core
{
    public class GSEnumerable<T> : IEnumerable<T>
    {
        readonly List<object> items;
        readonly Func<GSData, T> convert;

        public GSEnumerable(List<object> items, Func<GSData, T> convert)
        {
            this.items = items ?? new List<object>();
            this.convert = convert;
        }

        public IEnumerator<T> GetEnumerator()
        {
            foreach (object item in items) {
                GSData data = GSData.Wrap(item);
                if (data != null) yield return convert(data);
            }
        }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }
}
