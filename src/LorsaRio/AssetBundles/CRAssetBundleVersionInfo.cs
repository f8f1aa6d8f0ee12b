/*
 * Serializable record of one bundle's name, version and byte size, stored in the download
 * manifests through JsonUtility.
 */
using UnityEngine;

namespace LorsaRio.AssetBundles
{
    [System.Serializable]
    public class CRAssetBundleVersionInfo
    {
        public string   bundleName;
        public int      version;
        public long     byteSize;

        public CRAssetBundleVersionInfo(string bundleName, int version, long byteSize)
        {
            this.bundleName = bundleName;
            this.version    = version;
            this.byteSize   = byteSize;
        }

        /// <summary>
        /// Produces pretty-printed JSON of this single entry.
        /// </summary>
        public string ToJson()
        {
            return JsonUtility.ToJson(this, true);
        }
    }
}
