using System;
using System.IO;
using System.Linq;
using briraTix.Dalnodex.DataAccess;
using briraTix.Dalnodex.Enum;
using briraTix.Dalnodex.Models;
using briraTix.Dalnodex.Ui;
using Dalnodex.Tests;
using UnityEngine;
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
            Environment.SetEnvironmentVariable("UNITY_AUDIO_OUT", null);
        }

        /// <summary>
        /// Taps the song shown and waits until Playback has loaded it.
        /// </summary>
        private static void Open(string song, string artist)
        {
            App.UntilShown(song + "\n" + artist);
            App.Click(song + " " + artist);
            App.Until(() => App.Shows(PanelType.Playback) && App.Shown().StartsWith(song + "\n" + artist + "\nMenu"), "the song in Playback");
        }

        /// <summary>
        /// The loudest sample of the WAV file the app's sound goes to.
        /// </summary>
        private static int Loudest(string wav)
        {
            using (var reader = new BinaryReader(new FileStream(wav, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
            {
                reader.BaseStream.Seek(44, SeekOrigin.Begin);
                int loudest = 0;
                while (reader.BaseStream.Position < reader.BaseStream.Length)
                {
                    loudest = Math.Max(loudest, Math.Abs((int)reader.ReadInt16()));
                }

                return loudest;
            }
        }

        [Fact]
        public void TappedSongComesWithItsInstrumentsPlaysAndItsSessionAndHistoryReachTheServer()
        {
            string instruments = Path.Combine(Application.persistentDataPath, "Instruments");
            if (Directory.Exists(instruments))
            {
                Directory.Delete(instruments, true);
            }

            string sound = Path.Combine(Path.GetTempPath(), AppFixture.Unique("sound") + ".wav");
            App.SignUp();
            Open("Shop Jingle", "Studio Choir");
            Assert.All(new[] { "melodic-0-0", "drum-0-0", "drum-127-127" }, code => Assert.True(File.Exists(Path.Combine(instruments, "windows", code + ".wav"))));

            Environment.SetEnvironmentVariable("UNITY_AUDIO_OUT", sound);
            App.Click("Play");
            App.Wait(1.2f);
            Assert.True(Loudest(sound) > 1000);
            App.Click("Menu");
            App.UntilMainScreen();

            UserProfile profile = GuiManager.Instance.UserProfile;
            string csv = AppFixture.Await<string>(done => DataManager.Instance.GetUserStatsCSV(profile, (ok, path) => done(path)));
            Assert.Contains(",5,\"Shop Jingle\",-1,", File.ReadAllText(csv));
            App.Click("Library");
            App.Click("Recently Played");
            App.UntilShown("Recently Played\nShop Jingle");
        }

        [Fact]
        public void FavouriteSongJoinsTheLibraryAndTheServersFavourites()
        {
            App.SignUp();
            Open("Shop Jingle", "Studio Choir");
            App.Click("Favorite off");
            App.UntilShown("Favorite\non");
            App.Click("Menu");
            App.UntilMainScreen();
            App.Click("Library");
            App.UntilShown("Recently Played\nShop Jingle");

            UserProfile profile = GuiManager.Instance.UserProfile;
            var library = AppFixture.Await<System.Collections.Generic.List<UserSong>>(done => UserSongFC.Instance.Get(profile, (ok, songs) => done(songs)));
            Assert.True(library.Single(s => s.SongInfo.SongName == "Shop Jingle").FavoriteFlag);
        }

        [Fact]
        public void PremiumSongIsRefusedWithoutASubscription()
        {
            App.SignUp();
            App.UntilShown("Monsoon Dance");
            App.Click("Monsoon Dance Kiran Rao");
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
            App.UntilShown("First steps\nRagas\nSlow melodies.\nRhythm\nSteady beat");
            App.Click("Ragas Slow melodies.");
            Open("Morning Raga", "Meera Iyer");
            App.Playback.Player.View.SetSpeed(8f);
            App.Click("Play");
            App.Until(() => !App.Playback.Player.Controller.SongPlayer.IsPlaying, "the end of the song");

            UserProfile profile = GuiManager.Instance.UserProfile;
            App.Until(() => AppFixture.Await<System.Collections.Generic.List<ClassInfo>>(done => DataManager.Instance.GetClassesFromJson(profile, (ok, classes) => done(classes)))
                .Single().lessonsList.Single(l => l.serverLessonInfoID == 1).isCompletedFlag, "the lesson completed");
        }
    }
}
