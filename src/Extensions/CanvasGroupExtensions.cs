/*
 * Shows or hides a CanvasGroup in one call by setting alpha, interactable and blocksRaycasts
 * together.
 */
using UnityEngine;

namespace Extensions
{
    public static class CanvasGroupExtensions
    {
        public static void Enable(this CanvasGroup canvasGroup)
        {
            SetEnabled(canvasGroup, true);
        }

        public static void Disable(this CanvasGroup canvasGroup)
        {
            SetEnabled(canvasGroup, false);
        }

        private static void SetEnabled(CanvasGroup canvasGroup, bool value)
        {
            // A hidden group also stops blocking raycasts, so clicks reach whatever lies beneath
            // it.
            canvasGroup.alpha = value ? 1f : 0f;
            canvasGroup.interactable = value;
            canvasGroup.blocksRaycasts = value;
        }
    }
}
