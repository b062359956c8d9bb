using System;

namespace Component_SongPlayer
{
    /// <summary>
    /// A stereo position as the gains of the left and right channel.
    /// </summary>
    public struct Pan
    {
        public readonly float Left;
        public readonly float Right;

        private Pan(float left, float right)
        {
            this.Left = left;
            this.Right = right;
        }

        /// <summary>
        /// Reads a MIDI pan or balance value: 0 is hard left, 64 the centre (both sides at full gain), 127 hard
        /// right; the far side fades while the near side stays at full gain.
        /// </summary>
        public static Pan FromMidi(int value)
        {
            var position = Math.Max(-1f, (value - 64) / 63f);
            return new Pan(Math.Min(1f, 1f - position), Math.Min(1f, 1f + position));
        }
    }
}
