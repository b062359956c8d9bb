/*
 * Drives SongPlayer directly with a one-bar song built with NAudio and a Loader whose instruments
 * are constant samples. Because of this, the loudest output sample shows which program and volume
 * are sounding. Audio is pulled buffer by buffer as an audio callback would, so tick positions
 * follow from frame counts: at 5512.5 frames a tick, 1024-frame buffers map to predictable ticks.
 */
using System;
using System.IO;
using System.Linq;
using NAudio.Midi;
using Xunit;

namespace Component_SongPlayer.Tests
{
    public class SongPlayerTests
    {
        /// <summary>
        /// At 120 beats a minute and 4 ticks a beat a tick lasts 5512.5 frames, about 5.4 buffers of 1024.
        /// </summary>
        private const int Rate = 44100;

        [Fact]
        public void PlayingSongSoundsAndPausedOneIsSilent()
        {
            var player = Load(new Loader());
            player.Play();
            Assert.True(Render(player, 60) > 0f);
            player.Pause();
            // The first 10 buffers after Pause are not checked, which leaves room for sound to
            // fade; only the next 10 must be exactly silent.
            Render(player, 10);
            Assert.Equal(0f, Render(player, 10));
        }

        [Fact]
        public void PlayBeforeInstrumentsLoadedDoesNothing()
        {
            var loader = new Loader { Deferred = true };
            var loaded = false;
            var player = new SongPlayer(Rate, 2, 8, new InstrumentLoader[] { loader });
            player.LoadSong(MakeSong(), ok => loaded = ok);
            player.Play();
            // While the instrument loads wait, Play has no effect: nothing sounds and the tick
            // stays 0. Running Pending finishes the load and fires the callback with true.
            Assert.Equal(0f, Render(player, 60));
            Assert.Equal(0, player.CurrentTick);
            Assert.False(loaded);
            loader.Pending();
            Assert.True(loaded);
        }

        [Fact]
        public void EndRaisesPlaybackEnded()
        {
            var player = Load(new Loader());
            var ended = 0;
            player.PlaybackEnded += () => ended++;
            player.Play();
            // 90 buffers are 92160 frames, more than the 16 × 5512.5 = 88200 the song lasts. The
            // player stops on its last tick, 15, and raises PlaybackEnded once.
            Render(player, 90);
            Assert.Equal(1, ended);
            Assert.False(player.IsPlaying);
            Assert.Equal(15, player.CurrentTick);
        }

        [Fact]
        public void LoopJumpsBackAndRaisesPlaybackLooped()
        {
            var player = Load(new Loader());
            var looped = 0;
            player.PlaybackLooped += () => looped++;
            player.BeginLooping(0, 4);
            player.Play();
            // 60 buffers are 61440 frames, about 11.1 ticks. A pass through ticks 0 to 3 is 4
            // ticks (22050 frames), so two jumps back happen and the third pass stands on tick 3;
            // an end of 4 taken as inclusive would give tick 1.
            Render(player, 60);
            Assert.Equal(2, looped);
            Assert.Equal(3, player.CurrentTick);
        }

        [Fact]
        public void SeekLandsOnTickAndRestoresProgramAndVolume()
        {
            var player = Load(new Loader());
            // Seeking past tick 0 skips its program and volume events, so the seek has to apply
            // them itself for the note at tick 8 to sound as checked below.
            player.Seek(8);
            Assert.Equal(8, player.CurrentTick);
            player.Play();
            // Program 1 sounds at 0.5, and volume 50 halves it; program 0 at full volume would give 1.
            Assert.Equal(0.25f, Render(player, 8), 3);
        }

        [Fact]
        public void SetSpeedChangesFramesPerTick()
        {
            var player = Load(new Loader());
            player.SetSpeed(0.5f);
            player.Play();
            // At half speed a tick takes 11025 frames, so the 47 × 1024 = 48128 frames cover about
            // 4.4 ticks.
            Render(player, 47);
            // 48128 frames hold 8 ticks at full speed, 4 at half.
            Assert.Equal(4, player.CurrentTick);
        }

        [Fact]
        public void LoadSongNullCallsBackFalse()
        {
            bool? result = null;
            // With a null song the callback fires with false right away, before any frame is
            // pulled.
            new SongPlayer(Rate, 2, 8, new InstrumentLoader[] { new Loader() }).LoadSong(null, ok => result = ok);
            Assert.Equal(false, result);
        }

        [Fact]
        public void SongLoadsFromAFileThatAnotherProgramHasOpen()
        {
            string path = Path.GetTempFileName();
            File.WriteAllBytes(path, MakeMidi());
            // The file stays open for reading through a second handle while FromFile reads it. The
            // tick count of 4 comes from the MidiEventCollection built in MakeMidi.
            using (File.Open(path, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                Assert.Equal(4, Song.FromFile(path).TicksPerBeat);
            }

            File.Delete(path);
        }

        private static Song MakeSong()
        {
            return Song.FromData(MakeMidi());
        }

        /// <summary>
        /// One bar of 4/4 at 4 ticks a beat (16 ticks): channel 1 takes program 1 and volume 50 at tick 0 and
        /// holds note 60 from tick 8 to the end.
        /// </summary>
        private static byte[] MakeMidi()
        {
            // This makes a type 0 file at 4 ticks a quarter note. NAudio numbers channels from 1,
            // so channel 1 is the first MIDI channel.
            var events = new MidiEventCollection(0, 4);
            events.AddEvent(new PatchChangeEvent(0, 1, 1), 0);
            events.AddEvent(new ControlChangeEvent(0, 1, MidiController.MainVolume, 50), 0);
            events.AddEvent(new NoteOnEvent(8, 1, 60, 127, 8), 0);
            events.AddEvent(new NoteEvent(16, 1, MidiCommandCode.NoteOff, 60, 0), 0);
            // PrepareForExport sorts the events and closes the track so that MidiFile.Export
            // accepts them.
            events.PrepareForExport();
            var stream = new MemoryStream();
            MidiFile.Export(stream, events);
            return stream.ToArray();
        }

        private static SongPlayer Load(InstrumentLoader loader)
        {
            var player = new SongPlayer(Rate, 2, 8, new[] { loader });
            // No callback is needed here: a Loader that is not deferred loads at once, so the song
            // is ready when LoadSong returns.
            player.LoadSong(MakeSong());
            return player;
        }

        /// <summary>
        /// Pulls stereo buffers of 1024 frames through the player as an audio callback would.
        /// </summary>
        /// <returns>The loudest sample.</returns>
        private static float Render(SongPlayer player, int buffers)
        {
            var peak = 0f;
            for (var b = 0; b < buffers; b++)
            {
                var data = new float[2048];
                player.Process(data);
                // The peak is taken over both stereo channels of every buffer.
                peak = Math.Max(peak, data.Max(Math.Abs));
            }

            return peak;
        }

        /// <summary>
        /// Gives each melodic program a constant sample, program p at 1 / (p + 1); has no drums. When deferred,
        /// the loads wait in <see cref="Pending"/>.
        /// </summary>
        private class Loader : InstrumentLoader
        {
            public bool Deferred;
            /// <summary>
            /// Deferred loads pile up in this multicast delegate, so a single call runs all of them
            /// in order. It is never cleared, so calling it again would repeat them.
            /// </summary>
            public Action Pending;

            public override bool CanLoad(BankProgramIndex index)
            {
                return !index.IsDrum;
            }

            public override void Refresh()
            {
            }

            public override void Load(BankProgramIndex index, Action<Instrument> callback)
            {
                // Each sample lasts four seconds at Rate, which is longer than any test plays, so
                // a note never runs out of sample: program 0 gives 1 and program 1 gives 0.5.
                Action load = () => callback(index.IsDrum ? null : new Instrument(Enumerable.Repeat(1f / (index.Program + 1), Rate * 4).ToArray(), Rate));
                if (this.Deferred)
                {
                    this.Pending += load;
                }
                else
                {
                    load();
                }
            }
        }
    }
}
