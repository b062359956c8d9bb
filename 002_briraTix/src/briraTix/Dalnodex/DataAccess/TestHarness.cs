/*
 * A Unity component with manual checks. Each Test method builds sample input, calls one service
 * (mostly DataManager), and logs success or failure from the callback. Run must come first,
 * because it records the component as the shared instance and stores DataManager.Instance in _dm,
 * which the server-calling tests use; Run itself only logs one sample week as XML. Three builders
 * produce fixed weekly practice statistics, which GetUserSongsStatisticsData also returns
 * together.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading;
using Newtonsoft.Json.Linq;
using briraTix.Dalnodex.Enum;
using briraTix.Dalnodex.Models;
using briraTix.Dalnodex.Utilities;
using UnityEngine;

namespace briraTix.Dalnodex.DataAccess {
    public class TestHarness : MonoBehaviour {
        /// <summary>
        /// Null until Run assigns it, so any DataManager test called before Run throws
        /// NullReferenceException.
        /// </summary>
        private DataManager _dm;
        private static TestHarness _instance;

        public void Run() {
            Debug.Log ("DBTestHarness:::::");
            // Records this component so the instance accessor returns it without searching the
            // scene.
            _instance = this;
            _dm = DataManager.Instance;
            TestXMLConvert ();
        }

        /// <summary>
        /// Returns the component recorded by Run. Otherwise it returns the first active TestHarness
        /// found in the loaded scenes and caches it, or null if there is none.
        /// </summary>
        public static TestHarness instance {
            get {
                if (_instance == null) {
                    _instance = FindObjectOfType<TestHarness> ();
                }
                return _instance;
            }
        }

        /// <summary>
        /// Logs the XML that WeekStatusData.convertToXml produces for the first sample week.
        /// </summary>
        void TestXMLConvert () {
            var data = NewWeekStatusDataOne ();
            Debug.Log (" xml convert " + data.convertToXml ());
        }

        /// <summary>
        /// Week 1 sample: each date range spans seven days inclusive, and the three samples sit
        /// back to back. Lower IDs cover later days. The day totals (0+21+72+0+13+0+60) and the
        /// topic minutes (50+46+40+16+14) both add to 166, while TotalTime is set to 180 directly.
        /// Friday holds a single zero-length session rather than an empty list.
        /// </summary>
        WeekStatusData NewWeekStatusDataOne () {
            return new WeekStatusData {
                WeekID = 1,
                Badge = true,
                WeekStartDate = new DateTime (2018, 2, 23),
                WeekEndDate = new DateTime (2018, 3, 1),
                TotalTime = 180,
                PreviousBestTime = 40,
                ListOfWeekDaysData = new List<DayInformation> {
                    new DayInformation { Day = WeekDays.SUNDAY, TotalTimeForTheDay = 0, ListOfDaySessionsDuration = new List<int>() },
                    new DayInformation { Day = WeekDays.MONDAY, TotalTimeForTheDay = 21, ListOfDaySessionsDuration = new List<int>() { 21} },
                    new DayInformation { Day = WeekDays.TUESDAY, TotalTimeForTheDay = 72, ListOfDaySessionsDuration = new List<int>() { 50, 22} },
                    new DayInformation { Day = WeekDays.WEDNESDAY, TotalTimeForTheDay = 0, ListOfDaySessionsDuration = new List<int>() },
                    new DayInformation { Day = WeekDays.THURSDAY, TotalTimeForTheDay = 13, ListOfDaySessionsDuration = new List<int> {13} },
                    new DayInformation { Day = WeekDays.FRIDAY, TotalTimeForTheDay = 0, ListOfDaySessionsDuration = new List<int> {0} },
                    new DayInformation { Day = WeekDays.SATURDAY, TotalTimeForTheDay = 60, ListOfDaySessionsDuration = new List<int> {60} }
                },
                ListOfTopicsData = new List<TopicInformation> {
                    new TopicInformation { TopicID =0, TopicName ="Arpeggio", TotalTimeInMinutes=50},
                    new TopicInformation { TopicID =1, TopicName ="Chord Sequence", TotalTimeInMinutes=46},
                    new TopicInformation { TopicID =2, TopicName ="Sight Reading", TotalTimeInMinutes=40},
                    new TopicInformation { TopicID =3, TopicName ="Scales Time", TotalTimeInMinutes=16},
                    new TopicInformation { TopicID =4, TopicName ="Broken Chords", TotalTimeInMinutes=14}
                }
            };
        }

        /// <summary>
        /// Week 2 sample, built by adding days one at a time from Sunday to Saturday. Each day
        /// total equals the sum of its sessions (Tuesday 10+40+7=57), and the days add to 174. The
        /// seven topics add to 250, while TotalTime stays at 180.
        /// </summary>
        WeekStatusData NewWeekStatusDataTwo () {
            var user = new WeekStatusData {
                WeekID = 2,
                Badge = true,
                WeekStartDate = new DateTime (2018, 2, 16),
                WeekEndDate = new DateTime (2018, 2, 22),
                TotalTime = 180,
                PreviousBestTime = 40,
                ListOfWeekDaysData = new List<DayInformation> ()
            };
            user.ListOfWeekDaysData.Add (new DayInformation { Day = WeekDays.SUNDAY, TotalTimeForTheDay = 15, ListOfDaySessionsDuration = new List<int> (new int[] { 10, 5 }) });
            user.ListOfWeekDaysData.Add (new DayInformation { Day = WeekDays.MONDAY, TotalTimeForTheDay = 11, ListOfDaySessionsDuration = new List<int>{ 10, 1 } });
            user.ListOfWeekDaysData.Add (new DayInformation { Day = WeekDays.TUESDAY, TotalTimeForTheDay = 57, ListOfDaySessionsDuration = new List<int>{ 10, 40, 7 } });
            user.ListOfWeekDaysData.Add (new DayInformation { Day = WeekDays.WEDNESDAY, TotalTimeForTheDay = 18, ListOfDaySessionsDuration = new List<int>{ 18 } });
            user.ListOfWeekDaysData.Add (new DayInformation { Day = WeekDays.THURSDAY, TotalTimeForTheDay = 13, ListOfDaySessionsDuration = new List<int>{ 5, 8 } });
            user.ListOfWeekDaysData.Add (new DayInformation { Day = WeekDays.FRIDAY, TotalTimeForTheDay = 10, ListOfDaySessionsDuration = new List<int>{ 10 } });
            user.ListOfWeekDaysData.Add (new DayInformation { Day = WeekDays.SATURDAY, TotalTimeForTheDay = 50, ListOfDaySessionsDuration = new List<int>{ 40, 10 } });
            user.ListOfTopicsData = new List<TopicInformation> {
                new TopicInformation { TopicID =0, TopicName ="Arpeggio", TotalTimeInMinutes=10},
                new TopicInformation { TopicID =1, TopicName ="Chord Sequence", TotalTimeInMinutes=41},
                new TopicInformation { TopicID =2, TopicName ="Sight Reading", TotalTimeInMinutes=71},
                new TopicInformation { TopicID =3, TopicName ="Scales Time", TotalTimeInMinutes=12},
                new TopicInformation { TopicID =4, TopicName ="Broken Chords", TotalTimeInMinutes=45},
                new TopicInformation { TopicID =5, TopicName ="Piano", TotalTimeInMinutes=58},
                new TopicInformation { TopicID =6, TopicName ="Other", TotalTimeInMinutes=13}
            };
            return user;
        }

        /// <summary>
        /// Week 3 sample, with the earliest date range of the three. Each day total equals the sum
        /// of its sessions (Thursday 50+20+20=90), and the days add to 310. The six topics add to
        /// 320, and TotalTime is again a fixed 180.
        /// </summary>
        WeekStatusData NewWeekStatusDataThree () {
            var user = new WeekStatusData {
                WeekID = 3,
                Badge = true,
                WeekStartDate = new DateTime (2018, 2, 9),
                WeekEndDate = new DateTime (2018, 2, 15),
                TotalTime = 180,
                PreviousBestTime = 40,
                ListOfWeekDaysData = new List<DayInformation> ()
            };
            user.ListOfWeekDaysData.Add (new DayInformation { Day = WeekDays.SUNDAY, TotalTimeForTheDay = 30, ListOfDaySessionsDuration = new List<int> (new int[] { 10, 20 }) });
            user.ListOfWeekDaysData.Add (new DayInformation { Day = WeekDays.MONDAY, TotalTimeForTheDay = 40, ListOfDaySessionsDuration = new List<int>{ 10, 30 } });
            user.ListOfWeekDaysData.Add (new DayInformation { Day = WeekDays.TUESDAY, TotalTimeForTheDay = 40, ListOfDaySessionsDuration = new List<int>{ 10, 10, 20 } });
            user.ListOfWeekDaysData.Add (new DayInformation { Day = WeekDays.WEDNESDAY, TotalTimeForTheDay = 20, ListOfDaySessionsDuration = new List<int>{ 10, 10 } });
            user.ListOfWeekDaysData.Add (new DayInformation { Day = WeekDays.THURSDAY, TotalTimeForTheDay = 90, ListOfDaySessionsDuration = new List<int>{ 50, 20, 20 } });
            user.ListOfWeekDaysData.Add (new DayInformation { Day = WeekDays.FRIDAY, TotalTimeForTheDay = 30, ListOfDaySessionsDuration = new List<int>{ 30 } });
            user.ListOfWeekDaysData.Add (new DayInformation { Day = WeekDays.SATURDAY, TotalTimeForTheDay = 60, ListOfDaySessionsDuration = new List<int>{ 50, 10 } });
            user.ListOfTopicsData = new List<TopicInformation> ();
            user.ListOfTopicsData.Add (new TopicInformation { TopicID = 0, TopicName = "Arpeggio", TotalTimeInMinutes = 65 });
            user.ListOfTopicsData.Add (new TopicInformation { TopicID = 1, TopicName = "Chord Sequence", TotalTimeInMinutes = 85 });
            user.ListOfTopicsData.Add (new TopicInformation { TopicID = 2, TopicName = "Sight Reading", TotalTimeInMinutes = 74 });
            user.ListOfTopicsData.Add (new TopicInformation { TopicID = 3, TopicName = "Scales Time", TotalTimeInMinutes = 45 });
            user.ListOfTopicsData.Add (new TopicInformation { TopicID = 4, TopicName = "Broken Chords", TotalTimeInMinutes = 10 });
            user.ListOfTopicsData.Add (new TopicInformation { TopicID = 5, TopicName = "Others", TotalTimeInMinutes = 41 });
            return user;
        }

        /// <summary>
        /// Builds fresh objects on each call and returns them as IDs 1, 2 and 3, which is latest
        /// range first. Callers can change the result without affecting later calls.
        /// </summary>
        public List<WeekStatusData> GetUserSongsStatisticsData () {
            List<WeekStatusData> _UserSongsProgressSource = new List<WeekStatusData> ();
            _UserSongsProgressSource.Add (NewWeekStatusDataOne ());
            _UserSongsProgressSource.Add (NewWeekStatusDataTwo ());
            _UserSongsProgressSource.Add (NewWeekStatusDataThree ());
            return _UserSongsProgressSource;
        }

        /// <summary>
        /// Start returns at once and the thread is never joined, so the following log can appear
        /// before, among or after Beta's ten messages.
        /// </summary>
        public void TestThread () {
            Thread t = new Thread (new Alpha ().Beta);
            Debug.Log ("Alpha.Beta has started");
            t.Start ();
            Debug.Log ("Alpha.Beta has finished");
        }

        /// <summary>
        /// Hands a fixed absolute input path, and an output path beside it, to
        /// SecureFile.DecryptFile. It only finds a file on a machine with that exact folder layout.
        /// </summary>
        public void TestDecrypt () {
            Debug.Log ("decrypt ");
            var filepath = "/Users/exampleuser/Library/Application Support/briraTix Labs, LLC/Manoké Stage/Midi/62e52.mid";
            var outpath = "/Users/exampleuser/Library/Application Support/briraTix Labs, LLC/Manoké Stage/Midi/62e52DE.mid";
            SecureFile.DecryptFile (filepath, outpath);
        }

        /// <summary>
        /// Enumerable.Repeat yields the 36-character set five times, and each copy contributes one
        /// randomly indexed character. That gives 36^5 = 60,466,176 possible five-character
        /// strings, which are wrapped into a sample address and logged.
        /// </summary>
        public void TestRandom () {
            System.Random random = new System.Random ();
            const string chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";
            var str = new string (Enumerable.Repeat (chars, 5)
                .Select (s => s[random.Next (s.Length)]).ToArray ());
            var email = "JohnSmith" + str + "@facebook.com";
            Debug.Log ("email = " + email);
        }

        public void TestTerms () {
            Debug.Log ("TestHarness:: Test Terms");
            // The callback logs the returned value on success and ignores the id argument.
            Action<bool, string, int> myCallback = (p_success, p_value, p_id) => {
                if (p_success == true) {
                    Debug.Log ("test terms yes " + p_value);
                } else {
                    Debug.Log ("test terms no  ");
                }
            };
            _dm.GetLatestLegal (myCallback);
        }

        public void TestGetHistory () {
            var prof = new UserProfile ();
            prof.Email = "history.tester@mail.example";
            // On success it reads SongInfo of every returned entry, so an entry without SongInfo
            // throws inside the callback. Only Email is set on the profile passed in.
            Action<bool, List<UserSong>> myCallback = (p_success, p_list) => {
                if (p_success == true) {
                    Debug.Log ("get history success ");
                    for (int i = 0; i < p_list.Count; i++) {
                        Debug.Log (" song " + p_list[i].SongInfo.SongName);
                    }
                } else {
                    Debug.Log ("et history success failure  ");
                }
            };
            _dm.GetUserPlayHistory (prof, myCallback);
        }

        public void IsTestUser () {
            var email = "tester@studio.example";
            // The branch reads only the test-user flag and ignores p_success.
            Action<bool, bool> myCallback = (p_success, p_testUser) => {
                if (p_testUser == true) {
                    Debug.Log ("test user yes ");
                } else {
                    Debug.Log ("test user no  ");
                }
            };
            _dm.IsTestUser (email, myCallback);
        }

        public void TestRequestSong () {
            UserProfile user = new UserProfile ();
            user.ProfileGuid = "100000000000000";
            user.Email = "tester@studio.example";
        }

        public void TestSearchRequests () {
            UserProfile user = new UserProfile ();
            user.ProfileGuid = "100000000000000";
            user.Email = "tester@studio.example";
            Debug.Log ("test user library  ");

            // The final 0 passed to SearchRequests is forwarded unchanged. On success only the
            // number of returned requests is logged.
            Action<bool, List<SongRequest>> myCallback = (p_success, p_value) => {
                if (p_success == true) {
                    Debug.Log ("user lib ferch  success " + p_value.Count);
                } else {
                    Debug.Log ("user lib ferch  failed ");
                }
            };
            _dm.SearchRequests ("Oram", user, myCallback, 0);
        }

        public void TestUserLibrary () {
            UserProfile user = new UserProfile ();
            user.ProfileGuid = "100000000000000";
            user.Email = "tester@studio.example";
            Debug.Log ("test user library  ");

            // Same pattern as the search test, but with GetUserLibrary, logging the number of
            // songs on success.
            Action<bool, List<UserSong>> myCallback = (p_success, p_value) => {
                if (p_success == true) {
                    Debug.Log ("user lib ferch  success " + p_value.Count);
                } else {
                    Debug.Log ("user lib ferch  failed ");
                }
            };
            _dm.GetUserLibrary (user, myCallback);
        }

        /// <summary>
        /// The callback reports a DisplayableMessage instead of a bool, so success means exactly
        /// None.
        /// </summary>
        public void TestGetChords () {
            SongInfo song = new SongInfo ();
            song.ServerGUID = "4";
            Debug.Log ("get chords from server ");

            // On success the chords arrive as one string and are logged unchanged.
            Action<DisplayableMessage, string> myCallback = (p_success, p_chords) => {
                if (p_success == DisplayableMessage.None) {
                    Debug.Log ("get chords success  " + p_chords);
                } else {
                    Debug.Log ("get chords  failed ");
                }
            };
            _dm.GetChordsFromServer (song, myCallback);
        }

        /// <summary>
        /// Gives no callback, so the outcome of the reset request is not logged here.
        /// </summary>
        public void TestReset () {
            _dm.SendResetEmailPassword ("reset.tester@mail.example");
        }

        public void TestSongExists () {}

        /// <summary>
        /// Builds a UserSong with FavoriteFlag false and every shown SongInfo field filled, then
        /// hands it to SaveSong with no callback.
        /// </summary>
        public void TestSaveFavorite () {
            UserSong user = new UserSong ();
            user.UserProfileGuid = "100000000000000";
            user.FavoriteFlag = false;
            user.SongInfo = new SongInfo ();
            user.SongInfo.ServerGUID = "1";
            user.SongInfo.Artist = "Arjit Singh, Antara Mitra";
            user.SongInfo.Language = "HINDI";
            user.SongInfo.Lyricist = "Pritam";
            user.SongInfo.MovieName = "Dilwale";
            user.SongInfo.MusicDirector = "Pritam";
            user.SongInfo.TabCreator = "Sample Creator";
            user.SongInfo.Year = 1994;
            user.SongInfo.SongName = "Janam Janam";
            _dm.SaveSong (user);
        }

        public void TestMidiURLGet () {
            UserProfile user = new UserProfile ();
            user.ProfileGuid = "100000000000000";
            user.Email = "tester@studio.example";
            UserSong songInfo = new UserSong ();
            songInfo.UserProfileGuid = "100000000000000";
            songInfo.FavoriteFlag = false;
            songInfo.SongInfo = new SongInfo ();
            // DisplayableMessage.None counts as success. The returned string is logged in both
            // branches, and the transaction time argument is not used.
            Action<DisplayableMessage, string, DateTime> myCallback = (p_success, p_value, p_transDateTime) => {
                if (p_success == DisplayableMessage.None) {
                    Debug.Log ("dw midi url success " + p_value);
                } else {
                    Debug.Log ("dw midi url failed " + p_value);
                }
            };
            _dm.GetMidiURL (user, songInfo, myCallback);
        }

        /// <summary>
        /// Thread body for TestThread: Beta logs the same line ten times, for i from 0 to 9.
        /// </summary>
        public class Alpha {
            public void Beta () {
                for (var i = 0; i < 10; i++) {
                    Debug.Log ("Alpha.Beta is running in its own thread ");
                }
            }
        }
    }
}
