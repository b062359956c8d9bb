/*
 * Drives the app's network calls against the local server that AppFixture starts. AppFixture.Await
 * waits for each callback by running frames until the answer arrives. xUnit builds a new instance
 * for each test, so the constructor's Runtime.Reset clears the frame loop's state before every
 * test. The tests cover sign-up, password login, password change, the parsed song library and
 * search, downloading and encrypting a song package, and refusing a premium download link. Logins
 * to DemoEmail rely on the account and songs the server already holds.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using briraTix.Dalnodex.DataAccess;
using briraTix.Dalnodex.Enum;
using briraTix.Dalnodex.Models;
using briraTix.Dalnodex.Utilities;
using UnityEngine;
using Xunit;
using static briraTix.Dalnodex.Enum.Search;

namespace Dalnodex.Tests
{
    [Collection("app")]
    public class ServerTests
    {
        private const string DemoEmail = "demo@example.com";

        public ServerTests()
        {
            Runtime.Reset();
        }

        /// <summary>
        /// Packs LoginEmail's two callback arguments into one tuple so Await can return both. It
        /// asserts success, so each later step works with a real profile.
        /// </summary>
        private static UserProfile LogIn(string email, string password)
        {
            var (ok, profile) = AppFixture.Await<(bool, UserProfile)>(done => DataManager.Instance.LoginEmail(email, password, (success, p) => done((success, p))));
            Assert.True(ok);
            return profile;
        }

        [Fact]
        public void RegisteredUserLogsInWithThePasswordOnly()
        {
            string email = AppFixture.Unique("new") + "@mail.example";
            var newProfile = new UserProfile { Email = email, FirstName = "Nia", LastName = "Das", Password = "secret-1", Location = "IN", PreferredLanguage = "hindi" };

            Assert.True(AppFixture.Await<bool>(done => UserProfileFC.Instance.Create(newProfile, done)));
            // Creating the same email again is expected to fail with false.
            Assert.False(AppFixture.Await<bool>(done => UserProfileFC.Instance.Create(newProfile, done)));
            // Create is also expected to keep the profile locally, not only on the server.
            Assert.NotNull(DataManager.Instance.GetLocallyRegisteredUserProfile(email));

            UserProfile profile = LogIn(email, "secret-1");
            Assert.Equal((email, "Nia", "Das"), (profile.Email, profile.FirstName, profile.LastName));
            Assert.False(string.IsNullOrEmpty(profile.ProfileGuid));
            Assert.Empty(profile.ListUserSubscription);
            // A wrong password yields false and a null profile.
            var (ok, none) = AppFixture.Await<(bool, UserProfile)>(done => DataManager.Instance.LoginEmail(email, "secret-2", (success, p) => done((success, p))));
            Assert.False(ok);
            Assert.Null(none);

            // A wrong old password returns ChangePasswordMissmatch. The next line's change from
            // "secret-1" still succeeds, so the password was left unchanged.
            Assert.Equal(DisplayableMessage.ChangePasswordMissmatch, AppFixture.Await<DisplayableMessage>(done => DataManager.Instance.ChangePassword(profile, "secret-2", "secret-3", done)));
            Assert.Equal(DisplayableMessage.PasswordChanged, AppFixture.Await<DisplayableMessage>(done => DataManager.Instance.ChangePassword(profile, "secret-1", "secret-3", done)));
            Assert.Equal(email, LogIn(email, "secret-3").Email);
        }

        [Fact]
        public void SongListsComeBackParsed()
        {
            UserProfile profile = LogIn(DemoEmail, "demo1234");

            var (ok, library) = AppFixture.Await<(bool, List<UserSong>)>(done => UserSongFC.Instance.Get(profile, (success, songs) => done((success, songs))));
            Assert.True(ok);
            UserSong raga = library.Single(s => s.SongInfo.SongName == "Morning Raga");
            Assert.Equal((true, "Ravi Kumar", 2019), (raga.FavoriteFlag, raga.SongInfo.MusicDirector, raga.SongInfo.Year));
            Assert.Equal(new List<SongInfo.TagName> { SongInfo.TagName.Beginner }, raga.SongInfo.TagList);
            Assert.False(library.Single(s => s.SongInfo.SongName == "City Lights").FavoriteFlag);
            Assert.All(library, s => Assert.Equal(profile.ProfileGuid, s.UserProfileGuid));

            var (_, recent) = AppFixture.Await<(bool, List<UserSong>)>(done => DataManager.Instance.GetRecentlyAddedUserSongs(profile, (success, songs) => done((success, songs))));
            // The demo account's recently added list holds six songs.
            Assert.Equal(6, recent.Count);

            // CategorySearch reads the profile and the query from a dictionary keyed "user" and
            // "searchString", and passes null as its second argument. Its callback gives songs by
            // subcategory plus albums, and only the songs are kept. The lowercase "raga" finds
            // names spelled "Raga", so the match ignores case.
            var found = AppFixture.Await<Dictionary<WorldSearchSubCategories, List<UserSong>>>(done => UserSongFC.Instance.CategorySearch(
                new Dictionary<string, object> { { "user", profile }, { "searchString", "raga" } }, null, (songs, albums) => done(songs)));
            // The names are sorted because the order of results is not fixed.
            Assert.Equal(new[] { "Evening Raga", "Morning Raga" }, found[WorldSearchSubCategories.SongName].Select(s => s.SongInfo.SongName).OrderBy(n => n));
        }

        [Fact]
        public void SongIsDownloadedEncryptedAndItsPathKept()
        {
            UserProfile profile = LogIn(DemoEmail, "demo1234");
            var (_, songs) = AppFixture.Await<(bool, List<UserSong>)>(done => DataManager.Instance.GetRecentlyAddedUserSongs(profile, (success, list) => done((success, list))));
            // The first song that is not premium is picked, so no subscription is needed. Clearing
            // LocalFilePath means the path checked afterwards can only come from this sync.
            UserSong song = songs.First(s => !s.SongInfo.IsPremium);
            song.LocalFilePath = null;

            UserSong synced = AppFixture.Await<UserSong>(done => DataManager.Instance.SyncMnk(profile, song, done));

            // SyncMnk is expected to hand back the same object it was given, now with
            // LocalFilePath set under the Songs folder.
            Assert.Same(song, synced);
            Assert.StartsWith(Path.Combine(Application.persistentDataPath, "Songs"), synced.LocalFilePath);
            Assert.Equal(synced.LocalFilePath, DataManager.Instance.GetUserSongFilePath(song));
            // The stored file is encrypted. Decrypting it with InMemorySecureFile gives a zip
            // archive that must contain song.mid.
            byte[] package = InMemorySecureFile.DecryptFile(File.ReadAllBytes(synced.LocalFilePath));
            using (var zip = new ZipArchive(new MemoryStream(package)))
            {
                Assert.NotNull(zip.GetEntry("song.mid"));
            }
        }

        [Fact]
        public void PremiumSongWithoutSubscriptionGetsNoDownloadLink()
        {
            UserProfile profile = LogIn(DemoEmail, "demo1234");
            // Only the ServerGUID "3" is set on the song the demo profile asks for.
            var premium = new UserSong { UserProfileGuid = profile.ProfileGuid, SongInfo = new SongInfo { ServerGUID = "3" } };

            // The third callback argument is ignored. The expected answer is
            // GetDownloadLinkFailure with a null URL.
            var (message, url) = AppFixture.Await<(DisplayableMessage, string)>(done => DataManager.Instance.GetMidiURL(profile, premium, (m, u, time) => done((m, u))));

            Assert.Equal((DisplayableMessage.GetDownloadLinkFailure, null), (message, url));
        }
    }
}
