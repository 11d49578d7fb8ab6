// Stand-in for UnityEngine's AssetBundle (headless: every asset asked for is a blank placeholder, as Resources gives; see README).
namespace UnityEngine
{
    public class AssetBundle : Object
    {
        public AssetBundle() { }

        public T LoadAsset<T>(string name) where T : Object
        {
            return Resources.Load<T>(name);
        }

        public void Unload(bool unloadAllLoadedObjects) { }
    }
}
