// Stand-in for Unity's UnityEngine.Resources: there are no loaded assets to unload, so UnloadUnusedAssets hands back
// an operation that is already done.
namespace UnityEngine
{
    public static class Resources
    {
        public static AsyncOperation UnloadUnusedAssets()
        {
            var operation = new AsyncOperation();
            operation.Complete();
            return operation;
        }
    }
}
