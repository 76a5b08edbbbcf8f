/*
 * Computes a RectTransform's world-space rectangle: its rect size times lossy scale, offset from
 * its position by the pivot. Rotation is not taken into account.
 */
using UnityEngine;

namespace QUALEREX.Usefully
{
    public static class RectTransformExtensions
    {
        public static Rect WorldRect(this RectTransform rectTransform)
        {
            float w = rectTransform.rect.width  * rectTransform.lossyScale.x;
            float h = rectTransform.rect.height * rectTransform.lossyScale.y;

            float x = w * rectTransform.pivot.x;
            float y = h * rectTransform.pivot.y;

            Vector3 p = rectTransform.position;

            return new Rect(p.x - x, p.y - y, w, h);
        }
    }
}
