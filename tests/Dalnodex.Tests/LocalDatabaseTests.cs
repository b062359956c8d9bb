/*
 * Runs DataManager and its DAOs against the local database in the temporary persistent folder that
 * AppFixture prepared. The tests round-trip three kinds of data: profiles with their
 * subscriptions, user songs with downloaded file paths, and classes with modules, topics and
 * lessons. Each key comes from AppFixture.Unique, so rows other tests leave in the shared database
 * never match. Two tests point UNITY_PERSISTENT_DATA_PATH at a fresh subfolder and construct new
 * DataManager instances there to check start-up behaviour. They restore the variable in finally so
 * later tests go back to the shared folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using briraTix.Dalnodex.DataAccess;
using briraTix.Dalnodex.Models;
using UnityEngine;
using Xunit;

namespace Dalnodex.Tests
{
    [Collection("app")]
    public class LocalDatabaseTests
    {
        /// <summary>
        /// Builds a user song with a fixed transaction date, the premium flag set and two tags, so
        /// a round trip can check that dates, booleans and tag lists survive storage.
        /// </summary>
        private static UserSong Song(string user, string guid, string name)
        {
            return new UserSong
            {
                UserProfileGuid = user,
                TransactionDate = new DateTime(2024, 5, 1, 10, 30, 0),
                SongInfo = new SongInfo { ServerGUID = guid, SongName = name, Artist = "Artist " + name, Year = 2001, IsPremium = true, TagList = new List<SongInfo.TagName> { SongInfo.TagName.BGM, SongInfo.TagName.Beginner } }
            };
        }

        [Fact]
        public void ProfileIsKeptWithItsSubscriptionsAndFoundByEmailInAnyCase()
        {
            string email = AppFixture.Unique("user") + "@mail.example";
            string guid = AppFixture.Unique("");
            // The count is taken first and compared as a difference, because other tests in the
            // collection add profiles to the same database.
            int before = DataManager.Instance.GetCountOfAllLocalUserProfilesOnDevice();

            // Sign-up saves the profile before the server gives it an id; the login after it saves it again.
            UserProfileFC.Instance.Set(new UserProfile { Email = email, FirstName = "Ann" });
            // This second Set has the same email and now a ProfileGuid, yet the count below grows
            // by only one. The save therefore updates the row found by email instead of adding
            // one.
            UserProfileFC.Instance.Set(new UserProfile { Email = email, ProfileGuid = guid, FirstName = "Ann", LastName = "Lee", activeFlag = 1, EnrolledInPrivateClasses = true });
            var subscription = new UserSubscription { userProfileGUID = guid, id_subscription = 7, store = "points", reference = "premium", status = 1, effective_date = new DateTime(2024, 1, 1), expiration_date = new DateTime(2030, 1, 1) };
            // Only subscription 7 is expected to remain after these two calls, so
            // UpdateUserSubscriptions replaces a profile's subscriptions instead of appending to
            // them.
            DataManager.Instance.subscriptionsDao.UpdateUserSubscriptions(new List<UserSubscription> { new UserSubscription { userProfileGUID = guid, id_subscription = 3 } });
            DataManager.Instance.subscriptionsDao.UpdateUserSubscriptions(new List<UserSubscription> { subscription });

            // The lookup uses the upper-cased email and still expects the profile, so email
            // matching ignores case.
            UserProfile profile = DataManager.Instance.GetLocallyRegisteredUserProfile(email.ToUpperInvariant());

            Assert.Equal(before + 1, DataManager.Instance.GetCountOfAllLocalUserProfilesOnDevice());
            Assert.Equal((guid, "Lee", 1, true), (profile.ProfileGuid, profile.LastName, profile.activeFlag, profile.EnrolledInPrivateClasses));
            UserSubscription kept = Assert.Single(profile.ListUserSubscription);
            Assert.Equal((7, "points", 1, subscription.expiration_date), (kept.id_subscription, kept.store, kept.status, kept.expiration_date));
            // Subscription 7 has status 1, reference "premium" and runs from 2024 to 2030.
            // GetLatestActiveSubscription is expected to return that very object from the list.
            Assert.Same(kept, profile.GetLatestActiveSubscription("premium"));
            // An email with no saved profile yields null, not an exception.
            Assert.Null(DataManager.Instance.GetLocallyRegisteredUserProfile("nobody-" + email));
        }

        [Fact]
        public void SongListIsKeptWithTheDownloadedFilePath()
        {
            string user = AppFixture.Unique("");
            var profile = new UserProfile { ProfileGuid = user };
            UserSong first = Song(user, AppFixture.Unique("s"), "First");
            UserSong second = Song(user, AppFixture.Unique("s"), "Second");

            // Both songs are stored with no path first; SaveFilePath then changes only the row of
            // the second song.
            UserSongFC.Instance.SyncSongList(new List<UserSong> { first, second });
            second.LocalFilePath = "/songs/second.mnk";
            DataManager.Instance.SaveFilePath(second);

            // The songs are sorted by name because the test does not rely on the order
            // MyLocalSongs returns.
            List<UserSong> songs = DataManager.Instance.MyLocalSongs(profile).OrderBy(s => s.SongInfo.SongName).ToList();
            Assert.Equal(new[] { "First", "Second" }, songs.Select(s => s.SongInfo.SongName));
            // A path that was never set comes back as null, not as an empty string.
            Assert.Equal(new[] { null, "/songs/second.mnk" }, songs.Select(s => s.LocalFilePath));
            Assert.Equal(first.TransactionDate, songs[0].TransactionDate);
            Assert.Equal(first.SongInfo.TagList, songs[0].SongInfo.TagList);
            Assert.True(songs[0].SongInfo.IsPremium);
            Assert.Equal("/songs/second.mnk", DataManager.Instance.GetUserSongFilePath(second));
            Assert.Equal("Second", DataManager.Instance.GetLocalUserSong(profile, second.SongInfo).SongInfo.SongName);
            Assert.Equal("First", DataManager.Instance.GetLocalSongInfo(first.SongInfo.ServerGUID).SongName);
            // The profile "other" owns no rows, so lookups of a user song are scoped to the
            // profile's guid.
            Assert.Null(DataManager.Instance.GetLocalUserSong(new UserProfile { ProfileGuid = "other" }, second.SongInfo));
        }

        [Fact]
        public void ClassesAreKeptWithTheirLessonsAndReplacedOnTheNextSave()
        {
            var profile = new UserProfile { ProfileGuid = AppFixture.Unique("") };
            string songGuid = AppFixture.Unique("s");
            // The song is stored first. Lesson 31 carries only its ServerGUID, and after reload
            // its song is expected to be filled in with the name "Scales".
            UserSongFC.Instance.SyncSongList(new List<UserSong> { Song(profile.ProfileGuid, songGuid, "Scales") });
            var lesson = new LessonInfo { serverLessonInfoID = 31, classInfoServerID = 1, title = "C major", isAssignedFlag = true, feedback = "False", userLessonSong = new UserSong { SongInfo = new SongInfo { ServerGUID = songGuid } } };
            // Lesson 32 points at song guid "9", which is never stored; its guid is still expected
            // back after reload.
            var topic = new LessonTopicInfo { ID = 21, Title = "Scales", Enabled = true, LessonList = { lesson, new LessonInfo { serverLessonInfoID = 32, classInfoServerID = 1, isAssignedFlag = true, isCompletedFlag = true, userLessonSong = new UserSong { SongInfo = new SongInfo { ServerGUID = "9" } } } } };
            var classInfo = new ClassInfo { serverID = 1, producerId = 5, title = "Piano", classProducer = new ProducerInfo { firstName = "Ravi", lastName = "Rao" }, moduleList = { new ModuleInfo { ID = 11, Title = "Basics", ListTopicInfo = { topic } } } };
            // lessonsList repeats the topic's lessons, and both views are checked after the
            // reload.
            classInfo.lessonsList.AddRange(topic.LessonList);
            int callbacks = 0;

            DataManager.Instance.lessonDao.SaveUpdateClassesForCurrentUser(profile, new List<ClassInfo> { classInfo }, () => callbacks++);
            List<ClassInfo> classes = DataManager.Instance.GetLocalClassesAndLessons(profile);

            ClassInfo kept = Assert.Single(classes);
            // stageId is never set on the producer, yet it is expected to equal the class's
            // producerId of 5 after reload.
            Assert.Equal(("Piano", "Ravi Rao", 5), (kept.title, kept.classProducer.GetFullName(), kept.classProducer.stageId));
            LessonTopicInfo keptTopic = Assert.Single(Assert.Single(kept.moduleList).ListTopicInfo);
            Assert.Equal(new[] { 31, 32 }, keptTopic.LessonList.Select(l => l.serverLessonInfoID));
            Assert.Equal(new[] { 31, 32 }, kept.lessonsList.Select(l => l.serverLessonInfoID));
            Assert.Equal("Scales", keptTopic.LessonList[0].userLessonSong.SongInfo.SongName);
            Assert.Equal(("C major", true, false, "False"), (keptTopic.LessonList[0].title, keptTopic.LessonList[0].isAssignedFlag, keptTopic.LessonList[0].isCompletedFlag, keptTopic.LessonList[0].feedback));
            Assert.Equal("9", keptTopic.LessonList[1].userLessonSong.SongInfo.ServerGUID);
            // Both lessons are assigned, but only lesson 31 is not completed, and the expected
            // count is 1.
            Assert.Equal(1, DataManager.Instance.GetAssignmentCount(profile));

            // Saving an empty list for the same profile is expected to remove the stored class and
            // its lessons. The callback runs once per save, which gives the 2 checked below.
            DataManager.Instance.lessonDao.SaveUpdateClassesForCurrentUser(profile, new List<ClassInfo>(), () => callbacks++);

            Assert.Empty(DataManager.Instance.GetLocalClassesAndLessons(profile));
            Assert.Equal(0, DataManager.Instance.GetAssignmentCount(profile));
            Assert.Equal(2, callbacks);
        }

        [Fact]
        public void SaveAfterAFailedStatementIsKeptForTheNextStart()
        {
            string persistent = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
            try
            {
                // A fresh subfolder gives this test its own database file, which the last
                // assertion reopens.
                Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Path.Combine(persistent, AppFixture.Unique("failed")));
                var manager = new DataManager();
                var failing = new FailingDao();
                // FailingDao shares LocalConnector's connection, so its failed transaction happens
                // on the same connection that the profile save uses next.
                failing.SetDBConnection(LocalConnector.Instance.GetConnection());

                // The insert into a missing table fails inside its transaction. The profile saved
                // right after on the same connection is still expected to be kept.
                failing.Save();
                manager.userProfileDao.SaveProfile(new UserProfile { Email = "ann@mail.example", FirstName = "Ann" });
                // The connection is closed before a new DataManager reads, so the result comes
                // from what reached the file, as on the next start. The ?. turns a missing profile
                // into a null-versus-"Ann" mismatch instead of a NullReferenceException.
                LocalConnector.Instance.GetConnection().Close();

                Assert.Equal("Ann", new DataManager().GetLocallyRegisteredUserProfile("ann@mail.example")?.FirstName);
            }
            finally
            {
                Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", persistent);
            }
        }

        /// <summary>
        /// Saves into a table the database does not have, so the statement fails inside its transaction.
        /// </summary>
        private class FailingDao : BaseDAO
        {
            public void Save()
            {
                PerformNonQueryTransaction(() => AddStatement("INSERT INTO no_such_table (id) VALUES (@0)", 1));
            }
        }

        [Fact]
        public void BundledDatabaseIsCopiedOnFirstRunAndReplacesAStaleCopy()
        {
            string persistent = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
            try
            {
                Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Path.Combine(persistent, AppFixture.Unique("fresh")));
                // In an empty folder, constructing DataManager is expected to copy the bundled
                // database, which reports version "3.5".
                Assert.Equal("3.5", new DataManager().utilityDao.getDBVersion());

                // A copy made before the database had a version table.
                Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Path.Combine(persistent, AppFixture.Unique("stale")));
                File.WriteAllBytes(Path.Combine(Application.persistentDataPath, "Tabs3.sqdb"), new byte[0]);

                // The zero-byte file under the database's name has no version table. Constructing
                // DataManager is expected to replace it with the bundled copy.
                Assert.Equal("3.5", new DataManager().utilityDao.getDBVersion());
            }
            finally
            {
                Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", persistent);
            }
        }
    }
}
