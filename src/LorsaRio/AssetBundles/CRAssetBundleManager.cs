/*
 * Static access point for asset bundle work. Initialize creates one hidden, scene-surviving
 * GameObject carrying this component, and every async call runs as a CRAssetBundleOperation
 * coroutine on it, so Initialize must come first. Bundle names pass through
 * ReplaceBundleNameSeparator before any lookup. Loaded bundles live in LoadedAssetBundles with a
 * reference count: GetLoadedAssetBundle raises it, and UnloadAssetBundle lowers it and releases
 * the bundle and its dependencies at zero. GenerateDownloadList compares the version record and
 * major version saved in PlayerPrefs with the server manifest to choose what StartInitialDownload
 * fetches.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine.SceneManagement;
using System.IO;

namespace LorsaRio.AssetBundles
{
    public class CRAssetBundleManager : MonoBehaviour
    {
        /// <summary>
        /// Assigning this value to BaseDownloadURL makes the setter use the StreamingAssets base
        /// URL instead.
        /// </summary>
        public const string      StreamingAssetFlag          = "STREAMING_ASSET";
        public const string      DownloadManifestPrefsKey    = "CRAssetBundleDownloadManifest";
        /// <summary>
        /// Key for the major version saved beside the record; LoadPlayerPrefsDownloadManifest reads
        /// it into PrefsMajorVersion.
        /// </summary>
        public const string      MajorVersionPrefsKey        = "CRAssetBundleMajorVersion";

        private static CRAssetBundleManager                     _instance;
        /// <summary>
        /// Kept so that repeated Initialize calls return the same operation.
        /// </summary>
        private static CRAssetBundleInitializeOperation         _operation;
        /// <summary>
        /// The server's version manifest, set by the initialize operation and read by
        /// GenerateDownloadList.
        /// </summary>
        public static CRAssetBundleDownloadManifest             downloadManifest;
        public static AssetBundleManifest                       assetBundleManifest;
        /// <summary>
        /// Major version of the saved record; it is 2 when PlayerPrefs has no value, and it is
        /// written by every SaveDownloadManifest.
        /// </summary>
        public static int                                       PrefsMajorVersion;

        /// <summary>
        /// Bundles still to fetch, built by GenerateDownloadList and emptied by
        /// OnCompleteInitialDownload.
        /// </summary>
        private static List<CRAssetBundleVersionInfo>           _initialDownloadList;
        private static string                                   _customSeparator;
        /// <summary>
        /// True only while CustomSeparator is non-empty; the CustomSeparator setter keeps it in
        /// step.
        /// </summary>
        private static bool                                     _replaceBundleNameSeparator;
        private static string                                   _baseDownloadURL;

        /// <summary>
        /// Bit flags, so modes combine; Log tests each bit on its own.
        /// </summary>
        [Flags]
        public enum LogMode
        {
            None = 0,
            Log = 1,
            LogWarning = 1 << 1,
            LogError = 1 << 2,
            WarningAndError = LogWarning | LogError,
            All = Log | LogWarning | LogError
        }

        public enum LogType
        {
            Log,
            Warning,
            Error,
        }

        public static LogMode                                   logMode = LogMode.All;
        /// <summary>
        /// Variant names in order of preference; null means no filtering in ContainsActiveVariants
        /// and no preferred match in RemapVariantName.
        /// </summary>
        public static string[]                                  ActiveVariants { get; set; }
        /// <summary>
        /// Sum of byteSize over the pending list; it drops to zero when the initial download
        /// completes.
        /// </summary>
        public static long                                      InitialDownloadSize { get; private set; }
        public static string                                    BaseDownloadURL
        {
            get { return _baseDownloadURL; }
            set
            {
                _baseDownloadURL = value;

                // The flag is replaced on assignment, so the getter never returns it.
                if(_baseDownloadURL == StreamingAssetFlag)
                {
                    _baseDownloadURL = CRAssetBundleUtility.GetStreamingAssetsBaseURL();
                }
            }
        }

        public static string CustomSeparator
        {
            get { return _customSeparator; }
            set
            {
                _customSeparator = value;
                // A value such as "_" turns replacement on; null or "" leave the '/' in names.
                _replaceBundleNameSeparator = !string.IsNullOrEmpty(_customSeparator);
            }
        }

        /// <summary>
        /// Keys are normalized names (lower case, custom separator applied), so lookups must go
        /// through ReplaceBundleNameSeparator.
        /// </summary>
        public static Dictionary<string, CRLoadedAssetBundle>     LoadedAssetBundles  = new Dictionary<string, CRLoadedAssetBundle>();
        public static Dictionary<string, string[]>                LoadedDependencies  = new Dictionary<string, string[]>();
        public static List<string>                                LoadedSceneBundles  = new List<string>();

        /// <summary>
        /// Filled by the initialize operation from the main manifest and keyed by bundle name; each
        /// value lists all of that bundle's dependencies.
        /// </summary>
        public static Dictionary<string, string[]>                Dependencies        = new Dictionary<string, string[]>();
        /// <summary>
        /// Server version for each bundle name, filled together with downloadManifest.
        /// </summary>
        public static Dictionary<string, int>                     bundleVersions      = new Dictionary<string, int>();

        /// <summary>
        /// Names added during preloading; CleanPreloadedAssetBundles releases each one once and
        /// then empties the list.
        /// </summary>
        public static List<string>                                PreloadedBundles    = new List<string>();

        /// <summary>
        /// Later calls return the first operation, whether it is running, done or failed, and never
        /// start a new one.
        /// </summary>
        public static CRAssetBundleInitializeOperation Initialize()
        {
            if(_instance != null)
            {
                return _operation;
            }
            
            Log(LogType.Log, "Start Initialize in " + BaseDownloadURL);

            GameObject managerObject = new GameObject("CRAssetBundleManager");
            // Keeps the host object, and so the coroutines running on it, alive across scene
            // loads.
            DontDestroyOnLoad(managerObject);

            // Must be set before StartOperation, which starts every coroutine on this instance.
            _instance = managerObject.AddComponent<CRAssetBundleManager>();
            _operation = StartOperation<CRAssetBundleInitializeOperation>(new CRAssetBundleInitializeOperation());

            return _operation;
        }

        public static void Log(LogType logType, object message)
        {
            // The prefix is added even when the message is then filtered out.
            message = "[CRAssetBundleManager] " + message;
            switch (logType)
            {
                case LogType.Log:
                    // Each type prints only if its bit is set; with WarningAndError (6), 6 & 1 is
                    // 0, so plain logs are dropped.
                    if((logMode & LogMode.Log) == LogMode.Log)
                    {
                        Debug.Log(message);
                    }
                    break;
                case LogType.Warning:
                    if((logMode & LogMode.LogWarning) == LogMode.LogWarning)
                    {
                        Debug.LogWarning(message);
                    }
                    break;
                case LogType.Error:
                    if((logMode & LogMode.LogError) == LogMode.LogError)
                    {
                        Debug.LogError(message);
                    }
                    break;
            }
        }

        /// <summary>
        /// Needs a finished Initialize, because the list is built by GenerateDownloadList at its
        /// end.
        /// </summary>
        public static CRAssetBundleInitialDownloadOperation StartInitialDownload()
        {
            return StartOperation<CRAssetBundleInitialDownloadOperation>(new CRAssetBundleInitialDownloadOperation(_initialDownloadList));
        }

        public static void OnCompleteInitialDownload()
        {
            // Called by the initial download operation after its last save.
            InitialDownloadSize         = 0;
            _initialDownloadList.Clear();
        }

        /// <summary>
        /// Each found bundle gets one more reference, so every successful call needs a matching
        /// UnloadAssetBundle; a name that is not loaded returns null and changes nothing.
        /// </summary>
        public static AssetBundle GetLoadedAssetBundle(string bundleName)
        {
            bundleName = ReplaceBundleNameSeparator(bundleName);
            CRLoadedAssetBundle bundle = null;
            LoadedAssetBundles.TryGetValue(bundleName, out bundle);
            if (bundle == null)
            {
                return null;
            }

            LoadedAssetBundles[bundleName].referenceCount++;

            return bundle.assetBundle;
        }

        /// <summary>
        /// Synchronous load from a bundle already in LoadedAssetBundles. It neither loads the
        /// bundle nor changes its reference count, and it logs an error and returns null when the
        /// entry or its AssetBundle is missing.
        /// </summary>
        public static UnityEngine.Object LoadAssetPreloaded(string bundleName, string assetName, Type type)
        {
            CRLoadedAssetBundle loadedBundle = null;

            bundleName = ReplaceBundleNameSeparator(bundleName);
            // Maps a base name to its preferred variant bundle, such as "ui" to "ui.hd"; this
            // needs assetBundleManifest from Initialize.
            bundleName = RemapVariantName(bundleName);

            LoadedAssetBundles.TryGetValue(bundleName, out loadedBundle);
            if (loadedBundle == null)
            {
                Log(LogType.Error, bundleName + "을 찾을 수 없습니다. :: " + bundleName + " : " + assetName);
                return null;
            }
            else if (loadedBundle.assetBundle == null)
            {
                Log(LogType.Error, bundleName + "의 AssetBundle 참조를 찾을 수 없습니다.");
                return null;
            }

            var asset = loadedBundle.assetBundle.LoadAsset(assetName, type);

            if (asset is GameObject)
            {
                // Only GameObjects are patched; their TextMeshProUGUI components, inactive ones
                // included, get fonts and materials from Resources.
                CRAssetBundleUtility.RefreshMaterial((asset as GameObject).GetComponentsInChildren<TextMeshProUGUI>(true));
            }
            return asset;
        }

        /// <summary>
        /// Splits a path at its last separator: where '/' separates directories, "UI/Icons/Star"
        /// gives the bundle "ui/icons" and the asset "Star".
        /// </summary>
        public static T LoadAssetPreloaded<T>(string path) where T : UnityEngine.Object
        {
            string bundleName = Path.GetDirectoryName(path).ToLower();
            bundleName = ReplaceBundleNameSeparator(bundleName);
            string assetName = Path.GetFileName(path);
            return LoadAssetPreloaded(bundleName, assetName, typeof(T)) as T;
        }

        public static T LoadAssetPreloaded<T>(string bundleName, string assetName) where T : UnityEngine.Object
        {
            return LoadAssetPreloaded(bundleName, assetName, typeof(T)) as T;
        }

        /// <summary>
        /// withDependency is passed to the load operation; the initial download passes false.
        /// </summary>
        public static CRAssetBundleLoadOperation LoadAssetBundleAsync(string bundleName, bool withDependency = true)
        {
            bundleName = ReplaceBundleNameSeparator(bundleName);
            return StartOperation<CRAssetBundleLoadOperation>(new CRAssetBundleLoadOperation(BaseDownloadURL, bundleName, withDependency));
        }

        public static CRAssetLoadOperation<ObjectType> LoadAssetAsync<ObjectType>(string path, Action<ObjectType> loadCompleteCallback = null) where ObjectType : UnityEngine.Object
        {
            string bundleName = Path.GetDirectoryName(path).ToLower();
            bundleName = ReplaceBundleNameSeparator(bundleName);
            string assetName = Path.GetFileName(path);
            return LoadAssetAsync(bundleName, assetName, loadCompleteCallback);
        }

        public static CRAssetLoadOperation<ObjectType> LoadAssetAsync<ObjectType>(string bundleName, string assetName, Action<ObjectType> loadCompleteCallback = null) where ObjectType : UnityEngine.Object
        {
            bundleName = ReplaceBundleNameSeparator(bundleName);
            return StartOperation<CRAssetLoadOperation<ObjectType>>(new CRAssetLoadOperation<ObjectType>(bundleName, assetName, loadCompleteCallback));
        }

        public static CRAssetLoadOperation LoadAssetAsync(string path, Type type, Action<UnityEngine.Object> loadCompleteCallback = null)
        {
            string bundleName = Path.GetDirectoryName(path).ToLower();
            bundleName = ReplaceBundleNameSeparator(bundleName);
            string assetName = Path.GetFileName(path);
            return LoadAssetAsync(bundleName, assetName, type, loadCompleteCallback);
        }

        public static CRAssetLoadOperation LoadAssetAsync(string bundleName, string assetName, Type type, Action<UnityEngine.Object> loadCompleteCallback = null)
        {
            bundleName = ReplaceBundleNameSeparator(bundleName);
            return StartOperation<CRAssetLoadOperation>(new CRAssetLoadOperation(bundleName, assetName, type, loadCompleteCallback));
        }

        /// <summary>
        /// By default loaded objects stay alive and dependencies are released too; the initial
        /// download passes true and false to drop everything from the bundle itself only.
        /// </summary>
        public static void UnloadAssetBundle(string bundleName, bool unloadAllLoadedObjects = false, bool unloadDependencies = true)
        {
            bundleName = ReplaceBundleNameSeparator(bundleName);
            UnloadAssetBundleInternal(bundleName, unloadAllLoadedObjects);
            if (unloadDependencies)
            {
                UnloadDependencies(bundleName, unloadAllLoadedObjects);    
            }
        }

        /// <summary>
        /// Names that are not loaded are ignored, so extra unload calls do nothing.
        /// </summary>
        private static void UnloadAssetBundleInternal(string bundleName, bool unloadAllLoadedObjects)
        {
            bundleName = ReplaceBundleNameSeparator(bundleName);
            CRLoadedAssetBundle bundle = null;
            LoadedAssetBundles.TryGetValue(bundleName, out bundle);

            if (bundle == null)
            {
                return;
            }

            CRLoadedAssetBundle loadedBundle = LoadedAssetBundles[bundleName];
            // The decrement happens first: a bundle at count 1 reaches 0 and is released, while
            // higher counts only go down by one.
            if (--loadedBundle.referenceCount == 0)
            {
                if (LoadedSceneBundles.Contains(bundleName))
                {
                    LoadedSceneBundles.Remove(bundleName);
                }
                // The entry is removed before Unload, so later lookups miss it.
                LoadedAssetBundles.Remove(bundleName);
                bundle.assetBundle.Unload(unloadAllLoadedObjects);
                Log(LogType.Log, bundleName + " 해제 완료");
            }
        }

        /// <summary>
        /// Releases one reference per dependency; a bundle with no entry in Dependencies has
        /// nothing to release.
        /// </summary>
        private static void UnloadDependencies(string bundleName, bool unloadAllLoadedObjects)
        {
            bundleName = ReplaceBundleNameSeparator(bundleName);
            string[] dependencies = null;
            Dependencies.TryGetValue(bundleName, out dependencies);
            if (dependencies == null)
            {
                return;
            }
            foreach (var dependency in dependencies)
            {
                UnloadAssetBundleInternal(dependency, unloadAllLoadedObjects);
            }
        }

        public static void ClearDownloadManifestPrefs()
        {
            PlayerPrefs.DeleteKey(DownloadManifestPrefsKey);
        }

        /// <summary>
        /// Writes the major version as well, so both keys stay in step, and Save flushes
        /// PlayerPrefs to disk.
        /// </summary>
        public static void SaveDownloadManifest(CRAssetBundleDownloadManifest manifest)
        {
            string      json    = JsonUtility.ToJson(manifest);

            PlayerPrefs.SetInt(MajorVersionPrefsKey, PrefsMajorVersion);
            PlayerPrefs.SetString(DownloadManifestPrefsKey, json);
            PlayerPrefs.Save();
        }

        public static CRAssetBundleDownloadManifest LoadPlayerPrefsDownloadManifest()
        {
            PrefsMajorVersion = PlayerPrefs.GetInt(MajorVersionPrefsKey, 2);
            // Callers handle a null result: the initial download starts an empty record, and
            // GenerateDownloadList queues every active bundle.
            return JsonUtility.FromJson<CRAssetBundleDownloadManifest>(PlayerPrefs.GetString(DownloadManifestPrefsKey));
        }

        /// <summary>
        /// Builds the pending list from the server manifest and skips bundles whose variant is not
        /// active. A saved version 3 against server version 4 queues the bundle, while equal
        /// versions skip it.
        /// </summary>
        public static void GenerateDownloadList()
        {
            _initialDownloadList        = new List<CRAssetBundleVersionInfo>();

            CRAssetBundleDownloadManifest      prefManifest           = LoadPlayerPrefsDownloadManifest();

            // MajorVersion이 다르면 다운로드 매니페이스 초기화.
            if(prefManifest != null && (PrefsMajorVersion < downloadManifest.majorVersion))
            {
                // Reached only when a saved record exists and its major version is below the
                // server's. The saved key is deleted, Unity's bundle cache is cleared, and an
                // empty record with the new major version is saved, so the branch below queues
                // every active bundle.
                print("MajorVersion :: " + PrefsMajorVersion + "<" + downloadManifest.majorVersion);
                ClearDownloadManifestPrefs();

                Debug.Log("Caching : " + Caching.CleanCache());
                prefManifest                    = new CRAssetBundleDownloadManifest();
                prefManifest.majorVersion       = downloadManifest.majorVersion;
                PrefsMajorVersion = downloadManifest.majorVersion;
                SaveDownloadManifest(prefManifest);
            }

            if (prefManifest == null)
            {
                // With nothing saved, every active-variant bundle is queued; the loop runs
                // backward so that RemoveAt leaves the indices still to visit unchanged.
                _initialDownloadList  = downloadManifest.versionList;
                for (int i = _initialDownloadList.Count - 1; i >= 0 ; i--)
                {
                    if (!ContainsActiveVariants(_initialDownloadList[i].bundleName))
                    {
                        _initialDownloadList.RemoveAt(i);
                    }
                }
            }
            else
            {
                for (int i = 0; i < downloadManifest.versionList.Count; i++)
                {
                    if(!ContainsActiveVariants(downloadManifest.versionList[i].bundleName))
                    {
                        continue;
                    }

                    // Bundles missing from the saved record are queued as new, and older ones are
                    // queued for update.
                    int manifestIndex = prefManifest.versionList.FindIndex(a => a.bundleName == downloadManifest.versionList[i].bundleName);
                    if (manifestIndex == -1)
                    {
                        prefManifest.versionList.Add(downloadManifest.versionList[i]);
                        _initialDownloadList.Add(downloadManifest.versionList[i]);
                    }
                    else if (prefManifest.versionList[manifestIndex].version < downloadManifest.versionList[i].version)
                    {
                        // This and the Add above change only the local copy, which nothing here
                        // saves; the initial download reloads the saved record and writes each
                        // bundle as it finishes.
                        prefManifest.versionList[manifestIndex].version = downloadManifest.versionList[i].version;
                        _initialDownloadList.Add(downloadManifest.versionList[i]);
                    }
                }
            }

            InitialDownloadSize         = 0;
            // Two queued entries of 1000 and 500 give 1500.
            for (int i = 0; i < _initialDownloadList.Count; i++)
            {
                InitialDownloadSize += _initialDownloadList[i].byteSize;
            }
        }

        public static CRLoadSceneOperation LoadSceneAsync(string bundleName, string sceneName, LoadSceneMode loadSceneMode = LoadSceneMode.Single, bool allowSceneActivation = true)
        {
            bundleName = ReplaceBundleNameSeparator(bundleName);
            return StartOperation<CRLoadSceneOperation>(new CRLoadSceneOperation(bundleName, sceneName, loadSceneMode, allowSceneActivation));
        }

        /// <summary>
        /// Lower-cases the name, then swaps '/' for the custom separator when one is set:
        /// "UI/Icons" with "_" becomes "ui_icons".
        /// </summary>
        private static string ReplaceBundleNameSeparator(string bundleName)
        {
            bundleName = bundleName.ToLower();
            if (_replaceBundleNameSeparator)
            {
                bundleName = bundleName.Replace("/", _customSeparator);
            }

            return bundleName;
        }
        
        /// <summary>
        /// Among manifest bundles sharing the part of the name before the first '.', picks the one
        /// whose variant comes earliest in ActiveVariants. With ActiveVariants {"hd","sd"} and
        /// bundles "ui.sd" and "ui.hd", "ui" maps to "ui.hd". Without a matching variant the first
        /// candidate is kept and a warning is logged; with no candidate the name comes back
        /// unchanged.
        /// </summary>
        public static string RemapVariantName(string assetBundleName)
        {
            string[] bundlesWithVariant = assetBundleManifest.GetAllAssetBundlesWithVariant();

            string[] split = assetBundleName.Split('.');

            // int.MaxValue means no candidate yet, and one below it means a candidate without an
            // active variant, so only the first such candidate is kept.
            int bestFit = int.MaxValue;
            int bestFitIndex = -1;
            // Loop all the assetBundles with variant to find the best fit variant.
            for (int i = 0; i < bundlesWithVariant.Length; i++)
            {
                string[] curSplit = bundlesWithVariant[i].Split('.');

                // Try to match the AB name, we don't need an extension for the matching.
                if (curSplit[0] != split[0])
                    continue;

                // No active variants (null) matches none, as with an unlisted variant.
                int found = ActiveVariants == null ? -1 : System.Array.IndexOf(ActiveVariants, curSplit[1]);

                // If there is no active variant found. We still want to use the first 
                if (found == -1)
                    found = int.MaxValue - 1;

                // The comparison is strictly less, so a tie keeps the earlier bundle.
                if (found < bestFit)
                {
                    bestFit = found;
                    bestFitIndex = i;
                }
            }

            // Reachable only after some candidate was taken, since bestFit starts above this
            // value.
            if (bestFit == int.MaxValue - 1)
            {
                Debug.LogWarning("Ambigious asset bundle variant chosen because there was no matching active variant: " + bundlesWithVariant[bestFitIndex]);
            }

            if (bestFitIndex != -1)
            {
                return bundlesWithVariant[bestFitIndex];
            }
            else
            {
                return assetBundleName;
            }
        }

        public static CRAssetBundlePreloadOperation PreloadAssetBundles(CRAssetBundlePreloadInfo preloadInfo)
        {
            return StartOperation<CRAssetBundlePreloadOperation>(new CRAssetBundlePreloadOperation(preloadInfo));
        }

        /// <summary>
        /// Unloads with all loaded objects and dependencies, dropping one reference for each listed
        /// name.
        /// </summary>
        public static void CleanPreloadedAssetBundles()
        {
            for (int i = 0; i < PreloadedBundles.Count; i++)
            {
                UnloadAssetBundle(PreloadedBundles[i], true, true);
            }
            PreloadedBundles.Clear();
        }

        public static CRMainAssetBundleManifestOperation DownloadMainAssetBundleManifest()
        {
            return StartOperation<CRMainAssetBundleManifestOperation>(new CRMainAssetBundleManifestOperation());
        }

        public static CRDownloadManifestOperation DownloadDownloadManifest(string manifestURL)
        {
            return StartOperation<CRDownloadManifestOperation>(new CRDownloadManifestOperation(manifestURL));
        }

        /// <summary>
        /// Each call creates a fresh enumerator through Coroutine, so the operation runs once per
        /// StartOperation.
        /// </summary>
        private static T StartOperation<T>(T operation) where T : CRAssetBundleOperation
        {
            // _instance is null until Initialize runs, so starting an operation earlier throws
            // here.
            _instance.StartCoroutine(operation.Coroutine);
            return operation;
        }

        /// <summary>
        /// Returns true when no filter is set, when the name has no extension, or when its
        /// extension without the dot is an active variant. With ActiveVariants {"hd"}, "ui.hd"
        /// passes and "ui.sd" does not.
        /// </summary>
        public static bool ContainsActiveVariants(string bundleName)
        {
            if (ActiveVariants == null)
                return true;

            string ext = Path.GetExtension(bundleName);

            if (string.IsNullOrEmpty(ext))
                return true;

            ext = ext.Remove(0, 1);

            foreach (string variant in ActiveVariants)
            {
                if (ext == variant)
                    return true;
            }

            return false;
        }
    }
}
