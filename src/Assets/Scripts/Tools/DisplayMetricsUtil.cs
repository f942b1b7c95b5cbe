/*
 * Converts between pixels and density-independent pixels (dp), one dp being a pixel on a
 * 160 dpi screen.
 */
using UnityEngine;

namespace Assets.Scripts.Tools
{
    public static class DisplayMetricsUtil
    {
        private const float BaseDpi = 160f;

        /// <summary>
        /// Pixels per dp (1 when the screen does not tell its dpi).
        /// </summary>
        public static float GetScale()
        {
            return Screen.dpi > 0 ? Screen.dpi / BaseDpi : 1f;
        }

        public static float PixelToDp(int pixels)
        {
            return pixels / GetScale();
        }

        public static Vector2i DpToPixelRound(Vector2i dp)
        {
            var scale = GetScale();
            return new Vector2i(Mathf.RoundToInt(dp.X * scale), Mathf.RoundToInt(dp.Z * scale));
        }
    }
}
