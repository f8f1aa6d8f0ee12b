/*
 * Brings the manager to a usable state in two steps that must run in this order. First it
 * downloads the version manifest for this platform and turns it into a name-to-version map. Then
 * it fetches the main AssetBundleManifest and caches every bundle's full dependency list. Only
 * after both steps does it call GenerateDownloadList, which compares server versions with the
 * saved ones. Progress is split in halves, one per step, and the first step to fail stops the run
 * with its Error and leaves IsDone false.
 */
using UnityEngine;
using System.Collections;

namespace LorsaRio.AssetBundles
{
    public class CRAssetBundleInitializeOperation : CRAssetBundleOperation
    {
        protected override IEnumerator Operation()
        {
            // The manifest URL is built from BaseDownloadURL, so it must be set before Initialize.
            CRDownloadManifestOperation downloadManifestOperation = CRAssetBundleManager.DownloadDownloadManifest(CRAssetBundleUtility.GetManifestFileURL(CRAssetBundleManager.BaseDownloadURL));
            while (!downloadManifestOperation.IsDone && !downloadManifestOperation.IsError)
            {
                yield return null;
                // The first step fills 0 to 0.5 of Progress; at 0.6 download progress this reports
                // 0.3.
                Progress = downloadManifestOperation.Progress * 0.5f;
            }

            if (downloadManifestOperation.IsError)
            {
                Error = downloadManifestOperation.Error;
                yield break;
            }

            CRAssetBundleManager.downloadManifest                           = downloadManifestOperation.downloadManifest;
            CRAssetBundleManager.bundleVersions                             = new System.Collections.Generic.Dictionary<string, int>();
            foreach (var item in CRAssetBundleManager.downloadManifest.versionList)
            {
                // Dictionary.Add throws on a repeated key, so bundle names in the version list
                // must be unique.
                CRAssetBundleManager.bundleVersions.Add(item.bundleName, item.version);
            }
            CRAssetBundleManager.Log(CRAssetBundleManager.LogType.Log, "Donwloading DownloadManifest complete.");

            CRMainAssetBundleManifestOperation loadAssetBundleManifestOperation = CRAssetBundleManager.DownloadMainAssetBundleManifest();
            while (!loadAssetBundleManifestOperation.IsDone && !loadAssetBundleManifestOperation.IsError)
            {
                yield return null;
                // The second step fills 0.5 to 1; at 0.4 it reports 0.7.
                Progress = (0.5f + loadAssetBundleManifestOperation.Progress * 0.5f);
            }

            if (loadAssetBundleManifestOperation.IsError)
            {
                Error = loadAssetBundleManifestOperation.Error;
                yield break;
            }

            CRAssetBundleManager.assetBundleManifest                        = loadAssetBundleManifestOperation.assetBundleManifest;

            // Built fresh from GetAllDependencies, which lists direct and indirect dependencies;
            // UnloadDependencies reads this map to release them.
            CRAssetBundleManager.Dependencies                               = new System.Collections.Generic.Dictionary<string, string[]>();
            foreach (var assetBundleName in CRAssetBundleManager.assetBundleManifest.GetAllAssetBundles())
            {
                string[] assetBundleDependencies                            = CRAssetBundleManager.assetBundleManifest.GetAllDependencies(assetBundleName);
                CRAssetBundleManager.Dependencies.Add(assetBundleName, assetBundleDependencies);
            }

            // Needs downloadManifest from above, because it compares against its versionList and
            // majorVersion.
            CRAssetBundleManager.GenerateDownloadList();

            IsDone                                                          = true;

            CRAssetBundleManager.Log(CRAssetBundleManager.LogType.Log, "Initialize Done!");
        }
    }
}
