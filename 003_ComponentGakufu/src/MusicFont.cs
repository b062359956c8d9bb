using UnityEngine;

namespace Component_Gakufu {
	/// <summary>
	/// Source of the music glyph sprites. The glyph art can't be had here: each sprite is a blank placeholder.
	/// </summary>
	public class MusicFont {
		public Sprite MeasureRepeatSprite { get; } = new Sprite { name = "measure-repeat" };
	}
}
