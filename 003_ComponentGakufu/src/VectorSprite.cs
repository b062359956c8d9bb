using UnityEngine;

namespace Component_Vector {
	/// <summary>
	/// A score glyph drawn from one sprite, placed at an offset and scaled (1 = the sprite's own size).
	/// </summary>
	public class VectorSprite {
		public Sprite Sprite { get; }
		public Vector2 Offset { get; }
		public float Scale { get; }

		public VectorSprite(Sprite sprite, Vector2 offset, float scale) {
			Sprite = sprite;
			Offset = offset;
			Scale = scale;
		}
	}
}
