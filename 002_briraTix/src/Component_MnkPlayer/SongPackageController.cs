using System;
using System.Collections.Generic;
using System.Linq;
using Component_SongPlayer;
using Ongaku.Data;
using UnityEngine;

namespace Component_MnkPlayer
{
    /// <summary>
    /// Loads song packages into the song player, getting missing instruments first, and runs its transport:
    /// play, pause, stop, position, loop, speed and metronome. Every change is reported through
    /// <see cref="PlaybackEvents"/>; measures count from 1.
    /// </summary>
    public class SongPackageController
    {
        /// <summary>
        /// The player preference that keeps the metronome switch, 1 for on.
        /// </summary>
        private const string MetronomeKey = "metronome";

        /// <summary>
        /// The channel the song puts its metronome clicks on.
        /// </summary>
        private const int MetronomeChannel = 17;

        public readonly SongPlayer SongPlayer;

        private PlaybackView.LoopMode loopMode;

        public SongPackageController(SongPlayer songPlayer)
        {
            this.SongPlayer = songPlayer;
            this.SongPlayer.PlaybackLooped += () =>
            {
                // The jump back reset the synth's channels.
                this.ApplyMetronome();
                PlaybackEvents.Raise(PlaybackEvents.Events.LoopPlayed);
            };
            this.SongPlayer.PlaybackEnded += () => PlaybackEvents.Raise(PlaybackEvents.Events.Play, new PlaybackEvents.Pair<bool, int>(false, this.CurrentMeasure));
        }

        /// <summary>
        /// Called with the song's instruments that no loader can supply; loading goes on once it calls back.
        /// </summary>
        public Action<List<BankProgramIndex>, Action> InstrumentDownloader { get; set; }

        public bool Metronome { get; private set; } = PlayerPrefs.GetInt(MetronomeKey) > 0;

        public int LoopStart { get; private set; } = 1;

        public int LoopEnd { get; private set; } = 1;

        public int CurrentMeasure
        {
            get { return this.MeasureAt(this.SongPlayer.CurrentTick); }
        }

        private List<Measure> Measures
        {
            get { return this.SongPlayer.Song.Timing.Measures; }
        }

        /// <summary>
        /// Loads the package's song and its instruments.
        /// </summary>
        /// <param name="callback">Called with true once the song can play, false when the package holds no readable song.</param>
        public void Load(SongPackage package, Action<bool> callback)
        {
            Song song = null;
            try
            {
                song = package == null ? null : Song.FromData(package.Midi);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }

            if (song == null)
            {
                this.Unload();
                callback(false);
                return;
            }

            var bank = this.SongPlayer.Synth.InstrumentBank;
            var missing = song.Programs.Where(index => !bank.CanLoadInstrument(index)).ToList();
            if (missing.Count == 0 || this.InstrumentDownloader == null)
            {
                this.Start(song, callback);
                return;
            }

            this.InstrumentDownloader(missing, () =>
            {
                bank.RefreshLoaders();
                this.Start(song, callback);
            });
        }

        public void Unload()
        {
            this.Pause();
            this.SongPlayer.LoadSong(null);
        }

        public void Play()
        {
            if (this.SongPlayer.Song == null || this.SongPlayer.IsPlaying)
            {
                return;
            }

            // A song that has played to its end starts again.
            if (this.SongPlayer.CurrentTick >= this.SongPlayer.Song.TickCount - 1)
            {
                this.SongPlayer.Stop();
            }

            this.SongPlayer.Play();
            this.RaisePlay();
        }

        public void Pause()
        {
            if (!this.SongPlayer.IsPlaying)
            {
                return;
            }

            this.SongPlayer.Pause();
            this.RaisePlay();
        }

        /// <summary>
        /// Stops and goes back to the start of the song, or of the loop range while looping.
        /// </summary>
        public void Stop()
        {
            this.Pause();
            this.SongPlayer.Stop();
        }

        public void SetStartMeasure(int measure)
        {
            this.SongPlayer.Seek(this.Measures[measure - 1].Start);
            PlaybackEvents.Raise(PlaybackEvents.Events.SetStartMeasure, measure);
        }

        /// <summary>
        /// Sets the measures the loop plays, both included; they take effect at once while looping.
        /// </summary>
        public void SetLoopRange(int start, int end)
        {
            this.LoopStart = start;
            this.LoopEnd = end;
            PlaybackEvents.Raise(PlaybackEvents.Events.SetLoopRange, new PlaybackEvents.Pair<int, int>(start, end));
            this.ApplyLoop();
        }

        public void SetLoopMode(PlaybackView.LoopMode mode)
        {
            this.loopMode = mode;
            PlaybackEvents.Raise(PlaybackEvents.Events.SetLoopMode, mode);
            this.ApplyLoop();
        }

        /// <param name="speed">The factor of the song's tempo, 1 for its own.</param>
        public void SetSpeed(float speed)
        {
            this.SongPlayer.SetSpeed(speed);
            PlaybackEvents.Raise(PlaybackEvents.Events.SetTempo, new PlaybackEvents.Pair<float, float>(this.SongPlayer.Clock.Tempo * speed, speed));
        }

        /// <summary>
        /// Switches the metronome's clicks on or off and keeps the choice for the next time.
        /// </summary>
        public void SetMetronome(bool on)
        {
            this.Metronome = on;
            PlayerPrefs.SetInt(MetronomeKey, on ? 1 : 0);
            PlaybackEvents.Raise(PlaybackEvents.Events.MetronomeOnOff, on);
        }

        /// <summary>
        /// Renders the next buffer of the song into the interleaved output.
        /// </summary>
        public void Process(float[] data)
        {
            this.ApplyMetronome();
            this.SongPlayer.Process(data);
        }

        /// <summary>
        /// The metronome is heard through its channel's volume, which every reset of the synth sets back to full.
        /// </summary>
        private void ApplyMetronome()
        {
            this.SongPlayer.Synth.SetChannelVolume(MetronomeChannel, this.Metronome ? 1f : 0f);
        }

        /// <summary>
        /// Hands the loop range to the song player while looping; a position outside the range moves to its
        /// start, so that no pass is reported before one is played.
        /// </summary>
        private void ApplyLoop()
        {
            if (this.loopMode == PlaybackView.LoopMode.Off)
            {
                this.SongPlayer.StopLooping();
                return;
            }

            this.SongPlayer.BeginLooping(this.Measures[this.LoopStart - 1].Start, this.Measures[this.LoopEnd - 1].End);
            if (this.SongPlayer.CurrentTick < this.SongPlayer.LoopStart || this.SongPlayer.CurrentTick >= this.SongPlayer.LoopEnd)
            {
                this.SongPlayer.Seek(this.SongPlayer.LoopStart);
            }
        }

        private int MeasureAt(long tick)
        {
            var index = this.Measures.FindIndex(measure => tick < measure.End);
            return index < 0 ? this.Measures.Count : index + 1;
        }

        private void RaisePlay()
        {
            PlaybackEvents.Raise(PlaybackEvents.Events.Play, new PlaybackEvents.Pair<bool, int>(this.SongPlayer.IsPlaying, this.CurrentMeasure));
        }

        private void Start(Song song, Action<bool> callback)
        {
            this.loopMode = PlaybackView.LoopMode.Off;
            this.SongPlayer.StopLooping();
            this.SongPlayer.LoadSong(song, loaded =>
            {
                this.LoopStart = 1;
                this.LoopEnd = this.Measures.Count;
                PlaybackEvents.Raise(PlaybackEvents.Events.Load, this.Measures.Count);
                callback(loaded);
            });
        }
    }
}
