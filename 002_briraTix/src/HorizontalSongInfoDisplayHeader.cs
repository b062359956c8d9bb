/*
 * Returns the header to the large or the regular horizontal header pool, chosen by its group's
 * size type, and clears its data after that.
 */
using UnityEngine;

public class HorizontalSongInfoDisplayHeader : HorizontalDisplayHeader
{
	public override void Recycle()
	{
		PoolManager.PoolType pool = ((HeaderDisplayGroup)Data.ObjectData).DisplaySizeType ==
		                            HeaderDisplayGroup.SizeType.LARGE
			? PoolManager.PoolType.HORIZONTAL_HEADER_DISPLAY_LARGE
			: PoolManager.PoolType.HORIZONTAL_HEADER_DISPLAY;

		PoolManager.instance.Recycle(pool, gameObject);
		ClearData();
	}
}
