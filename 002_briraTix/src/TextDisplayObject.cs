/*
 * Returns the object to the text display pool when recycled.
 */
using UnityEngine;

public class TextDisplayObject : DisplayObject
{
	public override void Recycle()
	{
		PoolManager.instance.Recycle(PoolManager.PoolType.DISPLAY_OBJECT_TEXT, gameObject);
	}
}
