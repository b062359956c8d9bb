// Stand-in for the EnhancedScroller plug-in (EnhancedUI, EnhancedUI.EnhancedScroller): a recycling list that
// asks its delegate for the number of cells, their sizes and their views, and keeps only the cells inside its
// own RectTransform's height (or width) at the scroll position active, under a "Container" first child;
// cells that leave are handed to cellViewWillRecycle, deactivated and reused by cellIdentifier.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace EnhancedUI
{
    public class SmallList<T> : List<T>
    {
    }
}

namespace EnhancedUI.EnhancedScroller
{
    public delegate void CellViewWillRecycleDelegate(EnhancedScrollerCellView cellView);

    public interface IEnhancedScrollerDelegate
    {
        int GetNumberOfCells(EnhancedScroller scroller);

        float GetCellViewSize(EnhancedScroller scroller, int dataIndex);

        EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex);
    }

    public class EnhancedScrollerCellView : MonoBehaviour
    {
        public string cellIdentifier;

        public int dataIndex { get; internal set; }

        /// <summary>
        /// Called when the list asks its shown cells to show their data again.
        /// </summary>
        public virtual void RefreshCellView()
        {
        }
    }

    public class EnhancedScroller : MonoBehaviour
    {
        public enum ScrollDirectionEnum
        {
            Vertical,
            Horizontal
        }

        public ScrollDirectionEnum scrollDirection;

        public float spacing;

        public RectOffset padding = new RectOffset();

        public CellViewWillRecycleDelegate cellViewWillRecycle;

        private readonly List<float> starts = new List<float>();

        private readonly List<float> sizes = new List<float>();

        private readonly List<EnhancedScrollerCellView> shown = new List<EnhancedScrollerCellView>();

        private readonly List<EnhancedScrollerCellView> recycled = new List<EnhancedScrollerCellView>();

        private float scrollPosition;

        private Transform container;

        public IEnhancedScrollerDelegate Delegate { get; set; }

        public float ScrollRectSize
        {
            get
            {
                Rect rect = ((RectTransform)this.transform).rect;
                return this.scrollDirection == ScrollDirectionEnum.Vertical ? rect.height : rect.width;
            }
        }

        public float ScrollSize
        {
            get
            {
                bool vertical = this.scrollDirection == ScrollDirectionEnum.Vertical;
                float end = this.sizes.Count == 0 ? 0f : this.starts.Last() + this.sizes.Last();
                return Mathf.Max(0f, end + (vertical ? this.padding.bottom : this.padding.right) - this.ScrollRectSize);
            }
        }

        public float ScrollPosition
        {
            get { return this.scrollPosition; }
            set
            {
                this.scrollPosition = Mathf.Clamp(value, 0f, this.ScrollSize);
                this.ShowVisibleCells();
            }
        }

        private Transform Container
        {
            get
            {
                if (this.container == null)
                {
                    this.container = new GameObject("Container").transform;
                    this.container.SetParent(this.transform, false);
                    this.container.SetAsFirstSibling();
                }

                return this.container;
            }
        }

        /// <summary>
        /// Recycles every shown cell, asks the delegate for the cells again and shows those at the position.
        /// </summary>
        public void ReloadData(float scrollPositionFactor = 0f)
        {
            this.ForceRecycleAllCells();
            this.starts.Clear();
            this.sizes.Clear();
            int count = this.Delegate == null ? 0 : this.Delegate.GetNumberOfCells(this);
            float position = this.scrollDirection == ScrollDirectionEnum.Vertical ? this.padding.top : this.padding.left;
            for (int i = 0; i < count; i++)
            {
                this.starts.Add(position);
                this.sizes.Add(this.Delegate.GetCellViewSize(this, i));
                position += this.sizes[i] + this.spacing;
            }

            this.ScrollPosition = scrollPositionFactor * this.ScrollSize;
        }

        public void RefreshActiveCellViews()
        {
            foreach (EnhancedScrollerCellView cell in this.shown.ToList())
            {
                cell.RefreshCellView();
            }
        }

        public void ForceRecycleAllCells()
        {
            foreach (EnhancedScrollerCellView cell in this.shown.ToList())
            {
                this.Recycle(cell);
            }
        }

        /// <summary>
        /// A recycled cell with the prefab's cellIdentifier, active again, or a new copy of the prefab.
        /// </summary>
        public EnhancedScrollerCellView GetCellView(EnhancedScrollerCellView cellPrefab)
        {
            EnhancedScrollerCellView cell = this.recycled.FirstOrDefault(c => c != null && c.cellIdentifier == cellPrefab.cellIdentifier);
            if (cell == null)
            {
                return Instantiate(cellPrefab, this.Container, false);
            }

            this.recycled.Remove(cell);
            cell.gameObject.SetActive(true);
            return cell;
        }

        private void ShowVisibleCells()
        {
            float from = this.scrollPosition, to = this.scrollPosition + this.ScrollRectSize;
            foreach (EnhancedScrollerCellView cell in this.shown.Where(c => c.dataIndex >= this.sizes.Count || !this.Overlaps(c.dataIndex, from, to)).ToList())
            {
                this.Recycle(cell);
            }

            for (int i = 0; i < this.sizes.Count && this.Delegate != null; i++)
            {
                if (this.Overlaps(i, from, to) && this.shown.All(c => c.dataIndex != i))
                {
                    // The cellIndex passed on is the count of cells already shown, whereas the
                    // plug-in passes the cell's place in its full list, which equals dataIndex
                    // when the list does not loop.
                    EnhancedScrollerCellView cell = this.Delegate.GetCellView(this, i, this.shown.Count);
                    cell.dataIndex = i;
                    cell.transform.SetParent(this.Container, false);
                    cell.gameObject.SetActive(true);
                    this.shown.Add(cell);
                }
            }

            // Cells are only put in data order as siblings, and nothing here sizes them or moves
            // them to their starts or applies padding, which the plug-in does with a layout group
            // and padder objects in its container.
            foreach (EnhancedScrollerCellView cell in this.shown.OrderBy(c => c.dataIndex))
            {
                cell.transform.SetAsLastSibling();
            }
        }

        private bool Overlaps(int index, float from, float to)
        {
            return this.starts[index] < to && this.starts[index] + this.sizes[index] > from;
        }

        private void Recycle(EnhancedScrollerCellView cell)
        {
            this.cellViewWillRecycle?.Invoke(cell);
            this.shown.Remove(cell);
            cell.gameObject.SetActive(false);
            this.recycled.Add(cell);
        }
    }
}
