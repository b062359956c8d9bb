/*
 * Plays songs in the app and checks what reaches disk, the sound output, analytics and the server.
 * Sound is captured by pointing UNITY_AUDIO_OUT at a temporary WAV file, which Dispose clears
 * after each test, and Loudest reads that file back. Server state is read through DataManager,
 * UserSongFC or AppFixture.Store, with AppFixture.Await turning callbacks into results. Playback
 * is driven through App.Playback's view and controller, and PlaybackController's last requested
 * song decides whether a load goes ahead.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using briraTix.Dalnodex.DataAccess;
using briraTix.Dalnodex.Internal;
using briraTix.Dalnodex.Enum;
using briraTix.Dalnodex.Models;
using briraTix.Dalnodex.Ui;
using Component_MnkPlayer;
using Dalnodex.Tests;
using UnityEngine;
using UnityEngine.Analytics;
using Xunit;

namespace Host.Tests
{
    /// <summary>
    /// Opening and playing songs: the download with its instruments, the sound, the practice session and play
    /// history, favourites, premium songs and lesson songs.
    /// </summary>
    [Collection("app")]
    public sealed class SongTests : AppTest
    {
        public override void Dispose()
        {
            base.Dispose();
            // The variable is cleared after the base teardown so later tests do not write sound to
            // this test's file.
            Environment.SetEnvironmentVariable("UNITY_AUDIO_OUT", null);
        }

        /// <summary>
        /// The loudest sample of the WAV file the app's sound goes to.
        /// </summary>
        private static int Loudest(string wav)
        {
            // FileShare.ReadWrite lets the file be read while the app may still hold it open for
            // writing.
            using (var reader = new BinaryReader(new FileStream(wav, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
            {
                // Skipping 44 bytes passes the canonical WAV header, and the rest is read as
                // 16-bit samples.
                reader.BaseStream.Seek(44, SeekOrigin.Begin);
                int loudest = 0;
                while (reader.BaseStream.Position < reader.BaseStream.Length)
                {
                    // The sample is widened to int before Math.Abs so that -32768 becomes 32768
                    // instead of overflowing a short.
                    loudest = Math.Max(loudest, Math.Abs((int)reader.ReadInt16()));
                }

                return loudest;
            }
        }

        [Fact]
        public void TappedSongComesWithItsInstrumentsPlaysAndItsSessionAndHistoryReachTheServer()
        {
            string instruments = Path.Combine(Application.persistentDataPath, "Instruments");
            // Removing the instruments folder makes opening the song fetch the instruments again,
            // so the checks below see new files.
            if (Directory.Exists(instruments))
            {
                Directory.Delete(instruments, true);
            }

            string sound = Path.Combine(Path.GetTempPath(), AppFixture.Unique("sound") + ".wav");
            string email = App.SignUp();
            // The sync's end restarts the practice time of an open song, so the song waits for it (its push registration).
            App.Until(() => AppFixture.Store.User(email)["notifications"].AsArray().Count > 0, "the sync");
            App.OpenSong("Shop Jingle", "Studio Choir");
            // Each listed instrument must exist as a WAV under the windows folder once Shop Jingle
            // has opened.
            Assert.All(new[] { "melodic-0-0", "drum-0-0", "drum-127-127" }, code => Assert.True(File.Exists(Path.Combine(instruments, "windows", code + ".wav"))));

            // The output is set only after the song opened, just before Play; 1.2 seconds of play
            // must give a sample above 1000.
            Environment.SetEnvironmentVariable("UNITY_AUDIO_OUT", sound);
            App.Click("Play");
            App.Wait(1.2f);
            Assert.True(Loudest(sound) > 1000);
            App.Click("Menu");
            App.UntilMainScreen();

            UserProfile profile = GuiManager.Instance.UserProfile;
            // Leaving the song keeps its session, and the server's stats CSV must then hold a Shop
            // Jingle row for song 5.
            string csv = AppFixture.Await<string>(done => DataManager.Instance.GetUserStatsCSV(profile, (ok, path) => done(path)));
            Assert.Contains(",5,\"Shop Jingle\",-1,", File.ReadAllText(csv));
            App.Click("Library");
            App.Click("Recently Played");
            App.UntilShown("Recently Played\nShop Jingle");

            // Opening another song ends the listen to this one, with the minutes since it was opened.
            App.Click("Home");
            App.OpenSong("Morning Raga", "Asha Verma");
            // Last takes the newest listen event, the one for Shop Jingle, song 5.
            IDictionary<string, object> listen = Analytics.Events.Last(e => e.Key == "listen").Value;
            Assert.Equal("5", listen["identifier"]);
            // Both minute counts must be above zero.
            Assert.True((float)listen["current"] > 0 && (float)listen["cumulative"] > 0);
        }

        [Fact]
        public void FavouriteSongJoinsTheLibraryAndTheServersFavourites()
        {
            App.SignUp();
            App.OpenSong("Shop Jingle", "Studio Choir");
            // The button's label carries its state, so off turns to on after the click.
            App.Click("Favorite off");
            App.UntilShown("Favorite\non");
            App.Click("Menu");
            App.UntilMainScreen();
            App.Click("Library");
            App.UntilShown("Songs\nAlbums\nRecently Played\nShop Jingle");

            UserProfile profile = GuiManager.Instance.UserProfile;
            // The server's copy of the user's songs must mark Shop Jingle as a favourite.
            var library = AppFixture.Await<List<UserSong>>(done => UserSongFC.Instance.Get(profile, (ok, songs) => done(songs)));
            Assert.True(library.Single(s => s.SongInfo.SongName == "Shop Jingle").FavoriteFlag);
        }

        [Fact]
        public void PremiumSongIsRefusedWithoutASubscription()
        {
            App.SignUp();
            App.UntilShown("Monsoon Dance");
            // The click target is the title and artist joined by a space.
            App.Click("Monsoon Dance Kiran Rao");
            // Without a subscription the download is refused with an error, and OK leads back to
            // the main screen.
            App.UntilShown("The system was unable to download the song file from the server");
            App.Click("OK");
            App.UntilMainScreen();
        }

        [Fact]
        public void LessonSongPlayedToTheEndIsCompletedOnTheServer()
        {
            App.SignUp();
            App.Click("Lessons");
            App.UntilShown("Your Classes\nPiano Foundations");
            App.Click("Piano Foundations");
            // The class must list its topics before the Ragas topic is picked.
            App.UntilShown("First steps\nIntroduction\nFirst steps\nRagas\nSlow melodies.\nRhythm\nSteady beat");
            App.Click("Ragas Slow melodies.");
            App.OpenSong("Morning Raga", "Meera Iyer");
            App.PlayToTheEnd();

            // Playing to the end must mark lesson 1 as completed on the server.
            App.UntilLessonCompleted(1);
        }

        [Fact]
        public void SongFollowsTheTransportAndOpensAgainFromItsStoredFile()
        {
            App.SignUp();
            App.OpenSong("Shop Jingle", "Studio Choir");
            PlaybackView view = App.Playback.Player.View;
            SongPackageController player = App.Playback.Player.Controller;
            view.SetStartMeasure(2);
            // Setting the start measure moves the controller to it at once.
            Assert.Equal(2, player.CurrentMeasure);
            view.SetLoopStart(2);
            // With looping on from measure 2 at eight times speed, the song is still playing and
            // on measure 2 after 1.5 seconds.
            view.SetLoopMode(PlaybackView.LoopMode.On);
            view.SetSpeed(8f);
            App.Click("Play");
            App.Wait(1.5f);
            Assert.True(player.SongPlayer.IsPlaying);
            Assert.Equal(2, player.CurrentMeasure);
            // Turning the loop off lets play run on to the end and stop.
            view.SetLoopMode(PlaybackView.LoopMode.Off);
            App.Until(() => !player.SongPlayer.IsPlaying, "the end of the song");

            App.Click("Menu");
            App.UntilMainScreen();
            // Opening the song again must leave the Songs folder listing unchanged, so the stored
            // file is reused rather than downloaded anew.
            string[] stored = Directory.GetFiles(Path.Combine(Application.persistentDataPath, "Songs"));
            App.OpenSong("Shop Jingle", "Studio Choir");
            Assert.Equal(stored, Directory.GetFiles(Path.Combine(Application.persistentDataPath, "Songs")));
        }

        [Fact]
        public void OnlyTheLatestRequestedSongLoads()
        {
            App.SignUp();
            App.OpenSong("Shop Jingle", "Studio Choir");
            UserProfile profile = GuiManager.Instance.UserProfile;
            // The local song info for id 5 and its user entry are what LoadSong gets below.
            UserSong jingle = DataManager.Instance.GetLocalUserSong(profile, DataManager.Instance.GetLocalSongInfo("5"));
            var loaded = App.Playback.Player.Controller.SongPlayer.Song;

            // While the last requested song is a different one, LoadSong for jingle does nothing:
            // half a second later the same song object is still loaded.
            PlaybackController.Instance.SetLastRequestedSong(new UserSong { SongInfo = new SongInfo { ServerGUID = "1" } });
            PlaybackController.Instance.LoadSong(jingle);
            App.Wait(0.5f);
            Assert.Same(loaded, App.Playback.Player.Controller.SongPlayer.Song);

            // Once jingle is the last requested song, the same call loads a new song object.
            PlaybackController.Instance.SetLastRequestedSong(jingle);
            PlaybackController.Instance.LoadSong(jingle);
            App.Until(() => App.Playback.Player.Controller.SongPlayer.Song != loaded, "the song loaded again");
        }
    }
}
