// Stand-in for Unity's UnityEngine.AddressableAssets.Addressables: the game's art is not here, so a load by label
// finds nothing (an empty list, Succeeded). Loads finish at once.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace UnityEngine.AddressableAssets
{
    public static class Addressables
    {
        public enum MergeMode
        {
            Union,
            Intersection
        }

        public static AsyncOperationHandle<IList<TObject>> LoadAssetsAsync<TObject>(IEnumerable keys, Action<TObject> callback,
            MergeMode mode)
        {
            return AsyncOperationHandle<IList<TObject>>.FromResult(new List<TObject>());
        }

        public static void Release<TObject>(AsyncOperationHandle<TObject> handle)
        {
            handle.MarkReleased();
        }
    }
}
