// Stand-in for the Addressables package (LoadAssetAsync gives blank placeholder sprites); engine not available here.
using System.Threading.Tasks;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    public struct AsyncOperationHandle<TObject>
    {
        internal AsyncOperationHandle(Task<TObject> task) { Task = task; }
        public Task<TObject> Task { get; }
    }
}

namespace UnityEngine.AddressableAssets
{
    public static class Addressables
    {
        public static AsyncOperationHandle<TObject> LoadAssetAsync<TObject>(object key)
        {
            object asset = null;
            if (typeof(TObject) == typeof(Sprite))
            {
                var sprite = Sprite.Create(new Texture2D(16, 16), new Rect(0, 0, 16, 16), new Vector2(0.5f, 0.5f), 100f);
                sprite.name = key.ToString();
                asset = sprite;
            }
            return new AsyncOperationHandle<TObject>(Task.FromResult((TObject)asset));
        }
    }
}
