/*
 * Loads one asset bundle by its variant-remapped name, reusing an already loaded copy or fetching
 * it through the versioned download cache, and, when asked, starts and waits for loads of every
 * bundle it depends on. A successful download is registered in
 * CRAssetBundleManager.LoadedAssetBundles. Failures set Error and end the coroutine without
 * IsDone, so callers wait on IsDone or IsError.
 */
using UnityEngine;
using System.Collections;

namespace LorsaRio.AssetBundles
{
    public class CRAssetBundleLoadOperation : CRAssetBundleOperation
    {
        public AssetBundle assetBundle;

        string _bundleName;
        bool _withDependency;

        CRAssetBundleOperation[] _dependencyOperations;

        public CRAssetBundleLoadOperation(string baseURL, string bundleName, bool withDependency)
        {
            // The name is remapped once here, so the loaded-bundle lookup, the version lookup and
            // the dependency list all use the variant name.
            _bundleName = CRAssetBundleManager.RemapVariantName(bundleName);
            _withDependency = withDependency;
        }

        protected override IEnumerator Operation()
        {
            yield return LoadAssetBundle(_bundleName);
           
            if (IsError)
                yield break;

            if (_withDependency)
            {
                string[] dependencies = CRAssetBundleManager.Dependencies[_bundleName];
			
                _dependencyOperations = new CRAssetBundleOperation[dependencies.Length];
				
                for (int i = 0; i < dependencies.Length; ++i)
                    _dependencyOperations[i] = CRAssetBundleManager.LoadAssetBundleAsync(dependencies[i], false);

                int completeOperations = 0;

                // The count restarts from zero on every pass: with three dependencies of which two
                // have finished, a pass counts 2, yields a frame and checks all three again. A
                // failed dependency counts as finished, and its Error stays on its own operation.
                while (completeOperations < _dependencyOperations.Length)
                {
                    completeOperations = 0;

                    for (int i = 0; i < _dependencyOperations.Length; ++i)
                    {
                        if (_dependencyOperations[i].IsDone || _dependencyOperations[i].IsError)
                            completeOperations++;
                    }

                    yield return null;
                }

                // The dependency list is stored once per bundle name; a later load of the same
                // bundle leaves the first entry.
                if (!CRAssetBundleManager.LoadedDependencies.ContainsKey(_bundleName))
                    CRAssetBundleManager.LoadedDependencies.Add(_bundleName, dependencies);
            }

            IsDone = true;
        }

        protected virtual IEnumerator LoadAssetBundle(string bundleName, bool isDependency = false)
        {
            CRAssetBundleManager.Log(CRAssetBundleManager.LogType.Log, "AssetBundle 로드 시작 : " + bundleName + "\n" + (!isDependency ? "[M]" : string.Format("[D - {0}]", _bundleName)));

            AssetBundle bundle = CRAssetBundleManager.GetLoadedAssetBundle(bundleName);

            if (bundle != null)
            {
                if (!isDependency)
                    this.assetBundle = bundle;

                CRAssetBundleManager.Log(CRAssetBundleManager.LogType.Log, "AssetBundle 로드 성공 : " + bundleName + " :: " + this.assetBundle);

                // With dependencies the operation is done only once they have loaded too.
                if (!_withDependency)
                    IsDone = true;
                yield break;
            }

            // A bundle needs an entry in bundleVersions, since the version number selects the
            // cached copy.
            if (!CRAssetBundleManager.bundleVersions.ContainsKey(bundleName))
            {
                Error = bundleName + "을 찾을 수 없습니다.";
                CRAssetBundleManager.Log(CRAssetBundleManager.LogType.Error, Error);
                yield break;
            }

            string url = CRAssetBundleUtility.GetDownloadBundleURL(bundleName);

            int version = CRAssetBundleManager.bundleVersions[bundleName];

            CRAssetBundleManager.Log(CRAssetBundleManager.LogType.Log, "Start Download " + bundleName + " with " + url);

            // LoadFromCacheOrDownload reuses a copy cached under this URL and version and
            // downloads again when the version differs.
            using (WWW www = WWW.LoadFromCacheOrDownload(url, version))
            {
                while (!www.isDone)
                {
                    // Progress and the error are read after each yielded frame, so a failure stops
                    // the loop before isDone turns true.
                    yield return null;

                    Progress = www.progress;

                    if (!string.IsNullOrEmpty(www.error))
                    {
                        Error = www.error;
                        CRAssetBundleManager.Log(CRAssetBundleManager.LogType.Error, "(" + bundleName + ") " + Error);
                        yield break;
                    }
                }

                if (!string.IsNullOrEmpty(www.error))
                {
                    Error = www.error;
                    CRAssetBundleManager.Log(CRAssetBundleManager.LogType.Error, Error);
                    yield break;
                }

                bundle = www.assetBundle;

                // A null bundle sets Error without yield break; the coroutine still ends here, and
                // Operation stops on IsError.
                if (bundle == null)
                {
                    Error = string.Format("에셋번들 로드 실패. {0}", bundleName);
                    CRAssetBundleManager.Log(CRAssetBundleManager.LogType.Error, Error);
                }
                else
                {
                    if (!isDependency)
                        this.assetBundle = bundle;

                    CRAssetBundleManager.LoadedAssetBundles.Add(bundleName, new CRLoadedAssetBundle(bundle));

                    CRAssetBundleManager.Log(CRAssetBundleManager.LogType.Log, "AssetBundle 로드 성공 : " + bundleName + " :: " + bundle);
                }
            }
        }
    }
}
