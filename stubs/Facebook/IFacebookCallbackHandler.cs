// Stand-in for the Facebook SDK's IFacebookCallbackHandler (the base of src's mobile handler interface).
namespace Facebook.Unity
{
    public interface IFacebookCallbackHandler
    {
    }
}
