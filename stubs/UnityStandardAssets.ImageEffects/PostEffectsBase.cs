// Stand-in for UnityStandardAssets.ImageEffects (Unity Standard Assets): PostEffectsBase and ColorCorrectionCurves.
namespace UnityStandardAssets.ImageEffects
{
    using UnityEngine;

    /// <summary>
    /// Base of the camera image effects: support check and material set-up.
    /// </summary>
    [RequireComponent(typeof(Camera))]
    public class PostEffectsBase : MonoBehaviour
    {
        protected bool isSupported = true;

        protected void Start()
        {
            CheckResources();
        }

        /// <summary>Prepares the effect's materials; true when the effect can run.</summary>
        public virtual bool CheckResources()
        {
            return CheckSupport(false);
        }

        /// <summary>
        /// Image effects are supported here (the frame is produced without a GPU); the depth
        /// texture request needs nothing more.
        /// </summary>
        protected bool CheckSupport(bool needDepth)
        {
            isSupported = true;
            return isSupported;
        }

        /// <summary>
        /// The material to draw with: the given one when it already uses the shader, otherwise a new
        /// one. Without a shader the effect switches itself off and null is returned.
        /// </summary>
        protected Material CheckShaderAndCreateMaterial(Shader s, Material m2Create)
        {
            if (s == null)
            {
                Debug.Log("Missing shader in " + ToString());
                enabled = false;
                return null;
            }
            if (m2Create != null && m2Create.shader == s)
            {
                return m2Create;
            }
            return new Material(s);
        }

        protected void ReportAutoDisable()
        {
            Debug.LogWarning("The image effect " + ToString() + " has been disabled as it's not supported on the current platform.");
        }
    }

    public class ColorCorrectionCurves : PostEffectsBase
    {
    }
}
