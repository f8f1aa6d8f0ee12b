/*
 * Asset listing bundle names, which is handed to the manager's PreloadAssetBundles.
 */
using UnityEngine;
using System.Collections.Generic;

namespace LorsaRio.AssetBundles
{
    [CreateAssetMenu(fileName = "New PreloadInfo")]
    public class CRAssetBundlePreloadInfo : ScriptableObject
    {
        [SerializeField]
        public List<string>            bundleNames     = new List<string>();
    }
}
