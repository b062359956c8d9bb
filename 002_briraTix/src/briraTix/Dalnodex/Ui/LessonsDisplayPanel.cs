/*
 * Shows the user's enrolled classes as a tree of display groups: a root "Lessons" group, one group
 * per class, optional introduction-video groups, unit groups listing topics, and button-opened
 * topic groups that are filled with lesson songs. Results arrive through
 * HandleReceiveDisplayObjectDatas. Class data, whether online or local, rebuilds the whole tree.
 * User-song data is matched against the lessons still waiting in dictOfGroups. Internet changes,
 * completed songs and sent recordings post requests on the event bus for fresh class data, and
 * ClearAllClassesToRedownload resets the tree so the loading overlay can show again.
 */
using System.Collections.Generic;
using System.Linq;
using briraTix.Dalnodex.Enum;
using static briraTix.Dalnodex.Enum.Search;
using briraTix.Dalnodex.Events;
using briraTix.Dalnodex.Events.Models;
using briraTix.Dalnodex.Models;
using briraTix.Dalnodex.Utilities;
using UnityEngine;
using UnityEngine.UI;

namespace briraTix.Dalnodex.Ui
{
    public class LessonsDisplayPanel : DisplayPanel, IEventListener<OnSendRecording>
    {
        const float IntervalToCallNotification = 120;
        const string NotificationCoroutine = "AutomaticNotificationAssignments";
        /// <summary>
        /// ID of the root group that every class group hangs under; it is also the key used to show
        /// and hide the loading overlay.
        /// </summary>
        const string Lessons = "Lessons";
        /// <summary>
        /// Becomes true once a class result has been turned into groups, and false again on every
        /// clear; while it is false and the device is online, the loading overlay may be shown.
        /// </summary>
        bool downloadedClasses;
        /// <summary>
        /// Maps each topic button group to the lessons not yet matched to a downloaded song;
        /// matched lessons are removed from their list.
        /// </summary>
        Dictionary<DisplayGroup, List<LessonInfo>> dictOfGroups = new Dictionary<DisplayGroup, List<LessonInfo>>();
        /// <summary>
        /// Kept so that classes listed on an instructor page can be flagged as ones the user is
        /// already enrolled in.
        /// </summary>
        List<ClassInfo> userEnrolledClasses = new List<ClassInfo>();
        public override void Setup(MainPanel mainPanel)
        {
            base.Setup(mainPanel);

            mainGroupID = Lessons;
            currentGroupID = mainGroupID;
            // Subscribing here lets this panel receive OnSendRecording through the explicit
            // HandleEvent below.
            EventBus.Instance.Subscribe(this);
        }

        public override void Show(string startGroupID)
        {
            // Removing before adding keeps a single subscription when Show is called more than
            // once without a Hide in between.
            mainPanel.DalnodexViewScroller.OnObjectStartedDisplaying -= HandleObjectGenerated;
            mainPanel.DalnodexViewScroller.OnObjectStartedDisplaying += HandleObjectGenerated;

            base.Show(startGroupID);
            CheckIfShouldDisplayLoadingAnimation();
        }

        public override void Hide()
        {
            base.Hide();
            mainPanel.DalnodexViewScroller.OnObjectStartedDisplaying -= HandleObjectGenerated;
            MonoBehaviourSingleton<Blocker>.Instance.onChangedBlocker -= HandleChangedBlockerStatus;
            MonoBehaviourSingleton<LoadingOverlay>.Instance.Hide(mainGroupID, "Loading");
        }

        void TryUpdateNotifications()
        {
            Debug.Log("TryUpdateNotfications Reached ");
            // Acts as if the internet just came back with reload requested, which clears the tree
            // and asks for class data again.
            HandleChangedInternetStatus(true, true);
        }

        public override void HandleReceiveDisplayObjectDatas(OnSendDisplayResults message)
        {
            // Classes and LocalLessons results rebuild the tree; any other search type is treated
            // as a user-song result and must carry a USER_SONG entry.
            if (message.SearchType == SearchTypes.Classes | message.SearchType == SearchTypes.LocalLessons)
                HandleFinishedDownloadingEnrolledClasses(message);
            else
                HandleFinishedDownloadingSongs(message);

            base.ReloadCurrentList();
        }

        /// <summary>
        /// Builds the class, unit and topic groups from the received enrolled classes
        /// </summary>
        void HandleFinishedDownloadingEnrolledClasses(OnSendDisplayResults message)
        {
            // Recycles the on-screen objects and drops all groups before rebuilding. The clear
            // also resets downloadedClasses, which is set back to true just below.
            RecycleDisplayObjectsInBottomAndTopOfGroupOfAllGroups(DisplayLoadType.LOAD);
            listOfDisplayGroups.Clear();
            ClearAllClassesToRedownload();

            // The root sits at index 0 and lays its children out vertically.
            CreateGroupWithHeader(Lessons, "Your Classes", 0, HeaderDisplayGroup.AxisType.VERTICAL).DownloadState = DownloadState.DOWNLOADED;

            downloadedClasses = true;
            // Without class data, only the empty root group remains, and the overlay is still
            // hidden at the end.
            if (message.DictOfDisplayDatas.ContainsKey(DisplayObjectType.CLASS_INFO) && message.classInfo!=null)
            {
                //Populates the Data for Classes
                List<ClassInfo> classInfoList = message.DictOfDisplayDatas[DisplayObjectType.CLASS_INFO].Cast<ClassInfo>().OrderBy(f => f.title).ToList();
                // LINQ OrderBy is stable, so the earlier title sort breaks ties. For example,
                // (1,"B"), (1,"A"), (0,"C") come out as C, A, B.
                classInfoList = classInfoList.OrderBy((ClassInfo c) => c.orderSequence).ToList();

                classInfoList.ForEach((ClassInfo classInfo) =>
                {
                    CreateClassGroup(Lessons, classInfo).DownloadState = DownloadState.DOWNLOADED;
                    // Group IDs are built by concatenation. A class "Piano" with serverID 42 gives
                    // "Piano42", unit IDs append the unit title and ID, and topic IDs append the
                    // topic title and ID.
                    var tittleClassGroupID = classInfo.title + classInfo.serverID;
                    var instructorID = "Instructor" + classInfo.producerId;

                    //Creates the group for the instructor of that class
                    if (classInfo.classProducer != null && GetGroupByID(instructorID) == null)
                        CreateTittleClassGroup(tittleClassGroupID, classInfo, HandleFinishedDownloadingProducerClasses);

                    //If it has video, then create the group with the introduction video
                    if (!string.IsNullOrEmpty(classInfo.videoURL))
                    {
                        var videoGroupForClass = CreateGroupWithHeader(tittleClassGroupID, tittleClassGroupID + "Video", 1);
                        //Adds introduction video on top
                        videoGroupForClass.ListOfDisplayDatas.Insert(0, new VideoData { url = classInfo.videoURL, tittle = "Introduction", description = classInfo.title, videoType = classInfo.videoType });
                        // The video group shows no header, only the inserted introduction entry.
                        videoGroupForClass.HeaderTittle = "";
                        videoGroupForClass.DownloadState = DownloadState.DOWNLOADED;
                    }

                    //Creates group for unit
                    int indexGroup = 1;
                    foreach (ModuleInfo unitInfo in classInfo.moduleList.OrderBy(f => f.OrderSequence))
                    {
                        indexGroup++;
                        var topicInfoList = unitInfo.ListTopicInfo.Cast<LessonTopicInfo>().ToList();
                        topicInfoList = topicInfoList.OrderBy((LessonTopicInfo t) => t.OrderSequence).ToList();

                        var unitGroupID = tittleClassGroupID + unitInfo.Title + unitInfo.ID;
                        var unitGroup = CreateGroupWithHeader(tittleClassGroupID, unitGroupID, indexGroup);
                        unitGroup.HeaderTittle = unitInfo.Title;
                        unitGroup.ListOfDisplayDatas = topicInfoList.Cast<IDisplayData>().ToList();//Creates all the topics inside that unit
                        unitGroup.DownloadState = DownloadState.DOWNLOADED;

                        //If it has video, then create the group with the introduction video
                        if (!string.IsNullOrEmpty(unitInfo.videoURL))
                        {
                            // Inserted after the topics are assigned, so the introduction video
                            // comes first in the unit.
                            GetGroupByID(unitGroupID).ListOfDisplayDatas.Insert(0, new VideoData { url = unitInfo.videoURL, tittle = "Introduction", description = unitInfo.Title, videoType = unitInfo.videoType });
                        }

                        //Creates Topic Button To Access to the lessons inside
                        foreach (LessonTopicInfo topic in topicInfoList)
                        {
                            var topicGroupID = unitGroupID + topic.Title + topic.ID;

                            //If the topic is enabled and the last lesson not empty
                            topic.Enabled = topic.Enabled && topic.LessonList.Count > 0;

                            topic.LessonList = topic.LessonList.OrderBy(l=> l.orderSequence).ToList();
                            ButtonDisplayGroup lessonTopicGroupButton = CreateGroupAcessedByButton(unitGroupID, topicGroupID);
                            lessonTopicGroupButton.MaskOptions = CreationOptionsMasked.CreationOptionsMaskedEnum.LessonSong;
                            lessonTopicGroupButton.HeaderTittle = topic.Title;
                            // Online, the topic stays NOT_DOWNLOADING until a user-song result
                            // fills it through dictOfGroups.
                            lessonTopicGroupButton.DownloadState = DownloadState.NOT_DOWNLOADING;
                            lessonTopicGroupButton.SkipToParentGroup = true;
                            dictOfGroups.Add(lessonTopicGroupButton, topic.LessonList);

                            //If it has video, then create the group with the introduction video
                            if (!string.IsNullOrEmpty(topic.videoURL))
                            {
                                GetGroupByID(topicGroupID).ListOfDisplayDatas.Insert(0, new VideoData { url = topic.videoURL, tittle = "Introduction", description = topic.Title, videoType = topic.videoType });
                            }

                            // Offline, each lesson's own userLessonSong is filled from the lesson
                            // fields and added directly, so the topic is complete without waiting
                            // for song data.
                            if (!MonoBehaviourSingleton<GuiManager>.Instance.IsInternetUp)
                            {
                                foreach (LessonInfo lesson in topic.LessonList)
                                {
                                    lesson.userLessonSong.SongInfo.SongName = lesson.title;
                                    lesson.userLessonSong.SongInfo.Artist = lesson.instructorName;
                                    lesson.userLessonSong.isCompleted = lesson.isCompletedFlag;
                                    lesson.userLessonSong.SongInfo.IsPremium = false;
                                    lesson.userLessonSong.SongInfo.LessonServerGUID = lesson.serverLessonInfoID;
                                    lesson.userLessonSong.enabled = lesson.enabled;
                                    lesson.userLessonSong.isAssigned = lesson.isAssignedFlag;
                                    lesson.userLessonSong.isReviewed = lesson.isReviewedFlag;
                                    lesson.userLessonSong.feedback = lesson.feedback;
                                    GetGroupByID(topicGroupID).AddNewObjectsDataInList(new List<IDisplayData>() { lesson.userLessonSong });
                                }
                                GetGroupByID(topicGroupID).DownloadState = DownloadState.DOWNLOADED;
                            }
                        }
                    }

                    // Assigned on every class iteration, but it is the same sorted list each time,
                    // so it ends up holding all enrolled classes.
                    userEnrolledClasses = classInfoList;
                });
            }
            // The tree is built, so the loading overlay opened for the root group is closed.
            MonoBehaviourSingleton<LoadingOverlay>.Instance.Hide(mainGroupID, "Loading");
        }

        void HandleFinishedDownloadingSongs(OnSendDisplayResults message)
        {
            // For each downloaded song, every pending topic list is searched by ServerGUID. A
            // match copies the lesson's flags, title and instructor onto the song, adds it to that
            // topic group, and removes the lesson so it cannot match again.
            message.DictOfDisplayDatas[DisplayObjectType.USER_SONG].Cast<UserSong>().ToList().ForEach(song =>
            {
                foreach (KeyValuePair<DisplayGroup, List<LessonInfo>> pair in dictOfGroups)
                {
                    var tempLesson = pair.Value.FirstOrDefault(s => s.userLessonSong.SongInfo.ServerGUID == song.SongInfo.ServerGUID);
                    if (tempLesson!=null)
                    {
                        song.isCompleted = tempLesson.isCompletedFlag;
                        song.isAssigned = tempLesson.isAssignedFlag;
                        song.isReviewed = tempLesson.isReviewedFlag;
                        song.feedback = tempLesson.feedback;
                        song.SongInfo.LessonServerGUID = tempLesson.serverLessonInfoID;
                        song.SongInfo.SongName = tempLesson.title;
                        song.SongInfo.Artist = tempLesson.instructorName;
                        song.enabled = tempLesson.enabled;
                        GetGroupByID(pair.Key.ID).AddNewObjectsDataInList(new List<IDisplayData>() { song });
                        pair.Value.Remove(tempLesson);
                    }
                    // Runs for every topic group on each song, matched or not. So any song result
                    // marks all topic groups DOWNLOADED, and an empty song list leaves them
                    // unchanged.
                    pair.Key.DownloadState = DownloadState.DOWNLOADED;
                }
            });
        }

        /// <summary>
        /// Callback for an instructor group. If the group no longer exists, nothing happens.
        /// Otherwise it shows the producer, then adds a "Classes" child at index 1 whose classes
        /// are flagged enrolled when their serverID matches one of userEnrolledClasses.
        /// </summary>
        void HandleFinishedDownloadingProducerClasses(bool sucess, string donwloadedGroup, ProducerInfo producer, List<ClassInfo> classesList)
        {
            var groupOfProducer = GetGroupByID(donwloadedGroup);
            if (groupOfProducer != null)
            {
                groupOfProducer.HeaderTittle = producer.GetFullName();
                groupOfProducer.ListOfDisplayDatas = new List<IDisplayData>() { producer };
                groupOfProducer.DownloadState = DownloadState.DOWNLOADED;
                if (classesList != null && classesList.Count > 0)
                {
                    foreach (var classInfo in classesList)
                    {
                        classInfo.isUserEnrolled = userEnrolledClasses.Any(c => c.serverID == classInfo.serverID);
                    }
                }
                var groupOfClasses = CreateGroupWithHeader(donwloadedGroup, donwloadedGroup + "Classes", 1);
                groupOfClasses.HeaderTittle = "Classes";
                groupOfClasses.ListOfDisplayDatas = classesList.Cast<IDisplayData>().ToList();
                groupOfClasses.DownloadState = DownloadState.DOWNLOADED;

                ReloadCurrentList();
            }
        }

        public override void HandleChangedInternetStatus(bool internetIsUp, bool p_reload)
        {
            listOfDisplayGroups.ForEach(groupData =>
            {
                // Online groups create lesson-song objects, and offline groups use the offline
                // song variant.
                groupData.MaskOptions = internetIsUp ? CreationOptionsMasked.CreationOptionsMaskedEnum.LessonSong : CreationOptionsMasked.CreationOptionsMaskedEnum.SongOffline;
            });

            // An instructor page is left for its parent whenever the connection state changes.
            if (GetGroupByID(currentGroupID) is ClassTittleDisplayGroup)
            {
                ReturnToParentGroup(currentGroupID);
            }

            // Online with reload, the tree is cleared, class data is requested and the overlay
            // check runs. Offline, local lessons are requested, and they come back as a
            // LocalLessons result that rebuilds the tree. Online without reload, only the masks
            // change.
            if (internetIsUp & p_reload)
            {
                ClearAllClassesToRedownload();
                EventBus.Instance.PostEvent(new OnRequestClassInfoDataForUser());
                base.ReloadCurrentList();

                CheckIfShouldDisplayLoadingAnimation();
            }
            else if (!internetIsUp)
            {
                EventBus.Instance.PostEvent(new OnRequestLocalLessons());
            }
        }

        public override void HandleBackButton(bool usedBackIcon)
        {
            // Back presses are ignored while a transition is in progress; ReloadCurrentList clears
            // that flag.
            if (!inTransition)
            {
                base.HandleBackButton(usedBackIcon);
            }
        }

        public override void ReloadCurrentList(DisplayLoadType reloadType = DisplayLoadType.RELOAD)
        {
            base.ReloadCurrentList(reloadType);
            inTransition = false;
            // Coming back from playback may land on a tree that is still not downloaded, so the
            // overlay check is repeated.
            if (reloadType == DisplayLoadType.BACK_FROM_PLAYBACK)
            {
                CheckIfShouldDisplayLoadingAnimation();
            }
        }

        void CheckIfShouldDisplayLoadingAnimation()
        {
            // The overlay is only wanted while classes are not built, the device is online and the
            // panel is visible. If the blocker is active, showing is left to
            // HandleChangedBlockerStatus once the blocker turns off.
            if (!downloadedClasses && MonoBehaviourSingleton<GuiManager>.Instance.IsInternetUp && isDisplaying)
            {
                //Makes sur the blocker has everything finished to make the loading animation appear
                MonoBehaviourSingleton<Blocker>.Instance.onChangedBlocker -= HandleChangedBlockerStatus;
                MonoBehaviourSingleton<Blocker>.Instance.onChangedBlocker += HandleChangedBlockerStatus;
                if (!MonoBehaviourSingleton<Blocker>.Instance.IsActive() && isDisplaying)
                    MonoBehaviourSingleton<LoadingOverlay>.Instance.Show(mainGroupID, "Loading");
            }
        }

        void HandleChangedBlockerStatus(bool p_state)
        {
            // A one-shot handler that unsubscribes on its first call, so the blocker turning on
            // simply ends the wait without showing the overlay.
            MonoBehaviourSingleton<Blocker>.Instance.onChangedBlocker -= HandleChangedBlockerStatus;
            if (!p_state && !downloadedClasses && MonoBehaviourSingleton<GuiManager>.Instance.IsInternetUp)
                MonoBehaviourSingleton<LoadingOverlay>.Instance.Show(mainGroupID, "Loading");
        }

        public override void HandleLogout()
        {
            // Clears the class tree before the base logout runs, so nothing from the previous user
            // stays in the groups.
            ClearAllClassesToRedownload();
            base.HandleLogout();
        }

        public void ClearAllClassesToRedownload()
        {
            listOfDisplayGroups.Clear();//list of display groups will be created again later, so it will need to be cleared
            dictOfGroups.Clear();
            // Reset so the next Show while online can display the loading overlay again.
            downloadedClasses = false;
            RecycleDisplayObjectsInBottomAndTopOfGroupOfAllGroups(DisplayLoadType.LOAD);
        }

        public override void HandleCompletedSong(UserSong song)
        {
            base.HandleCompletedSong(song);

            // Refreshes class data so completion, assignment and review flags reflect the finished
            // song; offline nothing is requested.
            if (MonoBehaviourSingleton<GuiManager>.Instance.IsInternetUp)
            {
                EventBus.Instance.PostEvent(new OnRequestClassInfoDataForUser());
            }
        }

        void IEventListener<OnSendRecording>.HandleEvent(OnSendRecording message)
        {
            Debug.Log("Recording Sent Lesson Display Panel " + message.UploadSuccess);
            // A refresh is requested whenever online, whether or not the upload succeeded.
            if (MonoBehaviourSingleton<GuiManager>.Instance.IsInternetUp)
            {
                EventBus.Instance.PostEvent(new OnRequestClassInfoDataForUser());
            }
        }
    }
}
