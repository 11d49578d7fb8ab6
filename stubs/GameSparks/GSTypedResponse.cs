// Stand-in for the GameSparks SDK's GSTypedResponse: a typed view of a server response.
namespace GameSparks.Core
{
    public class GSTypedResponse
    {
        protected GSData response;

        public GSTypedResponse(GSData data) { response = data ?? new GSData(); }

        public bool HasErrors { get { return response.ContainsKey("error"); } }
        public GSData Errors { get { return response.GetGSData("error"); } }
        public GSData ScriptData { get { return response.GetGSData("scriptData"); } }
    }
}
