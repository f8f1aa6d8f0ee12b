using System;
using System.Collections.Generic;

namespace LorsaRio.AssetBundles
{
    /// <summary>
    /// The download manifest (DownloadManifest-{Platform}.json), read and written with JsonUtility,
    /// so the field names are the JSON keys. A higher majorVersion than the saved one wipes the
    /// bundle cache.
    /// </summary>
    [Serializable]
    public class CRAssetBundleDownloadManifest
    {
        public int majorVersion;
        public List<CRAssetBundleVersionInfo> versionList = new List<CRAssetBundleVersionInfo>();
    }
}
