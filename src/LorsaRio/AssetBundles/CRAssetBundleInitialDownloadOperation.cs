/*
 * Downloads each bundle in a given version list, one at a time and in list order, and records
 * every finished bundle in the download manifest kept in PlayerPrefs. The list comes from the
 * manager's GenerateDownloadList, and StartInitialDownload runs this as a coroutine on the
 * manager. Each bundle is loaded without dependencies, unloaded at once, and the saved manifest is
 * written after it. The first failing bundle therefore stops the run with Error set, while the
 * bundles before it stay recorded. On success the manager's pending list and size are cleared.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace LorsaRio.AssetBundles
{
    public class CRAssetBundleInitialDownloadOperation : CRAssetBundleOperation
    {
        public string                              currentBundleName       = string.Empty;
        /// <summary>
        /// Counts the bundles already finished, so with bundleCount a caller can show done against
        /// total.
        /// </summary>
        public int                                 currentBundleIndex      = 0;
        public int                                 bundleCount             = 0;
        List<CRAssetBundleVersionInfo>             _downloadList;

        public CRAssetBundleInitialDownloadOperation(List<CRAssetBundleVersionInfo> downloadList)
        {
            _downloadList = downloadList;
            bundleCount = downloadList.Count;
        }

        protected override IEnumerator Operation()
        {
            // Starts from what PlayerPrefs already holds, so entries for bundles outside this list
            // survive each save.
            CRAssetBundleDownloadManifest       prefManifest = CRAssetBundleManager.LoadPlayerPrefsDownloadManifest();
            if (prefManifest == null)
            {
                prefManifest            = new CRAssetBundleDownloadManifest();
            }

            foreach(var version in _downloadList)
            {
                var operation           = CRAssetBundleManager.LoadAssetBundleAsync(version.bundleName, false);
                currentBundleName       = version.bundleName;
                
                // Progress follows only the current bundle, going from 0 to 1 for each one rather
                // than across the whole list.
                while(!operation.IsDone && !operation.IsError)
                {
                    yield return null;
                    Progress            = operation.Progress;
                }

                Progress                = 1;

                // On failure IsDone stays false, so waiters must check IsError as well.
                if(operation.IsError)
                {
                    Error               = operation.Error;
                    yield break;
                }

                // An entry already in the record gets the new version in place; an unknown bundle
                // is appended.
                int idx                 = prefManifest.versionList.FindIndex(a => a.bundleName == version.bundleName);

                if(idx != -1)
                {
                    prefManifest.versionList[idx].version   = version.version;
                }
                else
                {
                    prefManifest.versionList.Add(version);
                }

                // The bundle is released right away with all its loaded objects; dependencies are
                // left as they are, matching the load above that skipped them.
                CRAssetBundleManager.UnloadAssetBundle(version.bundleName, true, false);
                // Saving after every bundle keeps finished bundles recorded even if a later one
                // fails.
                CRAssetBundleManager.SaveDownloadManifest(prefManifest);
                currentBundleIndex++;
            }
            // With an empty list this still writes the record, creating a fresh one when none was
            // saved.
            CRAssetBundleManager.SaveDownloadManifest(prefManifest);

            IsDone                      = true;
            // Empties the manager's pending list, which is the same list this operation iterated.
            CRAssetBundleManager.OnCompleteInitialDownload();
            CRAssetBundleManager.Log(CRAssetBundleManager.LogType.Log, "Initial Download Done.");
        }
    }
}
