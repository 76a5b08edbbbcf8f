/*
 * Keeps the selected UI element, such as one reached by navigation, inside the view of the
 * ScrollRect on the same GameObject. Start caches components, sets the scroll target from the
 * current position, and selects the first Selectable child when nothing is selected. Each Update
 * first recomputes the target when the selection has changed to a direct child of content, then
 * eases normalizedPosition toward that target. Only the axis chosen by m_isVertical is measured.
 * The other axis is driven from the same target, mirrored as 1 − target unless the length
 * difference signed by m_offset is negative.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace QUALEREX.Usefully
{
    [RequireComponent(typeof(ScrollRect))]
    public class ScrollViewController : MonoBehaviour
    {
        /// <summary>
        /// Multiplied by Time.deltaTime to give the Lerp factor. At 10 and 60 fps, about 17% of the
        /// remaining distance is covered per frame. Lerp clamps its factor, so a product of 1 or
        /// more snaps in a single frame.
        /// </summary>
        [SerializeField]
        private float m_scrollSpeed = 10.0f;

        [SerializeField]
        private bool m_isVertical = true;

        private ScrollRect m_scrollRect;
        private RectTransform m_scrollRectTransform;
        private RectTransform m_contentRectTransform;

        /// <summary>
        /// The selection last handled. The target is recomputed only when the selection differs
        /// from it.
        /// </summary>
        private RectTransform m_selectedRectTransform;
        private LayoutGroup m_layoutGroup;

        /// <summary>
        /// Target normalized position on the measured axis, eased toward on every frame.
        /// </summary>
        private float m_normalized = 0;

        /// <summary>
        /// Only its sign is used, in Update, to choose whether the cross axis is mirrored.
        /// </summary>
        private float m_offset = 0;

        void Start()
        {
            m_scrollRect = GetComponent<ScrollRect>();
            m_scrollRectTransform = GetComponent<RectTransform>();
            m_contentRectTransform = m_scrollRect.content;

            // The target starts where the view stands, so a selection already in view leaves it
            // there.
            m_normalized = m_isVertical ? m_scrollRect.normalizedPosition.y : m_scrollRect.normalizedPosition.x;

            // Assumes an EventSystem exists. Selecting a child here gives UpdateScrollToSelected
            // something to follow from the first frame.
            if (EventSystem.current.currentSelectedGameObject == null)
            {
                var selectable = m_scrollRectTransform.GetComponentInChildren<Selectable>();

                if (selectable)
                {
                    selectable.Select();
                }
            }

            // Only a VerticalLayoutGroup on content is picked up. In horizontal mode its left and
            // right padding are the ones applied.
            m_layoutGroup = m_contentRectTransform.transform.GetComponent<VerticalLayoutGroup>();

            // GetComponentInChildren also checks this GameObject itself.
            var diagonal = GetComponentInChildren<HorizontalOrVerticalDiagonalLayoutGroup>();

            if (diagonal)
            {
                m_offset = diagonal.offset;
            }
        }

        void Update()
        {
            this.UpdateScrollToSelected();

            var stickLength = (this.GetLength(m_contentRectTransform) - this.GetLength(m_scrollRectTransform)) * (m_offset < 0 ? -1 : 1);

            if (m_isVertical)
            {
                m_scrollRect.normalizedPosition = Vector2.Lerp(m_scrollRect.normalizedPosition, new Vector2(stickLength < 0 ? m_normalized : 1 - m_normalized, m_normalized), m_scrollSpeed * Time.deltaTime);
            }
            else
            {
                m_scrollRect.normalizedPosition = Vector2.Lerp(m_scrollRect.normalizedPosition, new Vector2(m_normalized, stickLength < 0 ? m_normalized : 1 - m_normalized), m_scrollSpeed * Time.deltaTime);
            }
        }

        private void UpdateScrollToSelected()
        {
            var selected = EventSystem.current.currentSelectedGameObject;

            // Only direct children of content are followed. Content whose height is about zero is
            // skipped, and this check uses the height even in horizontal mode.
            if (selected == null
                || selected.transform.parent != m_contentRectTransform.transform
                || Mathf.Approximately(m_contentRectTransform.rect.height, 0)
                )
            {
                return;
            }

            var stickLength = this.GetLength(m_contentRectTransform) - this.GetLength(m_scrollRectTransform);

            if (m_selectedRectTransform == null || selected != m_selectedRectTransform.gameObject)
            {
                m_selectedRectTransform = selected.GetComponent<RectTransform>();

                // Treats the item's local position as its center. Negating y turns offsets below
                // the content origin into positive distances.
                var itemPos = m_isVertical ? -m_selectedRectTransform.localPosition.y : m_selectedRectTransform.localPosition.x;
                    
                var itemInversePos = this.GetLength(m_contentRectTransform) - itemPos;


                var stickNormalizedPos = (m_isVertical ? m_scrollRect.normalizedPosition.y : 1 - m_scrollRect.normalizedPosition.x) * stickLength;

                // The item center may lie between lowerEdge and upperEdge. Example: content 1000
                // and view 400 give stickLength 600, and at normalized 1 the view covers 600..1000
                // from the bottom. A 100-high item at inverse position 450 gives a lower edge of
                // 650, a difference of −200 and a new target of 400/600 ≈ 0.667.
                var upperEdge = stickNormalizedPos - (GetLength(m_selectedRectTransform) / 2) + GetLength(m_scrollRectTransform);

                var lowerEdge = stickNormalizedPos + (GetLength(m_selectedRectTransform) / 2);

                // Padding narrows the band, so an item near the ends scrolls far enough to show
                // the padding too.
                if (m_layoutGroup)
                {
                    if (m_isVertical)
                    {
                        upperEdge -= m_layoutGroup.padding.top;
                        lowerEdge += m_layoutGroup.padding.bottom;
                    }
                    else
                    {
                        upperEdge -= m_layoutGroup.padding.left;
                        lowerEdge += m_layoutGroup.padding.right;
                    }
                }

                Debug.Log(itemInversePos.ToString() + " " + upperEdge.ToString() + " " + lowerEdge.ToString());

                var targetNormalizedDiff = 0.0f;

                if (itemInversePos > upperEdge)
                {
                    targetNormalizedDiff = itemInversePos - upperEdge;
                }
                else if (itemInversePos < lowerEdge)
                {
                    targetNormalizedDiff = itemInversePos - lowerEdge;
                }

                // A content no longer than the view cannot scroll, so no target is divided out.
                if (Mathf.Approximately(targetNormalizedDiff, 0) || Mathf.Approximately(stickLength, 0))
                {
                    return;
                }

                if (m_isVertical)
                {
                    m_normalized = (stickNormalizedPos + targetNormalizedDiff) / stickLength;
                }
                else
                {
                    // Horizontal positions were measured from the mirrored side (1 − x), so the
                    // result is mirrored back.
                    m_normalized = 1 - ((stickNormalizedPos + targetNormalizedDiff) / stickLength);
                }
            }
        }

        /// <summary>
        /// Returns the rect height in vertical mode and the width otherwise.
        /// </summary>
        private float GetLength(RectTransform rt)
        {
            return m_isVertical ? rt.rect.height : rt.rect.width;
        }
    }
}
