using UnityEngine;
using UnityEngine.UI;

public class ExpandButtonsProfileScreen : MonoBehaviour
{
    //several layout components are fighting to get the right size of the 
    //settings panel elements. In update, the size is being forcibly set, 
    //overriding other components
    [SerializeField]
    private RectTransform viewportElement;

    [SerializeField]
    private RectTransform contentElement;

    private RectTransform rectTransform;
    private LayoutElement layoutElement;
    private float relativeSize;

    private void Start()
    {
        rectTransform = this.GetComponent<RectTransform>();
        layoutElement = this.GetComponent<LayoutElement>();
    }

    /// <summary>
    /// Runs every frame so this value wins over the other layout components that resize the same
    /// element.
    /// </summary>
    private void Update()
    {
        // Example: viewport 800, content 600 and own height 100 give a preferredHeight of 300, so
        // the element fills the spare space.
        relativeSize = viewportElement.rect.height - contentElement.rect.height;
        if (relativeSize >= 0f)
        {
            layoutElement.preferredHeight = relativeSize + rectTransform.rect.height;
        }
        else
        {
            // A negative preferredHeight tells the layout system to ignore this value when the
            // content already overflows.
            layoutElement.preferredHeight = -1f;
        }
    }
}
