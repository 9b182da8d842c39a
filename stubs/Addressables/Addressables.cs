// Stand-in for Unity's UnityEngine.AddressableAssets.Addressables: the game's art is not here, so a load by label
// finds nothing (an empty list, Succeeded) and a load by key fails with InvalidKeyException, as Addressables does
// for a key it does not know. Loads finish at once.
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
            None = 0,
            UseFirst = 0,
            Union,
            Intersection
        }

        public static AsyncOperationHandle<IList<TObject>> LoadAssetsAsync<TObject>(object key, Action<TObject> callback)
        {
            return AsyncOperationHandle<IList<TObject>>.FromResult(new List<TObject>());
        }

        public static AsyncOperationHandle<IList<TObject>> LoadAssetsAsync<TObject>(IEnumerable keys, Action<TObject> callback,
            MergeMode mode)
        {
            return AsyncOperationHandle<IList<TObject>>.FromResult(new List<TObject>());
        }

        public static AsyncOperationHandle<TObject> LoadAssetAsync<TObject>(object key)
        {
            return AsyncOperationHandle<TObject>.FromException(
                new InvalidKeyException(key, typeof(TObject)));
        }

        public static void Release<TObject>(AsyncOperationHandle<TObject> handle)
        {
            handle.MarkReleased();
        }
    }

    public class InvalidKeyException : Exception
    {
        public object Key { get; }
        public Type Type { get; }

        public InvalidKeyException(object key, Type type)
            : base($"No Location found for Key={key}, Type={type}")
        {
            Key = key;
            Type = type;
        }
    }
}
