/*
 * Builds a vector sprite from the music font's measure-repeat sprite, positioned at the origin.
 */
using Component_Gakufu;
using Component_Vector;
using UnityEngine;

namespace Component_Gakufu {
	public class MeasureRepeatView : VectorSprite {
		public MeasureRepeatView(MusicFont musicFont) : base(GetSprite(musicFont), Vector2.zero, 1) {
		}
		/// <summary>
		/// Static so it can be called in the base-constructor argument list, before the instance
		/// exists.
		/// </summary>
		static Sprite GetSprite(MusicFont musicFont) {
			return musicFont.MeasureRepeatSprite;
		}
	}
}
