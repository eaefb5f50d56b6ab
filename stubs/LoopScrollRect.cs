// Stand-in for the LoopScrollRect library's base class (UnityEngine.UI.LoopScrollRect), outside code that no registry serves.
namespace UnityEngine.UI
{
    /// <summary>
    /// A list view that holds cells only for what it shows: it fills from index 0 when enabled and,
    /// each frame, lets UpdateItems add and remove cells as the content moves.
    /// </summary>
    public abstract class LoopScrollRect : MonoBehaviour
    {
        public RectTransform content;
        public GameObject prefabSource;
        public int totalCount;

        protected float threshold = 0;
        protected int directionSign = 0;
        protected float contentSpacing = 0;

        int itemTypeStart = 0;
        int itemTypeEnd = 0;

        protected abstract float GetSize(RectTransform item);

        protected abstract float GetDimension(Vector2 vector);

        protected abstract Vector2 GetVector(float value);

        protected abstract bool UpdateItems(Bounds viewBounds, Bounds contentBounds);

        /// <summary>Cells added or removed together: a grid's row or column.</summary>
        int step
        {
            get
            {
                GridLayoutGroup layout = content.GetComponent<GridLayoutGroup>();
                return layout != null ? layout.constraintCount : 1;
            }
        }

        protected virtual void Awake()
        {
            GridLayoutGroup layout = content.GetComponent<GridLayoutGroup>();
            if (layout != null)
                contentSpacing = Mathf.Abs(GetDimension(layout.spacing));
        }

        void OnEnable()
        {
            RefillCells();
        }

        /// <summary>
        /// Always refills from index 0 with the content moved back to its start, where the
        /// library's RefillCells can take a start index.
        /// </summary>
        public void RefillCells()
        {
            while (content.childCount > 0)
                RemoveCell(content.GetChild(0));
            itemTypeStart = itemTypeEnd = 0;
            content.anchoredPosition = Vector2.zero;
            float filled = 0;
            while (filled < viewSize)
            {
                float size = NewItemAtEnd();
                if (size <= 0)
                    break;
                filled += size;
            }
        }

        protected float NewItemAtStart()
        {
            if (itemTypeStart <= 0)
                return 0;
            float size = 0;
            for (int i = 0; i < step && itemTypeStart > 0; i++)
            {
                RectTransform cell = NewCell(--itemTypeStart);
                cell.SetAsFirstSibling();
                size = Mathf.Max(size, GetSize(cell));
            }
            content.anchoredPosition += GetVector(size);
            return size;
        }

        protected float NewItemAtEnd()
        {
            if (itemTypeEnd >= totalCount)
                return 0;
            float size = 0;
            for (int i = 0; i < step && itemTypeEnd < totalCount; i++)
                size = Mathf.Max(size, GetSize(NewCell(itemTypeEnd++)));
            return size;
        }

        protected float DeleteItemAtStart()
        {
            if (itemTypeEnd - itemTypeStart <= step)
                return 0;
            float size = 0;
            for (int i = 0; i < step; i++, itemTypeStart++)
                size = Mathf.Max(size, RemoveCell(content.GetChild(0)));
            content.anchoredPosition -= GetVector(size);
            return size;
        }

        protected float DeleteItemAtEnd()
        {
            if (itemTypeEnd - itemTypeStart <= step)
                return 0;
            int count = (itemTypeEnd - itemTypeStart) % step == 0 ? step : (itemTypeEnd - itemTypeStart) % step;
            float size = 0;
            for (int i = 0; i < count; i++, itemTypeEnd--)
                size = Mathf.Max(size, RemoveCell(content.GetChild(content.childCount - 1)));
            return size;
        }

        RectTransform NewCell(int index)
        {
            // Each cell is a new copy of prefabSource and RemoveCell destroys it, where the
            // library takes cells from a pool and returns them to it.
            GameObject cell = Instantiate(prefabSource);
            cell.transform.SetParent(content, false);
            cell.SendMessage("ScrollCellIndex", index);
            return (RectTransform)cell.transform;
        }

        float RemoveCell(Transform cell)
        {
            float size = GetSize((RectTransform)cell);
            cell.SetParent(null);
            Destroy(cell.gameObject);
            return size;
        }

        float viewSize => Mathf.Abs(GetDimension(((RectTransform)transform).rect.size));

        /// <summary>
        /// Along the scroll axis the view runs from 0 and the content from its anchored position,
        /// both in directionSign's direction (down for a vertical list, right for a horizontal one).
        /// </summary>
        Bounds Span(float from, float length)
        {
            float to = from + directionSign * length;
            float lo = Mathf.Min(from, to), hi = Mathf.Max(from, to);
            return directionSign > 0
                ? new Bounds(new Vector3((lo + hi) / 2, 0), new Vector3(hi - lo, 1e6f))
                : new Bounds(new Vector3(0, (lo + hi) / 2), new Vector3(1e6f, hi - lo));
        }

        float contentLength => content.childCount == 0 ? 0 : GetSize((RectTransform)content.GetChild(0)) * ((content.childCount + step - 1) / step);

        /// <summary>
        /// The library's dragging, inertia and elastic bounds are absent: the content moves only
        /// when other code sets it, then up to 100 UpdateItems passes adjust cells until one
        /// changes nothing.
        /// </summary>
        protected virtual void LateUpdate()
        {
            for (int i = 0; i < 100 && UpdateItems(Span(0, viewSize), Span(GetDimension(content.anchoredPosition), contentLength)); i++)
            {
            }
        }
    }
}
