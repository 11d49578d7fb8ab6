// Stand-in for the GameSparks SDK's AuthenticationResponse.
using GameSparks.Core;

namespace GameSparks.Api.Responses
{
    public class AuthenticationResponse : GSTypedResponse
    {
        public AuthenticationResponse(GSData data) : base(data) {}

        /// <summary>
        /// Only UserId is read here; the SDK's AuthenticationResponse also exposes AuthToken,
        /// DisplayName and NewPlayer.
        /// </summary>
        public string UserId { get { return response.GetString("userId"); } }
    }
}
