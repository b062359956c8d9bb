/*
 * Drives the app through its account flows with the App helpers. Each test starts from a fresh
 * install, because the AppTest base constructor calls App.Start() before this constructor waits
 * for the login panel. App.Start(freshInstall: false) imitates a second launch: it clears the
 * singletons but keeps PlayerPrefs, where the stored login lives. App.Offline points the server
 * setting at a host that does not resolve for a block of steps, then restores it. Results are
 * checked through the texts App.Shown() collects, the active panel, GuiManager's UserProfile and
 * the user records in AppFixture.Store.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using briraTix.Dalnodex.DataAccess;
using briraTix.Dalnodex.Enum;
using briraTix.Dalnodex.Events;
using briraTix.Dalnodex.Events.Models;
using briraTix.Dalnodex.Ui;
using briraTix.Login;
using Dalnodex.Tests;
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
            // The base constructor has already started the app, so each test begins only once the
            // login panel is active and its buttons are there for Click to find.
            App.Until(() => App.Shows(PanelType.Login), "the login screen");
        }

        [Fact]
        public void NewUserSignsUpOnTheSignUpPageAndIsLoggedIn()
        {
            App.Click("Sign Up");
            App.Type("Email", App.DemoEmail);
            App.Type("Password", "secret-1");
            App.Type("Confirm Password", "secret-1");
            App.Click("Create Account");
            // The demo e-mail already belongs to an account, so this first attempt must be refused
            // before SignUp retries with a unique address from AppFixture.Unique.
            App.UntilShown("That email is associated with another account");
            App.Click("OK");

            string email = App.SignUp();
            App.Click("Profile");

            Assert.Contains(email, App.Shown());
            // A successful sign-up also leaves a local profile under that e-mail with a non-empty
            // ProfileGuid.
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

            // Type replaces the field's whole text, so the second request on the same page differs
            // only in the address.
            App.Type("Email", "nobody@mail.example");
            App.Click("Forgot Password");
            App.UntilShown("This e-mail is not registered yet");
        }

        [Fact]
        public void NextStartLogsTheLastUserInByItself()
        {
            string email = App.SignUp();
            // Quit followed by a non-fresh Start keeps PlayerPrefs, so the login the sign-up
            // stored is what the next launch must use.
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
            // The restart waits until the profile is actually cleared; restarting earlier could
            // still find the user logged in.
            App.Until(() => GuiManager.Instance.UserProfile == null, "the user logged out");
            App.Start(freshInstall: false);
            App.Until(() => App.Shows(PanelType.Login), "the login screen");
            // Thirty extra frames give any automatic login time to happen, so the assertion shows
            // that none comes rather than that none has come yet.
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
            App.Click("OK");

            // Apple sign-in, whose buttons this platform hides, reports that it is not supported.
            Assert.DoesNotContain("Apple", App.Shown());
            // Called on the LoginPage directly, because no button for it is shown and Click could
            // not reach it.
            GuiManager.Instance.GetComponentInChildren<LoginPage>().ButtonLoginApple();
            App.UntilShown("PlatformNotSupported");
            App.Click("OK");

            // A registration the server refuses after the e-mail check passed.
            EventBus.Instance.PostEvent(new OnNewUserDataSuplied { Email = App.DemoEmail, Password = "secret-1", WhichSocialNetwork = SocialNetwork.NONE });
            // Posting the event skips the sign-up form, so the demo address, which already has an
            // account, goes straight to registration, and no profile may be left afterwards.
            App.UntilShown("Login failed. Retry again");
            Assert.Null(GuiManager.Instance.UserProfile);

            // The stored password no longer matches (changed on another device): the automatic login fails.
            AutoLoginData.Set(App.DemoEmail, "not-the-password", SocialNetwork.NONE);
            // The non-fresh start keeps the login data just written, so this launch tries the
            // wrong password on its own.
            App.Start(freshInstall: false);
            App.UntilShown("Autologin failed. Please login again!");
            Assert.True(App.Shows(PanelType.Login));
        }

        [Fact]
        public void FacebookUserSignsInOnTheSitePageAndIsLoggedInByItselfOnTheNextStart()
        {
            string opened = null;
            // An opened URL is seen only in the log. The prefix "Application.OpenURL: " is 21
            // characters, so Substring(21) leaves just the address, and any other message keeps
            // the value caught so far.
            Application.LogCallback opening = (message, stackTrace, type) => opened = message.StartsWith("Application.OpenURL: ") ? message.Substring(21) : opened;
            Application.logMessageReceived += opening;
            App.Click("Log In");
            App.Click("Log In with Facebook");
            App.Until(() => opened != null, "the site's sign-in page opened");
            // The handler is removed once the address is caught, so later log messages cannot
            // overwrite it.
            Application.logMessageReceived -= opening;
            string name = AppFixture.Unique("fb");
            using (var browser = new HttpClient())
            {
                // The HttpClient plays the browser: it fetches the opened page with a name and
                // e-mail in the query, and the page must confirm the sign-in before the app is
                // expected to reach the main screen.
                Assert.Contains("Signed in as Ravi " + name, browser.GetStringAsync(opened + "?name=Ravi%20" + name + "&email=" + name + "@mail.example").Result);
            }

            App.UntilMainScreen();
            // Opening a song and coming back through Menu checks that the session holds across
            // Playback before the profile is read.
            App.OpenSong("Shop Jingle", "Studio Choir");
            App.Click("Menu");
            App.UntilMainScreen();
            App.Click("Profile");
            App.UntilShown("Ravi " + name + "\nLogged in with Facebook");
            // A social sign-in account has no password of its own, so the option to change it must
            // be absent.
            Assert.DoesNotContain("Change Password", App.Shown());

            App.Start(freshInstall: false);
            App.UntilMainScreen();
            // The unique name was sent as the surname, so finding it in LastName after the restart
            // shows the stored social login was used again.
            Assert.Equal(name, GuiManager.Instance.UserProfile.LastName);
        }

        [Fact]
        public void SyncAfterLoginGetsTheFreePeriodAndRegistersForPushAndTheNextOneSendsTheLastSessionsTime()
        {
            string email = App.SignUp();
            // Waits until the first sync after sign-up has written the free period's end to the
            // preferences.
            App.Until(() => PlayerPreferencesManager.GetSubscriptionFreeEndDate() == new DateTime(2020, 12, 31, 23, 59, 59), "the free period's end");
            // Push registration is complete only once the OneSignal player id kept in PlayerPrefs
            // appears in the user's notifications list in the store.
            App.Until(() => AppFixture.Store.User(email)["notifications"].AsArray().Any(id => id.ToString() == PlayerPrefs.GetString("OneSignalPlayerId")), "the push registration");

            // Three seconds of running make a session at least that long, which the next start's
            // sync must report in the user's engagement entries.
            App.Wait(3);
            Application.Quit();
            App.Start(freshInstall: false);
            App.UntilMainScreen();
            App.Until(() => AppFixture.Store.User(email)["engagement"].AsArray().Any(e => int.Parse(e["session_time"].ToString()) >= 3), "the last session's time sent");
        }

        [Fact]
        public void NewerVersionIsOfferedAtLogin()
        {
            var settings = AppFixture.Store.Catalog["siteConfig"];
            settings["LatestVersion"] = "3.5.0";
            bool offered = false;
            // The update offer may be shown only briefly during sign-up, so the texts are checked
            // at the end of every frame and any sighting is kept with |=.
            Runtime.FrameEnded += () => offered |= App.Shown().Contains("Update available!\nA new version of briraTix is available. Would you like to update?");
            try
            {
                App.SignUp();
                Assert.True(offered);
            }
            finally
            {
                // The catalogue's site configuration is shared by all tests, so the version is set
                // back even when sign-up or the assertion fails.
                settings["LatestVersion"] = "3.4.0";
            }
        }

        [Fact]
        public void OfflineStartLogsInTheLastUserOnlyOnceTheirAccountIsConfirmed()
        {
            App.LogIn();
            App.Offline(() =>
            {
                // The demo account logged in online just before, so this offline start can log it
                // in from what the device stored.
                App.Start(freshInstall: false);
                App.UntilMainScreen();
                Assert.Equal(App.DemoEmail, GuiManager.Instance.UserProfile.Email);
            });

            // A new account waits for its confirmation link.
            App.Start();
            // The fresh install just before cleared the preferences, so this new, still
            // unconfirmed account becomes the device's last user.
            App.SignUp();
            App.Offline(() =>
            {
                App.Start(freshInstall: false);
                App.UntilShown("Could not login. Please retry later!");
                Assert.True(App.Shows(PanelType.Login));

                // Nobody logged in on this device before.
                AutoLoginData.Set("nobody@mail.example", "secret-1", SocialNetwork.NONE);
                // An e-mail never logged in on this device gets the same refusal offline.
                App.Start(freshInstall: false);
                App.UntilShown("Could not login. Please retry later!");
            });
        }

        [Fact]
        public void StoredLessonSongPlaysOfflineAndItsLessonIsCompletedOnceReconnected()
        {
            App.LogIn();
            // The lesson song with server id "1" must have a local file before going offline,
            // because it is played below without a connection.
            App.Until(() => DataManager.Instance.MyLocalSongs(GuiManager.Instance.UserProfile).Any(s => s.SongInfo.ServerGUID == "1" && File.Exists(s.LocalFilePath)), "the lesson song stored");
            App.Offline(() =>
            {
                App.Click("Library");
                // The first tap on Library while offline opens the connection-down dialogue, which
                // has to be closed before Lessons can be tapped.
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

            // By this point App.Offline has restored the server setting, so Reconnect finds the
            // server again and the lesson finished offline must then reach it as completed.
            App.Click("Reconnect");
            App.UntilShown("Your internet connection is back up.");
            App.UntilLessonCompleted(1);
        }
    }
}
