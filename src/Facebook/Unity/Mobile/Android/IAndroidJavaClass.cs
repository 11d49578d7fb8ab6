/*
 * Internal wrapper for calling static Java methods, with or without a typed return.
 */
namespace Facebook.Unity.Mobile.Android
{
    internal interface IAndroidJavaClass
    {
        void CallStatic(string methodName, params object[] args);

        T CallStatic<T>(string methodName);
    }
}
