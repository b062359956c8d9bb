/*
 * Prints a MeasureRepeatView's sprite name, offset and scale, and whether its sprite is the
 * MusicFont's own.
 */
using System;
using Component_Gakufu;

MusicFont font = new MusicFont();
MeasureRepeatView view = new MeasureRepeatView(font);
Console.WriteLine($"MeasureRepeatView draws sprite \"{view.Sprite.name}\" (the font's: {view.Sprite == font.MeasureRepeatSprite}) at offset ({view.Offset.x}, {view.Offset.y}), scale {view.Scale}");
