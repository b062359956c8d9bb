/*
 * Display cell for custom content that reports the CUSTOM_OBJECT type; recycling hides it and
 * moves it back under the stored start parent instead of sending it to a pool.
 */
using UnityEngine;

public class CustomDisplay : DisplayObject, IDisplayData
{
    [SerializeField]
    private Transform startParent;
    public void SetStartParent(Transform parent)
    {
        startParent = parent;
    }

    public override void Recycle()
    {
        gameObject.SetActive(false);
        transform.SetParent(startParent);
    }

    public Transform GetStartParent()
    {
        return startParent;
    }

    public DisplayObjectType GetDisplayType()
    {
        return DisplayObjectType.CUSTOM_OBJECT;
    }
}
