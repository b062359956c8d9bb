/*
 * Builds display-result events for stored songs, classes and lessons and posts them through
 * PostEvent. Local lookups go through DataManager. Lessons fetched from the server pass through
 * RequestClassSongs, which resolves each lesson's song asynchronously and counts completions.
 * DisplayLessonsDisplayResults then saves the gathered songs and posts one Lesson result. Two of
 * the methods post through the injected OnSendDisplayResults property, so the object they fill is
 * shared between calls.
 */
using System.Collections.Generic;
using System.Linq;
using Ongaku.Data;
using static briraTix.Dalnodex.Enum.Search;
using briraTix.Dalnodex.Utilities.Annotations;
using briraTix.Dalnodex.Events.Models;
using briraTix.Dalnodex.DataAccess;
using briraTix.Dalnodex.Models;
using briraTix.Dalnodex.Models.Dummie;
using briraTix.Dalnodex.Ui;
using briraTix.Dalnodex.Utilities;
using briraTix.Dalnodex.Enum;

namespace briraTix.Dalnodex.Internal
{
    public class StorageController : BaseController
    {
        #region Events

        /// <summary>
        /// Filled by injection. Methods that post these objects overwrite their fields first, so
        /// each post carries the values of the latest call.
        /// </summary>
        [Inject] public OnSendDisplayResults OnSendDisplayResults { get; internal set; }
        [Inject] public OnSendLibraryEntries OnSendLibraryEntries { get; internal set; }
        [Inject] public OnSendSongInfo OnSendSongInfo { get; internal set; }

        #endregion


        public StorageController()
        {
        }

        public void FindLocalPurchasedSongs()
        {
            // These fields are reset here because the same object may still hold values from an
            // earlier post.
            OnSendDisplayResults.SearchType = SearchTypes.StoredSongs;
            OnSendDisplayResults.SearchString = null;
            OnSendDisplayResults.FoundString = false;
            OnSendDisplayResults.Successfull = true;
            OnSendDisplayResults.DictOfDisplayDatas = new Dictionary<DisplayObjectType, List<object>>()
            {
                // Getting songs from local DB for myuserprofile
                {DisplayObjectType.USER_SONG, DataManager.Instance.MyLocalSongs(GuiManager.Instance.UserProfile).Cast<object>().ToList()}
            };

            PostEvent(OnSendDisplayResults);
        }

        public void RequestUserLessons(UserProfile p_userProfile, System.Action<bool> finishCallback)
        {
            // On success the callback gets the class list. The first class becomes classInfo, and
            // all classes are posted under CLASS_INFO before their songs are requested.
            DataManager.Instance.GetClassesFromJson(p_userProfile, (success, p_classInfo) =>
            {
                if (success)
                {
                    // noLessons is true when at least one class came back. With none, an empty
                    // ClassInfo is sent and no CLASS_INFO entry is added.
                    bool noLessons = p_classInfo.Count > 0;
                    OnSendDisplayResults data = new OnSendDisplayResults
                    {
                        SearchType = SearchTypes.Classes,
                        classInfo = noLessons ? p_classInfo[0] : new ClassInfo(),
                        DictOfDisplayDatas = new Dictionary<DisplayObjectType, List<object>>()
                    };

                    // Add class info
                    if (noLessons)
                    {
                        List<object> classInfos = new List<object>();
                        classInfos.AddRange(p_classInfo.Cast<object>());
                        data.DictOfDisplayDatas.Add(DisplayObjectType.CLASS_INFO, classInfos);
                    }

                    // Add classes and lessons list
                    PostEvent(data);

                    // Request songs for classInfo
                    RequestClassSongs(p_userProfile, p_classInfo);

                    // finishCallback(true) is called once RequestClassSongs returns, which may be
                    // before its song callbacks have run.
                    if (finishCallback != null)
                    {
                        finishCallback(true);
                    }
                }
                else
                {
                    if (finishCallback != null)
                    {
                        finishCallback(false);
                    }
                    UnityEngine.Debug.LogError("Error retrieving lessons or no lessons found ");
                }
            });
        }

        /// <summary>
        /// Posts the Lesson result only after every lesson has been counted, using counters shared
        /// by the closures below. For example, classes with 2 and 1 lessons give lessonsToDownload
        /// 3, and whichever path makes the third increment calls DisplayLessonsDisplayResults. If
        /// no class has any lesson, nothing is posted.
        /// </summary>
        public void RequestClassSongs(UserProfile p_userProfile, List<ClassInfo> p_classInfo)
        {
            List<UserSong> songList = new List<UserSong>();
            int lessonsToDownload = 0;
            int lessonsDownloaded = 0;
            bool hasFailedASong = false;

            // Calculate how many songs are to be downloaded, this is the count of lessonsList in all classes
            foreach (ClassInfo classInfo in p_classInfo)
            {
                lessonsToDownload += classInfo.lessonsList.Count;
                foreach (LessonInfo lesson in classInfo.lessonsList)
                {
                    // A ServerGUID of "0" is counted as done at once, without a request.
                    if (lesson.userLessonSong.SongInfo.ServerGUID != "0")
                    {
                        UserSongFC.Instance.GetSongInfo(p_userProfile, lesson.userLessonSong.SongInfo.ServerGUID, (p_success, songinfo) =>
                       {
                           if (p_success)
                           {
                               // If GetSongInfo fails, the lesson keeps its current SongInfo and
                               // Get is still called with it.
                               lesson.userLessonSong.SongInfo = songinfo;
                           }

                           UserSongFC.Instance.Get(p_userProfile, lesson.userLessonSong.SongInfo, (UserSong songResult) =>
                           {
                               // Check if error
                               if (songResult == null)
                               {
                                   // A null result marks the whole post as unsuccessful but still
                                   // counts toward completion.
                                   hasFailedASong = true;
                               }
                               // Valid song
                               else
                               {
                                   songList.Add(songResult);
                               }

                               lessonsDownloaded++;
                               if (lessonsDownloaded == lessonsToDownload)
                               {
                                   // DISPLAY WINDOW for CLASSES and LESSONS
                                   DisplayLessonsDisplayResults(songList, hasFailedASong);
                               }
                           }, (success) =>
                            {
                                // This second callback only counts the lesson. It adds no song and
                                // does not set hasFailedASong.
                                lessonsDownloaded++;
                                if (lessonsDownloaded == lessonsToDownload)
                                {
                                    // DISPLAY WINDOW for CLASSES and LESSONS
                                    DisplayLessonsDisplayResults(songList, hasFailedASong);
                                }
                            });
                       });


                    }
                    else
                    {
                        lessonsDownloaded++;
                        if (lessonsDownloaded == lessonsToDownload)
                        {
                            // DISPLAY WINDOW for CLASSES and LESSONS
                            DisplayLessonsDisplayResults(songList, hasFailedASong);
                        }
                    }

                }
            }

        }

        /// <summary>
        /// The songs are saved through DataManager before the event is posted. Successfull is false
        /// if any lesson's Get returned null.
        /// </summary>
        void DisplayLessonsDisplayResults(List<UserSong> downloadedSongs, bool hasFailedASong)
        {
            OnSendDisplayResults data = new OnSendDisplayResults
            {
                SearchType = SearchTypes.Lesson,
                DictOfDisplayDatas = new Dictionary<DisplayObjectType, List<object>>(),
                Successfull = !hasFailedASong
            };

            data.DictOfDisplayDatas.Add(DisplayObjectType.USER_SONG, downloadedSongs.Cast<object>().ToList());

            DataManager.Instance.SaveSongList(downloadedSongs);

            PostEvent(data);
        }

        public void FindLocalLessonsClasses()
        {
            List<ClassInfo> localClassesAndLessons = DataManager.Instance.GetLocalClassesAndLessons(GuiManager.Instance.UserProfile);
            bool noLessons = localClassesAndLessons.Count > 0;

            // Replaces the injected OnSendDisplayResults with a new object, so later calls to
            // FindLocalPurchasedSongs fill this one instead.
            OnSendDisplayResults = new OnSendDisplayResults
            {
                SearchType = SearchTypes.LocalLessons,
                classInfo = noLessons ? localClassesAndLessons[0] : new ClassInfo(),
                DictOfDisplayDatas = new Dictionary<DisplayObjectType, List<object>>()
            };

            // Add class info
            if (noLessons)
            {
                List<object> classInfos = new List<object>();
                classInfos.AddRange(localClassesAndLessons.Cast<object>());
                OnSendDisplayResults.DictOfDisplayDatas.Add(DisplayObjectType.CLASS_INFO, classInfos);
            }

            PostEvent(OnSendDisplayResults);

            // The local classes are posted first. Server songs for them are requested only when
            // online, and they arrive as a separate Lesson post.
            if (DataManager.Instance.IsInternetConnected)
            {
                // Request songs for classInfo
                RequestClassSongs(GuiManager.Instance.UserProfile, localClassesAndLessons);
            }

        }

        public void MarkFavorite(UserProfile p_userProfile, UserSong p_userSong)
        {
            DataManager.Instance.SaveFavorite(p_userProfile, p_userSong);
        }

        public void MarkCompleted(UserProfile p_userProfile, UserSong p_userSong)
        {
            DataManager.Instance.SaveCompleted(p_userProfile, p_userSong);
        }

        void SendFavoritLibraryEntries(List<LibraryEntry> entries)
        {
            // Reuses the injected event object, replacing its entries before posting.
            OnSendLibraryEntries.LibraryEntries = entries;
            PostEvent(OnSendLibraryEntries);
        }

    }
}
