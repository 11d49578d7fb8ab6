/*
 * Login result that carries the AccessToken obtained by logging in.
 */
namespace Facebook.Unity
{
    public interface ILoginResult : IResult
    {
        AccessToken AccessToken { get; }
    }
}
