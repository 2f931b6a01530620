/*
 * Camera image effect that passes every rendered frame through a material built from the assigned
 * shader. It feeds the shared static Progress, clamped to 0..1, into the shader's _progress
 * property. Start disables the component and sets the static Disabled flag when image effects or
 * the shader are unavailable.
 */
using UnityEngine;

namespace DalriVex.FlatArmy
{
    public class SelectedColorPostEffect : MonoBehaviour
    {
        public static bool Disabled;
        public static float Progress;

        public Shader shader;
        private Material material;

        private void Awake()
        {
        }

        private void Start()
        {
            if (!SystemInfo.supportsImageEffects)
            {
                enabled = false;
                Disabled = true;
                return;
            }

            if (!shader || !shader.isSupported)
            {
                enabled = false;
                Disabled = true;
                return;
            }

            if (material == null)
            {
                // HideAndDontSave keeps the runtime material out of the hierarchy and out of saved
                // scenes.
                material = new Material(shader) { hideFlags = HideFlags.HideAndDontSave };
            }
        }

        // Called by camera to apply image effect
        private void OnRenderImage(RenderTexture source, RenderTexture destination)
        {
            // The clamped value is written back to the static, so every reader sees it within
            // 0..1.
            Progress = Mathf.Clamp01(Progress);
            material.SetFloat("_progress", Progress);
            Graphics.Blit(source, destination, material);
        }
    }
}
