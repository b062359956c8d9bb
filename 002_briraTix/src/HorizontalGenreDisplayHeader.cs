/*
 * Clears the header's data, then returns it to the genre horizontal header pool.
 */
using UnityEngine;

public class HorizontalGenreDisplayHeader : HorizontalDisplayHeader
{
	public override void Recycle()
	{
		ClearData();
		PoolManager.instance.Recycle(PoolManager.PoolType.GENRE_HORIZONTAL_HEADER_DISPLAY, gameObject);
	}
}
