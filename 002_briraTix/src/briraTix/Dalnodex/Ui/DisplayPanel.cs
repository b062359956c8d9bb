using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using briraTix.Dalnodex.DataAccess;
using briraTix.Dalnodex.Enum;
using briraTix.Dalnodex.Events;
using briraTix.Dalnodex.Events.Models;
using briraTix.Dalnodex.Models;
using briraTix.Dalnodex.Utilities;
using EnhancedUI;
using UnityEngine;

namespace briraTix.Dalnodex.Ui
{
    /// <summary>
    /// One tab of the main panel: a tree of display groups under mainGroupID, of which the current
    /// group is shown as a page in the main panel's scroller. The page lists the current group's
    /// sub-groups by order (a header with its items, one button, or a custom object) with the
    /// group's own items after them, before those ordered last; custom objects of the HEADER and
    /// BOTTOM regions go to the layout's fixed areas. Groups shown download their data through
    /// their OnDownloadData once.
    /// </summary>
    public abstract class DisplayPanel : MonoBehaviour
    {
        /// <summary>
        /// The tab this panel shows; MainPanel keys its panels by it.
        /// </summary>
        public MainPanel.MainPanelState MainPanelState;

        public Action<string> OnEnteringGroup;

        public Action<string> OnLeavingGroup;

        protected MainPanel mainPanel;

        protected string mainGroupID;

        protected string currentGroupID;

        protected List<DisplayGroup> listOfDisplayGroups = new List<DisplayGroup>();

        protected bool isDisplaying;

        protected bool inTransition;

        protected string searchTerm = string.Empty;

        /// <summary>
        /// The group whose page the scroller holds; a reload of the same page keeps its position.
        /// </summary>
        private string displayedGroupID;

        public virtual void Setup(MainPanel mainPanel)
        {
            this.mainPanel = mainPanel;
        }

        protected virtual void InitializeListOfGroups()
        {
            listOfDisplayGroups = new List<DisplayGroup>();
        }

        /// <summary>
        /// Shows the given group, or the group shown last when none is given.
        /// </summary>
        public virtual void Show(string startGroupID = null)
        {
            isDisplaying = true;
            mainPanel.DalnodexViewScroller.OnObjectStartedDisplaying -= HandleObjectGenerated;
            mainPanel.DalnodexViewScroller.OnObjectStartedDisplaying += HandleObjectGenerated;
            string groupID = string.IsNullOrEmpty(startGroupID) ? currentGroupID : startGroupID;
            ShowListAsCurrent(GetGroupByID(groupID) == null ? mainGroupID : groupID, DisplayLoadType.LOAD);
        }

        public virtual void Hide()
        {
            isDisplaying = false;
            displayedGroupID = null;
            mainPanel.DalnodexViewScroller.OnObjectStartedDisplaying -= HandleObjectGenerated;
            RecycleDisplayObjectsInBottomAndTopOfGroupOfAllGroups(DisplayLoadType.LOAD);
        }

        /// <summary>
        /// Takes the panel off the screen if it is shown, as on logout, when no other tab hides it.
        /// </summary>
        public virtual void Clear()
        {
            if (isDisplaying)
            {
                Hide();
            }
        }

        /// <summary>
        /// Back to the main group, with every downloaded group emptied so the next user's data is
        /// downloaded again.
        /// </summary>
        public virtual void HandleLogout()
        {
            currentGroupID = mainGroupID;
            searchTerm = string.Empty;
            listOfDisplayGroups.Where(group => group.OnDownloadData != null).ToList().ForEach(group =>
            {
                group.ListOfDisplayDatas = new List<IDisplayData>();
                group.DownloadState = DownloadState.NOT_DOWNLOADING;
                group.IsLoaded = false;
            });
        }

        public virtual void HandleFavorite(OnRequestChangeFavorite message)
        {
            listOfDisplayGroups.ForEach(group => group.HandleNewFavoriteChange(message.Song));
            ReloadCurrentList(DisplayLoadType.RELOAD);
        }

        public virtual void HandleCompletedSong(UserSong song)
        {
            listOfDisplayGroups.ForEach(group => group.HandleCompletedSong(song));
            ReloadCurrentList(DisplayLoadType.RELOAD);
        }

        /// <summary>
        /// Results MainPanel routes to this tab go to the group named after their search type.
        /// </summary>
        public virtual void HandleReceiveDisplayObjectDatas(OnSendDisplayResults message)
        {
            if (message.Successfull && message.DictOfDisplayDatas != null)
            {
                HandleFinishedDownloadingGroupData(message.SearchType.ToString(), message.DictOfDisplayDatas.Values.SelectMany(datas => datas).Cast<IDisplayData>().ToList());
            }
        }

        /// <summary>
        /// Custom objects meant for one connection state are shown in that state only.
        /// </summary>
        public virtual void HandleChangedInternetStatus(bool internetIsUp, bool reload)
        {
            listOfDisplayGroups.Where(group => group.DisplayCustomObject != null).ToList().ForEach(group =>
                group.Enabled = (group.DisplayGroupInternetMode == DisplayGroupInternetMode.ONLINE) == internetIsUp);
            if (reload)
            {
                ReloadCurrentList(DisplayLoadType.RELOAD);
            }
        }

        /// <summary>
        /// Builds the current group's page again; nothing happens while the panel is not shown.
        /// </summary>
        public virtual void ReloadCurrentList(DisplayLoadType reloadType = DisplayLoadType.RELOAD)
        {
            if (isDisplaying)
            {
                HandleCurrentListChanged(reloadType);
            }
        }

        public virtual void UpdateMenuPanelHeaderForCurrentGroupDisplay()
        {
            if (!isDisplaying || !MonoBehaviourSingleton<GuiManager>.Instance.IsPanelActive(PanelType.MainPanel))
            {
                return;
            }
            MenuPanel menuPanel = MonoBehaviourSingleton<GuiManager>.Instance.GetPanel<MenuPanel>(PanelType.MenuPanel);
            DisplayGroup currentGroup = GetGroupByID(currentGroupID);
            menuPanel.AdjustHeading(currentGroup == null ? currentGroupID : currentGroup.HeaderTittle);
            menuPanel.EnableBackButton(currentGroupID != mainGroupID);
        }

        /// <summary>
        /// Back leaves the current group for its parent; at the main group the hardware back key
        /// asks to quit.
        /// </summary>
        public virtual void HandleBackButton(bool usedBackIcon)
        {
            if (currentGroupID != mainGroupID)
            {
                ReturnToParentGroup(currentGroupID);
            }
            else if (!usedBackIcon)
            {
                CallQuitMessage();
            }
        }

        public void HandleHardwareBackButton()
        {
            HandleBackButton(false);
        }

        public void OnBackButtonPressed()
        {
            HandleBackButton(true);
        }

        /// <summary>
        /// Builds the current group's page into the main panel's scroller and the fixed areas, then
        /// downloads the groups shown that have not been downloaded.
        /// </summary>
        protected virtual void HandleCurrentListChanged(DisplayLoadType loadType = DisplayLoadType.LOAD)
        {
            RecycleDisplayObjectsInBottomAndTopOfGroupOfAllGroups(loadType);
            listOfDisplayGroups.ForEach(group => group.IsDisplaying = false);

            var listOfObjectDatas = new SmallList<DisplayObjectData>();
            DisplayGroup currentGroup = GetGroupByID(currentGroupID);
            List<DisplayGroup> subGroups = listOfDisplayGroups.Where(group => group.Enabled && group.ParentIDs.Contains(currentGroupID)).OrderBy(group => group.MyOrderInDisplay).ToList();
            subGroups.Where(group => group.MyOrderInDisplay < int.MaxValue).ToList().ForEach(group => AddGroupToDisplay(listOfObjectDatas, group));
            if (currentGroup != null)
            {
                currentGroup.IsDisplaying = true;
                AddItemsOfGroup(listOfObjectDatas, currentGroup, false);
            }
            subGroups.Where(group => group.MyOrderInDisplay == int.MaxValue).ToList().ForEach(group => AddGroupToDisplay(listOfObjectDatas, group));

            bool samePage = displayedGroupID == currentGroupID;
            displayedGroupID = currentGroupID;
            mainPanel.DalnodexViewScroller.SetCurrentListOfData(listOfObjectDatas, DalnodexViewScrollerController.UpdateMode.LOAD, samePage);
            UpdateMenuPanelHeaderForCurrentGroupDisplay();
            listOfDisplayGroups.Where(group => group == currentGroup || (group.IsDisplaying && group.ObjectRepresentationType == DisplayGroupRepresentationInParentType.HEADER))
                .ToList().ForEach(group => DownloadGroupDataById(group.ID, true));
        }

        /// <summary>
        /// Gives each object shown in the list the action of its kind.
        /// </summary>
        protected virtual void HandleObjectGenerated(DisplayObject display)
        {
            SetDisplayObjectClickAction(display.Data, display.Data.ParentGroup);
        }

        /// <summary>
        /// A song opens in playback; an album, a genre, a topic or a group's button opens its group;
        /// show more or less flips how much of its group the page shows.
        /// </summary>
        protected virtual void SetDisplayObjectClickAction(DisplayObjectData objectData, DisplayGroup groupData = null)
        {
            switch (objectData.DisplayType)
            {
                case DisplayObjectType.USER_SONG:
                    objectData.OnClickAction = () => OpenSong((UserSong)objectData.ObjectData);
                    break;
                case DisplayObjectType.SONG_INFO:
                    objectData.OnClickAction = () => OpenSong(CreateUserSong((SongInfo)objectData.ObjectData));
                    break;
                case DisplayObjectType.TRACK_DISPLAY:
                    objectData.OnClickAction = () => OpenSong(((TrackSong)objectData.ObjectData).Song);
                    break;
                case DisplayObjectType.ALBUM_BUTTON:
                case DisplayObjectType.ALBUM_HOME:
                    objectData.OnClickAction = () => OpenAlbum((AlbumInfo)objectData.ObjectData);
                    break;
                case DisplayObjectType.GENRE:
                    objectData.OnClickAction = () => OpenGroup(((GenreDisplayData)objectData.ObjectData).GenreName);
                    break;
                case DisplayObjectType.TOPIC_INFO:
                    // A topic's group is named after its unit's group, the topic's title and ID.
                    objectData.OnClickAction = () =>
                    {
                        var topic = (LessonTopicInfo)objectData.ObjectData;
                        OpenGroup(groupData.ID + topic.Title + topic.ID);
                    };
                    break;
                case DisplayObjectType.BUTTON:
                case DisplayObjectType.CLASS_INFO:
                case DisplayObjectType.CLASS_TITLE:
                    objectData.OnClickAction = () => OpenGroup(((DisplayGroup)objectData.ObjectData).ID);
                    break;
                case DisplayObjectType.SHOW_MORE_OR_LESS_BUTTON:
                    objectData.OnClickAction = () =>
                    {
                        groupData.ShowAllObjects = !groupData.ShowAllObjects;
                        ReloadCurrentList(DisplayLoadType.RELOAD);
                    };
                    break;
            }
        }

        /// <summary>
        /// A group shown as a header with its items. A horizontal header holds its items in its
        /// own row; a vertical one is followed by them, the first pageSize only when
        /// showMoreButton is set, with a button to show more or less.
        /// </summary>
        protected HeaderDisplayGroup CreateGroupWithHeader(string parentID, string groupID, int order, HeaderDisplayGroup.AxisType axisType = HeaderDisplayGroup.AxisType.VERTICAL, Action<Action<bool>> onFinishDownloading = null, int pageSize = 0, bool isGenreGroup = false, bool showMoreButton = true, string _seeMoreButtonText = "See More Songs")
        {
            var group = new HeaderDisplayGroup();
            group.Initialize(parentID, groupID, order, axisType, HeaderDisplayGroup.SizeType.SMALL, onFinishDownloading, showMoreButton ? pageSize : 0, isGenreGroup, _seeMoreButtonText);
            return AddGroup(group);
        }

        /// <summary>
        /// A group with no entry in its parent, opened as a page only.
        /// </summary>
        protected HeaderDisplayGroup CreateHiddenGroup(string parentID, string groupID, int order = 0, Action<Action<bool>> finishCallback = null, int pageSize = 0)
        {
            HeaderDisplayGroup group = CreateGroupWithHeader(parentID, groupID, order, HeaderDisplayGroup.AxisType.VERTICAL, finishCallback, pageSize);
            group.ObjectRepresentationType = DisplayGroupRepresentationInParentType.HIDDEN;
            return group;
        }

        /// <summary>
        /// A group shown in its parent as a button with its ID and icon.
        /// </summary>
        protected ButtonDisplayGroup CreateGroupAcessedByButton(string parentID, string groupID, int order = 0, Sprite iconSprite = null, Action<Action<bool>> onFinishDownloading = null, int pageSize = 0)
        {
            var group = new ButtonDisplayGroup { IconSprite = iconSprite };
            group.Initialize(parentID, groupID, order, onFinishDownloading, pageSize, DisplayGroupRepresentationInParentType.BUTTON);
            return AddGroup(group);
        }

        /// <summary>
        /// A class's group, named after its title and server ID, shown as the class's button.
        /// </summary>
        protected DisplayGroup CreateClassGroup(string parentID, ClassInfo classInfo)
        {
            var group = new ClassDisplayGroup(classInfo);
            group.Initialize(parentID, classInfo.title + classInfo.serverID, 1, null, 0, DisplayGroupRepresentationInParentType.BUTTON);
            group.HeaderTittle = classInfo.title;
            return AddGroup(group);
        }

        /// <summary>
        /// The group of a class's instructor, "Instructor" and the producer's ID, shown first in the
        /// class; opening it downloads the instructor's classes for finishCallback.
        /// </summary>
        protected ClassTittleDisplayGroup CreateTittleClassGroup(string parentID, ClassInfo classInfo, Action<bool, string, ProducerInfo, List<ClassInfo>> finishCallback)
        {
            var group = new ClassTittleDisplayGroup(classInfo);
            string groupID = "Instructor" + classInfo.producerId;
            group.Initialize(parentID, groupID, 0, finished => DataManager.Instance.GetProducerClasses(MonoBehaviourSingleton<GuiManager>.Instance.UserProfile, groupID, classInfo.classProducer, finishCallback), 0, DisplayGroupRepresentationInParentType.BUTTON);
            group.HeaderTittle = classInfo.classProducer.GetFullName();
            return AddGroup(group);
        }

        protected DisplayGroup AddCustomDisplayObject(string parentID, string groupID, CustomDisplay customDisplay, int order, DisplayRegionType displayRegionType, DisplayGroupInternetMode internetMode)
        {
            return AddCustomDisplayObject(new List<string> { parentID }, groupID, customDisplay, order, displayRegionType, internetMode);
        }

        /// <summary>
        /// A group holding one scene object, shown in the list or in a fixed area; the object goes
        /// back to the parent it had when taken off.
        /// </summary>
        protected DisplayGroup AddCustomDisplayObject(List<string> parentIDs, string groupID, CustomDisplay customDisplay, int order, DisplayRegionType displayRegionType, DisplayGroupInternetMode internetMode)
        {
            if (customDisplay.GetStartParent() == null)
            {
                customDisplay.SetStartParent(customDisplay.transform.parent);
            }
            var group = new DisplayGroup { DisplayCustomObject = customDisplay };
            group.Initialize(parentIDs, groupID, order, null, 0, DisplayGroupRepresentationInParentType.HIDDEN, displayRegionType, internetMode);
            return AddGroup(group);
        }

        /// <summary>
        /// Null when no group has that ID.
        /// </summary>
        protected DisplayGroup GetGroupByID(string groupID)
        {
            return listOfDisplayGroups.FirstOrDefault(group => group.ID == groupID);
        }

        /// <summary>
        /// Stores a group's downloaded items, and shows them if the group is on screen.
        /// </summary>
        protected void HandleFinishedDownloadingGroupData(string groupID, List<IDisplayData> listOfDatas)
        {
            DisplayGroup group = GetGroupByID(groupID);
            if (group == null)
            {
                return;
            }
            group.SetDataOfObjectsInList(listOfDatas);
            group.DownloadState = DownloadState.DOWNLOADED;
            group.IsLoaded = true;
            if (group.IsDisplaying)
            {
                ReloadCurrentList(DisplayLoadType.RELOAD);
            }
        }

        /// <summary>
        /// Makes the group current, telling the groups and listeners left and entered, and shows it
        /// while the panel is shown.
        /// </summary>
        protected void ShowListAsCurrent(string groupID, DisplayLoadType loadType)
        {
            inTransition = true;
            if (currentGroupID != groupID)
            {
                GetGroupByID(currentGroupID)?.OnLeaveGroup?.Invoke();
                OnLeavingGroup?.Invoke(currentGroupID);
                currentGroupID = groupID;
                GetGroupByID(currentGroupID)?.OnEnterGroup?.Invoke();
                OnEnteringGroup?.Invoke(currentGroupID);
            }
            if (isDisplaying)
            {
                HandleCurrentListChanged(loadType);
            }
            inTransition = false;
        }

        /// <summary>
        /// Shows the group's parent, or the parent's parent when the group skips to it.
        /// </summary>
        protected void ReturnToParentGroup(string groupID)
        {
            DisplayGroup group = GetGroupByID(groupID);
            string parentID = group == null || group.ParentIDs.Count == 0 ? mainGroupID : group.ParentIDs[0];
            DisplayGroup parentGroup = GetGroupByID(parentID);
            if (group != null && group.SkipToParentGroup && parentGroup != null && parentGroup.ParentIDs.Count > 0)
            {
                parentID = parentGroup.ParentIDs[0];
            }
            ShowListAsCurrent(parentID, DisplayLoadType.LOAD);
        }

        /// <summary>
        /// Puts the custom objects of the fixed areas back where they came from. A reload leaves
        /// those of groups that don't reload in place while their page is shown.
        /// </summary>
        protected void RecycleDisplayObjectsInBottomAndTopOfGroupOfAllGroups(DisplayLoadType loadType)
        {
            foreach (DisplayGroup group in listOfDisplayGroups.Where(group => group.DisplayCustomObject != null && group.ParentRegion != DisplayRegionType.BODY))
            {
                if (!(loadType == DisplayLoadType.RELOAD && group.DoesntReloadGroup && group.Enabled && group.ParentIDs.Contains(currentGroupID)))
                {
                    group.DisplayCustomObject.Recycle();
                }
            }
        }

        /// <summary>
        /// Runs the group's download, or with onlyIfNotDownloaded only when it has not started or
        /// has failed.
        /// </summary>
        protected void DownloadGroupDataById(string groupID, bool onlyIfNotDownloaded)
        {
            DisplayGroup group = GetGroupByID(groupID);
            if (group == null || group.OnDownloadData == null || (onlyIfNotDownloaded && group.DownloadState != DownloadState.NOT_DOWNLOADING))
            {
                return;
            }
            group.DownloadState = DownloadState.DOWNLOADING;
            group.OnDownloadData(finished => group.DownloadState = finished ? DownloadState.DOWNLOADED : DownloadState.NOT_DOWNLOADING);
        }

        protected bool VerifyInternetConnection()
        {
            return DataManager.Instance.VerifyInternetConnection();
        }

        protected void CallQuitMessage()
        {
            ModalYesNoPanel.Show("Exit?", "Would you like to exit?", "Yes", "Cancel", quit =>
            {
                if (quit)
                {
                    PlayerPrefs.Save();
                    Application.Quit();
                }
            });
        }

        /// <summary>
        /// A group replaces any group of the same ID.
        /// </summary>
        private T AddGroup<T>(T group) where T : DisplayGroup
        {
            listOfDisplayGroups.RemoveAll(other => other.ID == group.ID);
            listOfDisplayGroups.Add(group);
            return group;
        }

        private void AddGroupToDisplay(SmallList<DisplayObjectData> listOfObjectDatas, DisplayGroup group)
        {
            group.IsDisplaying = group.DisplayCustomObject != null || group.ObjectRepresentationType != DisplayGroupRepresentationInParentType.HIDDEN;
            if (group.DisplayCustomObject != null)
            {
                if (group.ParentRegion == DisplayRegionType.BODY)
                {
                    listOfObjectDatas.Add(DisplayObjectCreator.GenerateCreationDataForObject(DisplayObjectType.CUSTOM_OBJECT, group, group.DisplayCustomObject));
                }
                else
                {
                    PlaceInFixedArea(group);
                }
                return;
            }
            switch (group.ObjectRepresentationType)
            {
                case DisplayGroupRepresentationInParentType.BUTTON:
                    listOfObjectDatas.Add(DisplayObjectCreator.GenerateCreationDataForObject(group, group));
                    break;
                case DisplayGroupRepresentationInParentType.HEADER:
                    var headerGroup = (HeaderDisplayGroup)group;
                    if (headerGroup.DisplayAxisType == HeaderDisplayGroup.AxisType.HORIZONTAL || !string.IsNullOrEmpty(headerGroup.HeaderTittle))
                    {
                        listOfObjectDatas.Add(DisplayObjectCreator.GenerateCreationDataForObject(DisplayObjectType.HEADER, headerGroup, headerGroup));
                    }
                    if (headerGroup.DisplayAxisType == HeaderDisplayGroup.AxisType.HORIZONTAL)
                    {
                        headerGroup.ListOfObjectDatasInDisplayHeader.Clear();
                        AddItemsOfGroup(headerGroup.ListOfObjectDatasInDisplayHeader, headerGroup, false);
                        for (int i = 0; i < headerGroup.ListOfObjectDatasInDisplayHeader.Count; i++)
                        {
                            SetDisplayObjectClickAction(headerGroup.ListOfObjectDatasInDisplayHeader[i], headerGroup);
                        }
                    }
                    else
                    {
                        AddItemsOfGroup(listOfObjectDatas, headerGroup, true);
                    }
                    break;
            }
        }

        /// <summary>
        /// The group's items that pass its language filter and the search term; a text when a
        /// downloaded group has none.
        /// </summary>
        private void AddItemsOfGroup(SmallList<DisplayObjectData> listOfObjectDatas, DisplayGroup group, bool paged)
        {
            List<IDisplayData> datas = group.GetFilteredListOfDatasByLanguageAndSearchTerm(searchTerm);
            bool showsPart = paged && group.StartNumberOfObjectsToShow > 0 && datas.Count > group.StartNumberOfObjectsToShow;
            foreach (IDisplayData data in showsPart && !group.ShowAllObjects ? datas.Take(group.StartNumberOfObjectsToShow) : datas)
            {
                listOfObjectDatas.Add(DisplayObjectCreator.GenerateCreationDataForObject(group, data));
            }
            if (showsPart)
            {
                listOfObjectDatas.Add(DisplayObjectCreator.GenerateCreationDataForObject(DisplayObjectType.SHOW_MORE_OR_LESS_BUTTON, group, group));
            }
            if (datas.Count == 0 && group.DownloadState == DownloadState.DOWNLOADED && !string.IsNullOrEmpty(group.TextDisplayedWhenEmpty))
            {
                listOfObjectDatas.Add(DisplayObjectCreator.GenerateCreationDataForObject(DisplayObjectType.TEXT, group, group, group.TextDisplayedWhenEmpty));
            }
        }

        private void PlaceInFixedArea(DisplayGroup group)
        {
            Transform area = group.ParentRegion == DisplayRegionType.HEADER ? mainPanel.currentLayout.displayObjectParentHeader : mainPanel.currentLayout.displayObjectParentBottom;
            if (group.DisplayCustomObject.transform.parent != area)
            {
                group.DisplayCustomObject.transform.SetParent(area, false);
            }
            group.DisplayCustomObject.gameObject.SetActive(true);
        }

        private void OpenGroup(string groupID)
        {
            if (GetGroupByID(groupID) != null)
            {
                ShowListAsCurrent(groupID, DisplayLoadType.LOAD);
            }
        }

        /// <summary>
        /// Opens the album's page under the current group: the album's details, then its tracks as
        /// they download.
        /// </summary>
        private void OpenAlbum(AlbumInfo album)
        {
            string albumGroupID = album.AlbumName + album.Id;
            HeaderDisplayGroup albumGroup = CreateHiddenGroup(currentGroupID, albumGroupID, 0, finished =>
                DataManager.Instance.GetTracksForAlbum(albumGroupID, album.Id, MonoBehaviourSingleton<GuiManager>.Instance.UserProfile, (groupID, success, tracks) =>
                {
                    var albumDetails = (AlbumInfo)album.Clone();
                    albumDetails.DisplayType = AlbumInfo.AlbumDisplayType.INFO;
                    var datas = new List<IDisplayData> { albumDetails };
                    datas.AddRange(tracks.OrderBy(track => track.TrackNumber));
                    HandleFinishedDownloadingGroupData(groupID, datas);
                }));
            albumGroup.HeaderTittle = album.AlbumName;
            albumGroup.IsAlbumGroup = true;
            ShowListAsCurrent(albumGroupID, DisplayLoadType.LOAD);
        }

        /// <summary>
        /// Opens the playback panel behind a screen transition and asks for the song there: from
        /// the server when online, from its stored file when offline. A song that can't be played
        /// now (disabled, or offline with no stored file) does not open.
        /// </summary>
        private void OpenSong(UserSong userSong)
        {
            bool internetIsUp = MonoBehaviourSingleton<GuiManager>.Instance.IsInternetUp;
            if (!userSong.enabled || (!internetIsUp && !File.Exists(userSong.LocalFilePath)))
            {
                return;
            }
            MonoBehaviourSingleton<ScreenTransition>.Instance.FadeOut(() =>
            {
                MonoBehaviourSingleton<GuiManager>.Instance.ActivateExclusivePanel(PanelType.Playback);
                if (internetIsUp)
                {
                    EventBus.Instance.PostEvent(new OnRequestTabFromServer { Song = userSong });
                }
                else
                {
                    EventBus.Instance.PostEvent(new OnRequestOpenTab { Song = userSong });
                }
            }, ScreenTransition.SongMessage);
        }

        private UserSong CreateUserSong(SongInfo songInfo)
        {
            var userSong = new UserSong { SongInfo = songInfo, UserProfileGuid = MonoBehaviourSingleton<GuiManager>.Instance.UserProfile.ProfileGuid };
            userSong.LocalFilePath = DataManager.Instance.GetUserSongFilePath(userSong);
            return userSong;
        }
    }
}
