// Stand-in for the GameSparks SDK's ScriptMessage: a message a server script sends to the player.
using GameSparks.Core;

namespace GameSparks.Api.Messages
{
    public class ScriptMessage : GSMessage
    {
        public ScriptMessage(GSData data) : base(data) {}

        public override void NotifyListeners() {}
    }
}
