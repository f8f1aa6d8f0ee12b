/*
 * Sets the sibling Image's sprite from a bundle when the object awakes, either synchronously from
 * an already loaded bundle or through an async load whose callback assigns the sprite.
 */
using UnityEngine;
using UnityEngine.UI;

namespace LorsaRio.AssetBundles
{
    [RequireComponent(typeof(Image))]
    public class CRImageLoader : MonoBehaviour
    {
        public string assetBundleName;
        public string assetName;
        public bool asyncMode;

        Image _image;

        /// <summary>
        /// Caches the Image in the editor as well; Awake looks it up again if it is still empty.
        /// </summary>
        private void OnValidate()
        {
            if(_image == null)
            {
                _image = GetComponent<Image>();
            }
        }

        private void Awake()
        {
            if (_image == null)
            {
                _image = GetComponent<Image>();
            }

            // The sync path needs the bundle already in LoadedAssetBundles; otherwise the sprite
            // becomes null and an error is logged.
            if (!asyncMode)
            {
                _image.sprite = CRAssetBundleManager.LoadAssetPreloaded<Sprite>(assetBundleName, assetName);
            }
            else
            {
                CRAssetBundleManager.LoadAssetAsync<Sprite>(assetBundleName, assetName, (asset) =>
                {
                    _image.sprite = asset;
                });
            }
        }
    }
}
