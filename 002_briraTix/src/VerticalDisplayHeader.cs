/*
 * Sets the header name from its HeaderDisplayGroup's title, and on recycle clears the base data
 * before returning to the vertical header pool.
 */
using UnityEngine;

public class VerticalDisplayHeader : DisplayHeader
{
	public override void Recycle()
	{
		base.ClearData();
		PoolManager.instance.Recycle(PoolManager.PoolType.VERTICAL_HEADER_DISPLAY, gameObject);
	}

	protected override void Initialize()
	{
		base.Initialize();
		var displayGroup = (HeaderDisplayGroup)Data.ObjectData;
		SetHeaderName = displayGroup.HeaderTittle;
	}
}
