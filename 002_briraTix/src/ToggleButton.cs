/*
 * Button that shows its toggle state by swapping between the On and Off sprites when both are set,
 * or otherwise by showing or hiding targetImage.
 */
using UnityEngine;
using UnityEngine.UI;

public class ToggleButton : Button
{
	public Image targetImage;
	public bool Toggled = true;
	public Sprite On;
	public Sprite Off;

	public void SetToggle(bool value)
	{
		Toggled = value;
		if (On != null && Off != null)
		{
			targetImage.sprite = value ? On : Off;
		}
		else
		{
			targetImage.enabled = value;
		}
	}
}
