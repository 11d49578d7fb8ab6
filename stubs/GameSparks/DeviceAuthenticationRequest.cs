// Stand-in for the GameSparks SDK's DeviceAuthenticationRequest: signs the player in by device id.
using GameSparks.Core;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests
{
    public class DeviceAuthenticationRequest : GSTypedRequest<DeviceAuthenticationRequest, AuthenticationResponse>
    {
        public DeviceAuthenticationRequest() : base("DeviceAuthenticationRequest") {}

        protected override GSTypedResponse BuildResponse(GSObject response) { return new AuthenticationResponse(response); }

        /// <summary>
        /// The SDK's request also offers SetDeviceModel, SetDeviceName, SetDeviceType and
        /// SetDisplayName.
        /// </summary>
        public DeviceAuthenticationRequest SetDeviceId(string deviceId) { request.AddString("deviceId", deviceId); return this; }
        public DeviceAuthenticationRequest SetDeviceOS(string deviceOS) { request.AddString("deviceOS", deviceOS); return this; }
    }
}
