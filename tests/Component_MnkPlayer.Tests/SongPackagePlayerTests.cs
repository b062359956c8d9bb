/*
 * Runs SongPackagePlayer end to end. Seed .mnk packages are opened through ZipReader and
 * SongPackage.Open, and instruments are read by LocalAssetBundleLoader from a per-test folder of
 * copied seed WAV files. The tests check the PlaybackEvents it reports, its audio output, the
 * request for missing instruments, the metronome and the loop. Each test gets fresh Runtime state
 * and its own persistent and cache folders, which are set through environment variables. Dispose
 * undoes all of this and also clears UNITY_AUDIO_OUT.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Component_MnkPlayer;
using Component_Ongaku;
using Component_SongPlayer;
using Component_Zip;
using Ongaku.Data;
using UnityEngine;
using Xunit;

namespace Component_MnkPlayer.Tests
{
    /// <summary>
    /// Song packages and instruments are the server stand-in's seed: song 1 plays 16 quarter notes of piano in
    /// four 4/4 measures at 72 beats a minute.
    /// </summary>
    public class SongPackagePlayerTests : IDisposable
    {
        private static readonly string Seed = Path.Combine(AppContext.BaseDirectory, "data");

        private readonly string root = Path.Combine(Path.GetTempPath(), "mnkplayer-tests-" + Guid.NewGuid().ToString("N"));

        private readonly string instruments;

        /// <summary>
        /// Every PlaybackEvents event raised during the test, kept in the order it arrived.
        /// </summary>
        private readonly List<(PlaybackEvents.Events type, object value)> events = new List<(PlaybackEvents.Events, object)>();

        public SongPackagePlayerTests()
        {
            Runtime.Reset();
            Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Path.Combine(this.root, "persistent"));
            Environment.SetEnvironmentVariable("UNITY_TEMPORARY_CACHE_PATH", Path.Combine(this.root, "cache"));
            this.instruments = Directory.CreateDirectory(Path.Combine(this.root, "instruments")).FullName;
            // PlaybackEvents.Event is static, so Dispose must unsubscribe; otherwise later tests
            // would also add to this finished instance's list.
            PlaybackEvents.Event += this.Record;
        }

        public void Dispose()
        {
            PlaybackEvents.Event -= this.Record;
            Runtime.Reset();
            Environment.SetEnvironmentVariable("UNITY_AUDIO_OUT", null);
            Directory.Delete(this.root, true);
        }

        [Fact]
        public void OpenedPackagePlaysThroughTheAudioOutput()
        {
            // These are the three instruments song 1 uses; the missing-instruments test shows the
            // other two being asked for when only drum-0-0 is present.
            this.AddInstruments("melodic-0-0", "drum-0-0", "drum-127-127");
            var player = this.MakePlayer();
            Assert.True(this.Load(player, File.ReadAllBytes(Path.Combine(Seed, "songs", "1.mnk"))));
            // Load is reported with the value 4, which for song 1 matches its four measures.
            Assert.Contains((PlaybackEvents.Events.Load, (object)4), this.events);

            var output = Path.Combine(this.root, "out.wav");
            // The variable is set only after loading, so only playback goes to this WAV file,
            // which the test reads back below.
            Environment.SetEnvironmentVariable("UNITY_AUDIO_OUT", output);
            player.View.ButtonPlayPressed();
            Runtime.RunFrames(30);

            // The last Play event must report playing (A true) with B equal to 1.
            var play = (PlaybackEvents.Pair<bool, int>)this.events.Last(e => e.type == PlaybackEvents.Events.Play).value;
            Assert.True(play.A);
            Assert.Equal(1, play.B);
            // The file is opened with FileShare.ReadWrite because the audio output may still hold
            // it open for writing.
            using (var wav = new BinaryReader(new FileStream(output, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
            {
                // This skips the 44-byte WAV header and then reads 16-bit samples to the end.
                wav.BaseStream.Seek(44, SeekOrigin.Begin);
                var loudest = 0;
                while (wav.BaseStream.Position < wav.BaseStream.Length)
                {
                    loudest = Math.Max(loudest, Math.Abs((int)wav.ReadInt16()));
                }

                // A peak above 1000 out of 32767 shows that notes really sounded, not just
                // near-silence.
                Assert.True(loudest > 1000);
            }
        }

        [Fact]
        public void MissingInstrumentsAreAskedForAndLoadingWaitsForThem()
        {
            this.AddInstruments("drum-0-0");
            var player = this.MakePlayer();
            List<BankProgramIndex> asked = null;
            Action downloaded = null;
            // This replaces the real download with a capture: the missing list is kept, and the
            // completion callback is held until the test has copied the files itself.
            player.Controller.InstrumentDownloader = (missing, done) =>
            {
                asked = missing;
                downloaded = done;
            };
            bool? loaded = null;
            player.LoadSong(Open(File.ReadAllBytes(Path.Combine(Seed, "songs", "1.mnk"))), ok => loaded = ok);
            // Five frames let the load reach the request; loaded staying null shows that loading
            // waits instead of failing.
            Runtime.RunFrames(5);

            // The request order is not fixed, so the codes are sorted descending: "melodic-0-0"
            // comes before "drum-127-127" because 'm' sorts after 'd'.
            Assert.Equal(new[] { "melodic-0-0", "drum-127-127" }, asked.Select(index => index.Code).OrderByDescending(code => code));
            Assert.Null(loaded);
            this.AddInstruments("melodic-0-0", "drum-127-127");
            downloaded();
            Assert.True(Runtime.RunUntil(() => loaded == true, 5));
            Assert.True(player.Controller.SongPlayer.Synth.InstrumentBank.HasInstrument(false, 0, 0));
        }

        [Fact]
        public void PackageWithoutReadableSongFailsToLoad()
        {
            var player = this.MakePlayer();
            // Neither a zip without the song file nor one whose song file holds four junk bytes
            // may load. Assert.False also fails on null, so both must call back false, not just
            // stay silent.
            Assert.False(this.Load(player, Zip("notes.txt", new byte[] { 1 })));
            Assert.False(this.Load(player, Zip(SongPackage.SongFileName, new byte[] { 1, 2, 3, 4 })));
        }

        [Fact]
        public void UnreadableInstrumentFileStillLetsTheSongLoad()
        {
            this.AddInstruments("drum-0-0", "drum-127-127");
            // Three bytes under the instrument's file name are not a readable WAV. The song must
            // still load, with only that instrument left out of the bank.
            File.WriteAllBytes(Path.Combine(this.instruments, "melodic-0-0.wav"), new byte[] { 1, 2, 3 });
            var player = this.MakePlayer();
            Assert.True(this.Load(player, File.ReadAllBytes(Path.Combine(Seed, "songs", "1.mnk"))));
            Assert.False(player.Controller.SongPlayer.Synth.InstrumentBank.HasInstrument(false, 0, 0));
        }

        [Fact]
        public void MetronomeSwitchSilencesItsClicks()
        {
            var player = this.LoadedPlayer();
            player.View.SetMetronome(false);
            player.View.ButtonPlayPressed();
            // Peaks[17] is the channel read for metronome clicks: with the switch off, 200 buffers
            // must stay exactly silent there.
            Assert.Equal(0f, this.Render(player, 200, 17));
            player.View.SetMetronome(true);
            Assert.True(this.Render(player, 200, 17) > 0f);
            Assert.Contains((PlaybackEvents.Events.MetronomeOnOff, (object)true), this.events);
        }

        [Fact]
        public void LoopReplaysItsMeasures()
        {
            var player = this.LoadedPlayer();
            player.View.SetLoopEnd(1);
            player.View.SetLoopMode(PlaybackView.LoopMode.On);
            player.View.ButtonPlayPressed();
            // With the loop ending at measure 1, 250 buffers give exactly one LoopPlayed. The
            // player is then at measure 1 and still playing instead of having run on to the song's
            // end.
            this.Render(player, 250, 1);

            Assert.Single(this.events, e => e.type == PlaybackEvents.Events.LoopPlayed);
            Assert.Equal(1, player.Controller.CurrentMeasure);
            Assert.True(player.Controller.SongPlayer.IsPlaying);
        }

        private static SongPackage Open(byte[] package)
        {
            // Seed files and hand-built zips both take this path, the same one the app uses to
            // open packages.
            return SongPackage.Open(new ZipReader(package, Path.GetTempPath()));
        }

        private static byte[] Zip(string name, byte[] content)
        {
            var bytes = new MemoryStream();
            using (var zip = new ZipArchive(bytes, ZipArchiveMode.Create))
            using (var entry = zip.CreateEntry(name).Open())
            {
                entry.Write(content, 0, content.Length);
            }

            // The archive is disposed before ToArray so its central directory is written; ToArray
            // still works on the closed MemoryStream.
            return bytes.ToArray();
        }

        private void Record(PlaybackEvents.Events type, object value)
        {
            this.events.Add((type, value));
        }

        private void AddInstruments(params string[] codes)
        {
            foreach (var code in codes)
            {
                // File.Copy does not overwrite, so each code can be added only once per test.
                File.Copy(Path.Combine(Seed, "instruments", code + ".wav"), Path.Combine(this.instruments, code + ".wav"));
            }
        }

        private SongPackagePlayer MakePlayer()
        {
            SongPackagePlayer player = null;
            Runtime.LoadScene(() => player = new GameObject("Player").AddComponent<SongPackagePlayer>());
            player.Initialize(false, new LocalAssetBundleLoader(player, this.instruments));
            return player;
        }

        private SongPackagePlayer LoadedPlayer()
        {
            this.AddInstruments("melodic-0-0", "drum-0-0", "drum-127-127");
            var player = this.MakePlayer();
            Assert.True(this.Load(player, File.ReadAllBytes(Path.Combine(Seed, "songs", "1.mnk"))));
            return player;
        }

        private bool? Load(SongPackagePlayer player, byte[] package)
        {
            bool? loaded = null;
            player.LoadSong(Open(package), ok => loaded = ok);
            // The result of RunUntil is ignored, so null comes back when the load never called
            // back within the limit.
            Runtime.RunUntil(() => loaded != null, 5);
            return loaded;
        }

        /// <summary>
        /// Renders buffers of 1024 stereo frames as the audio output would pull them.
        /// </summary>
        /// <returns>The loudest the channel got.</returns>
        private float Render(SongPackagePlayer player, int buffers, int channel)
        {
            var peak = 0f;
            for (var i = 0; i < buffers; i++)
            {
                // Each call gets a fresh silent buffer of 2048 floats (1024 stereo frames). The
                // channel's peak is sampled after every buffer, so the result is the maximum over
                // all of them.
                player.Controller.Process(new float[2048]);
                peak = Math.Max(peak, player.Controller.SongPlayer.Synth.Peaks[channel]);
            }

            return peak;
        }
    }
}
