/*
 * Loads every bundle named in a CRAssetBundlePreloadInfo one after another, each with its
 * dependencies, and records the ones that loaded in CRAssetBundleManager.PreloadedBundles. The
 * first failing bundle copies its Error here and ends the run, so later bundles are not loaded.
 */
using UnityEngine;
using System.Collections;

namespace LorsaRio.AssetBundles
{
    public class CRAssetBundlePreloadOperation : CRAssetBundleOperation
    {
        CRAssetBundlePreloadInfo _preloadInfo;

        public CRAssetBundlePreloadOperation(CRAssetBundlePreloadInfo preloadInfo)
        {
            _preloadInfo = preloadInfo;

            var preloadString = preloadInfo.name;
            foreach (var bundleName in preloadInfo.bundleNames)
            {
                preloadString = preloadString + "\r\n" + bundleName;
            }
        }

        protected override IEnumerator Operation()
        {
            Progress = -1f;

            if (_preloadInfo == null)
            {
                CRAssetBundleManager.Log(CRAssetBundleManager.LogType.Error, "PreloadInfo를 찾을 수 없습니다.");
            }

            Progress = 0f;

            // Each bundle adds an equal share: four bundles add 0.25 each, reaching 1 after the
            // last. With an empty list the float division gives infinity, but the loop never adds
            // it.
            float progressAdd = 1f / _preloadInfo.bundleNames.Count;

            foreach (var bundleName in _preloadInfo.bundleNames)
            {
                CRAssetBundleLoadOperation operation =
                    CRAssetBundleManager.LoadAssetBundleAsync(bundleName, true);

                yield return new WaitUntil(() => operation.IsDone || operation.IsError);

                if (operation.IsError)
                {
                    Error = operation.Error;
                    yield break;
                }

                if (operation.assetBundle != null)
                {
                    // The list keeps one entry per name.
                    if (!CRAssetBundleManager.PreloadedBundles.Contains(bundleName))
                        CRAssetBundleManager.PreloadedBundles.Add(bundleName);
                }

                Progress += progressAdd;
            }

            IsDone = true;
        }
    }
}
