/*
 * Builds per-platform addresses for the version manifest and the bundles, and patches objects
 * loaded from bundles so they use the shaders, fonts and font materials available to the running
 * player. Shader fixes look each shader up again by name with Shader.Find. Text fixes reload fonts
 * and materials of the same names from Resources. The manager uses the URL helpers during
 * initialization and RefreshMaterial after synchronous asset loads.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using TMPro;

namespace LorsaRio.AssetBundles
{
    public static class CRAssetBundleUtility
    {
        /// <summary>
        /// {0} is the platform name, giving "DownloadManifest-Android.json" on Android.
        /// </summary>
        public const string         ManifestFileNameFormat      = "DownloadManifest-{0}.json";

        /// <summary>
        /// The Mac editor takes the iOS bundles, as the lobby treats it as iOS. Unlisted platforms
        /// give an empty name, so manifest and bundle URLs have no platform segment.
        /// </summary>
        public static string GetPlatformForAssetBundles(RuntimePlatform platform)
        {
            switch (platform)
            {
                case RuntimePlatform.Android:
                    return "Android";
                case RuntimePlatform.OSXEditor:
                case RuntimePlatform.IPhonePlayer:
                    return "iOS";
                case RuntimePlatform.WindowsPlayer:
                    return "Windows";
            }
            return string.Empty;
        }

        public static string       CurrentPlatformName
        {
            get { return GetPlatformForAssetBundles(Application.platform); }
        }

        public static string       ManifestFileName
        {
            get { return string.Format(ManifestFileNameFormat, CurrentPlatformName); }
        }

        /// <summary>
        /// Adds a '/' when the base lacks one; null or empty gives a relative
        /// "DownloadManifests/..." path. On Android with the base "bundles", the result is
        /// "bundles/DownloadManifests/DownloadManifest-Android.json".
        /// </summary>
        public static string GetManifestFileURL(string baseURL)
        {
            if (baseURL == null)
            {
                baseURL = string.Empty;
            }

            if(!string.IsNullOrEmpty(baseURL) && baseURL[baseURL.Length -1] != '/')
            {
                baseURL += '/';
            }

            return baseURL + "DownloadManifests/" + ManifestFileName;
        }

        /// <summary>
        /// Joins the base URL, platform and bundle name, then turns backslashes into '/' so a
        /// Windows Path.Combine still gives a URL; the base "bundles/", iOS and "ui" give
        /// "bundles/iOS/ui".
        /// </summary>
        public static string GetDownloadBundleURL(string bundleName)
        {
            string result = Path.Combine(CRAssetBundleManager.BaseDownloadURL, CurrentPlatformName);
            result = Path.Combine(result, bundleName);
            result = result.Replace('\\', '/');
            return result;
        }

        public static string GetStreamingAssetsBaseURL()
        {
            if(Application.isEditor)
            {
                return "file://" + Application.streamingAssetsPath + "/";
            }
            else if(Application.isMobilePlatform)
            {
                return Application.streamingAssetsPath + "/";
            }
            else
            {
                return "file://" + Application.streamingAssetsPath + "/";
            }
        }

        /// <summary>
        /// Runs the renderer, UI graphic and text passes over the object and all its children,
        /// inactive ones included.
        /// </summary>
        public static void RefreshShader(GameObject obj)
        {
            RefreshShader(obj.GetComponentsInChildren<Renderer>(true));
            RefreshShader(obj.GetComponentsInChildren<Graphic>(true));
            RefreshShader(obj.GetComponentsInChildren<TextMeshProUGUI>(true));
        }

        /// <summary>
        /// Works on sharedMaterial, so the swap changes the material that every renderer sharing it
        /// sees; a material whose shader name Shader.Find cannot resolve keeps its shader.
        /// </summary>
        public static void RefreshShader(Renderer[] renderers)
        {
            for (int i = 0; i < renderers.Length; i++)
            {
                Material material = renderers[i].sharedMaterial;
                if(material != null && material.shader != null)
                {
                    string shaderPath = material.shader.name;
                    Shader shader = Shader.Find(shaderPath);
                    if(shader != null)
                    {
                        renderers[i].sharedMaterial.shader = shader;
                    }
                }
            }
        }

        /// <summary>
        /// TMP_SubMeshUI is skipped; every other Graphic gets the same by-name shader swap through
        /// its material.
        /// </summary>
        public static void RefreshShader(Graphic[] graphics)
        {
            for (int i = 0; i < graphics.Length; i++)
            {
                if(graphics[i] is TMP_SubMeshUI)
                {
                    continue;
                }

                Material material = graphics[i].material;
                if (material != null && material.shader != null)
                {
                    string shaderPath = material.shader.name;
                    Shader shader = Shader.Find(shaderPath);
                    if (shader != null)
                    {
                        graphics[i].material.shader = shader;
                    }
                }
            }
        }

        public static void RefreshShader(TextMeshProUGUI[] tmUGUIs)
        {
        }

        public static void RefreshMaterial(TextMeshProUGUI[] tmUGUIs)
        {
            for (int i = 0; i < tmUGUIs.Length; i++)
            {
                // Read before the font is replaced, so the lookup below uses the material name the
                // text had when it was loaded.
                string materialName = tmUGUIs[i].fontSharedMaterial != null ? tmUGUIs[i].fontSharedMaterial.name : string.Empty;
                // The font is loaded from "Font/" but materials from "Fonts/Material/"; a text
                // without a font, or with no Resources copy of it, keeps its font.
                TMP_FontAsset font = tmUGUIs[i].font != null ? Resources.Load<TMP_FontAsset>("Font/" + tmUGUIs[i].font.name) : null;
                if (font != null)
                {
                    tmUGUIs[i].font = font;
                }
                if (!string.IsNullOrEmpty(materialName))
                {
                    // A material missing from Resources leaves the current one, and the loop moves
                    // on to the next text.
                    Material material = Resources.Load<Material>("Fonts/Material/" + materialName);
                    if (material == null)
                    {
                        continue;
                    }
                    tmUGUIs[i].fontMaterial = material;
                }
            }
        }
        
    }
}
