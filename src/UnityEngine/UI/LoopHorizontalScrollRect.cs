/*
 * Horizontal variant of the looping scroll rect: items are measured by preferred width plus
 * spacing and moved along x. On each UpdateItems call it adds an item at an edge where the view
 * reaches past the content, or removes one where the content extends more than threshold past the
 * view.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class LoopHorizontalScrollRect : LoopScrollRect
    {
        protected override float GetSize (RectTransform item)
        {
                return LayoutUtility.GetPreferredWidth(item) + contentSpacing;
        }

        protected override float GetDimension (Vector2 vector)
        {
                return vector.x;
        }

        protected override Vector2 GetVector (float value)
        {
                // Negated so that a positive scroll distance moves content to the left.
                return new Vector2 (-value, 0);
        }
        protected override void Awake()
        {
            base.Awake();

            directionSign = 1;
            // content anchore min and max should be (0,0) or (0,1)
            GridLayoutGroup layout = content.GetComponent<GridLayoutGroup>();
            // Only a fixed row count suits horizontal growth; other constraints are logged as
            // errors and not blocked.
            if (layout != null && layout.constraint != GridLayoutGroup.Constraint.FixedRowCount)
                Debug.LogError("[LoopHorizontalScrollRect] unsupported GridLayoutGroup constraint");
        }

        protected override bool UpdateItems(Bounds viewBounds, Bounds contentBounds)
        {
            bool changed = false;
            if (viewBounds.max.x > contentBounds.max.x)
            {
                float size = NewItemAtEnd();
                if (size > 0)
                {
                    // Threshold grows to 1.1 times the widest item added, so an item just created
                    // is not deleted at once: adding a 100-wide item with threshold 50 sets it to
                    // 110.
                    if (threshold < size)
                    {
                        threshold = size * 1.1f;
                    }
                    changed = true;
                }
            }
            else if (viewBounds.max.x < contentBounds.max.x - threshold)
            {
                float size = DeleteItemAtEnd();
                if (size > 0)
                {
                    changed = true;
                }
            }

            if (viewBounds.min.x < contentBounds.min.x)
            {
                float size = NewItemAtStart();
                if (size > 0)
                {
                    if (threshold < size)
                    {
                        threshold = size * 1.1f;
                    }
                    changed = true;
                }
            }
            else if (viewBounds.min.x > contentBounds.min.x + threshold)
            {
                float size = DeleteItemAtStart();
                if (size > 0)
                {
                    changed = true;
                }
            }
            // True when any item was added or removed, since the content bounds have then changed.
            return changed;
        }
    }
}
