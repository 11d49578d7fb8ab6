// Stand-in for the Facebook SDK's AccessToken: the token of the local sign-in that FB grants (see FB.cs), kept in
// PlayerPrefs as the SDK keeps it across launches; null while signed out.
using UnityEngine;

namespace Facebook.Unity
{
    public class AccessToken
    {
        internal const string UserIdKey = "FB_UserId", SignedInKey = "FB_SignedIn";

        public static AccessToken CurrentAccessToken
        {
            get { return PlayerPrefs.GetInt(SignedInKey, 0) != 0 ? new AccessToken { UserId = PlayerPrefs.GetString(UserIdKey) } : null; }
        }

        public string UserId { get; private set; }
    }
}
