using System;

namespace Component_SongPlayer
{
    /// <summary>
    ///     The song player is a wrapper for the synthesizing, timing, and audio
    ///     mixing components of this library. It provides a simple interface for
    ///     playing, stopping, and manipulating a song.
    /// </summary>
    public class SongPlayer
    {
        /// <summary>
        ///     The audio engine.
        /// </summary>
        public readonly AudioEngine AudioEngine;

        /// <summary>
        ///     The clock.
        /// </summary>
        public readonly Clock Clock;

        /// <summary>
        ///     The synthesizer.
        /// </summary>
        public readonly Synth Synth;

        /// <summary>
        /// Index into Song.Events of the next event to run; kept in step with currentTick.
        /// </summary>
        private long currentTick;

        /// <summary>
        /// Both loop bounds must be set and end must lie after start; any other pair plays the
        /// whole song.
        /// </summary>
        private int i;

        private bool isPlaying;

        private bool isSongLoaded;

        private long loopEnd = -1L;

        private long loopStart = -1L;

        private Song song;

        /// <summary>
        /// Initializes a new instance of the <see cref="SongPlayer"/> class.
        /// </summary>
        /// <param name="sampleRate">The sample rate.</param>
        /// <param name="channels">The number of channels.</param>
        /// <param name="polyphony">The maximum number of voices to additively combine.</param>
        /// <param name="loaders">The instrument loaders.</param>
        public SongPlayer(
            int sampleRate,
            int channels,
            int polyphony,
            InstrumentLoader[] loaders)
        {
            this.AudioEngine = new AudioEngine(sampleRate, channels);
            this.Synth = new Synth(this.AudioEngine, polyphony, loaders);
            this.Clock = new Clock(this.AudioEngine);
            this.Clock.Tick += this.OnTick;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SongPlayer"/> class.
        /// </summary>
        /// <param name="audioEngine">The audio engine.</param>
        /// <param name="synth">The synthesizer.</param>
        public SongPlayer(AudioEngine audioEngine, Synth synth)
        {
            this.AudioEngine = audioEngine;
            this.Synth = synth;
            this.Clock = new Clock(this.AudioEngine);
            this.Clock.Tick += this.OnTick;
        }

        /// <summary>
        ///     Notifies listeners when the playback of the song has ended.
        /// </summary>
        public event Action PlaybackEnded;

        /// <summary>
        ///     Notifies listeners that the playback of the song has looped.
        /// </summary>
        public event Action PlaybackLooped;

        /// <summary>
        ///     Gets the current tick.
        /// </summary>
        /// <value>The current tick.</value>
        public long CurrentTick => this.currentTick;

        /// <summary>
        ///     Gets a value indicating whether a looped segment is being played
        ///     back.
        /// </summary>
        /// <value><c>true</c> if looping; otherwise, <c>false</c>.</value>
        public bool IsLooping
        {
            get
            {
                if (this.loopStart < 0)
                {
                    return false;
                }

                if (this.loopEnd < 0)
                {
                    return false;
                }

                if (this.loopEnd <= this.loopStart)
                {
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        ///     Gets a value indicating whether the song is playing.
        /// </summary>
        /// <value><c>true</c> if playing; otherwise, <c>false</c>.</value>
        public bool IsPlaying => this.isPlaying;

        /// <summary>
        ///     Gets or sets the loop end position in ticks.
        /// </summary>
        /// <value>The loop end.</value>
        public long LoopEnd
        {
            get
            {
                // Without an active loop the end reads as the song length, or 0 when no song is
                // loaded.
                return this.IsLooping ? this.loopEnd : this.song?.TickCount ?? 0;
            }

            set
            {
                this.loopEnd = value;
            }
        }

        /// <summary>
        ///     Gets or sets the loop start position in ticks.
        /// </summary>
        /// <value>The loop start.</value>
        public long LoopStart
        {
            get
            {
                return this.IsLooping ? this.loopStart : 0;
            }

            set
            {
                this.loopStart = value;
            }
        }

        /// <summary>
        ///     Gets the song loaded into the song player.
        /// </summary>
        /// <value>The song.</value>
        public Song Song => this.song;

        /// <summary>
        ///     Instructs the song player to loop between the specified start and end
        ///     positions.
        /// </summary>
        /// <param name="start">The start position in ticks.</param>
        /// <param name="end">The end position in ticks.</param>
        public void BeginLooping(long start, long end)
        {
            this.LoopStart = start;
            this.LoopEnd = end;
        }

        /// <summary>
        ///     Gets the speed factor.
        /// </summary>
        /// <returns>The speed factor.</returns>
        public float GetSpeed()
        {
            return this.Clock.Speed;
        }

        /// <summary>
        ///     Loads the song with the specified sample rate.
        /// </summary>
        /// <param name="song">The song.</param>
        /// <param name="callback">The callback to invoke when the song has finished loading.</param>
        public void LoadSong(Song song, Action<bool> callback = null)
        {
            // Stop runs before the new song replaces the old one, so the previous song's synth and
            // clock state are cleared while it is still loaded.
            this.Stop();
            this.isSongLoaded = false;

            this.song = song;
            this.Synth.Reset();
            if (this.song != null)
            {
                this.Clock.Tempo = this.song.TempoAtStart;
                this.Clock.TicksPerBeat = this.song.TicksPerBeat;
                // Instruments load asynchronously; Play, Pause and Stop do nothing until this
                // callback sets isSongLoaded.
                this.Synth.InstrumentBank.LoadMultipleInstruments(
                    this.song.Programs,
                    () =>
                        {
                            this.isSongLoaded = true;
                            if (callback != null)
                            {
                                callback(true);
                            }
                        });
            }
            else
            {
                if (callback != null)
                {
                    callback(false);
                }
            }
        }

        /// <summary>
        ///     Stops playing the song and causes it to be silent.
        /// </summary>
        public void Pause()
        {
            if (this.song == null || !this.isSongLoaded)
            {
                return;
            }

            this.isPlaying = false;
            this.Synth.AllNotesOff(false);
        }

        /// <summary>
        ///     Starts playing the song.
        /// </summary>
        public void Play()
        {
            if (this.song == null || !this.isSongLoaded)
            {
                return;
            }

            // Clears leftover clock samples so the first tick after resuming starts a full
            // interval later.
            this.Clock.Reset();
            this.isPlaying = true;
        }

        /// <summary>
        ///     Mixes floating point data from the audio engine into the output
        ///     buffer.
        /// </summary>
        /// <param name="data">The output buffer.</param>
        public void Process(float[] data)
        {
            this.Synth.ClearPeaks();
            this.AudioEngine.Process(data);
        }

        /// <summary>
        ///     Mixes integral data from the audio engine into the output
        ///     buffer.
        /// </summary>
        /// <param name="data">The output buffer.</param>
        public void ProcessPcm(short[] data, int dataLength, int offset, int count)
        {
            this.AudioEngine.ProcessPcm(data, dataLength, offset, count);
        }

        /// <summary>
        ///     Seeks to the specified tick in the song.
        /// </summary>
        /// <param name="position">The position, in ticks.</param>
        public void Seek(long position)
        {
            if (this.song == null)
            {
                return;
            }

            // Resets the synth, then replays every earlier event silently so tempo, program, bank
            // and controller state match the target position without sounding notes.
            this.Synth.Reset();
            this.currentTick = position;
            this.i = 0;

            var events = this.song.Events;
            var eventCount = events.Length;
            while (this.i < eventCount)
            {
                var e = events[this.i];
                // Events are sorted by tick, so the first event at or after the target ends the
                // replay.
                if (e.Tick >= this.currentTick)
                {
                    break;
                }

                this.i++;
                this.ExecuteEvent(e, 0, true);
            }
        }

        /// <summary>
        ///     Sets the speed factor.
        /// </summary>
        /// <param name="value">The speed factor.</param>
        public void SetSpeed(float value)
        {
            this.Clock.Speed = value;
        }

        /// <summary>
        ///     Stops the song and resets it to the start position.
        /// </summary>
        public void Stop()
        {
            if (this.song == null || !this.isSongLoaded)
            {
                return;
            }

            this.Synth.Reset();
            this.Clock.Reset();
            this.isPlaying = false;

            if (this.IsLooping)
            {
                this.Seek(this.LoopStart);
            }
            else
            {
                this.currentTick = 0;
                this.i = 0;
            }
        }

        /// <summary>
        ///     Tells the song player to stop looping the currently looped segment.
        /// </summary>
        public void StopLooping()
        {
            this.LoopStart = -1L;
            this.LoopEnd = -1L;
        }

        /// <summary>
        ///     Executes a MIDI event in the song.
        /// </summary>
        /// <param name="songEvent">The tick containing the event.</param>
        /// <param name="offset">The sample offset to start the event.</param>
        /// <param name="silent">
        ///     True to only perform changes that would affect
        ///     playback state. False to perform every change.
        /// </param>
        private void ExecuteEvent(Song.Event songEvent, int offset, bool silent)
        {
            switch (songEvent.EventType)
            {
                case Song.Event.Type.NoteOn:
                    if (!silent)
                    {
                        this.Synth.NoteOn(songEvent.Channel, songEvent.Arg1, songEvent.Arg2, offset);
                    }

                    break;

                case Song.Event.Type.NoteOff:
                    if (!silent)
                    {
                        this.Synth.NoteOff(songEvent.Channel, songEvent.Arg1, offset);
                    }

                    break;

                case Song.Event.Type.Sustain:
                    if (!silent)
                    {
                        // MIDI treats controller values 64 and above as pedal down.
                        var apply = songEvent.Arg1 >= 64;
                        this.Synth.SetChannelSustain(songEvent.Channel, apply);
                    }

                    break;

                case Song.Event.Type.Tempo:
                    this.Clock.Tempo = songEvent.Arg1;
                    break;

                case Song.Event.Type.ProgramChange:
                    this.Synth.SetChannelProgram(songEvent.Channel, songEvent.Arg1);
                    break;

                case Song.Event.Type.BankMajor:
                    this.Synth.SetChannelBank(songEvent.Channel, songEvent.Arg1);
                    break;

                case Song.Event.Type.PitchBend:
                    // Maps the 14-bit wheel range 0..16383 onto about -1..1, with 8192 as centre:
                    // 0 gives -1, 16383 gives about 0.9999.
                    var pitchBend = (songEvent.Arg1 - 8192) / (float)8192;
                    this.Synth.SetChannelPitchBend(songEvent.Channel, pitchBend);
                    break;

                case Song.Event.Type.Modulation:
                    var modulation = songEvent.Arg1 / (float)127;
                    this.Synth.SetChannelModulation(songEvent.Channel, modulation);
                    break;

                case Song.Event.Type.Volume:
                    // Scales by 100, not 127, so the MIDI default of 100 is unity gain and 127
                    // gives 1.27.
                    var volume = songEvent.Arg1 / (float)100;
                    this.Synth.SetChannelVolume(songEvent.Channel, volume);
                    break;

                case Song.Event.Type.Pan:
                    var pan = Pan.FromMidi(songEvent.Arg1);
                    this.Synth.SetChannelPan(songEvent.Channel, pan);
                    break;
            }
        }

        private void OnTick(int offset)
        {
            if (this.song == null || !this.isSongLoaded || !this.isPlaying)
            {
                return;
            }

            var songTickCount = this.song.TickCount;

            var events = this.song.Events;
            var eventCount = events.Length;

            var tickToProcess = this.currentTick;
            // Works on a local copy of the index and commits it only if playback is still active
            // after the events run.
            var i = this.i;
            while (i < eventCount)
            {
                var e = events[i];
                if (e.Tick > tickToProcess)
                {
                    // Only advance to the next tick when we run into
                    // an event that we aren't supposed to process yet.
                    break;
                }

                i++;
                // Events whose tick was passed without being reached, for example after a jump,
                // are consumed without running.
                if (e.Tick != tickToProcess)
                {
                    // If we're not at the right tick, skip this event.
                    continue;
                }

                this.ExecuteEvent(e, offset, false);
            }

            tickToProcess++;

            // An event handler may have stopped or paused playback; in that case position is not
            // advanced.
            if (this.song == null || !this.isSongLoaded || !this.isPlaying)
            {
                return;
            }

            this.currentTick = tickToProcess;
            this.i = i;

            if (this.IsLooping)
            {
                // Leaving the loop range either way, including a seek before the start, jumps back
                // to the loop start.
                if (this.currentTick < this.LoopStart || this.currentTick >= this.LoopEnd)
                {
                    this.Seek(this.loopStart);
                    if (this.PlaybackLooped != null)
                    {
                        this.PlaybackLooped();
                    }
                }
            }
            else if (this.currentTick >= songTickCount)
            {
                // Parks on the last valid tick so CurrentTick stays inside the song after it ends.
                this.currentTick = songTickCount - 1;
                this.isPlaying = false;
                this.Synth.AllNotesOff(false);
                if (this.PlaybackEnded != null)
                {
                    this.PlaybackEnded();
                }
            }
        }
    }
}
