/*
 * Checks the Lessons tab by opening a class and comparing the shown texts, then checks what
 * sharing a recording does depending on where its song was opened. A small temporary WAV file
 * serves as the recording. Opened from a lesson, the song's recording is submitted. Opened from
 * Home, the file is copied into Application.persistentDataPath under its own file name.
 */
using System.IO;
using briraTix.Dalnodex.Enum;
using Dalnodex.Tests;
using UnityEngine;
using Xunit;

namespace Host.Tests
{
    /// <summary>
    /// The Lessons tab: classes with their producer and lessons, the lessons' videos and the recordings of their
    /// songs.
    /// </summary>
    [Collection("app")]
    public sealed class LessonTests : AppTest
    {
        [Fact]
        public void ClassShowsItsVideoLessonsAndItsProducersClasses()
        {
            App.SignUp();
            App.Click("Lessons");
            App.Click("Piano Foundations");
            App.UntilShown("More classes from Meera Iyer\nFirst steps\nIntroduction\nFirst steps\nRagas\nSlow melodies.\nRhythm\nSteady beat");

            App.Click("Introduction First steps");
            App.Until(() => App.Shows(PanelType.Video), "the video");
            // The video panel's second-to-last shown line is the video's address, which is checked
            // only by its ending.
            Assert.EndsWith("/videos/first-steps.mp4", App.Shown().Split('\n')[^2]);
            // The video is then left to end, and the panel must close on its own.
            App.Until(() => !App.Shows(PanelType.Video), "the end of the video");

            App.Click("More classes from Meera Iyer");
            App.UntilShown("Classes\nPiano Foundations");
        }

        [Fact]
        public void RecordingOfALessonSongIsSubmittedAndAnyOtherIsSavedWhereTheUserChooses()
        {
            string take = Path.Combine(Path.GetTempPath(), AppFixture.Unique("take") + ".wav");
            // The three bytes only need to exist as a file; their content is never checked.
            File.WriteAllBytes(take, new byte[] { 1, 2, 3 });
            App.SignUp();
            App.Click("Lessons");
            App.Click("Piano Foundations");
            App.Click("Steady beat Play along with drums.");
            App.OpenSong("City Lights", "Meera Iyer");
            App.Playback.Player.ShareRecording(take);
            App.UntilShown("Submitted\nYour recording has been submitted sucessfully");
            App.Click("OK");

            App.Click("Menu");
            App.UntilMainScreen();
            App.Click("Home");
            App.OpenSong("Shop Jingle", "Studio Choir");
            App.Playback.Player.ShareRecording(take);
            // Only the file's presence under its original name is checked, not its content.
            Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, Path.GetFileName(take))));
        }
    }
}
