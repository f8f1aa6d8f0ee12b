/*
 * Loads one asset from a bundle: each operation first requests the bundle with its dependencies,
 * waits until that finishes or fails, then loads the asset by name and passes it to the optional
 * callback. The first class takes a runtime Type and yields UnityEngine.Object; the generic one
 * fixes the type through T.
 */
using UnityEngine;
using System.Collections;
using System;

namespace LorsaRio.AssetBundles
{
    public class CRAssetLoadOperation : CRAssetBundleOperation
    {
        public UnityEngine.Object asset;

        string _bundleName;
        string _assetName;
        Type _type;

        Action<UnityEngine.Object> _loadCompleteCallback;

        public CRAssetLoadOperation(string bundleName, string assetName, Type type, Action<UnityEngine.Object> loadCompleteCallback)
        {
            _bundleName = bundleName;
            _assetName = assetName;
            _type = type;
            _loadCompleteCallback = loadCompleteCallback;
        }

        protected override IEnumerator Operation()
        {
            CRAssetBundleLoadOperation operation = CRAssetBundleManager.LoadAssetBundleAsync(_bundleName, true);

            yield return new WaitUntil(() => operation.IsDone || operation.IsError);

            // On failure the callback is never called and IsDone stays false, so callers must
            // watch IsError.
            if (operation.IsError)
            {
                Error = operation.Error;
                yield break;
            }
           
            // The asset is loaded synchronously. The callback receives null if the name or type
            // does not match.
            asset = operation.assetBundle.LoadAsset(_assetName, _type);

            // The callback runs before IsDone is set, so code inside it still sees the operation
            // as unfinished.
            if (_loadCompleteCallback != null)
                _loadCompleteCallback(asset);

            IsDone = true;
        }
    }

    public class CRAssetLoadOperation<T> : CRAssetBundleOperation where T: UnityEngine.Object
    {
        public T asset;

        string _bundleName;
        string _assetName;

        Action<T> _loadCompleteCallback;

        public CRAssetLoadOperation(string bundleName, string assetName, Action<T> loadCompleteCallback)
        {
            _bundleName = bundleName;
            _assetName = assetName;
            _loadCompleteCallback = loadCompleteCallback;
        }

        protected override IEnumerator Operation()
        {
            CRAssetBundleLoadOperation operation = CRAssetBundleManager.LoadAssetBundleAsync(_bundleName, true);

            yield return new WaitUntil(() => operation.IsDone || operation.IsError);
            
            if (operation.IsError)
            {
                Error = operation.Error;
                yield break;
            }

            // LoadAsset<T> returns null when no asset of that name is of type T, and the callback
            // still gets that null.
            asset = operation.assetBundle.LoadAsset<T>(_assetName);

            if (_loadCompleteCallback != null)
                _loadCompleteCallback(asset);

            IsDone = true;
        }
    }
}
