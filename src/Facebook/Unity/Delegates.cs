/*
 * Callback types: a typed result handler, Unity visibility change and init completion.
 */
namespace Facebook.Unity
{
    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public delegate void HideUnityDelegate(bool isUnityShown);

    public delegate void InitDelegate();
}
