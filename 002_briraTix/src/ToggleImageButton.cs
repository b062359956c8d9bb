/*
 * Button whose SetToggle shows the On image's object and hides Off's for true, and does the
 * reverse for false.
 */
using UnityEngine;
using UnityEngine.UI;

public class ToggleImageButton : Button
{
    public bool Toggled = true;
    public Image On;
    public Image Off;

    public void SetToggle(bool value)
    {
        Toggled = value;
        On.gameObject.SetActive(value);
        Off.gameObject.SetActive(!value);
    }
}
