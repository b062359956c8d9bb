/*
 * Text cell that shows Data.Param and is returned to the text pool on recycle.
 */
using UnityEngine;
using UnityEngine.UI;

public class DisplayObjectText : DisplayObject
{
    [SerializeField]
    private Text textToShow;

    protected override void Initialize()
    {
        base.Initialize();
        // The explicit cast throws if Param is not a string.
        textToShow.text = (string) Data.Param;
    }

    public override void Recycle()
    {
        base.Recycle();

        PoolManager.instance.Recycle(PoolManager.PoolType.DISPLAY_OBJECT_TEXT, gameObject);
    }
}
