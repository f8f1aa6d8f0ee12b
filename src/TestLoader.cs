/*
 * Test harness for the bundle system. Start configures the separator and variants, then
 * initializes and runs the initial download while filling the progress bar. OnGUI offers buttons
 * to switch variants, load bundles, load assets of a chosen type synchronously or asynchronously,
 * load scenes singly or additively and clear caches, and lists loaded bundles with their reference
 * counts and Unload buttons. Loaded assets are instantiated, shown as a sprite or played as a
 * clip.
 */
using LorsaRio.AssetBundles;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

using System.Collections;
using System.Collections.Generic;

public class TestLoader : MonoBehaviour
{
    [SerializeField]
    Image _progressBar;

    [SerializeField]
    Text _progressText;
    
    [SerializeField]
    CRAssetBundleManager.LogMode _logMode;

    public string downloadManifestURL;

    private string _testBundleName = string.Empty;

    private string _testAssetName = string.Empty;

    private string _testSceneName = string.Empty;

    private System.Type _testType;
    
    private AudioSource _audio;

    private bool _assetBundleLoaded;

    void Start()
    {
        // These settings come before StartCoroutine because a coroutine runs synchronously up to
        // its first yield, so Initialize is called inside that line.
        CRAssetBundleManager.CustomSeparator = "@";

        CRAssetBundleManager.ActiveVariants = new string[] { "hd", "ko-kr" };

        StartCoroutine(DownloadAssetBundleCoroutine());

        _testType = typeof(GameObject);

        _audio = gameObject.AddComponent<AudioSource>();

        // A spatial blend of 0 makes the source fully 2D, so clips play at full volume wherever
        // the object is.
        _audio.spatialBlend = 0f;
    }

    void Update()
    {
        // Copying the inspector value every frame lets the log level be changed while playing.
        if (CRAssetBundleManager.logMode != _logMode)
            CRAssetBundleManager.logMode = _logMode;
    }

    void OnGUI()
    {
        GUILayout.BeginHorizontal();
        GUILayout.BeginVertical();

        GUILayout.BeginHorizontal();
        {
            GUILayout.Label("Varients");

            if (GUILayout.Button("HD"))
            {
                // Each button replaces the whole variant list, so the "ko-kr" variant set in Start
                // is dropped.
                CRAssetBundleManager.ActiveVariants = new string[] { "hd" };
            }

            if (GUILayout.Button("SD"))
            {
                CRAssetBundleManager.ActiveVariants = new string[] { "sd" };
            }
        }
        GUILayout.EndHorizontal();

        GUILayout.BeginHorizontal();
        {
            GUILayout.Label("BundleName");
            _testBundleName = GUILayout.TextField(_testBundleName, GUILayout.Width(100));

            if (GUILayout.Button("Get AssetBundle"))
            {
                // The returned operation is not kept; the result shows up in the loaded-bundle
                // list in the second column.
                CRAssetBundleManager.LoadAssetBundleAsync(_testBundleName, true);
            }
        }
        GUILayout.EndHorizontal();

        GUILayout.Label("Asset Type : " + _testType.ToString());

        GUILayout.BeginHorizontal();
        {
            if (GUILayout.Button("GameObject"))
            {
                _testType = typeof(GameObject);
            }

            if (GUILayout.Button("Sprite"))
            {
                _testType = typeof(Sprite);
            }

            if (GUILayout.Button("AudioClip"))
            {
                _testType = typeof(AudioClip);
            }
        }

        GUILayout.EndHorizontal();

        GUILayout.BeginHorizontal();
        {
            GUILayout.Label("AssetName");
            _testAssetName = GUILayout.TextField(_testAssetName, GUILayout.Width(100));

            if (GUILayout.Button("Get Asset"))
            {
                // The synchronous call hands its result straight to OnAssetLoaded, which reports a
                // null in the progress text.
                var asset = CRAssetBundleManager.LoadAssetPreloaded(_testBundleName, _testAssetName, _testType);
                OnAssetLoaded(asset);
            }

            if (GUILayout.Button("Get Asset Async"))
            {
                // The callback runs once the asynchronous load completes, and its result goes
                // through the same OnAssetLoaded path.
                CRAssetBundleManager.LoadAssetAsync(_testBundleName, _testAssetName, _testType, (asset) =>
                {
                    Debug.Log("Asset Load Complete : " + asset);
                    OnAssetLoaded(asset);
                });
            }
        }
        GUILayout.EndHorizontal();

        GUILayout.BeginHorizontal();
        {
            GUILayout.Label("SceneName");
            _testSceneName = GUILayout.TextField(_testSceneName, GUILayout.Width(100));

            if (GUILayout.Button("Load Scene"))
            {
                StartCoroutine(LoadSceneCoroutine(_testSceneName, LoadSceneMode.Single));
            }

            if (GUILayout.Button("Load Scene Additive"))
            {
                StartCoroutine(LoadSceneCoroutine(_testSceneName, LoadSceneMode.Additive));
            }
        }
        GUILayout.EndHorizontal();

        if (GUILayout.Button("Clean All AssetBundles"))
        {
            // Keys are copied first so unloading does not change the dictionary while it is being
            // enumerated.
            List<string> keys = new List<string>();

            foreach (KeyValuePair<string, CRLoadedAssetBundle> keyValuePair in CRAssetBundleManager.LoadedAssetBundles)
            {
                keys.Add(keyValuePair.Key);
            }

            foreach (string key in keys)
            {
                CRAssetBundleManager.UnloadAssetBundle(key);
            }
        }

        if (GUILayout.Button("Clear Cache & PlayerPrefs"))
        {
            // CleanCache removes bundles stored by LoadFromCacheOrDownload, so the next load
            // downloads them again; DeleteAll wipes every PlayerPrefs key.
            Caching.CleanCache();
            PlayerPrefs.DeleteAll();
        }


        GUILayout.EndVertical();

        GUILayout.BeginVertical();
        
        foreach (var keyValuePair in CRAssetBundleManager.LoadedAssetBundles)
        {
            GUILayout.BeginHorizontal("box");
            // Each row shows the bundle name and its reference count.
            GUILayout.Label(keyValuePair.Key + ", " + keyValuePair.Value.referenceCount);

            if (GUILayout.Button("Unload"))
            {
                CRAssetBundleManager.UnloadAssetBundle(keyValuePair.Key, false);
                // The list stops right after an unload, because the dictionary being enumerated
                // has just changed; its row is closed and the groups below close as usual.
                GUILayout.EndHorizontal();
                break;
            }
            GUILayout.EndHorizontal();
        }

        GUILayout.EndVertical();
        GUILayout.EndHorizontal();
    }

    void OnAssetLoaded<T>(T asset) where T : UnityEngine.Object
    {
        if (asset != null)
        {
            // Only these three types are handled; any other non-null asset is loaded but nothing
            // is done with it. The sprite's new object is named from the asset-name text field.
            if (asset is GameObject)
            {
                Instantiate(asset as GameObject);
            }
            else if (asset is Sprite)
            {
                GameObject spriteObj = new GameObject(_testAssetName);
                SpriteRenderer spriteRenderer = spriteObj.AddComponent<SpriteRenderer>();
                spriteRenderer.sprite = asset as Sprite;
            }
            else if (asset is AudioClip)
            {
                _audio.PlayOneShot(asset as AudioClip);
            }
        }
        else
        {
            _progressText.text = _testAssetName + " is null.";
        }
    }

    IEnumerator LoadSceneCoroutine(string sceneName, LoadSceneMode loadSceneMode)
    {
        // A single load first releases preloaded bundles and the bundles of earlier scenes, since
        // the scenes using them are about to be replaced.
        if(loadSceneMode == LoadSceneMode.Single)
        {
            // 애셋 프리로드가 걸려있는 에셋번들들을 언로드하고

            CRAssetBundleManager.CleanPreloadedAssetBundles();

            // 씬과 연관된 에셋번들들을 언로드한다

            foreach (var bundleName in CRAssetBundleManager.LoadedSceneBundles.ToArray())
            {
                // Iterating a ToArray copy keeps this loop valid if unloading removes entries from
                // LoadedSceneBundles.
                CRAssetBundleManager.UnloadAssetBundle(bundleName);
            }
        }

        // 기존 애셋번들의 레퍼런스 카운트를 출력한다

        foreach (var loadedBundle in CRAssetBundleManager.LoadedAssetBundles)
        {
            print(loadedBundle.Key + " :: " + loadedBundle.Value.referenceCount);
        }

        // 글로벌 Preload 에셋번들을 불러온다.

        var preloadInfo = Resources.Load<CRAssetBundlePreloadInfo>("PreloadInfo/Global");

        // Each preload stage is optional: no asset in Resources skips it, and a failed preload
        // ends the coroutine without loading the scene.
        if (preloadInfo != null)
        {
            CRAssetBundlePreloadOperation preloadOperation = CRAssetBundleManager.PreloadAssetBundles(preloadInfo);
            yield return new WaitUntil(() => preloadOperation.IsDone || preloadOperation.IsError);

            if (preloadOperation.IsError)
                yield break;
        }

        // Preload가 필요한 씬이면 에셋 Preload를 먼저 다운로드한다

        preloadInfo = Resources.Load<CRAssetBundlePreloadInfo>("PreloadInfo/" + sceneName);

        if (preloadInfo != null)
        {
            CRAssetBundlePreloadOperation preloadOperation = CRAssetBundleManager.PreloadAssetBundles(preloadInfo);
            yield return new WaitUntil(() => preloadOperation.IsDone || preloadOperation.IsError);

            if (preloadOperation.IsError)
                yield break;
        }

        // The bundle name is "scenes/" plus the lowercase scene name, so "Level1" becomes
        // "scenes/level1", while the scene itself is matched by its original name; activation
        // starts off.
        CRLoadSceneOperation sceneOperation = CRAssetBundleManager.LoadSceneAsync("scenes/" + sceneName.ToLower(), sceneName, loadSceneMode, false);

        // Loading holds at 0.9 while activation is not allowed.
        yield return new WaitUntil(() => sceneOperation.Progress >= 0.9f || sceneOperation.IsError);

        if (sceneOperation.IsError)
            yield break;

        // Activation waits for the 1 key; WaitUntil checks GetKeyDown every frame, so a single
        // press is caught.
        yield return new WaitUntil(() => Input.GetKeyDown(KeyCode.Alpha1));

        sceneOperation.AllowSceneActivation = true;
    }

    IEnumerator DownloadAssetBundleCoroutine()
    {
        CRAssetBundleInitializeOperation initializeOperation = CRAssetBundleManager.Initialize();
        yield return new WaitUntil(() => initializeOperation.IsDone || initializeOperation.IsError);

        // Divides by 10^6 for the MB label: 12,500,000 prints 12.5.
        Debug.LogFormat("총 다운로드 사이즈 : {0}MB", CRAssetBundleManager.InitialDownloadSize / Mathf.Pow(10, 6));

        CRAssetBundleInitialDownloadOperation operation = CRAssetBundleManager.StartInitialDownload();

        // The loop only ends on IsDone, so the IsError check inside is what stops it after a
        // failure, leaving the error text on screen.
        while (!operation.IsDone)
        {
            yield return null;

            _progressBar.fillAmount = operation.Progress;

            // The text counts bundles, as in "3 / 10", while the bar uses the fractional Progress.
            _progressText.text =
                string.Format("Download Progress : {0} / {1}", operation.currentBundleIndex, operation.bundleCount);

            if (operation.IsError)
            {
                _progressText.text = operation.Error;
                yield break;
            }
        }
    }
}
