using System.IO;
using System.Linq;
using briraTix.Dalnodex.DataAccess;
using briraTix.Dalnodex.Enum;
using briraTix.Dalnodex.Ui;
using briraTix.Login;
using UnityEngine;
using Xunit;

namespace Host.Tests
{
    /// <summary>
    /// Signing up, logging in and out, the forgotten password and the next start's automatic or offline login.
    /// </summary>
    [Collection("app")]
    public sealed class AccountTests : AppTest
    {
        public AccountTests()
        {
            App.Until(() => App.Shows(PanelType.Login), "the login screen");
        }

        [Fact]
        public void NewUserSignsUpOnTheSignUpPageAndIsLoggedIn()
        {
            string email = App.SignUp();
            App.Click("Profile");

            Assert.Contains(email, App.Shown());
            Assert.False(string.IsNullOrEmpty(DataManager.Instance.GetLocallyRegisteredUserProfile(email).ProfileGuid));
        }

        [Fact]
        public void ForgottenPasswordSendsTheResetMailOnlyForAKnownEmail()
        {
            App.Click("Log In");
            App.Type("Email", App.DemoEmail);
            App.Click("Forgot Password");
            App.UntilShown("We've sent you an e-mail with a link to reset your password");
            App.Click("OK");

            App.Type("Email", "nobody@mail.example");
            App.Click("Forgot Password");
            App.UntilShown("This e-mail is not registered yet");
        }

        [Fact]
        public void NextStartLogsTheLastUserInByItself()
        {
            string email = App.SignUp();
            Application.Quit();

            App.Start(freshInstall: false);
            App.UntilMainScreen();

            Assert.Equal(email, GuiManager.Instance.UserProfile.Email);
        }

        [Fact]
        public void LoggedOutUserIsAskedToLogInOnTheNextStart()
        {
            App.SignUp();
            App.Click("Profile");
            App.Click("Log Out");

            Assert.True(App.Shows(PanelType.Login));
            Assert.Null(GuiManager.Instance.UserProfile);
            App.Start(freshInstall: false);
            App.Until(() => App.Shows(PanelType.Login), "the login screen");
            Runtime.RunFrames(30);
            Assert.False(App.Shows(PanelType.MainPanel));
        }

        [Fact]
        public void FailedLoginsSayWhy()
        {
            App.Click("Log In");
            App.Type("Email", App.DemoEmail);
            App.Type("Password", "not-the-password");
            App.Click("Sign In");
            App.UntilShown("Your email and password combination does not match");

            // The stored password no longer matches (changed on another device): the automatic login fails.
            AutoLoginData.Set(App.DemoEmail, "not-the-password", SocialNetwork.NONE);
            App.Start(freshInstall: false);
            App.UntilShown("Autologin failed. Please login again!");
            Assert.True(App.Shows(PanelType.Login));
        }

        [Fact]
        public void OfflineStartLogsInTheLastUserOnlyOnceTheirAccountIsConfirmed()
        {
            App.LogIn();
            App.Offline(() =>
            {
                App.Start(freshInstall: false);
                App.UntilMainScreen();
                Assert.Equal(App.DemoEmail, GuiManager.Instance.UserProfile.Email);
            });

            // A new account waits for its confirmation link.
            App.Start();
            App.SignUp();
            App.Offline(() =>
            {
                App.Start(freshInstall: false);
                App.UntilShown("Could not login. Please retry later!");
                Assert.True(App.Shows(PanelType.Login));
            });
        }

        [Fact]
        public void StoredLessonSongPlaysOfflineAndItsLessonIsCompletedOnceReconnected()
        {
            App.LogIn();
            App.Until(() => DataManager.Instance.MyLocalSongs(GuiManager.Instance.UserProfile).Any(s => s.SongInfo.ServerGUID == "1" && File.Exists(s.LocalFilePath)), "the lesson song stored");
            App.Offline(() =>
            {
                App.Click("Library");
                App.UntilShown("Your internet connection is down.");
                App.Click("OK");
                App.Click("Lessons");
                App.UntilShown("Piano Foundations");
                App.Click("Piano Foundations");
                App.Click("Ragas Slow melodies.");
                App.OpenSong("Morning Raga", "Meera Iyer");
                App.PlayToTheEnd();
                App.Click("Menu");
                App.UntilMainScreen();
            });

            App.Click("Reconnect");
            App.UntilShown("Your internet connection is back up.");
            App.UntilLessonCompleted(1);
        }
    }
}
