/*
 * The bundle is loaded with its dependencies first, and its name is recorded in LoadedSceneBundles
 * so it can be unloaded together with the scene later.
 */
using UnityEngine;
using System.Collections;
using System;
using UnityEngine.SceneManagement;

namespace LorsaRio.AssetBundles
{
    /// <summary>
    /// Loads a scene bundle and then the named scene inside it. Scene activation can be held back
    /// and released later through AllowSceneActivation.
    /// </summary>
    public class CRLoadSceneOperation : CRAssetBundleOperation
    {
        AsyncOperation _sceneOperation;

        /// <summary>
        /// Set after the scene load has started, the value is forwarded at once; set earlier, it is
        /// applied when the load begins.
        /// </summary>
        public bool AllowSceneActivation
        {
            get { return _allowSceneActivation; }
            set
            {
                _allowSceneActivation = value;

                if (_sceneOperation != null)
                    _sceneOperation.allowSceneActivation = _allowSceneActivation;
            }
        }

        bool _allowSceneActivation;

        string _bundleName;

        string _sceneName;

        LoadSceneMode _loadSceneMode;

        public CRLoadSceneOperation(string bundleName, string sceneName, LoadSceneMode loadSceneMode, bool allowSceneActivation)
        {
            _bundleName = bundleName;
            _sceneName = sceneName;
            _allowSceneActivation = allowSceneActivation;
            _loadSceneMode = loadSceneMode;
        }

        protected override IEnumerator Operation()
        {
            // Progress is -1 while the bundle loads and becomes 0 once the scene load starts.
            Progress = -1f;

            CRAssetBundleLoadOperation operation = CRAssetBundleManager.LoadAssetBundleAsync(_bundleName, true);

            yield return new WaitUntil(() => operation.IsDone || operation.IsError);
         
            if (operation.IsError)
            {
                Error = operation.Error;
                yield break;
            }

            // Recorded once per bundle, by the name the loaded bundle reports.
            if (!CRAssetBundleManager.LoadedSceneBundles.Contains(operation.assetBundle.name))
            {
                CRAssetBundleManager.LoadedSceneBundles.Add(operation.assetBundle.name);
            }

            // The match below uses the file name without extension and ignores case, so "Level1"
            // finds a path ending in "level1.unity".
            string[] scenePaths = operation.assetBundle.GetAllScenePaths();

            // The path of the named scene is used. A bundle not holding that scene would make this
            // load fail.
            _sceneOperation = SceneManager.LoadSceneAsync(Array.Find(scenePaths, path => string.Equals(System.IO.Path.GetFileNameWithoutExtension(path), _sceneName, StringComparison.OrdinalIgnoreCase)), _loadSceneMode);

            _sceneOperation.allowSceneActivation = AllowSceneActivation;

            Progress = 0f;

            // While activation is held back, Unity keeps isDone false and progress stops near 0.9,
            // so this loop runs until AllowSceneActivation is set true.
            while (!_sceneOperation.isDone)
            {
                yield return null;
                Progress = _sceneOperation.progress;
            }

            IsDone = true;
        }
    }
}
