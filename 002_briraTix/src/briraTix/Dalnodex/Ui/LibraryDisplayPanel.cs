/*
 * Drives the library screen, which has three network-backed tabs (recently played, songs, albums)
 * and a stored-songs tab for offline use, all under the Library parent group. Setup builds the
 * groups; each network group's finish callback posts a request event on the EventBus, and the
 * reply arrives later in HandleReceiveDisplayObjectDatas, which filters and sorts the data before
 * handing it back to its group. Show picks the start group from the internet state and the
 * remembered tab, and changes in internet status switch which groups are enabled and whether the
 * tab header sits in the layout. Hide and back navigation reset group data so the next view
 * fetches it again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using briraTix.Dalnodex.Enum;
using static briraTix.Dalnodex.Enum.Search;
using briraTix.Dalnodex.Events;
using briraTix.Dalnodex.Events.Models;
using briraTix.Dalnodex.Models;
using briraTix.Dalnodex.Utilities;
using UnityEngine;

namespace briraTix.Dalnodex.Ui
{
    /// <summary>
    /// Relies on Setup having run before Show, Hide or the data handlers, because those look groups
    /// up by ID and most of them read the result without a null check.
    /// </summary>
    public class LibraryDisplayPanel : DisplayPanel
    {

        #region Const Variables

        /// <summary>
        /// Categories displayed on the library.
        /// </summary>
        private const string Library = "Library",
            Albums = "Albums",
            Songs = "Songs",
            RecentlyPlayed = "Recently Played",
            StoredSongs = "Stored Songs";
        #endregion

        #region Properties
        /// <summary>
        /// Last tab chosen through the header buttons, used by Show when it is asked to open
        /// Library so the user comes back to the same tab; it stays null until a tab switch passes
        /// the guard in HandleTabButton.
        /// </summary>
        private string lastClickedTab;
#pragma warning disable CS0649
        [SerializeField]
        private ToggleGroupManager buttonGroupManager;
        #endregion

        #region Variables
        /// <summary>
        /// Empty-state placeholders that UpdateHeaderCheckForGroup moves into the current layout,
        /// and that Hide and the header update move back to their start parents.
        /// </summary>
        [SerializeField]
        private CustomDisplay noSongsInLibraryObject, noAlbumsInLibraryObject, noRecentSongsInLibraryObject,
            notInLibraryObject;
#pragma warning restore CS0649

        #endregion

        #region Public Methods
        /// <summary>
        /// Also rerun by HandleLogout once the group list has been emptied, so the whole group set
        /// is rebuilt with Library as the main group.
        /// </summary>
        public override void Setup(MainPanel mainPanel)
        {
            base.Setup(mainPanel);
            mainGroupID = Library;
            currentGroupID = mainGroupID;
            InitializeListOfGroups();
        }

        /// <summary>
        /// Calls the initializers.
        /// </summary>
        protected override void InitializeListOfGroups()
        {
            base.InitializeListOfGroups();
            // Each of the three hidden groups below is created under Library and fetches its data
            // by posting an event, so its content only shows up once the matching results message
            // is handled.
            InitializeRecentlyGroup();
            InitializeSongsGroup();
            InitializeAlbumsGroup();
            InitializeStoredGroup();
            InitializeHeaderButtonsGroups();
        }

        #endregion Public Methods

        #region Private Methods
        private void InitializeRecentlyGroup()
        {
            // The posted OnRequestPlayedHistory is answered with a results message whose
            // SearchType is RecentlyPlayedHistory, and that message fills this group.
            HeaderDisplayGroup invisibleGroup = CreateHiddenGroup(Library, RecentlyPlayed, finishCallback: new Action<Action<bool>>((Action<bool>
                finishCallback) =>
            {
                OnRequestPlayedHistory searchElements = new OnRequestPlayedHistory();

                EventBus.Instance.PostEvent(searchElements);
            })
#pragma warning disable CS0618 // Type or member is obsolete
            , pageSize: 0);
#pragma warning restore CS0618 // Type or member is obsolete
            // Hidden groups show the Library title in the header rather than their own tab name.
            invisibleGroup.HeaderTittle = Library;
        }

        private void InitializeSongsGroup()
        {
            // Answered by a Library search result, which is filtered down to favorited songs
            // before it fills this group.
            HeaderDisplayGroup invisibleGroup = CreateHiddenGroup(Library, Songs, finishCallback: new Action<Action<bool>>((Action<bool>
                finishCallback) =>
            {
                OnRequestLibrary searchElements = new OnRequestLibrary();

                EventBus.Instance.PostEvent(searchElements);
            })
#pragma warning disable CS0618 // Type or member is obsolete
            , pageSize: 0);
#pragma warning restore CS0618 // Type or member is obsolete
            invisibleGroup.HeaderTittle = Library;
        }
        private void InitializeAlbumsGroup()
        {
            // Answered by a LibraryAlbums search result, which is sorted by album name before it
            // fills this group.
            HeaderDisplayGroup invisibleGroup = CreateHiddenGroup(Library, Albums, finishCallback: new Action<Action<bool>>((Action<bool>
                finishCallback) =>
            {
                OnRequestLibraryAlbums searchElements = new OnRequestLibraryAlbums();
                EventBus.Instance.PostEvent(searchElements);
            })
#pragma warning disable CS0618 // Type or member is obsolete
            , pageSize: 0);
#pragma warning restore CS0618 // Type or member is obsolete
            invisibleGroup.HeaderTittle = Library;
        }

        /// <summary>
        /// Create a Horizontal group for stored songs.
        /// </summary>
        private void InitializeStoredGroup()
        {
            // Unlike the hidden groups, this one is a visible vertical group with a header and the
            // "See More Songs" text; its data comes from OnRequestLocalStoredSongs, which is
            // posted when the app goes offline.
            HeaderDisplayGroup storedTabGroup = CreateGroupWithHeader(Library, StoredSongs, 1,
                HeaderDisplayGroup.AxisType.VERTICAL, null, 0, false,
                true, "See More Songs");
            // Together with EnableGroupsBasedOnOnlineStatus, this group is enabled only while the
            // internet is down.
            storedTabGroup.DisplayGroupInternetMode = DisplayGroupInternetMode.OFFLINE;
            storedTabGroup.TextDisplayedWhenEmpty = "No stored songs yet";
            storedTabGroup.HeaderTittle = StoredSongs;
        }

        /// <summary>
        /// Create the toggle buttons for the display.
        /// </summary>
        private void InitializeHeaderButtonsGroups()
        {

            // Clearing before reinitializing lets Show call this again without piling up buttons;
            // assigning the handler with = rather than += also leaves exactly one listener.
            buttonGroupManager.Clear();
            // Create buttons and change listeners
            buttonGroupManager.InitializeGroupManager();
            buttonGroupManager.OnPressedButton = HandleTabButton;
        }

        /// <summary>
        /// Handle when tab button called for the current shown group.
        /// </summary>
        /// <param name="tabName">Tab to change to.</param>
        private void HandleTabButton(string tabName)
        {
            // Ignores a press on the tab already shown, a press when the current group cannot be
            // found, and a press on a tab that is a parent of the current group, so tapping
            // Library while inside one of its child groups does nothing.
            if (currentGroupID != tabName && GetGroupByID(currentGroupID) != null && !GetGroupByID(currentGroupID).ParentIDs.Contains(tabName))
            {
                // Remembered so that Show(Library), for example after backing out of a child
                // group, returns to this tab.
                lastClickedTab = tabName;
                ShowListAsCurrent(tabName, DisplayLoadType.RELOAD);
            }
        }

        #endregion

        #region Main Panel Methods
        /// <summary>
        /// Show relevant parts of the display.
        /// </summary>
        /// <param name="startGroupID">Start screen.</param>
        public override void Show(string startGroupID = null)
        {
            // Runs before the start group is chosen, and it already shows either Songs or
            // StoredSongs itself; the ShowListAsCurrent call further down then switches to the
            // chosen group.
            UpdateDisplayGroupsWithInternetStatus(false);
            // Subscribes
            mainPanel.DalnodexViewScroller.OnObjectStartedDisplaying -= HandleObjectGenerated;
            // Removing the handler before adding it keeps repeated Show calls from registering it
            // twice.
            mainPanel.DalnodexViewScroller.OnObjectStartedDisplaying += HandleObjectGenerated;
            isDisplaying = true;
            // With no start group or no remembered tab, the buttons are rebuilt and the default
            // tab is Songs when online or StoredSongs when offline. For example, Show("Library")
            // with lastClickedTab "Albums" opens Albums, and Show("Songs") opens Songs directly.
            if (string.IsNullOrEmpty(startGroupID) || string.IsNullOrEmpty(lastClickedTab))
            {
                InitializeHeaderButtonsGroups();
                currentGroupID = GuiManager.Instance.IsInternetUp ? Songs : StoredSongs;
            }
            else if (startGroupID == Library)
                currentGroupID = lastClickedTab;
            else
                currentGroupID = startGroupID;
            ShowListAsCurrent(currentGroupID, DisplayLoadType.LOAD);

            // Enable library search header.
            TurnOnOffLibraryHeader();
        }

        /// <summary>
        /// Hide the display panel.
        /// </summary>
        public override void Hide()
        {
            // Returns the header tools to their start parents so they do not stay inside the
            // shared layout, and resets Songs and Albums so the next Show fetches them again.
            base.Hide();
            //Unsubscribe, put display tools back to initial spawn locations
            buttonGroupManager.transform.SetParent(buttonGroupManager.GetStartParent());
            noAlbumsInLibraryObject.transform.SetParent(noAlbumsInLibraryObject.GetStartParent());
            noSongsInLibraryObject.transform.SetParent(noSongsInLibraryObject.GetStartParent());
            noRecentSongsInLibraryObject.transform.SetParent(noRecentSongsInLibraryObject.GetStartParent());
            notInLibraryObject.transform.SetParent(notInLibraryObject.GetStartParent());
            // Resets no internet groups.
            ClearGroupData(Songs);
            ClearGroupData(Albums);
        }
        public override void HandleChangedInternetStatus(bool internetIsUp, bool reload)
        {
            base.HandleChangedInternetStatus(internetIsUp, reload);
            // Passes the reload flag on, so only a status change that asks for a reload posts the
            // local stored-songs request.
            UpdateDisplayGroupsWithInternetStatus(reload);
        }
        /// <summary>
        /// Updates online status for all the groups.
        /// </summary>
        /// <param name="reload"></param>
        protected void UpdateDisplayGroupsWithInternetStatus(bool reload)
        {
            // Online groups get no mask; offline, every group is masked with SongOffline.
            if (listOfDisplayGroups.Count != 0)
            {
                listOfDisplayGroups.ForEach(delegate (DisplayGroup groupData)
                {
                    groupData.MaskOptions = GuiManager.Instance.IsInternetUp ? CreationOptionsMasked.CreationOptionsMaskedEnum.None : CreationOptionsMasked.CreationOptionsMaskedEnum.SongOffline;
                });
            }
            // Doesnt work if we dont relaod the groups first.
            EnableGroupsBasedOnOnlineStatus();
            // Offline with reload requests the local stored songs and shows their group; every
            // other case, offline without reload included, reloads Songs.
            if (!GuiManager.Instance.IsInternetUp && reload)
            {
                EventBus.Instance.PostEvent(new OnRequestLocalStoredSongs());
                ShowListAsCurrent(StoredSongs, DisplayLoadType.LOAD);
            }
            else
                ShowListAsCurrent(Songs, DisplayLoadType.RELOAD);
        }
        public override void UpdateMenuPanelHeaderForCurrentGroupDisplay()
        {
            base.UpdateMenuPanelHeaderForCurrentGroupDisplay();
            // Runs only while this panel is displaying and the main panel is active, since it
            // reparents objects into the main panel's current layout.
            if (isDisplaying && GuiManager.Instance.IsPanelActive(PanelType.MainPanel))
            {
                // Put the back to their original place.
                noAlbumsInLibraryObject.transform.SetParent(noAlbumsInLibraryObject.GetStartParent());
                // Every placeholder goes back to its start parent first, so only the one for the
                // current empty group is placed again below.
                noSongsInLibraryObject.transform.SetParent(noSongsInLibraryObject.GetStartParent());
                // Check if empty in this current view - figure out which object we need to fill the header with.
                notInLibraryObject.transform.SetParent(notInLibraryObject.GetStartParent());
                noRecentSongsInLibraryObject.transform.SetParent(noRecentSongsInLibraryObject.GetStartParent());
                UpdateHeaderCheckForGroup(Songs, noSongsInLibraryObject);
                UpdateHeaderCheckForGroup(Albums, noAlbumsInLibraryObject);
                UpdateHeaderCheckForGroup(RecentlyPlayed, noRecentSongsInLibraryObject);
                // At the top level (Library itself, or a group whose first parent is Library) the
                // back button is hidden; this reads ParentIDs[0], so any other current group needs
                // at least one parent.
                if (mainGroupID == currentGroupID || GetGroupByID(currentGroupID).ParentIDs[0] == mainGroupID)
                    GuiManager.Instance.GetPanel<MenuPanel>(PanelType.MenuPanel).EnableBackButton(false);
            }
        }
        /// <summary>
        /// Check if we need to show the temmporary empty panel.
        /// </summary>
        /// <param name="p_groupId">Group we are checking now.</param>
        /// <param name="p_noObjectToReset">Empty group in the header for these cases and not the general no results found.</param>
        private void UpdateHeaderCheckForGroup(string p_groupId, CustomDisplay p_noObjectToReset)
        {
            // The placeholder appears only for the current group when it is empty and its download
            // has finished, so a group that is still loading is not shown as empty; groups that
            // are not current are reset so they fetch again when revisited.
            if (p_groupId == currentGroupID && GetGroupByID(p_groupId).ListOfDisplayDatas.Count == 0 && GetGroupByID(p_groupId).DownloadState == DownloadState.DOWNLOADED)
            {
                if (p_noObjectToReset != null)
                {
                    // Placed last in the header, after the tab buttons, which
                    // TurnOnOffLibraryHeader puts first.
                    p_noObjectToReset.transform.SetParent(mainPanel.currentLayout.displayObjectParentHeader);
                    p_noObjectToReset.transform.SetAsLastSibling();
                }
                // In landscape the current layout is cast to MainMenuLandscapeLayout and its
                // overlay area is used; otherwise the object goes to the bottom area.
                notInLibraryObject.transform.SetParent(GuiManager.Instance.Layout.IsLandscapeLayout() ? ((MainMenuLandscapeLayout)mainPanel.currentLayout).overlayArea : mainPanel.currentLayout.displayObjectParentBottom);
            }
            else if (p_groupId != currentGroupID)
                ClearGroupData(p_groupId);
        }

        public override void HandleBackButton(bool usedBackIcon = false)
        {
            // A hardware or system back (not the icon) at the top level asks to quit instead of
            // navigating; the back icon always goes up to the parent.
            if (!usedBackIcon)
                if (mainGroupID == currentGroupID || GetGroupByID(currentGroupID).ParentIDs[0] == mainGroupID)
                {
                    CallQuitMessage();
                    return;
                }
            // Otherwise move to the parent tab .
            // Clears current tabs so its not reloaded but update details were lost
            ClearGroupData(Songs);
            ClearGroupData(Albums);
            ClearGroupData(RecentlyPlayed);
            // The parent is read before the base call runs, then Show reopens it; if the parent is
            // Library, Show goes to lastClickedTab.
            string parentGroup = GetGroupByID(currentGroupID).ParentIDs[0];
            base.HandleBackButton(usedBackIcon);
            Show(parentGroup);
        }

        /// <summary>
        /// Resets a group to an empty, not-downloading, unloaded state so the next show triggers
        /// its fetch; the group must exist, because the lookup result is used without a null check.
        /// </summary>
        private void ClearGroupData(string groupID)
        {
            DisplayGroup groupData = GetGroupByID(groupID);
            groupData.ListOfDisplayDatas = new List<IDisplayData>();
            groupData.DownloadState = DownloadState.NOT_DOWNLOADING;
            groupData.IsLoaded = false;
        }
        #endregion


        #region Handle Display Data

        public override void HandleReceiveDisplayObjectDatas(OnSendDisplayResults message)
        {
            // Is success
            if (!message.Successfull)
            {
                // A failed result is only logged; the message is still processed with whatever
                // data it carries.
                Debug.LogError("Data donwload was not sucesfull");
            }
            // Stays empty when no branch matches, which skips the reload at the end.
            string groupToUpdate = "";
            // Set found results for correct group.
            if (message.SearchType == SearchTypes.Library && message.DictOfDisplayDatas.ContainsKey(DisplayObjectType.USER_SONG))
            {
                groupToUpdate = Songs;
                List<UserSong> songs = message.DictOfDisplayDatas[DisplayObjectType.USER_SONG].Cast<UserSong>()
                        .ToList();
                // Filter the lesson recorded songs.
                songs = songs.Where(song => !string.IsNullOrEmpty(song.SongInfo.SongName) && (!song.SongInfo.IsLessonFlag ||
                        song.SongInfo.IsInAlbum) && song.FavoriteFlag)
                        .ToList();
                // Sorted with UserSong's own comparison.
                songs.Sort();
                HandleFinishedDownloadingGroupData(Songs, songs.Cast<IDisplayData>().ToList());
            }
            else if (message.SearchType == SearchTypes.LibraryAlbums && message.DictOfDisplayDatas.ContainsKey(DisplayObjectType.ALBUM_INFO))
            {
                groupToUpdate = Albums;
                List<AlbumInfo> container = message.DictOfDisplayDatas[DisplayObjectType.ALBUM_INFO].Cast<AlbumInfo>()
                        .ToList();
                // Albums are ordered alphabetically by AlbumName.
                container = container.OrderBy(album => album.AlbumName).ToList();
                HandleFinishedDownloadingGroupData(Albums, container.Cast<IDisplayData>().ToList());
            }
            else if (message.SearchType == SearchTypes.StoredSongs && message.DictOfDisplayDatas.ContainsKey(DisplayObjectType.USER_SONG))
            {
                // Emptied first, because this result replaces the whole stored list.
                GetGroupByID(StoredSongs).ListOfDisplayDatas = new List<IDisplayData>();
                groupToUpdate = StoredSongs;
                List<UserSong> songs = message.DictOfDisplayDatas[DisplayObjectType.USER_SONG].Cast<UserSong>()
                        .ToList();
                // Stored songs start as named, favorited, non-lesson songs; the recent pool is
                // named, non-favorited, non-lesson songs.
                List<UserSong> storedSongs = songs.Where(song => !string.IsNullOrEmpty(song.SongInfo.SongName) && song.FavoriteFlag &&
                        !song.SongInfo.IsLessonFlag).Cast<UserSong>().ToList();
                List<UserSong> recentSongs = songs.Where(song => !string.IsNullOrEmpty(song.SongInfo.SongName)
                && !song.FavoriteFlag && !song.SongInfo.IsLessonFlag).Cast<UserSong>().ToList();
                // Tops the list up to the maximum with recent songs. With a maximum of 10 and 6
                // favorites, 4 are needed: with 3 recent songs all 3 are added (9 in total); with
                // 7 recent songs the 4 newest by TransactionDate are added.
                if (storedSongs.Count < PlayerPreferencesManager.GetMaxStoredSongs())
                {
                    int neededSongs = PlayerPreferencesManager.GetMaxStoredSongs() - storedSongs.Count;
                    if (neededSongs > recentSongs.Count)
                        storedSongs.AddRange(recentSongs);
                    else
                    {
                        recentSongs = recentSongs.OrderByDescending(t => t.TransactionDate.Ticks).ToList();
                        for (int i = 0; i < neededSongs; i++)
                            storedSongs.Add(recentSongs[i]);
                    }
                }
                // The final sort mixes the favorites and the added recent songs under UserSong's
                // comparison.
                storedSongs.Sort();
                HandleFinishedDownloadingGroupData(StoredSongs, storedSongs.Cast<IDisplayData>().ToList());
            }
            else if (message.SearchType == SearchTypes.RecentlyPlayedHistory && message.DictOfDisplayDatas.ContainsKey(DisplayObjectType.USER_SONG))
            {
                groupToUpdate = RecentlyPlayed;
                List<UserSong> searchElements = message.DictOfDisplayDatas[DisplayObjectType.USER_SONG].Cast<UserSong>()
                        .ToList();
                // Recently played results are passed on unfiltered, in the order they were
                // received.
                HandleFinishedDownloadingGroupData(RecentlyPlayed, searchElements.Cast<IDisplayData>().ToList());
            }
            // Reapplied after the new data is in place, which also refreshes the tab header while
            // displaying.
            EnableGroupsBasedOnOnlineStatus();

            // The list is reloaded only when the updated group is the one on screen.
            if (!string.IsNullOrEmpty(groupToUpdate))
            {
                DisplayGroup grouop = GetGroupByID(groupToUpdate);
                if (grouop != null)
                    if (grouop.IsDisplaying)
                        ReloadCurrentList(DisplayLoadType.RELOAD);
            }
        }
        #endregion

        #region Helpers
        /// <summary>
        /// Online, the three network groups are on and stored songs are off; offline, it is the
        /// reverse.
        /// </summary>
        private void EnableGroupsBasedOnOnlineStatus()
        {
            GetGroupByID(RecentlyPlayed).Enabled = GuiManager.Instance.IsInternetUp;
            GetGroupByID(Songs).Enabled = GuiManager.Instance.IsInternetUp;
            GetGroupByID(Albums).Enabled = GuiManager.Instance.IsInternetUp;
            GetGroupByID(StoredSongs).Enabled = !GuiManager.Instance.IsInternetUp;
            if(isDisplaying)
                TurnOnOffLibraryHeader();
        }
        /// <summary>
        /// Turns on off the search component at the top of the screen.
        /// </summary>
        private void TurnOnOffLibraryHeader()
        {
            // The tab buttons appear in the layout header only while online; offline they go back
            // to their start parent. They are placed first so the empty-state placeholders come
            // after them, and the local scale is reset to one after the reparenting.
            buttonGroupManager.transform.SetParent(GuiManager.Instance.IsInternetUp
                ? mainPanel.currentLayout.displayObjectParentHeader
                : buttonGroupManager.GetStartParent());
            buttonGroupManager.transform.SetAsFirstSibling();
            buttonGroupManager.transform.localScale = Vector3.one;
        }
        public override void HandleLogout()
        {
            // Drops every group and runs Setup again, so the library starts empty and fetches
            // afresh for the next user.
            base.HandleLogout();
            listOfDisplayGroups.Clear();
            Setup(mainPanel);
        }
        #endregion
    }
}
