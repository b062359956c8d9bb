/*
 * Base scroller cell: SetData stores the data and then runs the Initialize hook that subclasses
 * override to fill their UI. Recycle clears the data, and the size queries fall back from layout
 * to rect to a fixed size.
 */
using System;
using EnhancedUI.EnhancedScroller;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

public class DisplayObject : EnhancedScrollerCellView
{
    public Action<IDisplayData> onDisplayDataChanged;
    public DisplayObjectData Data;

    public RectTransform RectToConsiderHeight;
    public float ManualStandardSize = 110f;

    /// <summary>
    /// Starts at int.MinValue, and only this class can change it.
    /// </summary>
    private int index = int.MinValue;
    public int Index
    {
        get => index;
        private set => index = value;
    }

    public void SetData(DisplayObjectData creationData)
    {
        // Set Data before calling Initialize, because the overrides read Data.
        Data = creationData;
        Initialize();
    }

    protected virtual void Initialize()
    {
    }

    public virtual void Recycle()
    {
        ClearData();
    }

    public virtual void ClearData()
    {
        Data = null;
    }

    public virtual float GetHeight()
    {
        // With no LayoutElement and no RectToConsiderHeight, this returns ManualStandardSize,
        // which is 110 by default.
        if (GetComponent<LayoutElement>())
        {
            return GetComponent<LayoutElement>().preferredHeight;
        }
        if (RectToConsiderHeight != null)
        {
            return RectToConsiderHeight.rect.height;
        }
        return ManualStandardSize;
    }

    public virtual float GetWidth()
    {
        if (GetComponent<LayoutElement>())
        {
            return GetComponent<LayoutElement>().preferredWidth;
        }
        // Width uses the same rect and the same ManualStandardSize fallback as height.
        if (RectToConsiderHeight != null)
        {
            return RectToConsiderHeight.rect.width;
        }
        return ManualStandardSize;
    }

    [UsedImplicitly]
    public virtual void OnClicked()
    {
        Data.OnClickAction?.Invoke();
    }
}
