/*
 * Button whose SetToggle shows the On object and hides Off for true, and does the reverse for
 * false.
 */
using UnityEngine;
using UnityEngine.UI;

public class ToggleGameObjectButton : Button
{
    public bool Toggled = true;
    public GameObject On;
    public GameObject Off;

    public void SetToggle(bool value)
    {
        Toggled = value;
        On.SetActive(value);
        Off.SetActive(!value);
    }
}
