using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using briraTix.Dalnodex.DalnodexAnalytics;
using briraTix.Dalnodex.DataAccess;
using briraTix.Dalnodex.Enum;
using briraTix.Dalnodex.Events;
using briraTix.Dalnodex.Models;
using briraTix.Dalnodex.Setup;
using briraTix.Dalnodex.Ui;
using briraTix.Host;
using briraTix.InApp;
using briraTix.Login;
using Dalnodex.Tests;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Host.Tests
{
    /// <summary>
    /// Starts the app as the host does, against the server stand-in of the shared AppFixture, and drives it as the
    /// player would: taps on the buttons shown, typing into fields, reading the texts shown.
    /// </summary>
    internal static class App
    {
        public const string DemoEmail = "demo@example.com";

        public const string DemoPassword = "demo1234";

        /// <summary>
        /// The app's state that a new process starts without: its singletons and the listeners they hold.
        /// </summary>
        private static readonly (Type Type, string Field)[] ProcessState =
        {
            (typeof(EventBus), "instance"), (typeof(ApplicationContext), "instance"), (typeof(DataManager), "instance"),
            (typeof(LoginInterface), "instance"), (typeof(InAppConnector), "instance"), (typeof(PlaybackAnalyticsManager), "instance"),
            (typeof(PlaybackAnalytics), "PlayedFullSong"), (typeof(PlaybackAnalytics), "StartedOrStoppedPlayback")
        };

        public static PlaybackPanel Playback
        {
            get { return GuiManager.Instance.GetPanel<PlaybackPanel>(PanelType.Playback); }
        }

        /// <summary>
        /// Starts the app as a new process on this device: a fresh install also forgets the preferences (the
        /// local database stays, as each test keeps to its own users).
        /// </summary>
        public static void Start(bool freshInstall = true)
        {
            Runtime.Reset();
            foreach (var (type, field) in ProcessState)
            {
                type.GetField(field, BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
            }

            if (freshInstall)
            {
                PlayerPrefs.DeleteAll();
            }

            Runtime.LoadScene(DalnodexScene.Build);
        }

        /// <summary>
        /// Runs the steps with the device offline: the server's name no longer resolves.
        /// </summary>
        public static void Offline(Action steps)
        {
            With("BRIRATIX_SERVER", "http://offline.invalid", steps);
        }

        /// <summary>
        /// Runs the steps with a setting of the app changed, then sets it back.
        /// </summary>
        public static void With(string setting, string value, Action steps)
        {
            string kept = Environment.GetEnvironmentVariable(setting);
            Environment.SetEnvironmentVariable(setting, value);
            try
            {
                steps();
            }
            finally
            {
                Environment.SetEnvironmentVariable(setting, kept);
            }
        }

        public static bool Shows(PanelType panel)
        {
            return GuiManager.Instance.IsPanelActive(panel);
        }

        /// <summary>
        /// Runs frames until the condition holds, failing the test after 15 s.
        /// </summary>
        public static void Until(Func<bool> condition, string what)
        {
            Assert.True(Runtime.RunUntil(condition, 15), "timed out waiting for " + what + "; shown:\n" + Shown());
        }

        /// <summary>
        /// Lets the app run for that long, as a player waits.
        /// </summary>
        public static void Wait(float seconds)
        {
            Runtime.RunUntil(() => false, seconds);
        }

        public static void UntilShown(string text)
        {
            Until(() => Shown().Contains(text), "\"" + text + "\"");
        }

        /// <summary>
        /// Logs in on the log-in page and waits for the main screen.
        /// </summary>
        public static void LogIn(string email = DemoEmail, string password = DemoPassword)
        {
            Until(() => Shows(PanelType.Login), "the login screen");
            Click("Log In");
            Type("Email", email);
            Type("Password", password);
            Click("Sign In");
            UntilMainScreen();
        }

        /// <summary>
        /// Signs a new user up on the sign-up page, which logs them in; returns their e-mail.
        /// </summary>
        public static string SignUp(string password = "secret-1")
        {
            string email = AppFixture.Unique("user") + "@mail.example";
            Until(() => Shows(PanelType.Login), "the login screen");
            Click("Sign Up");
            Type("Email", email);
            Type("Password", password);
            Type("Confirm Password", password);
            Click("Create Account");
            UntilMainScreen();
            return email;
        }

        public static void UntilMainScreen()
        {
            Until(() => Shows(PanelType.MainPanel) && !Blocker.Instance.IsActive(), "the main screen");
        }

        /// <summary>
        /// Taps the song shown and waits until Playback has loaded it.
        /// </summary>
        public static void OpenSong(string song, string artist)
        {
            UntilShown(song + "\n" + artist);
            Click(song + " " + artist);
            Until(() => Shows(PanelType.Playback) && Shown().StartsWith(song + "\n" + artist + "\nMenu"), "the song in Playback");
        }

        /// <summary>
        /// Plays the song in Playback to its end, eight times as fast.
        /// </summary>
        public static void PlayToTheEnd()
        {
            Playback.Player.View.SetSpeed(8f);
            Click("Play");
            Until(() => !Playback.Player.Controller.SongPlayer.IsPlaying, "the end of the song");
        }

        /// <summary>
        /// Waits until the server has the user's lesson completed.
        /// </summary>
        public static void UntilLessonCompleted(int lesson)
        {
            UserProfile profile = GuiManager.Instance.UserProfile;
            Until(() => AppFixture.Await<List<ClassInfo>>(done => DataManager.Instance.GetClassesFromJson(profile, (ok, classes) => done(classes)))
                .Single().lessonsList.Single(l => l.serverLessonInfoID == lesson).isCompletedFlag, "the lesson completed");
        }

        /// <summary>
        /// The texts shown: every active text of the screen, one a line, button labels included.
        /// </summary>
        public static string Shown()
        {
            return string.Join("\n", GuiManager.Instance.GetComponentsInChildren<Text>().Where(t => t.enabled).Select(t => t.text.Trim()).Where(t => t.Length > 0));
        }

        /// <summary>
        /// Taps the first button shown with that label (or GameObject name), else the first whose label starts
        /// with it, and lets 3 frames run; with a heading
        /// given, the button beside that text (as a row's "See More").
        /// </summary>
        public static void Click(string label, string heading = null)
        {
            Button[] shown = GuiManager.Instance.GetComponentsInChildren<Button>().Where(b => heading == null || b.transform.parent.GetComponentsInChildren<Text>().Any(t => t.text == heading)).ToArray();
            Button button = shown.FirstOrDefault(b => b.name == label || Label(b) == label) ?? shown.FirstOrDefault(b => Label(b).StartsWith(label + " "));
            Assert.True(button != null, "no button " + label + " shown in:\n" + Shown());
            button.OnPointerClick(new PointerEventData(EventSystem.current) { button = PointerEventData.InputButton.Left });
            Runtime.RunFrames(3);
        }

        /// <summary>
        /// Types into the shown input field of that name.
        /// </summary>
        public static void Type(string field, string text)
        {
            InputField input = GuiManager.Instance.GetComponentsInChildren<InputField>().Single(f => f.name == field);
            input.ActivateInputField();
            input.text = text;
            input.DeactivateInputField();
        }

        private static string Label(Component button)
        {
            return string.Join(" ", button.GetComponentsInChildren<Text>().Where(t => t.enabled).Select(t => t.text.Trim()).Where(t => t.Length > 0));
        }
    }

    /// <summary>
    /// A test of the app: it starts the app afresh and ends it.
    /// </summary>
    public abstract class AppTest : IDisposable
    {
        protected AppTest()
        {
            App.Start();
        }

        public virtual void Dispose()
        {
            Runtime.Reset();
        }
    }
}
