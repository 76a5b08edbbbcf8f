/*
 * Adds ScrollRect helpers for Unity UI. The coroutine methods animate the content so that a target
 * point ends up at the viewport's transform position. They sample an AnimationCurve from time zero
 * up to its last key's time, measured with Time.timeSinceLevelLoad, and move one step per frame.
 * The caller has to run them with StartCoroutine, and the optional callback fires after the last
 * step. The other helpers find the content child nearest the viewport, turn a world point into a
 * scroll fraction, and jump a vertical list so that an indexed item sits mid-view.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace QUALEREX.Usefully.ScrollRectExtensions
{
    public static class Extensions
    {
        /// <summary>
        /// Works in world space and moves both axes whatever the horizontal and vertical flags say.
        /// The curve value is the fraction of the way covered: 0 keeps the start and 1 reaches the
        /// end. Example: content at (0,0), viewport at (0,0) and target at (100,50) give an end of
        /// (-100,-50). A curve value of 0.5 then places the content at (-50,-25).
        /// </summary>
        public static IEnumerator CoStartScroll(this ScrollRect scrollRect, Vector3 targetWorldPosition, AnimationCurve curve, UnityAction onScrollEnd = null)
        {
            // Fewer than two keys give no duration, so the coroutine logs an error and ends
            // without moving anything or calling onScrollEnd.
            if (curve.length < 2)
            {
                Debug.LogError("必要なキーの無い AnimationCurve が入力されました");
                yield break;
            }
            var lastKey = curve.keys[curve.length - 1];

            var lastTime = lastKey.time;

            var startTime = Time.timeSinceLevelLoad;
            var elapsedTime = 0.0f;

            var startPosition = (Vector2)scrollRect.content.position;
            // Start and end are fixed here, so the motion does not follow a target that moves
            // during the animation.
            var endPosition = (Vector2)(scrollRect.content.position - (targetWorldPosition - scrollRect.viewport.position));

            // Elapsed time is clamped to lastTime, so the last pass evaluates the curve exactly at
            // its final key and the loop then stops. A lastTime of zero or less skips the loop and
            // leaves the content where it is.
            while (elapsedTime < lastTime)
            {
                elapsedTime = Mathf.Min(lastTime, Time.timeSinceLevelLoad - startTime);
                var newPos = (Vector2)scrollRect.content.position;
                newPos.x = startPosition.x + (endPosition.x - startPosition.x) * curve.Evaluate(elapsedTime);
                newPos.y = startPosition.y + (endPosition.y - startPosition.y) * curve.Evaluate(elapsedTime);

                scrollRect.content.position = new Vector3(newPos.x, newPos.y, scrollRect.content.position.z);

                // Yielding null waits one frame between steps.
                yield return null;
            }

            if (onScrollEnd != null)
            {
                onScrollEnd();
            }
        }

        /// <summary>
        /// Runs the same animation on localPosition, measuring the offset in the content's own
        /// space through InverseTransformPoint. An axis whose ScrollRect flag is off keeps its
        /// current value each frame.
        /// </summary>
        public static IEnumerator CoStartScrollLocal(this ScrollRect scrollRect, Vector3 targetWorldPosition, AnimationCurve curve, UnityAction onScrollEnd = null)
        {
            if (curve.length < 2)
            {
                Debug.LogError("必要なキーの無い AnimationCurve が入力されました");
                yield break;
            }
            var lastKey = curve.keys[curve.length - 1];

            var lastTime = lastKey.time;

            var startTime = Time.timeSinceLevelLoad;
            var elapsedTime = 0.0f;

            var startPosition = (Vector2)scrollRect.content.localPosition;
            var endPosition = (Vector2)(scrollRect.content.localPosition - (scrollRect.content.InverseTransformPoint(targetWorldPosition) - scrollRect.content.InverseTransformPoint(scrollRect.viewport.position)));

            while (elapsedTime < lastTime)
            {
                elapsedTime = Mathf.Min(lastTime, Time.timeSinceLevelLoad - startTime);
                var newPos = (Vector2)scrollRect.content.localPosition;

                if (scrollRect.horizontal)
                {
                    newPos.x = startPosition.x + (endPosition.x - startPosition.x) * curve.Evaluate(elapsedTime);
                }

                if (scrollRect.vertical)
                {
                    newPos.y = startPosition.y + (endPosition.y - startPosition.y) * curve.Evaluate(elapsedTime);
                }

                scrollRect.content.localPosition = new Vector3(newPos.x, newPos.y, scrollRect.content.localPosition.z);

                yield return null;
            }

            if (onScrollEnd != null)
            {
                onScrollEnd();
            }
        }

        /// <summary>
        /// Each frame moves the content by the change in curve value since the previous frame
        /// instead of setting an absolute position. Other movement of the content during the
        /// animation is therefore kept rather than overwritten.
        /// </summary>
        public static IEnumerator CoStartScrollRelative(this ScrollRect scrollRect, Transform target, AnimationCurve curve, UnityAction onScrollEnd = null)
        {
            if (curve.length < 2)
            {
                Debug.LogError("必要なキーの無い AnimationCurve が入力されました");
                yield break;
            }
            var lastKey = curve.keys[curve.length - 1];

            var lastTime = lastKey.time;

            var startTime = Time.timeSinceLevelLoad;
            var elapsedTime = 0.0f;

            // Curve value already applied. For a curve from 0 to 1 the steps add up to the whole
            // offset. Example: values of 0.3 and then 1.0 move the content 30% and then 70% of the
            // way.
            var prevValue = 0.0f;

            var startPosition = (Vector2)scrollRect.content.localPosition;
            var endPosition = (Vector2)(scrollRect.content.localPosition - (scrollRect.content.InverseTransformPoint(target.position) - scrollRect.content.InverseTransformPoint(scrollRect.viewport.position)));

            while (elapsedTime < lastTime)
            {
                elapsedTime = Mathf.Min(lastTime, Time.timeSinceLevelLoad - startTime);
                var newPos = (Vector2)scrollRect.content.localPosition;

                var eval = curve.Evaluate(elapsedTime);

                if (scrollRect.horizontal)
                {
                    newPos.x += (endPosition.x - startPosition.x) * (eval - prevValue);
                }

                if (scrollRect.vertical)
                {
                    newPos.y += (endPosition.y - startPosition.y) * (eval - prevValue);
                }

                prevValue = eval;

                scrollRect.content.localPosition = new Vector3(newPos.x, newPos.y, scrollRect.content.localPosition.z);

                yield return null;
            }

            // The final snap reads the target's current position, so the target ends aligned even
            // if it moved during the animation. Like the loop, it moves only the allowed axes.
            var snapOffset = scrollRect.content.InverseTransformPoint(target.position) - scrollRect.content.InverseTransformPoint(scrollRect.viewport.position);
            if (!scrollRect.horizontal)
            {
                snapOffset.x = 0;
            }
            if (!scrollRect.vertical)
            {
                snapOffset.y = 0;
            }
            scrollRect.content.localPosition = scrollRect.content.localPosition - snapOffset;

            if (onScrollEnd != null)
            {
                onScrollEnd();
            }
        }

        /// <summary>
        /// Reads target.position once, when the coroutine first runs, and forwards it to the
        /// world-position variant as a nested coroutine, so the target is not followed after that.
        /// </summary>
        public static IEnumerator CoStartScroll(this ScrollRect scrollRect, Transform target, AnimationCurve curve, UnityAction onScrollEnd = null)
        {
            yield return scrollRect.CoStartScroll(target.position, curve, onScrollEnd);
        }

        /// <summary>
        /// Forwards unchanged to the world-position CoStartScroll, which runs as a nested
        /// coroutine.
        /// </summary>
        public static IEnumerator CoStartScrollByWorldPosition(this ScrollRect scrollRect, Vector3 targetWorldPosition, AnimationCurve curve, UnityAction onScrollEnd = null)
        {
            yield return scrollRect.CoStartScroll(targetWorldPosition, curve, onScrollEnd);
        }

        /// <summary>
        /// Compares only x and y, because Vector2.Distance drops z, between each direct child of
        /// content and the viewport position. It returns null when content has no children or every
        /// child is skipped. On a tie the earlier child stays, because the comparison is strict.
        /// </summary>
        public static Transform FindCenterObject(this ScrollRect scrollRect, bool bIgnoreNonActiveObj = false)
        {
            Transform minTransform = null;
            var minDistance = float.MaxValue;
            var centerPos = scrollRect.viewport.position;

            foreach (Transform child in scrollRect.content)
            {
                if (bIgnoreNonActiveObj && !child.gameObject.activeInHierarchy)
                {
                    continue;
                }

                var dist = Vector2.Distance(centerPos, child.position);
                if (dist < minDistance)
                {
                    minTransform = child;
                    minDistance = dist;
                }
            }
            return minTransform;
        }


        /// <summary>
        /// Gives the point's distance from the content's bottom-left corner, shifted by the
        /// viewport rect's minimum, divided by how far the content can scroll on each axis.
        /// Example: content height 1000 with pivot y 0 and a viewport of 400 with yMin 0 give a
        /// range of 600. A point at local y 300 then maps to 0.5.
        /// </summary>
        public static Vector2 ConvertWorldToNomalizedPositionInContent(this ScrollRect scrollRect, Vector3 worldPosition)
        {
            var localPoint = scrollRect.content.InverseTransformPoint(worldPosition);
            var contentCenter = (Vector2)scrollRect.content.InverseTransformPoint(scrollRect.content.position);
            // content の base point を原点ではなく左下の隅にする
            contentCenter.x -= scrollRect.content.pivot.x * scrollRect.content.rect.width;
            contentCenter.y -= scrollRect.content.pivot.y * scrollRect.content.rect.height;

            var distFromContentBase = Vector2.zero;
            distFromContentBase.x = localPoint.x - contentCenter.x;
            distFromContentBase.y = localPoint.y - contentCenter.y;

            // viewport の左下より左下にある場合には考えない
            distFromContentBase.x += scrollRect.viewport.rect.xMin;
            distFromContentBase.y += scrollRect.viewport.rect.yMin;

            var maxNormalizedPos = new Vector2();
            maxNormalizedPos.x = scrollRect.content.rect.width - scrollRect.viewport.rect.width;
            maxNormalizedPos.y = scrollRect.content.rect.height - scrollRect.viewport.rect.height;

            var ret = Vector2.zero;
            // When the range is zero, infinite or NaN, the raw local distance is returned without
            // dividing, so the result is then not a fraction.
            if (!float.IsInfinity(maxNormalizedPos.x) && !float.IsNaN(maxNormalizedPos.x) && maxNormalizedPos.x != 0f)
            {
                ret.x = distFromContentBase.x / maxNormalizedPos.x;
            }
            else
            {
                ret.x = distFromContentBase.x;
            }
            if (!float.IsInfinity(maxNormalizedPos.y) && !float.IsNaN(maxNormalizedPos.y) && maxNormalizedPos.y != 0f)
            {
                ret.y = distFromContentBase.y / maxNormalizedPos.y;
            }
            else
            {
                ret.y = distFromContentBase.y;
            }

            return ret;
        }

        /// <summary>
        /// Content内のItemのうち、index番目にあるObjectをScrollRectの中央にもってくる（Veritcalのみ）
        /// </summary>
        public static void SetCenterItem(this ScrollRect scrollRect, int index)
        {
            // sizeDelta matches the rect height only when the anchors do not stretch vertically.
            var viewportHeight = scrollRect.viewport.sizeDelta.y;
            var contentHeight = scrollRect.content.sizeDelta.y;

            // そもそもスクロールの必要が無い場合
            if (contentHeight <= viewportHeight)
            {
                return;
            }

            // とりあえず、全オブジェクトのY幅は同じと仮定。
            var itemCount = scrollRect.content.transform.childCount;
            // Example: 10 items, viewport 400, content 1000, index 4: (0.45 - 0.2) / 0.6 is about
            // 0.417.
            float value = ((index + 0.5f) / itemCount - 0.5f * viewportHeight / contentHeight) / (1f - viewportHeight / contentHeight);
            // Child index 0 is treated as the top item. verticalNormalizedPosition is 1 at the
            // top, so the top-down fraction is flipped. Example: index 0 of 10 gives (0.05 −
            // 0.2)/0.6 = −0.25, so 1.25 is clamped to 1.
            scrollRect.verticalNormalizedPosition = Mathf.Clamp(1f - value, 0, 1);
        }
    }
}
