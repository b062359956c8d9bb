using EnhancedUI;
using EnhancedUI.EnhancedScroller;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Supplies a SmallList of DisplayObjectData to an EnhancedScroller and keeps CurrentDisplayObjects
/// in step with the cells on screen.
/// </summary>
public class DalnodexViewScrollerController : MonoBehaviour, IEnhancedScrollerDelegate
{
    public Action<DisplayObject> OnObjectStartedDisplaying;
    public Action<DisplayObject> OnObjectWillRecycle;

    public Action<DisplayObjectData> OnChangedDisplayData;
    public EnhancedScroller scroller;

    public enum UpdateMode
    {
        LOAD,
        REFRESH,
    };
    // Data
    private SmallList<DisplayObjectData> listOfCurrentDisplayDatas = new SmallList<DisplayObjectData>();
    public List<DisplayObject> CurrentDisplayObjects = new List<DisplayObject>();

    // Values used to adjust the size of the scroller
    float initialTotalScrollHeight = 0;

    private void Start()
    {
        scroller.Delegate = this;
        scroller.cellViewWillRecycle = CellWillRecycle;
    }

    public void CellWillRecycle(EnhancedScrollerCellView cellView)
    {
        //the cell was not asked to recycle before it was started
        if (CurrentDisplayObjects.Contains(cellView as DisplayObject))
        {
            // Entries are added in GetCellView and removed here when their cell is recycled.
            CurrentDisplayObjects.Remove(cellView as DisplayObject);
        }

        (cellView as DisplayObject).ClearData();
    }

    public void ForceRecycle()
    {
        scroller.ForceRecycleAllCells();
        // Cleared after recycling, so the list is empty even for cells the recycle hook did not
        // remove.
        CurrentDisplayObjects.Clear();
    }

    public void SetPosition(float startPosition)
    {
        scroller.ScrollPosition = startPosition;
        // Rebuilds the layout immediately so the new position is applied this frame.
        LayoutRebuilder.ForceRebuildLayoutImmediate(GetComponent<RectTransform>());
    }
    public float GetPosition()
    {
        return scroller.ScrollPosition;
    }

    public void ResetScrollPosition()
    {
        scroller.ScrollPosition = 0;
    }

    public void ResizeScroller(float previousPosition)
    {
        // ReloadData can move the scroller back to its start, so the position is restored after
        // each reload.
        scroller.ReloadData();
        scroller.ScrollPosition = previousPosition;
        scroller.ReloadData();
        scroller.ScrollPosition = previousPosition;
    }
    public void SetCurrentListOfData(SmallList<DisplayObjectData> listObjectData, UpdateMode updateMode = UpdateMode.LOAD, bool keepPosition = true)
    {
        // Wired again here so a call made before Start still has the delegate and the recycle
        // hook.
        scroller.Delegate = this;
        scroller.cellViewWillRecycle = CellWillRecycle;
        this.listOfCurrentDisplayDatas = listObjectData;
        // With keepPosition false, LOAD scrolls back to the start.
        float previousPosition = 0;
        if(keepPosition)
        {
            previousPosition = this.scroller.ScrollPosition;
        }
        
        switch (updateMode)
        {
            case UpdateMode.LOAD:
                // Cleared because GetCellView adds each view again as it is shown.
                this.CurrentDisplayObjects.Clear();
                this.scroller.ReloadData();
                this.scroller.ScrollPosition = previousPosition;
                break;
            // Does not reload the data, so the cell count and sizes stay as they were at the last
            // load.
            case UpdateMode.REFRESH:
                this.scroller.RefreshActiveCellViews();
                break;
        }

        LayoutRebuilder.ForceRebuildLayoutImmediate(GetComponent<RectTransform>());
    }

    public void ResetHorizontalScrollsPosition()
    {
        // Only controllers under the scroller's first child are reset.
        DalnodexViewScrollerController[] scrollers = this.scroller.transform.GetChild(0).GetComponentsInChildren<DalnodexViewScrollerController>();
        foreach (DalnodexViewScrollerController dalnodexViewScroll in scrollers)
        {
            dalnodexViewScroll.ResetScrollPosition();
        }
    }


    #region Scroller Delegates

    /// <summary>
    /// This tells the scroller the number of cells that should have room allocated. This should be the length of your data array.
    /// </summary>
    /// <param name="scroller">The scroller that is requesting the data size</param>
    /// <returns>The number of cells</returns>
    public int GetNumberOfCells(EnhancedScroller scroller)
    {
        return this.listOfCurrentDisplayDatas.Count;
    }

    /// <summary>
    /// This tells the scroller what the size of a given cell will be. Cells can be any size and do not have
    /// to be uniform. For vertical scrollers the cell size will be the height. For horizontal scrollers the
    /// cell size will be the width.
    /// </summary>
    /// <param name="scroller">The scroller requesting the cell size</param>
    /// <param name="dataIndex">The index of the data that the scroller is requesting</param>
    /// <returns>The size of the cell</returns>
    public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
    {
        if (scroller.scrollDirection == EnhancedScroller.ScrollDirectionEnum.Vertical)
        {
            // A group whose ID contains "Empty" is a filler. It pads the list so the content
            // reaches the height the scroller had at first. Example: 1600 initial, 1200 total,
            // padding 20 and 20: 1600 - 1200 + 20 + 20 + 95 = 535.
            if (listOfCurrentDisplayDatas[dataIndex].ParentGroup.ID.Contains("Empty"))
            {

                // The first visible height is cached. Because 0 means unset, a zero-size rect is
                // read again on the next call.
                if (initialTotalScrollHeight == 0)
                {
                    initialTotalScrollHeight = scroller.ScrollRectSize;
                }

                float totalGroupHeight = GetTotalGroupHeight();

                float aux = initialTotalScrollHeight - totalGroupHeight + ((scroller).padding.bottom) + (scroller).padding.top + 95; //95 the size of the first button

                // Once the content fills the initial height, the filler collapses to 0.
                if (initialTotalScrollHeight > totalGroupHeight)
                {
                    return aux;
                }
                else
                {
                    return 0;
                }

            }
            else
            {
                return DisplayObjectCreator.GetElementHeight(listOfCurrentDisplayDatas[dataIndex].DisplayType, listOfCurrentDisplayDatas[dataIndex].ObjectData);
            }
        }
        else
        {
            return DisplayObjectCreator.GetElementWidth(listOfCurrentDisplayDatas[dataIndex].DisplayType, listOfCurrentDisplayDatas[dataIndex].ObjectData);
        }
    }

    private float GetTotalGroupHeight()
    {
        float sizeAux = 0;
        for (int i = 0; i < listOfCurrentDisplayDatas.Count; i++)
        {
            DisplayObjectData element = listOfCurrentDisplayDatas[i];
            // Spacing is added between elements only, so n elements get n - 1 spacings.
            if (i > 0) sizeAux += this.scroller.spacing;
            // Null entries add no height but still count toward the spacing.
            if (element != null)
            {
                sizeAux += DisplayObjectCreator.GetElementHeight(element.DisplayType, element.ObjectData);
            }
        }

        return sizeAux;
    }

    public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
    {
        // dataIndex is captured by the closure below.
        var myElement = scroller.GetCellView(DisplayObjectCreator.GetPrefab(listOfCurrentDisplayDatas[dataIndex].DisplayType, listOfCurrentDisplayDatas[dataIndex].ObjectData)) as DisplayObject;
        if (myElement is CustomDisplay)
        {
            // A CustomDisplay view stores itself as the element's ObjectData.
            listOfCurrentDisplayDatas[dataIndex].ObjectData = (myElement as CustomDisplay);
        }

        // The handler is assigned rather than added, so a recycled view drops the handler from its
        // previous index.
        myElement.onDisplayDataChanged = ((changedData) =>
        {
            listOfCurrentDisplayDatas[dataIndex].ObjectData = changedData;
            if (OnChangedDisplayData != null)
            {
                OnChangedDisplayData(listOfCurrentDisplayDatas[dataIndex]);
            }
        });

        myElement.SetData(listOfCurrentDisplayDatas[dataIndex]);
        this.CurrentDisplayObjects.Add(myElement);

        if (OnObjectStartedDisplaying != null)
        {
            OnObjectStartedDisplaying(myElement);
        }
        return myElement;
    }

    #endregion
}
