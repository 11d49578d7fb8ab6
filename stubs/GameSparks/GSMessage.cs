// Stand-in for the GameSparks SDK's GSMessage: a pushed message and the factories by message class.
using System;
using System.Collections.Generic;
using GameSparks.Core;

namespace GameSparks.Api.Messages
{
    public abstract class GSMessage : GSTypedResponse
    {
        public static readonly Dictionary<string, Func<GSData, GSMessage>> handlers = new Dictionary<string, Func<GSData, GSMessage>>();

        protected GSMessage(GSData data) : base(data) {}

        public abstract void NotifyListeners();
    }
}
