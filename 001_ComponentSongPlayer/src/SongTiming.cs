using System.Collections.Generic;
using System.Linq;
using NAudio.Midi;

namespace Component_SongPlayer
{
    /// <summary>
    /// The length, bars and beats of a MIDI file.
    /// </summary>
    public class SongTiming
    {
        /// <summary>
        /// MIDI ticks per quarter note.
        /// </summary>
        public readonly int TicksPerBeat;

        /// <summary>
        /// The song's length in ticks: the end of the bar that holds the file's last event.
        /// </summary>
        public readonly long TickCount;

        /// <summary>
        /// The tick of the last note event, where the last note stops.
        /// </summary>
        public readonly long MaxNoteTick;

        /// <summary>
        /// The bars from tick 0 to <see cref="TickCount"/>, each after the time signature in force at its start.
        /// </summary>
        public readonly List<Measure> Measures = new List<Measure>();

        /// <summary>
        /// The file's first time signature, or 4/4 when it has none.
        /// </summary>
        public readonly TimeSignatureEvent TimeSignature;

        public SongTiming(MidiFile midiFile)
        {
            this.TicksPerBeat = midiFile.DeltaTicksPerQuarterNote;
            var events = midiFile.Events.SelectMany(track => track).ToList();
            this.MaxNoteTick = events.OfType<NoteEvent>().Select(e => e.AbsoluteTime).DefaultIfEmpty().Max();
            var lastTick = events.Select(e => e.AbsoluteTime).DefaultIfEmpty().Max();
            var signatures = events.OfType<TimeSignatureEvent>().OrderBy(e => e.AbsoluteTime).ToList();
            this.TimeSignature = signatures.FirstOrDefault() ?? new TimeSignatureEvent(0, 4, 2, 24, 8);

            long start = 0;
            do
            {
                var signature = signatures.LastOrDefault(e => e.AbsoluteTime <= start) ?? this.TimeSignature;
                // The beat is a 1/2^Denominator note and TicksPerBeat counts quarter notes.
                var end = start + 4L * this.TicksPerBeat * signature.Numerator / (1 << signature.Denominator);
                this.Measures.Add(new Measure(start, end, signature.Numerator));
                start = end;
            }
            while (start < lastTick);

            this.TickCount = start;
        }
    }
}
