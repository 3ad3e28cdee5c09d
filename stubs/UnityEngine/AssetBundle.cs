// Stand-in for the Unity engine: AssetBundle. The stand-in cannot read the engine's bundle format, so a loaded
// bundle holds no assets.
namespace UnityEngine
{
    public sealed class AssetBundle : Object
    {
        AssetBundle() { }

        public static AssetBundle LoadFromMemory(byte[] binary) => binary == null || binary.Length == 0 ? null : new AssetBundle();
        public static AssetBundleCreateRequest LoadFromFileAsync(string path)
        {
            var r = new AssetBundleCreateRequest { assetBundle = System.IO.File.Exists(path) ? new AssetBundle { name = path } : null };
            r.SetDone();
            return r;
        }

        public T[] LoadAllAssets<T>() where T : Object => new T[0];
        public string[] GetAllAssetNames() => new string[0];
        public void Unload(bool unloadAllLoadedObjects) { }
    }

    public class AssetBundleCreateRequest : AsyncOperation
    {
        public AssetBundle assetBundle { get; internal set; }
    }
}
