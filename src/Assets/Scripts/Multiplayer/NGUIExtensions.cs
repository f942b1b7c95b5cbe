/*
 * Extension helpers that treat an NGUI widget's integer width and height as a Vector2, and that
 * halt a scroll view's motion.
 */
using UnityEngine;

namespace Assets.Scripts.Multiplayer
{
    public static class NGUIExtensions
    {
        public static Vector2 GetVector2Scale(this UIWidget widget)
        {
            return new Vector2((float)widget.width, (float)widget.height);
        }

        /// <summary>
        /// Casting truncates toward zero, so a scale of (10.9, 20.5) sets a size of 10 by 20.
        /// </summary>
        public static void SetVector2Scale(this UIWidget widget, Vector2 scale)
        {
            widget.width = (int)scale.x;
            widget.height = (int)scale.y;
        }

        public static void SetVector2Scale(this UIWidget widget, float x, float y)
        {
            widget.width = (int)x;
            widget.height = (int)y;
        }

        /// <summary>
        /// Scales the current size and then truncates, so a multiplier of 1.5 on a 101-wide widget
        /// gives 151, not 152.
        /// </summary>
        public static void SetVector2Scale(this UIWidget widget, float multiplier)
        {
            widget.width = (int)(widget.width * multiplier);
            widget.height = (int)(widget.height * multiplier);
        }

        public static void StopScroll(this UIScrollView uiScrollView)
        {
            // Clearing the momentum stops the drift, and disabling the spring stops any snap back.
            uiScrollView.currentMomentum = Vector3.zero;
            uiScrollView.DisableSpring();        
        }
    }
}
