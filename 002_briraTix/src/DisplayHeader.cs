/*
 * Header cell whose write-only property sets both the GameObject name and the shown text.
 */
using UnityEngine;
using UnityEngine.UI;

public class DisplayHeader : DisplayObject
{
    [SerializeField]
    private Text headerText;

    public string SetHeaderName
    {
        set
        {
            gameObject.name = value;
            headerText.text = value;
        }
    }
}
