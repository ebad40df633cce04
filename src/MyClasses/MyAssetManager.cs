using UnityEngine;

namespace MyClasses
{
    /// <summary>
    /// Shared assets loaded once from Resources.
    /// </summary>
    public static class MyAssetManager
    {
        private const string GRAY_SCALE_PATH = "Materials/2DGrayScale";

        private static Material mGrayScale;

        /// <summary>
        /// The grey-scale UI material that disabled buttons are drawn with; the same instance on
        /// every call.
        /// </summary>
        public static Material Get2DGrayScale()
        {
            if (mGrayScale == null)
            {
                mGrayScale = Resources.Load<Material>(GRAY_SCALE_PATH);
            }
            return mGrayScale;
        }
    }
}
