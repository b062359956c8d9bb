using System;

namespace Component_MnkPlayer
{
    /// <summary>
    /// What the player does, reported to whoever listens (the app's playback analytics). Measures count from 1.
    /// </summary>
    public static class PlaybackEvents
    {
        /// <summary>
        /// The kinds of report and the value each carries.
        /// </summary>
        public enum Events
        {
            /// <summary>A song was loaded: its measure count (int).</summary>
            Load,

            /// <summary>Playback started or stopped: whether it plays and the current measure (Pair&lt;bool, int&gt;).</summary>
            Play,

            /// <summary>The position was set: the measure (int).</summary>
            SetStartMeasure,

            /// <summary>The loop range was set: its first and last measure (Pair&lt;int, int&gt;).</summary>
            SetLoopRange,

            /// <summary>Looping was switched: the mode (PlaybackView.LoopMode).</summary>
            SetLoopMode,

            /// <summary>The loop range was played through and playback jumped back to its start (no value).</summary>
            LoopPlayed,

            /// <summary>A video was played (no value).</summary>
            VideoPlayed,

            /// <summary>The metronome was switched: whether it is on (bool).</summary>
            MetronomeOnOff,

            /// <summary>The speed was set: the resulting tempo in beats per minute and the speed factor (Pair&lt;float, float&gt;).</summary>
            SetTempo
        }

        public static event Action<Events, object> Event;

        public static void Raise(Events type, object value = null)
        {
            if (Event != null)
            {
                Event(type, value);
            }
        }

        /// <summary>
        /// Two values carried together by one report.
        /// </summary>
        public class Pair<TA, TB>
        {
            public readonly TA A;
            public readonly TB B;

            public Pair(TA a, TB b)
            {
                this.A = a;
                this.B = b;
            }
        }
    }
}
