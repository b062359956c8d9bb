/*
 * Builds a playable event list from a MIDI file parsed with NAudio. The constructor flattens every
 * track into compact events (notes, selected controllers, pitch bend, tempo and program changes)
 * and merges in caller-supplied events. It then ensures a tempo exists at tick 0, adds a metronome
 * on channel 17 from the measures in SongTiming, and sorts everything by tick, then event kind,
 * then Order. PostInitialize then scans the sorted array to collect the bank/program pairs the
 * song needs, the channels that sound notes, and each channel's first program and volume, which a
 * player uses to preload instruments and set up channels.
 */
using NAudio.Midi;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Component_SongPlayer
{
    using NAudio = NAudio.Midi;

    /// <summary>
    /// A class that represents a song
    /// </summary>
    public class Song
    {
        private readonly NAudio.MidiFile midiFile;
        /// <summary>
        /// Holds every raw NAudio event from all tracks, appended track by track; unlike Events, it
        /// is not sorted by time.
        /// </summary>
        public readonly List<MidiEvent> MidiEvents = new List<MidiEvent>();
        /// <summary>
        /// Sorted by Event.Comparer. SongPlayer scans it front to back and stops at the first later
        /// tick, so playback relies on this order.
        /// </summary>
        public readonly Event[] Events;
        public readonly int TempoAtStart;
        public readonly SongTiming Timing;

        /// <summary>
        /// Filled by PostInitialize; it includes channel 17 whenever the metronome adds notes.
        /// </summary>
        private readonly HashSet<int> channelsWithNotes = new HashSet<int>();
        /// <summary>
        /// Holds the first program change seen per channel in sorted order, paired with that
        /// channel's bank at that moment.
        /// </summary>
        private readonly Dictionary<int, BankProgramIndex> firstProgramPerChannel = new Dictionary<int, BankProgramIndex>();
        private readonly Dictionary<int, int> firstVolumePerChannel = new Dictionary<int, int>();
        /// <summary>
        /// Holds distinct bank/program pairs in order of first appearance, plus the fallback pairs
        /// PostInitialize appends.
        /// </summary>
        private readonly List<BankProgramIndex> programs = new List<BankProgramIndex>();

        /// <summary>
        /// Loads a song from a .mid file.
        /// </summary>
        /// <param name="path">The path to the .mid file.</param>
        /// <param name="extraEvents">Events to inject.</param>
        /// <returns>A song, ready for playing with SongPlayer.</returns>
        public static Song FromFile(string path, IEnumerable<Event> extraEvents =  null)
        {
            // Disposing the stream after the constructor returns is fine, because NAudio's parser
            // reads the whole file inside its constructor.
            using (var stream = System.IO.File.OpenRead(path))
            {
                return FromStream(stream, extraEvents);
            }
        }

        /// <summary>
        /// Loads a song from a string of byte data.
        /// </summary>
        /// <param name="data">The byte data.</param>
        /// <param name="extraEvents">Events to inject.</param>
        /// <returns>A song, ready for playing with SongPlayer.</returns>
        public static Song FromData(byte[] data, IEnumerable<Event> extraEvents =  null)
        {
            using (var stream = new System.IO.MemoryStream(data))
            {
                return FromStream(stream, extraEvents);
            }
        }

        /// <summary>
        /// Loads a song from a stream of byte data.
        /// </summary>
        /// <param name="stream">The stream.</param>
        /// <param name="extraEvents">Events to inject.</param>
        /// <returns>A song, ready for playing with SongPlayer.</returns>
        public static Song FromStream(System.IO.Stream stream, IEnumerable<Event> extraEvents =  null)
        {
            var song = new Song(stream, extraEvents);
            return song;
        }

        /// <summary>
        /// Loads a song from a parsed MIDI file.
        /// </summary>
        /// <param name="midiFile">The parsed MIDI file.</param>
        /// <param name="extraEvents">Events to inject.</param>
        /// <returns>A song, ready for playing with SongPlayer.</returns>
        public static Song FromMidiFile(NAudio.MidiFile midiFile, IEnumerable<Event> extraEvents = null)
        {
            var song = new Song(midiFile, extraEvents);
            return song;
        }

        public long MaxNoteTick => Timing.MaxNoteTick;

        public NAudio.MidiFile MidiFile => this.midiFile;

        public List<BankProgramIndex> Programs => this.programs;

        public long TickCount => Timing.TickCount;

        public int TicksPerBeat => Timing.TicksPerBeat;

        /// <summary>
        /// One timed playback instruction. Arg1 and Arg2 depend on EventType: note number and
        /// velocity for notes, controller value for controllers, wheel value for PitchBend, BPM for
        /// Tempo and patch number for ProgramChange.
        /// </summary>
        public struct Event
        {
            internal readonly Type EventType;
            internal readonly int Channel;
            internal readonly int Arg1;
            internal readonly int Arg2;
            internal readonly long Tick;
            internal readonly int Order;

            public override string ToString()
            {
                return string.Format("{0} {1} {2} {3} {4}", this.EventType, this.Channel, this.Tick, this.Arg1, this.Arg2);
            }

            /// <summary>
            /// Declaration order is also the processing order for events on the same tick. Bank
            /// select comes before program change, all settings come before notes, and note-offs
            /// come before note-ons, so a note struck again on the same tick is released before it
            /// restarts.
            /// </summary>
            public enum Type
            {
                BankMajor,
                ProgramChange,
                Tempo,
                Modulation,
                Volume,
                Pan,
                PitchBend,
                Sustain,
                NoteOff,
                NoteOn
            }

            internal class Comparer : IComparer<Event>
            {
                /// <summary>
                /// Ties on tick and kind fall back to Order, which keeps file events in the
                /// sequence they were read. List.Sort is not stable, so without Order equal events
                /// could swap. Metronome and default-tempo events use Order 0.
                /// </summary>
                public int Compare(Event x, Event y)
                {
                    if (x.Tick == y.Tick)
                    {
                        var xInt = (int)x.EventType;
                        var yInt = (int)y.EventType;
                        if (xInt == yInt)
                        {
                            return x.Order.CompareTo(y.Order);
                        }

                        return xInt.CompareTo(yInt);
                    }
                    return x.Tick.CompareTo(y.Tick);
                }
            }

            public Event(Type eventType, long tick, int channel, int arg1, int arg2, int order)
            {
                this.EventType = eventType;
                this.Tick = tick;
                this.Channel = channel;
                this.Arg1 = arg1;
                this.Arg2 = arg2;
                this.Order = order;
            }
        }

        /// <summary>
        /// NAudio's parser is created with strict checking turned off.
        /// </summary>
        private Song(System.IO.Stream stream, IEnumerable<Event> extraEvents) : this(new NAudio.MidiFile(stream, false), extraEvents)
        {
        }

        private Song(NAudio.MidiFile midiFile, IEnumerable<Event> extraEvents)
        {
            this.midiFile = midiFile;
            // SongTiming supplies the tick count, ticks per beat, measures and the time signature
            // used below.
            this.Timing = new SongTiming(this.midiFile);

            var events = new List<Event>(5000);
            var order = 0;

            TempoEvent firstTempoEvent = null;

            // Injected events are merged before sorting, so their own ticks and Order values
            // decide where they land.
            if (extraEvents != null)
            {
                events.AddRange(extraEvents);
            }

            foreach (var trackEvent in this.midiFile.Events)
            {
                foreach (var me in trackEvent)
                {
                    this.MidiEvents.Add(me);
                    var noteEvent = me as NoteEvent;
                    if (noteEvent != null)
                    {
                        // NAudio classes a note-on with velocity 0 as a note-off, so such events
                        // become NoteOff here. Other note events, such as key aftertouch, match
                        // neither test and are dropped.
                        if (MidiEvent.IsNoteOn(me))
                        {
                            events.Add(new Event(Event.Type.NoteOn, noteEvent.AbsoluteTime, noteEvent.Channel, noteEvent.NoteNumber, noteEvent.Velocity, order++));
                        }
                        else if (MidiEvent.IsNoteOff(me))
                        {
                            events.Add(new Event(Event.Type.NoteOff, noteEvent.AbsoluteTime, noteEvent.Channel, noteEvent.NoteNumber, 0, order++));
                        }

                        continue;
                    }

                    var changeEvent = me as ControlChangeEvent;
                    if (changeEvent != null)
                    {
                        // Only the controllers mapped by GetControlChangeEventType are kept, with
                        // the controller value stored in Arg1.
                        var eventType = GetControlChangeEventType(changeEvent);
                        if (eventType != null)
                        {
                            events.Add(new Event(eventType.Value, changeEvent.AbsoluteTime, changeEvent.Channel, changeEvent.ControllerValue, 0, order++));
                        }

                        continue;
                    }

                    var pitchBendEvent = me as PitchWheelChangeEvent;
                    if (pitchBendEvent != null)
                    {
                        events.Add(new Event(Event.Type.PitchBend, pitchBendEvent.AbsoluteTime, pitchBendEvent.Channel, pitchBendEvent.Pitch, 0, order++));
                        continue;
                    }

                    var tempoEvent = me as TempoEvent;
                    if (tempoEvent != null)
                    {
                        // Keeps the first tempo event found across tracks, but a later one at that
                        // same tick replaces it, so the last of those sets the start tempo.
                        if (firstTempoEvent == null)
                        {
                            firstTempoEvent = tempoEvent;
                        }
                        else if (tempoEvent.AbsoluteTime == firstTempoEvent.AbsoluteTime)
                        {
                            firstTempoEvent = tempoEvent;
                        }

                        // Tempo is in beats per minute and truncated to int, so 119.9 becomes 119.
                        // Tempo is not per channel, so the channel is fixed at 0.
                        events.Add(new Event(Event.Type.Tempo, tempoEvent.AbsoluteTime, 0, (int)tempoEvent.Tempo, 0, order++));
                        continue;
                    }

                    var patchEvent = me as PatchChangeEvent;
                    if (patchEvent != null)
                    {
                        events.Add(new Event(Event.Type.ProgramChange, patchEvent.AbsoluteTime, patchEvent.Channel, patchEvent.Patch, 0, order++));
                    }
                }
            }

            // If there is no tempo event, or the first one comes after tick 0, the song would
            // start without a tempo. In that case 120 BPM is inserted at tick 0 and reported as
            // TempoAtStart.
            if (firstTempoEvent == null || firstTempoEvent.AbsoluteTime > 0)
            {
                this.TempoAtStart = 120;
                events.Add(new Event(Event.Type.Tempo, 0, 0, 120, 0, 0));
            }
            else
            {
                this.TempoAtStart = (int)firstTempoEvent.Tempo;
            }

            // Add metronome with accented first beat
            foreach (var measure in this.Timing.Measures)
            {
                // For example, a measure from 0 to 1920 with 4 beats gives beatLength 480: clicks
                // start at 0, 480, 960 and 1440, and each lasts 240 ticks, half a beat.
                var beatLength = (measure.End - measure.Start) / measure.Beats;
                for (var b = 0; b < measure.Beats; b++)
                {
                    var accent = b == 0;
                    if (b != 0)
                    {
                        accent = IsAccented(b, this.Timing.TimeSignature);
                    }

                    var onTime = measure.Start + b * beatLength;
                    var offTime = onTime + beatLength / 2;

                    // Channel 17 lies outside the 1–16 range NAudio gives file events. Accented
                    // beats use note 83 and the others note 43, both at velocity 127.
                    events.Add(
                        new Event(
                            Event.Type.NoteOn,
                            onTime,
                            17,
                            accent ? 83 : 43,
                            127,
                            0));
                    events.Add(
                        new Event(
                            Event.Type.NoteOff,
                            offTime,
                            17,
                            accent ? 83 : 43,
                            0,
                            0));
                }
            }

            // Selects bank 127, program 127 on channel 17 at tick 0. The comparer places this bank
            // change ahead of the program change, so PostInitialize records the pair as drum bank
            // 127, program 127.
            events.Add(
                new Event(
                    Event.Type.BankMajor,
                    0,
                    17,
                    127,
                    0,
                    0));
            events.Add(
                new Event(
                    Event.Type.ProgramChange,
                    0,
                    17,
                    127,
                    0,
                    0));

            // Sorting must come before PostInitialize, whose per-channel bank tracking assumes
            // events arrive in time order.
            events.Sort(new Event.Comparer());

            this.Events = events.ToArray();
            this.PostInitialize();
        }

        /// <summary>
        /// b is the beat index within a measure. The compound meters 6/8, 9/8 and 12/8 accent every
        /// third beat, for example beats 0 and 3 in 6/8; any other signature accents only the
        /// downbeat. The constructor passes the same song-wide signature for every measure.
        /// </summary>
        public bool IsAccented(int b, TimeSignatureEvent t)
        {
            switch (t.TimeSignature)
            {
                case "6/8":
                    return b % 3 == 0;
                case "9/8":
                    return b % 3 == 0;
                case "12/8":
                    return b % 3 == 0;
                default:
                    return b == 0;
            }
        }

        public int[] GetChannelsWithNotes()
        {
            // Returns a sorted copy, so callers cannot change the underlying set.
            return this.channelsWithNotes.OrderBy(i => i).ToArray();
        }

        /// <summary>
        /// With no program change on the channel, this falls back to bank 0 program 0, marked as
        /// drums for channel 10, the percussion channel in NAudio's 1-based numbering.
        /// </summary>
        public BankProgramIndex GetFirstProgramInChannel(int channel)
        {
            if (!this.firstProgramPerChannel.ContainsKey(channel))
            {
                return new BankProgramIndex(channel == 10, 0, 0);
            }

            return this.firstProgramPerChannel[channel];
        }

        /// <summary>
        /// Defaults to 100, which SongPlayer divides by 100 into a gain of 1.
        /// </summary>
        public int GetFirstVolumeInChannel(int channel)
        {
            if (!this.firstVolumePerChannel.ContainsKey(channel))
            {
                return 100;
            }

            return this.firstVolumePerChannel[channel];
        }

        /// <summary>
        /// Maps NAudio controllers to event kinds, and controller 8 is also routed to Pan. Bank
        /// select here covers the controller-0 value only. Anything else returns null, and the
        /// caller discards it.
        /// </summary>
        private static Event.Type? GetControlChangeEventType(ControlChangeEvent controlChangeEvent)
        {
            if (controlChangeEvent.Controller == MidiController.Sustain)
            {
                return Event.Type.Sustain;
            }
            else if (controlChangeEvent.Controller == MidiController.Modulation)
            {
                return Event.Type.Modulation;
            }
            else if (controlChangeEvent.Controller == MidiController.Pan || controlChangeEvent.Controller == (MidiController)8)
            {
                return Event.Type.Pan;
            }
            else if (controlChangeEvent.Controller == MidiController.MainVolume)
            {
                return Event.Type.Volume;
            }
            else if (controlChangeEvent.Controller == MidiController.BankSelect)
            {
                return Event.Type.BankMajor;
            }

            return null;
        }

        /// <summary>
        /// Replays the sorted events once, tracking the current bank for each channel so every
        /// program change is paired with the most recent bank selected on that channel.
        /// </summary>
        private void PostInitialize()
        {
            this.programs.Clear();
            this.channelsWithNotes.Clear();
            this.firstProgramPerChannel.Clear();

            // Indexed directly by channel number and sized to reach channel 17, which the
            // metronome uses.
            var banksPerChannel = new int[18];
            for (var c = 0; c < 18; c++)
            {
                banksPerChannel[c] = 0;
            }

            foreach (var songEvent in this.Events)
            {
                if (songEvent.EventType == Event.Type.NoteOn)
                {
                    this.channelsWithNotes.Add(songEvent.Channel);
                }

                if (songEvent.EventType == Event.Type.BankMajor)
                {
                    banksPerChannel[songEvent.Channel] = songEvent.Arg1;
                }
                else if (songEvent.EventType == Event.Type.ProgramChange)
                {
                    // Channels 10 and 17 are treated as percussion, so drum parts and the
                    // metronome resolve to drum instruments.
                    var program = new BankProgramIndex(
                        songEvent.Channel == 10 || songEvent.Channel == 17,
                        banksPerChannel[songEvent.Channel],
                        songEvent.Arg1);
                    // Contains keeps the list free of repeats while preserving first-appearance
                    // order.
                    if (!this.programs.Contains(program))
                    {
                        this.programs.Add(program);
                    }

                    if (!this.firstProgramPerChannel.ContainsKey(songEvent.Channel))
                    {
                        this.firstProgramPerChannel[songEvent.Channel] = program;
                    }
                }
                else if (songEvent.EventType == Event.Type.Volume)
                {
                    if (!this.firstVolumePerChannel.ContainsKey(songEvent.Channel))
                    {
                        this.firstVolumePerChannel[songEvent.Channel] = songEvent.Arg1;
                    }
                }
            }

            // Always requests melodic bank 0 program 0, and below that channel 10's first program
            // (or its drum 0/0 default), so these load even when the song never selects them.
            // InstrumentBank.GetInstrument falls back to bank 0 program 0 for instruments it
            // lacks.
            var prog = new BankProgramIndex(false, 0, 0);
            if (!this.programs.Contains(prog))
            {
                this.programs.Add(prog);
            }

            var prog10 = this.GetFirstProgramInChannel(10);
            if (!this.programs.Contains(prog10))
            {
                this.programs.Add(prog10);
            }
        }
    }
}
