/*
 * Handles scene changes through a Loading scene. LoadSceneWithLoading stores the target name and
 * opens that scene. There Awake shows a random background with its matching tip, and Start stops
 * the BGM and runs GotoNextScene. GotoNextScene clears preloaded data, revalidates the Google or
 * Facebook token, and unloads loaded scene bundles. It then preloads global and per-scene bundles
 * and loads the target scene from its bundle.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using TMPro;
using System.Collections;
using LorsaRio.AssetBundles;
using System;
using System.Text.RegularExpressions;

public class LoadingManager : MonoBehaviour
{
	/// <summary>
	/// Static, so the tips JSON is read once and reused by every later Loading scene.
	/// </summary>
	static string[] _loadingStrings;

	[SerializeField] Image _backgroundUI;
	[SerializeField] TextMeshProUGUI _loadingText;
	[SerializeField] TextMeshProUGUI _subLoadingText;
	[SerializeField] Sprite[] _loadingBackgrounds;

	int _currentIndex;

	/// <summary>
	/// Used as the target if LoadSceneWithLoading was never called.
	/// </summary>
	static string _nextSceneName = "MainGameMode";
	public static void LoadSceneWithLoading(string sceneName)
	{
		_nextSceneName = sceneName;
        SceneManager.LoadScene("Loading");
	}

	void Reset()
	{
		_backgroundUI = transform.Find("Background").GetComponent<Image>();
	}

	void Awake()
	{
		if(_loadingStrings == null)
		{
            var path = string.Format("Strings/{0}/LoadingStrings",OMTUtility.LocaleCode);
            var textAsset = Resources.Load<TextAsset>(path);
            var json = new JSONObject(textAsset.text);

            // JSON that is null or not an array leaves an empty array, so every index falls into
            // the empty-text branch below.
            if(!json.IsNull && json.IsArray)
			{
                _loadingStrings = new string[json.Count];
                for(int i = 0; i < json.Count; ++i)
                {
                    _loadingStrings[i] = json[i].str;
                }
            }
            else
            {
                Debug.LogErrorFormat("Invalid Loading Strings.\nPath : {0}", path);
                _loadingStrings = new string[0];
            }
        }

        // One random index picks both the background and the tip, so tip i always pairs with
        // background i. The int Range excludes the upper bound, and at least one background must
        // be assigned.
        _currentIndex = UnityEngine.Random.Range(0, _loadingBackgrounds.Length);
		
		_backgroundUI.sprite = _loadingBackgrounds[_currentIndex];
		_backgroundUI.color = Color.white;

        if (_currentIndex < _loadingStrings.Length)
        {
            var tip = _loadingStrings[_currentIndex];
            // The greedy pattern spans from the first '[' to the last ']'. For "Tip [Hint]", the
            // sub text becomes "Hint" and the main text becomes "Tip ".
            var match = Regex.Match(tip,@"\[(.*)\]");
            if(match.Success)
			{
                _subLoadingText.gameObject.SetActive(true);
                _subLoadingText.text = Regex.Replace(match.Value, @"\[(.*)\]", "$1");
                tip = Regex.Replace(tip, @"\[(.*)\]", string.Empty);
            }
            else
            {
                _subLoadingText.gameObject.SetActive(false);
            }
            
            _loadingText.text = tip;
        }
        else
        {
            _loadingText.text = string.Empty;
        }
    }

    private void Start()
    {
        CRSoundManager.StopBgm();
        StartCoroutine(GotoNextScene());
    }

    IEnumerator GotoNextScene()
    {
        // Clears cached bundle and AWS data before any token check or new preload.
        CRAssetBundleManager.CleanPreloadedAssetBundles();
        AwsManager.Instance.ClearAsyncData();

        bool reconnectRequestCalled = false;
        
        // Login Validation
        if (GameData.CurrentLoginMode == GameData.LoginMode.Google)
        {
            // Finish Token Fetch if it's pending...
            if (GoogleLoginView.Instance.FetchTokenPending)
            {
                yield return new WaitWhile(() => GoogleLoginView.Instance.FetchTokenPending);
            }

            if (GoogleLoginView.IsTokenExpired())
            {
                bool fetchTokenSuccess = false;
                yield return GoogleLoginView.Instance.FetchTokenAsync((s) => fetchTokenSuccess = s);

                if (!fetchTokenSuccess)
                {
                    reconnectRequestCalled = true;
                    UIReconnectWindow.RequestReconnectInvokeAction(null);
                    yield return new WaitWhile(() => UIReconnectWindow.InReconnectProcess);
                }
            }
        }
        else if (GameData.CurrentLoginMode == GameData.LoginMode.Facebook)
        {
            // Finish Fetch if it's pending...
            if (FacebookLoginHelper.Instance.OnRefreshTokenPending)
            {
                // Same sequence as the Google branch, using Facebook's token refresh.
                yield return new WaitWhile(() => FacebookLoginHelper.Instance.OnRefreshTokenPending);
            }

            if (FacebookLoginHelper.IsTokenExpired())
            {
                bool refreshTokenSuccess = false;
                yield return FacebookLoginHelper.Instance.RefreshAccessTokenAsync((s) => refreshTokenSuccess = s);

                if (!refreshTokenSuccess)
                {
                    reconnectRequestCalled = true;
                    UIReconnectWindow.RequestReconnectInvokeAction(null);
                    yield return new WaitWhile(() => UIReconnectWindow.InReconnectProcess);
                }
            }
        }

        // Unload After login validation...
        foreach (var bundle in CRAssetBundleManager.LoadedSceneBundles.ToArray())
        {
            CRAssetBundleManager.UnloadAssetBundle(bundle, true, true);
        }

        // With no target name the coroutine stops after cleanup, leaving the Loading scene open.
        if (string.IsNullOrEmpty(_nextSceneName))
        {
            yield break;
        }

		// The global preload is optional. If it reports an error, the scene is never loaded.
		var globalPreload = Resources.Load<CRAssetBundlePreloadInfo>("PreloadInfo/Global");
		if (globalPreload != null)
		{
            CRAssetBundlePreloadOperation preloadOperation = CRAssetBundleManager.PreloadAssetBundles(globalPreload);
            yield return new WaitUntil(() => preloadOperation.IsDone || preloadOperation.IsError);
			if (preloadOperation.IsError)
			{
				yield break;
			}
		}

		// The per-scene preload asset is looked up by scene name, e.g. PreloadInfo/MainLobby.
		var preloadInfo = Resources.Load<CRAssetBundlePreloadInfo>("PreloadInfo/" + _nextSceneName);
        if (preloadInfo != null)
        {
            CRAssetBundlePreloadOperation preloadOperation = CRAssetBundleManager.PreloadAssetBundles(preloadInfo);
            yield return new WaitUntil(() => preloadOperation.IsDone || preloadOperation.IsError);
            if (preloadOperation.IsError)
            {
                yield break;
            }
        }

        // The bundle name is the lowercased scene name: "MainLobby" loads from "scenes/mainlobby".
        // The wait ends at 0.9 progress or on error.
        CRLoadSceneOperation sceneOperation = CRAssetBundleManager.LoadSceneAsync("scenes/" + _nextSceneName.ToLower(), _nextSceneName);
        yield return new WaitUntil(() => sceneOperation.Progress >= 0.9f || sceneOperation.IsError);
    }
}
