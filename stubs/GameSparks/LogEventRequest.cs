// Stand-in for the GameSparks SDK's untyped LogEventRequest: an event key and its attributes.
using GameSparks.Core;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests
{
    public class LogEventRequest : GSTypedRequest<LogEventRequest, LogEventResponse>
    {
        public LogEventRequest() : base("LogEventRequest") {}

        protected override GSTypedResponse BuildResponse(GSObject response) { return new LogEventResponse(response); }

        public LogEventRequest SetEventKey(string eventKey) { request.AddString("eventKey", eventKey); return this; }
        public LogEventRequest SetEventAttribute(string key, string value) { request.AddString(key, value); return this; }
        public LogEventRequest SetEventAttribute(string key, long value) { request.AddNumber(key, value); return this; }
        public LogEventRequest SetEventAttribute(string key, GSData value) { request.AddObject(key, value); return this; }
    }
}
