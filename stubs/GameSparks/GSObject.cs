// Stand-in for the GameSparks SDK's GSObject: a response object as it comes from the server.
using System.Collections.Generic;

namespace GameSparks.Core
{
    public class GSObject : GSData
    {
        public GSObject(IDictionary<string, object> source) : base(source) {}
    }
}
