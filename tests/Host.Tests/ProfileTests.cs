/*
 * Drives the profile screen end to end through the App helper: each test signs up or logs in,
 * clicks labelled controls and waits for text to appear on the rendered screen. Practice sessions
 * are kept locally with PlayerPreferencesManager and count as sent once the local list for the
 * email is empty, which links the week view, sync and export tests. Store purchases go through
 * StandInStore, whose offers and receipts are set before signing up. The cache test starts the app
 * under its own persistent data folder.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using briraTix.Dalnodex.DataAccess;
using briraTix.Dalnodex.Enum;
using briraTix.Dalnodex.Events;
using briraTix.Dalnodex.Events.Models;
using briraTix.Dalnodex.Models;
using briraTix.Dalnodex.Ui;
using briraTix.InApp;
using Dalnodex.Tests;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

namespace Host.Tests
{
    /// <summary>
    /// The profile: the week's practice, sync, the statistics export, the password, the legal text and the
    /// subscription.
    /// </summary>
    [Collection("app")]
    public sealed class ProfileTests : AppTest
    {
        /// <summary>
        /// Keeps a ten minutes' practice of Shop Jingle as Playback does on closing while offline.
        /// </summary>
        private static void KeepSession(string email)
        {
            // The session is stamped with the current local time so it lands in the current week,
            // where the sync test expects 10min to show; the export test later finds the same song
            // 5, -1, 600 and 300 in a CSV row.
            PlayerPreferencesManager.UpdateSessionData(email, "5", -1, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), 600, 300, false);
        }

        [Fact]
        public void SyncSendsTheKeptSessionAndTheWeekShowsIt()
        {
            string email = App.SignUp();
            KeepSession(email);
            App.Click("Profile");
            App.UntilShown("Previous Week");
            // The week must lack the ten minutes before Sync, so the later 10min can only follow
            // the Sync click.
            Assert.DoesNotContain("10min", App.Shown());

            App.Click("Sync");
            // An empty local session list for this email is the sign that the upload finished;
            // Until keeps polling until then.
            App.Until(() => !PlayerPreferencesManager.GetSessionListForID(email).Any(), "the session sent");
            // Leaving and reopening the profile makes it load the week again, now with the synced
            // session.
            App.Click("Back");
            App.Click("Profile");
            App.UntilShown("10min");
        }

        [Fact]
        public void ExportCsvSavesThePracticeSessions()
        {
            string email = App.SignUp();
            KeepSession(email);
            // Posting the event sends the stored sessions directly, without the profile's Sync
            // button.
            EventBus.Instance.PostEvent(new OnRequestFireStoredSessionsIfAny());
            App.Until(() => !PlayerPreferencesManager.GetSessionListForID(email).Any(), "the session sent");
            App.Click("Profile");
            // One second of slack keeps a file written in the same second as the click from being
            // missed when write times are compared.
            DateTime clicked = DateTime.Now.AddSeconds(-1);
            App.Click("Export CSV");

            // The export keeps the blocker up while it runs, so its going away marks the file as
            // written.
            App.Until(() => !Blocker.Instance.IsActive(), "the export");
            // Single fails if no CSV, or more than one, was written since the click; older exports
            // from other tests in the same folder are left out by their earlier write times.
            string saved = Directory.GetFiles(Application.persistentDataPath, "*.CSV").Single(f => File.GetLastWriteTime(f) >= clicked);
            // The row carries the kept session's values as passed to UpdateSessionData: song 5
            // with its name, then -1, 600 and 300.
            Assert.Contains(",5,\"Shop Jingle\",-1,600,300,", File.ReadAllText(saved));
        }

        [Fact]
        public void PasswordChangesOnlyWithTheRightCurrentPasswordAndTheNextStartUsesTheNewOne()
        {
            App.SignUp("secret-1");
            App.Click("Profile");
            App.Click("Change Password");
            // The current password is wrong while the new pair matches, so only the current
            // password can cause the refusal.
            App.Type("Current Password", "secret-9");
            App.Type("New Password", "secret-2");
            App.Type("Repeat New Password", "secret-2");
            App.Click("Continue");
            App.UntilShown("Your current password is incorrect.");
            App.Click("OK");

            // Only the current password is typed again; the new password fields keep what was
            // typed before the error.
            App.Type("Current Password", "secret-1");
            App.Click("Continue");
            App.UntilShown("Your password changed successfully");
            // Restarting without a fresh install goes through the stored login, which must now
            // reach the main screen.
            App.Start(freshInstall: false);
            App.UntilMainScreen();
        }

        [Fact]
        public void LegalShowsTheLatestTerms()
        {
            App.SignUp();
            App.Click("Profile");
            App.Click("Legal");
            App.UntilShown("briraTix terms of use, version 2.");
            // Shown begins with the panel's title, so starting with Legal confirms the legal
            // screen is on top.
            Assert.StartsWith("Legal\n", App.Shown());
        }

        [Fact]
        public void RegularUserIsOfferedPremiumButTheStoreRefusesThePurchase()
        {
            // Only premium_monthly is offered, so the premium list must not show a yearly product.
            StandInStore.Offer("premium_monthly", "$4.99");
            App.SignUp();
            App.Click("Profile");
            App.UntilShown("Regular User");
            App.Click("Go Premium");
            App.UntilShown("premium_monthly - $4.99");
            Assert.DoesNotContain("premium_yearly", App.Shown());

            App.Click("premium_monthly - $4.99");
            App.UntilShown("Purchase failed, please try again");
            // With no paid receipt the purchase fails and the profile keeps no subscription.
            Assert.Empty(GuiManager.Instance.UserProfile.ListUserSubscription);
        }

        /// <summary>
        /// The first date of the week shown.
        /// </summary>
        private static DateTime WeekShown()
        {
            DateTime date = default(DateTime);
            // First is used only for its side effect: TryParseExact writes the first line in MMM
            // dd yyyy form of the current culture into date, and First throws if no line parses.
            App.Shown().Split('\n').First(line => DateTime.TryParseExact(line, "MMM dd yyyy", CultureInfo.CurrentCulture, DateTimeStyles.None, out date));
            return date;
        }

        [Fact]
        public void ProfileGoesThroughTheWeeksWithTheirTopicsClearsTheCacheAndKeepsTheAutoLoginChoice()
        {
            // Clearing the cache empties the song and instrument folders: this runs on a device of its own.
            string device = Path.Combine(Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH"), AppFixture.Unique("device"));
            // The app is started again inside With so that it picks up the changed persistent data
            // path.
            App.With("UNITY_PERSISTENT_DATA_PATH", device, () =>
            {
                App.Start();
                string email = App.SignUp();
                // A session for song 1 is sent first so the current week has practice to show; the
                // test then waits for Ragas, which the previous week must lack.
                PlayerPreferencesManager.UpdateSessionData(email, "1", 1, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), 600, 300, false);
                EventBus.Instance.PostEvent(new OnRequestFireStoredSessionsIfAny());
                App.Until(() => !PlayerPreferencesManager.GetSessionListForID(email).Any(), "the session sent");
                // Opening a song stores its file, giving Clear Cache something to remove from the
                // Songs folder.
                App.OpenSong("Shop Jingle", "Studio Choir");
                App.Click("Menu");
                App.UntilMainScreen();
                App.Click("Profile");
                App.UntilShown("Ragas");
                DateTime week = WeekShown();
                App.Click("Previous Week");
                // Previous Week steps back exactly seven days from the first date shown, and Next
                // Week returns to that date.
                Assert.Equal(week.AddDays(-7), WeekShown());
                Assert.DoesNotContain("Ragas", App.Shown());
                App.Click("Next Week");
                Assert.Equal(week, WeekShown());

                App.Click("Clear Cache");
                App.Click("Yes");
                App.UntilShown("Application cache was cleared!");
                Assert.Empty(Directory.GetFiles(Path.Combine(Application.persistentDataPath, "Songs")));
                App.Click("OK");

                // The toggle turns auto-login off; after a restart the main screen still comes up,
                // and the profile shows the choice as off.
                App.Click("Auto-login on");
                App.Start(freshInstall: false);
                App.UntilMainScreen();
                App.Click("Profile");
                App.UntilShown("Auto-login\noff");
            });
        }

        [Fact]
        public void UsersPhotoShowsOnTheProfile()
        {
            App.LogIn();
            App.Click("Profile");
            // The photo is found as an image of the user panel whose texture is 48 pixels wide;
            // images without a sprite give null and do not match.
            App.Until(() => GuiManager.Instance.GetPanel<UserPanel>(PanelType.UserPanel).GetComponentsInChildren<Image>().Any(i => i.sprite?.texture.width == 48), "the user's photo");
        }

        [Fact]
        public void StoreReceiptTheServerDoesNotConfirmLeavesTheUserRegular()
        {
            StandInStore.Offer("premium_monthly", "$4.99");
            // The product is offered and paid with a receipt, yet the purchase must still end in
            // failure because the server does not confirm that receipt.
            StandInStore.Pay("premium_monthly", "receipt-1");
            try
            {
                App.SignUp();
                App.Click("Profile");
                App.Click("Go Premium");
                App.UntilShown("premium_monthly - $4.99");
                App.Click("premium_monthly - $4.99");
                App.UntilShown("Purchase failed, please try again");
                App.Click("OK");
                App.Until(() => !App.Shows(PanelType.ModalPanel), "the message closed");
                // Once the message has closed, the profile still reads Regular User right under
                // its title and Back.
                Assert.StartsWith("Profile\nBack\nRegular User\n", App.Shown());
                Assert.False(GuiManager.Instance.UserProfile.HasAcessToPremiumSongs(true));
            }
            finally
            {
                // No receipt: the product is unpaid again for the other tests.
                StandInStore.Pay("premium_monthly", null);
            }
        }
    }
}
