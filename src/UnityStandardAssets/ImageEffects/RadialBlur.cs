/*
 * Camera image effect that draws each rendered frame through a material built from blurShader, fed
 * with sampleDistance and sampleStrength. When the shader or platform is unsupported,
 * CheckResources reports it and the frame is copied unchanged.
 */
namespace UnityStandardAssets.ImageEffects
{
    using UnityEngine;

    [ExecuteInEditMode]
    [RequireComponent(typeof(Camera))]
    [AddComponentMenu("Image Effects/Bloom and Glow/Radial Blur")]
    public class RadialBlur : PostEffectsBase
    {
        public Shader blurShader = null;
        private Material blurMaterial = null;
        [Range(0f, 2f)]
        public float sampleDistance = 1f;
        [Range(0f, 10f)]
        public float sampleStrength = 1f;

        public override bool CheckResources()
        {
            CheckSupport(false);
            this.blurMaterial = CheckShaderAndCreateMaterial(this.blurShader, this.blurMaterial);
            if (!isSupported)
            {
                ReportAutoDisable();
            }
            return isSupported;
        }

        private void OnRenderImage(RenderTexture source, RenderTexture destination)
        {
            if (!CheckResources())
            {
                Graphics.Blit(source, destination);
                return;
            }
            blurMaterial.SetFloat("_SampleDistance", sampleDistance);
            blurMaterial.SetFloat("_SampleStrength", sampleStrength);

            source.filterMode = FilterMode.Bilinear;
            // A half-size temporary: 1920x1080 becomes 960x540. The plain bilinear copy
            // downsamples, the blur pass scales back up into destination, and the temporary is
            // released every frame.
            RenderTexture temporary = RenderTexture.GetTemporary(source.width / 2, source.height / 2, 0, source.format);
            temporary.filterMode = FilterMode.Bilinear;
            Graphics.Blit(source, temporary);

            Graphics.Blit(temporary, destination, blurMaterial);

            RenderTexture.ReleaseTemporary(temporary);
        }
    }
}
