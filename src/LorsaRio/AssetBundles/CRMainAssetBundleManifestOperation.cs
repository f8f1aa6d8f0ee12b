/*
 * Downloads the bundle named after the current platform and loads the AssetBundleManifest object
 * from it, the asset Unity's build writes to list every bundle with its hash and dependencies.
 * Errors set Error and end the coroutine; IsDone becomes true only once the manifest has been
 * loaded.
 */
using UnityEngine;
using System.Collections;

namespace LorsaRio.AssetBundles
{
    public class CRMainAssetBundleManifestOperation : CRAssetBundleOperation
    {
        public AssetBundleManifest assetBundleManifest;

        public CRMainAssetBundleManifestOperation()
        {
        }

        protected override IEnumerator Operation()
        {
            Progress = -1f;

            string url = CRAssetBundleUtility.GetDownloadBundleURL(CRAssetBundleUtility.CurrentPlatformName);

            CRAssetBundleManager.Log(CRAssetBundleManager.LogType.Log, "Start Downloading AssetBundleManifest in " + url);

            // A plain WWW request is used rather than LoadFromCacheOrDownload, so this bundle
            // bypasses the versioned cache used for other bundles.
            using (WWW www = new WWW(url))
            {
                while (!www.isDone)
                {
                    yield return null;
                    Progress = www.progress;

                    if (!string.IsNullOrEmpty(www.error))
                    {
                        Error = www.error;
                        CRAssetBundleManager.Log(CRAssetBundleManager.LogType.Error, Error);
                        yield break;
                    }
                }

                // Checked again after the loop, since an error can arrive on the same frame isDone
                // turns true.
                if (!string.IsNullOrEmpty(www.error))
                {
                    Error = www.error;
                    CRAssetBundleManager.Log(CRAssetBundleManager.LogType.Error, Error);
                    yield break;
                }

                AssetBundle bundle = www.assetBundle;

                if (bundle == null)
                {
                    Error = "AssetBundleManifest가 들어있는 AssetBundle을 찾을 수 없었습니다.";
                    CRAssetBundleManager.Log(CRAssetBundleManager.LogType.Error, Error);
                    yield break;
                }

                // Unity stores the manifest under this name inside the platform bundle.
                assetBundleManifest = bundle.LoadAsset<AssetBundleManifest>("AssetBundleManifest");
               
                if (assetBundleManifest == null)
                {
                    Error = "AssetBundleManifest를 불러오는 데 실패했습니다.";
                    CRAssetBundleManager.Log(CRAssetBundleManager.LogType.Error, Error);
                    yield break;
                }

                IsDone = true;
            }            
        }
    }
}
