// Stand-in for the Facebook SDK's AccessToken: sign-in is never granted, so there is no current token.
namespace Facebook.Unity
{
    public class AccessToken
    {
        public static AccessToken CurrentAccessToken { get; private set; }

        public string UserId { get; private set; }
    }
}
