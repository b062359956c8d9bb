/*
 * Button cell filled from a ButtonDisplayGroup; Initialize copies its icon and ID into the UI, and
 * Recycle clears the data before returning the object to the button pool.
 */
using UnityEngine;
using UnityEngine.UI;

public class DisplayGroupButton : DisplayObject
{
    [SerializeField]
    private Image buttonIcon;

    [SerializeField]
    private Text buttonText;

    protected override void Initialize()
    {
        base.Initialize();

        // Throws InvalidCastException if ObjectData holds another type.
        var buttonData = (ButtonDisplayGroup)Data.ObjectData;

        buttonIcon.sprite = buttonData.IconSprite;
        gameObject.name = buttonData.ID;
        buttonText.text = buttonData.ID;
    }

    public override void Recycle()
    {
        base.Recycle();

        PoolManager.instance.Recycle(PoolManager.PoolType.DISPLAY_OBJECT_BUTTON, gameObject);
    }
}
