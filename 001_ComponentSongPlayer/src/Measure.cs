namespace Component_SongPlayer
{
    /// <summary>
    /// One bar of a song: its ticks from <see cref="Start"/> up to, not including, <see cref="End"/>.
    /// </summary>
    public class Measure
    {
        public readonly long Start;
        public readonly long End;

        /// <summary>
        /// The number of beats: the time signature's numerator.
        /// </summary>
        public readonly int Beats;

        public Measure(long start, long end, int beats)
        {
            this.Start = start;
            this.End = end;
            this.Beats = beats;
        }
    }
}
