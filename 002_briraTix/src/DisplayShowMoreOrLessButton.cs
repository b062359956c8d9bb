/*
 * Toggle cell that labels itself "Show Less" when its parent group shows all objects and "Show
 * More" otherwise, and returns to its own pool when recycled.
 */
using UnityEngine;
using UnityEngine.UI;
using EnhancedUI.EnhancedScroller;

public class DisplayShowMoreOrLessButton : DisplayObject
{
    [SerializeField]
    private Text DisplayText;

    public void ChangeDisplayText(bool IsShowingMore)
    {
        if (IsShowingMore) DisplayText.text = "Show Less";
        else DisplayText.text = "Show More";
	}

	public override void Recycle()
	{
		base.Recycle();
		PoolManager.instance.Recycle(PoolManager.PoolType.SHOW_MORE_OR_LESS_BUTTON, gameObject);
	}

	protected override void Initialize()
	{
		base.Initialize();
		ChangeDisplayText(Data.ParentGroup.ShowAllObjects);
	}
}
