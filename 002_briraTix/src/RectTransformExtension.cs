/*
 * Builds a world-space rect anchored at the bottom-left world corner, sized by the local rect size
 * multiplied by the given scale.
 */
using UnityEngine;

public static class RectTransformExtension
{
	public static Rect GetWorldRect(this RectTransform rt, Vector2 scale)
	{
		Vector3[] array = new Vector3[4];
		rt.GetWorldCorners(array);
		Vector3 vector = array[0];
		Vector2 size = new Vector2(scale.x * rt.rect.size.x, scale.y * rt.rect.size.y);
		return new Rect(vector, size);
	}
}
