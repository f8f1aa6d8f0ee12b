/*
 * Downloads the text at a manifest URL and parses it with JsonUtility into a
 * CRAssetBundleDownloadManifest, reporting download progress each frame.
 */
using UnityEngine;
using System.Collections;

namespace LorsaRio.AssetBundles
{
    public class CRDownloadManifestOperation : CRAssetBundleOperation
    {
        string _manifestURL;

        public CRAssetBundleDownloadManifest downloadManifest;

        public CRDownloadManifestOperation(string manifestURL)
        {
            _manifestURL = manifestURL;
        }

        protected override IEnumerator Operation()
        {
            Progress = -1f;

            using (WWW www = new WWW(_manifestURL))
            {
                // Progress is read before each yield here, so the last value set may be from the
                // frame before the request finished.
                while (!www.isDone)
                {
                    Progress = www.progress;
                    yield return null;
                }
            
                // A network error ends the coroutine with IsDone still false.
                if (!string.IsNullOrEmpty(www.error))
                {
                    Error = www.error;
                    CRAssetBundleManager.Log(CRAssetBundleManager.LogType.Error, Error);
                    yield break;
                }

                string json = www.text;

                if (!string.IsNullOrEmpty(json))
                {
                    downloadManifest = JsonUtility.FromJson<CRAssetBundleDownloadManifest>(json);
                }
                else
                {
                    Error = "DownloadManifest 로드 실패. 적합한 파일이 아닙니다.";
                    CRAssetBundleManager.Log(CRAssetBundleManager.LogType.Error, Error);
                    // This branch sets IsDone as well as Error, so both flags are true after an
                    // empty response.
                    IsDone = true;
                    yield break;
                }
            }              

            IsDone = true;
        }
    }
}
