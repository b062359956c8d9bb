using System;
using UnityEngine;

/// <summary>
/// A group shown in its parent as one button with an icon; the button opens the group.
/// </summary>
[Serializable]
public class ButtonDisplayGroup : DisplayGroup, IDisplayData
{
	public Sprite IconSprite;

	public new DisplayObjectType GetDisplayType()
	{
		return DisplayObjectType.BUTTON;
	}
}
