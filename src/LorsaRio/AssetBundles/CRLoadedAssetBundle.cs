/*
 * Pairs a loaded AssetBundle with its reference count, which starts at 1 for the load that created
 * it.
 */
using UnityEngine;

namespace LorsaRio.AssetBundles
{
    public class CRLoadedAssetBundle
    {
        public AssetBundle assetBundle;
        public int referenceCount;

        public CRLoadedAssetBundle(AssetBundle assetBundle)
        {
            this.assetBundle = assetBundle;
            this.referenceCount = 1;
        }
    }
}
