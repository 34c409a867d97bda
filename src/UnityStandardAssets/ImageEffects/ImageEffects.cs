using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    /// <summary>
    /// Shared drawing helpers of the image effects.
    /// </summary>
    public static class ImageEffects
    {
        /// <summary>
        /// Gives the material the distortion's angle in radians, its centre and radius, then blits
        /// source to destination through it.
        /// </summary>
        public static void RenderDistortion(Material material, RenderTexture source, RenderTexture destination, float angle, Vector2 center, Vector2 radius)
        {
            material.SetFloat("_Angle", angle * Mathf.Deg2Rad);
            material.SetVector("_CenterRadius", new Vector4(center.x, center.y, radius.x, radius.y));
            Graphics.Blit(source, destination, material);
        }
    }
}
