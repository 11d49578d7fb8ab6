// Stand-in for the GameSparks SDK's LogEventResponse.
using GameSparks.Core;

namespace GameSparks.Api.Responses
{
    public class LogEventResponse : GSTypedResponse
    {
        public LogEventResponse(GSData data) : base(data) {}
    }
}
