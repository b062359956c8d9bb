using System.IO;
using System.Linq;
using Component_SongPlayer;
using NAudio.Midi;
using Xunit;

namespace Dalnodex.Tests
{
    /// <summary>
    /// The rules playback rests on without its screen: where each measure starts and ends in ticks.
    /// </summary>
    public class PlaybackRulesTests
    {
        /// <summary>
        /// At 480 ticks a beat: a 4/4 bar, then 6/8 from tick 1920, with the last event inside the third bar.
        /// </summary>
        [Fact]
        public void MeasuresFollowTheTimeSignaturesAndTheLastOneHoldsTheLastEvent()
        {
            var events = new MidiEventCollection(0, 480);
            events.AddEvent(new TimeSignatureEvent(0, 4, 2, 24, 8), 0);
            events.AddEvent(new TimeSignatureEvent(1920, 6, 3, 24, 8), 0);
            events.AddEvent(new NoteOnEvent(3400, 1, 60, 100, 100), 0);
            events.AddEvent(new NoteEvent(3500, 1, MidiCommandCode.NoteOff, 60, 0), 0);
            events.PrepareForExport();
            var midi = new MemoryStream();
            MidiFile.Export(midi, events);

            SongTiming timing = Song.FromData(midi.ToArray()).Timing;
            Assert.Equal(new[] { (0L, 1920L, 4), (1920L, 3360L, 6), (3360L, 4800L, 6) }, timing.Measures.Select(m => (m.Start, m.End, m.Beats)));
            Assert.Equal(4800, timing.TickCount);
        }
    }
}
