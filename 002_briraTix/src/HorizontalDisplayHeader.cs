/*
 * Sets up a horizontally scrolling header from the HeaderDisplayGroup stored in Data.ObjectData.
 * It applies the title, the see-all button's visibility and text, and the scroller's item list,
 * then restores the group's saved scroll position. ClearData writes the current scroll position
 * back into that group before base cleanup, so a later Initialize with the same group resumes
 * where scrolling stopped.
 */
using UnityEngine;
using UnityEngine.UI;

public abstract class HorizontalDisplayHeader : DisplayHeader
{
    [SerializeField]
    protected GameObject seeAllButton;
    [SerializeField]
    protected Text seeAllText;
    [SerializeField]
    protected float scrollSensitivityOnMacOS = 7.00f;
    [SerializeField]
    protected float scrollSensitivityOnWin = 35.00f;
    [SerializeField]
    protected DalnodexViewScrollerController dalnodexViewScrollerController;
    [SerializeField]
    protected ScrollRect scrollRect;


    protected override void Initialize()
    {
        base.Initialize();

        // The cast throws InvalidCastException if ObjectData holds anything other than a
        // HeaderDisplayGroup.
        HeaderDisplayGroup headerDisplayGroup = ( HeaderDisplayGroup )Data.ObjectData;
        SetHeaderName = headerDisplayGroup.HeaderTittle;

        IsSeeAllButtonVisible = headerDisplayGroup.IsSeeAllButtonVisible;

        dalnodexViewScrollerController.SetCurrentListOfData( headerDisplayGroup.ListOfObjectDatasInDisplayHeader, DalnodexViewScrollerController.UpdateMode.LOAD, true );

        seeAllText.text = headerDisplayGroup.ButtonText;

        // This step is skipped when no ScrollRect is assigned.
        if ( scrollRect )
        {
            scrollRect.scrollSensitivity = scrollSensitivityOnWin;
        }

        dalnodexViewScrollerController.SetPosition( headerDisplayGroup.CurrentScrollPosition );
    }

    protected bool IsSeeAllButtonVisible
    {
        set
        {
            // The null check lets headers without a see-all button ignore this setting.
            if ( seeAllButton != null )
            {
                seeAllButton.SetActive( value );
            }
        }
    }

    public override void ClearData()
    {
        ( ( HeaderDisplayGroup )Data.ObjectData ).CurrentScrollPosition = dalnodexViewScrollerController.GetPosition();
        Data.ParentGroup = ( HeaderDisplayGroup )Data.ObjectData;
        base.ClearData();
    }
}
