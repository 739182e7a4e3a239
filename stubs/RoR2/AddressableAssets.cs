// Stand-in for Risk of Rain 2: resources loaded by address, plain, for this mod's code to run.
using System.IO;
using RoR2;

namespace UnityEngine.AddressableAssets;

public struct AsyncOperationHandle<T>
{
    internal T result;

    public T WaitForCompletion() => result;
}

public static class Addressables
{
    // "RoR2/Base/X/Thing.prefab" names the resource ".../Thing"; unknown, null.
    public static AsyncOperationHandle<T> LoadAssetAsync<T>(object key) where T : Object
    {
        string path = LegacyResourcesAPI.PathOf(Path.GetFileNameWithoutExtension(key.ToString()));
        return new AsyncOperationHandle<T> { result = path == null ? null : LegacyResourcesAPI.Load<T>(path) };
    }
}
