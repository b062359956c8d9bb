/*
 * Checks that a MeasureRepeatView made from a MusicFont uses that same font's measure-repeat
 * sprite object, placed with no offset and at scale 1.
 */
using Component_Gakufu;
using UnityEngine;
using Xunit;

namespace Component_Gakufu.Tests
{
    public class MeasureRepeatViewTests
    {
        [Fact]
        public void DrawsTheFontsMeasureRepeatSpriteUnscaledAtZeroOffset()
        {
            MusicFont font = new MusicFont();
            MeasureRepeatView view = new MeasureRepeatView(font);
            Assert.Same(font.MeasureRepeatSprite, view.Sprite);
            Assert.Equal(Vector2.zero, view.Offset);
            Assert.Equal(1f, view.Scale);
        }
    }
}
