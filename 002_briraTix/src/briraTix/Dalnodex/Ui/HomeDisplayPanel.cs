/*
 * Builds a home screen out of display groups identified by strings, asks for each group's
 * contents, and fills each group when the results come back. Setup registers the fixed groups.
 * Their callbacks post request events on the EventBus or call DataManager. The results return
 * through HandleReceiveDisplayObjectDatas or HandleFinishedDownloadingAlbums, which route them to
 * groups by ID. A genre result also creates, at runtime, a page for each genre with a top-tracks
 * row and a search field. The inherited searchTerm and the local isSearching flag are shared by
 * the search handler, object generation, list changes, Back and Hide.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using briraTix.Dalnodex.DataAccess;
using briraTix.Dalnodex.Enum;
using static briraTix.Dalnodex.Enum.Search;
using briraTix.Dalnodex.Events;
using briraTix.Dalnodex.Events.Models;
using briraTix.Dalnodex.Models;
using briraTix.Dalnodex.Utilities;
using UnityEngine;

namespace briraTix.Dalnodex.Ui
{
    public class HomeDisplayPanel : DisplayPanel
    {
        /// <summary>
        /// Replaced on every Genres result. It is used to build the per-genre groups and to tell
        /// whether currentGroupID is a genre page.
        /// </summary>
        private List<GenreDisplayData> listOfGenres = new List<GenreDisplayData>();

        /// <summary>
        /// Each constant serves both as a group ID and as the text shown for that group, so
        /// renaming one changes both.
        /// </summary>
        private const string Home = "Home";
        private const string RecentlyAdded = "Recently Added Songs";
        private const string MostPlayed = "Most Played Songs";
        private const string AllPopular = "All Popular Songs";
        private const string AllRecentlyAdded = "All Recently Added Songs";
        private const string AllAlbums = "All Albums";
        private const string Jingles = "Jingles";
        private const string Bgm = "BGM Scores";
        private const string Easy = "Easy Playing";
        private const string Genres = "Explore Genres";
        /// <summary>
        /// Appended to a genre name to form a child ID. For example, genre "Rock" gives
        /// "RockSearchGenre" for the search field and, with TopTracks, "RockTopTracks" for the
        /// top-tracks row.
        /// </summary>
        private const string SearchGenre = "SearchGenre";
        private const string Albums = "Albums";
        private const string TopTracks = "TopTracks";

        [SerializeField] private Sprite JingleButtonImage;
        [SerializeField] private Sprite BgmButtonImage;
        [SerializeField] private Sprite EasyButtonImage;
        [SerializeField] private CustomDisplay genreSearchInputField;

        [SerializeField] private CustomDisplay EmptyElement;

        /// <summary>
        /// Set on the first change to the search input, even one that clears it. Only Hide and Back
        /// from a subgroup reset it. While set, it keeps the top-tracks row hidden and stops the
        /// scroll reset in HandleCurrentListChanged.
        /// </summary>
        private bool isSearching;

        public override void Setup(MainPanel mainPanel)
        {
            // base.Setup runs first because group creation below reads mainPanel.currentLayout.
            base.Setup(mainPanel);
            mainGroupID = Home;
            currentGroupID = mainGroupID;
            InitializeListOfGroupDatas();
        }

        /// <summary>
        /// Each lambda only posts a request and never calls its callback parameter. A group is
        /// filled later, when the matching result arrives in one of the two result handlers.
        /// </summary>
        protected void InitializeListOfGroupDatas()
        {
            AddCustomDisplayObject(Home, "No Internet", mainPanel.currentLayout.noConnection, 0, DisplayRegionType.HEADER, DisplayGroupInternetMode.OFFLINE);

            // The result returns as SONG_INFO data with SearchType Popular and is routed to this
            // group.
            var mostPlayedGroup = CreateGroupWithHeader(Home, MostPlayed, 0, HeaderDisplayGroup.AxisType.HORIZONTAL, onFinishDownloading: (finishCallback) =>
            {
                EventBus.Instance.PostEvent(new OnRequestPopular() {SearchOptionType = OnRequestPopular.SearchOption.Top});
            }, _seeMoreButtonText: "See More Songs");
            mostPlayedGroup.MaskOptions = CreationOptionsMasked.CreationOptionsMaskedEnum.UseFullAlbumURI;

            var recentlyAddedGroup = CreateGroupWithHeader(Home, RecentlyAdded, 1, HeaderDisplayGroup.AxisType.HORIZONTAL, onFinishDownloading: (finishCallback) =>
            {
                EventBus.Instance.PostEvent(new OnRequestRecentlyAdded());
            }, _seeMoreButtonText: "See More Songs");
            recentlyAddedGroup.MaskOptions = CreationOptionsMasked.CreationOptionsMaskedEnum.UseFullAlbumURI;

            // The OnRequestGenres result returns as GENRE data. It fills this row and also
            // triggers the creation of the per-genre pages.
            var groupGenres = CreateGroupWithHeader(Home, Genres, 2, HeaderDisplayGroup.AxisType.HORIZONTAL, (finishCallback) =>
            {
                EventBus.Instance.PostEvent(new OnRequestGenres());
            }, 0, true, true, "See More Songs");
            groupGenres.IsSeeAllButtonVisible = false;

            // Asks DataManager for 12 albums under the ID Albums. AllAlbums below uses the same
            // handler with a count of 0, and the handler tells them apart by group ID.
            CreateGroupWithHeader(Home, Albums, 3, HeaderDisplayGroup.AxisType.HORIZONTAL, (finishCallback) =>
            {
                DataManager.Instance.GetAlbums(Albums, 12, HandleFinishedDownloadingAlbums);
            }, 0, false, false, "See All Albums");

            // Each button group requests songs for a single tag. The results are filtered by that
            // tag in HandleFinishedDownloadingTagData.
            CreateGroupAcessedByButton(Home, Jingles, 4, JingleButtonImage, (finishDownloadingCallback) =>
            {
                EventBus.Instance.PostEvent(new OnRequestAllSongTypes() {TagList = new List<SongInfo.TagName>() {SongInfo.TagName.Jingle}});
            });

            CreateGroupAcessedByButton(Home, Bgm, 5, BgmButtonImage, (finishDownloadingCallback) =>
            {
                EventBus.Instance.PostEvent(new OnRequestAllSongTypes() {TagList = new List<SongInfo.TagName>() {SongInfo.TagName.BGM}});
            });

            CreateGroupAcessedByButton(Home, Easy, 6, EasyButtonImage, (finishDownloadingCallback) =>
            {
                EventBus.Instance.PostEvent(new OnRequestAllSongTypes() {TagList = new List<SongInfo.TagName>() {SongInfo.TagName.Beginner}});
            });

            // Hidden groups are opened from header clicks in SetDisplayObjectClickAction.
            // HeaderTittle gives each full list the title of the row it expands; AllPopular shows
            // "Most Played Songs", for example.
            var allPopularGroup = CreateHiddenGroup(Home, AllPopular, 7, (finishDownloadingCallback) =>
            {
                EventBus.Instance.PostEvent(new OnRequestSongs() {SongSearchType = OnRequestSongs.SearchType.Popular});
            });
            allPopularGroup.HeaderTittle = MostPlayed;
            var allRecentlyAddedGroup = CreateHiddenGroup(Home, AllRecentlyAdded, 8, (finishDownloadingCallback) =>
            {
                EventBus.Instance.PostEvent(new OnRequestSongs() {SongSearchType = OnRequestSongs.SearchType.RecentlyAdded});
            });
            allRecentlyAddedGroup.HeaderTittle = RecentlyAdded;
            var allAlbumsGroup = CreateHiddenGroup(Home, AllAlbums, 9, (finishDownloadingCallback) => { DataManager.Instance.GetAlbums(AllAlbums, 0, HandleFinishedDownloadingAlbums); });
            allAlbumsGroup.HeaderTittle = Albums;
        }

        /// <summary>
        /// The groupID decides the album style: Albums gets COVER and AllAlbums gets BUTTON.
        /// </summary>
        private void HandleFinishedDownloadingAlbums(string groupID, bool sucess, List<AlbumInfo> albums)
        {
            if (sucess)
            {
                albums.ForEach(album =>
                {
                    album.DisplayType = groupID == Albums
                        ? AlbumInfo.AlbumDisplayType.COVER
                        : AlbumInfo.AlbumDisplayType.BUTTON;
                });
                // The home Albums row stays enabled only when at least one album arrived.
                GetGroupByID(Albums).Enabled = albums.Count != 0;
                HandleFinishedDownloadingGroupData(groupID, albums.Cast<IDisplayData>().ToList());
            }
            else
            {
                Debug.LogError($"Error Downloading {groupID}");

                GetGroupByID(Albums).Enabled = false;
                // On failure the group still receives an empty list, so
                // HandleFinishedDownloadingGroupData runs on both paths.
                HandleFinishedDownloadingGroupData(groupID, new List<IDisplayData>());
            }
        }

        /// <summary>
        /// Dispatches on which key the dictionary holds. USER_SONG is checked first, then
        /// SONG_INFO, then GENRE, and only the first key found is handled. Search types without a
        /// case are ignored.
        /// </summary>
        public override void HandleReceiveDisplayObjectDatas(OnSendDisplayResults message)
        {
            var listOfUserSongs = new List<UserSong>();
            if (message.DictOfDisplayDatas.ContainsKey(DisplayObjectType.USER_SONG))
            {
                listOfUserSongs = message.DictOfDisplayDatas[DisplayObjectType.USER_SONG].Cast<UserSong>().ToList();

                switch (message.SearchType)
                {
                    case SearchTypes.Jingles:
                        if (message.Successfull)
                        {
                            HandleFinishedDownloadingTagData(Jingles, SongInfo.TagName.Jingle, listOfUserSongs);
                        }
                        else
                        {
                            // SearchTypes.Jingles.ToString() yields "Jingles", which equals the
                            // Jingles group ID, so this resets that group.
                            GetGroupByID(message.SearchType.ToString()).DownloadState = DownloadState.NOT_DOWNLOADING;
                        }

                        break;
                    case SearchTypes.BGM:
                        HandleFinishedDownloadingTagData(Bgm, SongInfo.TagName.BGM, listOfUserSongs);
                        break;
                    case SearchTypes.BeginnerSongs:
                        HandleFinishedDownloadingTagData(Easy, SongInfo.TagName.Beginner, listOfUserSongs);
                        break;
                    // One result fills all three tag groups, each filtered to its own tag. A song
                    // tagged both Jingle and BGM appears in both groups.
                    case SearchTypes.AllTags:
                        HandleFinishedDownloadingTagData(Jingles, SongInfo.TagName.Jingle, listOfUserSongs);
                        HandleFinishedDownloadingTagData(Bgm, SongInfo.TagName.BGM, listOfUserSongs);
                        HandleFinishedDownloadingTagData(Easy, SongInfo.TagName.Beginner, listOfUserSongs);
                        break;
                    case SearchTypes.AllPopular:
                        if (message.Successfull)
                        {
                            // The full popular list is ordered alphabetically by song name, not by
                            // play count. For example, names ["b", "a"] become ["a", "b"].
                            listOfUserSongs = listOfUserSongs
                                .OrderBy(t => t.SongInfo.SongName)
                                .ToList();
                            HandleFinishedDownloadingGroupData(AllPopular, listOfUserSongs.Cast<IDisplayData>().ToList());
                        }
                        else
                        {
                            // On failure only the download state is reset, and the group's
                            // existing contents are left untouched.
                            GetGroupByID(AllPopular).DownloadState = DownloadState.NOT_DOWNLOADING;
                        }

                        break;
                    case SearchTypes.AllRecentlyAdded:
                        if (message.Successfull)
                        {
                            listOfUserSongs = listOfUserSongs.OrderBy(t => t.SongInfo.SongName).ToList();
                            HandleFinishedDownloadingGroupData(AllRecentlyAdded, listOfUserSongs.Cast<IDisplayData>().ToList());
                        }
                        else
                        {
                            GetGroupByID(AllRecentlyAdded).DownloadState = DownloadState.NOT_DOWNLOADING;
                        }

                        break;
                    case SearchTypes.GenresSongs:
                        // Adds an empty-state object to the genre page, with an ID of the genre
                        // name plus " Empty" and Int32.MaxValue as its order argument.
                        AddCustomDisplayObject(message.SearchedGenre, message.SearchedGenre + " Empty", EmptyElement, Int32.MaxValue, DisplayRegionType.BODY, DisplayGroupInternetMode.ONLINE);
                        
                        // The top-tracks row and the search field show only when songs exist. For
                        // genre "Rock" with zero songs, RockTopTracks and RockSearchGenre are both
                        // disabled and the Rock group's DownloadState is reset below.
                        GetGroupByID(message.SearchedGenre + HomeDisplayPanel.TopTracks).Enabled = listOfUserSongs.Count > 0;
                        GetGroupByID(message.SearchedGenre + HomeDisplayPanel.SearchGenre).Enabled = listOfUserSongs.Count > 0;

                        HandleFinishedDownloadingGroupData(message.SearchedGenre, listOfUserSongs.Cast<IDisplayData>().ToList());
                        if (listOfUserSongs.Count <= 0)
                        {
                            GetGroupByID(message.SearchedGenre).DownloadState = DownloadState.NOT_DOWNLOADING;
                        }

                        break;
                }
            }
            else if (message.DictOfDisplayDatas.ContainsKey(DisplayObjectType.SONG_INFO))
            {
                var listOfSongInfos = message.DictOfDisplayDatas[DisplayObjectType.SONG_INFO].Cast<SongInfo>().ToList();

                switch (message.SearchType)
                {
                    case SearchTypes.RecentlyAdded:
                        if (message.Successfull)
                        {
                            // CheckArtitsNameToSplit passes each song to SplitSongName before
                            // display.
                            listOfSongInfos = CheckArtitsNameToSplit(listOfSongInfos);
                            HandleFinishedDownloadingGroupData(RecentlyAdded, listOfSongInfos.Cast<IDisplayData>().ToList());
                        }

                        break;
                    case SearchTypes.Popular:
                        if (message.Successfull)
                        {
                            listOfSongInfos = CheckArtitsNameToSplit(listOfSongInfos);
                            HandleFinishedDownloadingGroupData(MostPlayed, listOfSongInfos.Cast<IDisplayData>().ToList());
                        }

                        break;
                    case SearchTypes.GenresTopSongs:
                        GetGroupByID(message.SearchedGenre + HomeDisplayPanel.TopTracks).Enabled = listOfSongInfos.Count > 0;
                        GetGroupByID(message.SearchedGenre + HomeDisplayPanel.SearchGenre).Enabled = listOfSongInfos.Count > 0;
                        // Top tracks are ordered by DownloadedTimes, the most downloaded first.
                        HandleFinishedDownloadingGroupData(message.SearchedGenre + TopTracks, listOfSongInfos.OrderByDescending(s => s.DownloadedTimes).Cast<IDisplayData>().ToList());

                        if (listOfSongInfos.Count <= 0)
                        {
                            GetGroupByID(message.SearchedGenre).DownloadState = DownloadState.NOT_DOWNLOADING;
                        }

                        break;
                }
            }
            else if (message.DictOfDisplayDatas.ContainsKey(DisplayObjectType.GENRE))
            {
                if (message.SearchType == SearchTypes.Genres)
                {
                    // The stored list is replaced before InitializeListOfGenresDatas reads it.
                    listOfGenres = message.DictOfDisplayDatas[DisplayObjectType.GENRE].Cast<GenreDisplayData>().ToList();
                    HandleFinishedDownloadingGroupData(Genres, listOfGenres.Cast<IDisplayData>().ToList());
                    InitializeListOfGenresDatas();
                }
            }
        }

        /// <summary>
        /// For each genre, creates a vertical group under Genres whose ID is the genre name. Under
        /// it go a horizontal top-tracks row (genre + TopTracks) and a search field (genre +
        /// SearchGenre). Only the genre group has a download callback; the top-tracks row is filled
        /// by GenresTopSongs results.
        /// </summary>
        private void InitializeListOfGenresDatas()
        {
            listOfGenres.ForEach(genre =>
            {
                var group = CreateGroupWithHeader(Genres, genre.GenreName, 2, HeaderDisplayGroup.AxisType.VERTICAL, (finish) =>
                {
                    var actionPopularSongs = new OnRequestGenreSongs() {Genre = genre.GenreName};
                    EventBus.Instance.PostEvent(actionPopularSongs);
                }, _seeMoreButtonText: "See More Songs");
                group.SkipToParentGroup = true;
                group.HasDinamycSizedElements = true;
                // On entering a genre page, the top-tracks row is shown or hidden from the genre's
                // current song count.
                group.OnEnterGroup = EnableTopTracks;
                group.TextDisplayedWhenEmpty = "There are no songs available";

                var groupTopTracksView = CreateGroupWithHeader(genre.GenreName, genre.GenreName + HomeDisplayPanel.TopTracks, 1, HeaderDisplayGroup.AxisType.HORIZONTAL, _seeMoreButtonText: "See More Songs");
                groupTopTracksView.HeaderTittle = TopTracks;
                groupTopTracksView.MaskOptions = CreationOptionsMasked.CreationOptionsMaskedEnum.UseFullAlbumURI;
                groupTopTracksView.IsSeeAllButtonVisible =false;
                AddCustomDisplayObject(genre.GenreName, genre.GenreName + HomeDisplayPanel.SearchGenre, genreSearchInputField, 0, DisplayRegionType.BODY, DisplayGroupInternetMode.ONLINE);
                
            });
        }

        /// <summary>
        /// When an object whose parent group ID contains "SearchGenre" is generated, recomputes
        /// top-tracks visibility from search state and song count, then restores the search text
        /// into the new field.
        /// </summary>
        protected override void HandleObjectGenerated(DisplayObject display)
        {
            base.HandleObjectGenerated(display);
            if (display.Data.DisplayType == DisplayObjectType.CUSTOM_OBJECT && display.Data.ParentGroup.ID.Contains(HomeDisplayPanel.SearchGenre))
            {
                GetGroupByID(currentGroupID + HomeDisplayPanel.TopTracks).Enabled =
                    string.IsNullOrEmpty(searchTerm)
                    && !isSearching
                    && GetGroupByID(currentGroupID).ListOfDisplayDatas.Count > 0;
                var genreSearch = display.GetComponent<SearchGenre>();
                // The handler is detached while the text is restored. This keeps SetText from
                // re-entering HandleSearchChanged, which would set isSearching and reload the list
                // again.
                genreSearch.onChangedInput = null;
                genreSearch.SetText(searchTerm);
                genreSearch.onChangedInput = HandleSearchChanged;
            }
        }

        /// <summary>
        /// Ignores search state. Only the song count of the current group decides, for example
        /// Enabled = false when the genre list is empty.
        /// </summary>
        private void EnableTopTracks()
        {
            GetGroupByID(currentGroupID + HomeDisplayPanel.TopTracks).Enabled =
                GetGroupByID(currentGroupID).ListOfDisplayDatas.Count > 0;
        }

        /// <summary>
        /// Stores the term and marks a search as active. Example: typing "a" and then deleting it
        /// leaves searchTerm "" and may enable top tracks here, but isSearching stays true, so the
        /// next HandleObjectGenerated hides them again.
        /// </summary>
        protected void HandleSearchChanged(string currentSearch)
        {
            searchTerm = currentSearch;
            isSearching = true;
            GetGroupByID(currentGroupID + HomeDisplayPanel.TopTracks).Enabled =
                string.IsNullOrEmpty(searchTerm) && GetGroupByID(currentGroupID).ListOfDisplayDatas.Count > 0;
            // The list reloads only while the panel is displayed. Otherwise only the stored term
            // changes.
            if (isDisplaying)
            {
                ReloadCurrentList(DisplayLoadType.RELOAD);
            }
        }

        public override void Hide()
        {
            base.Hide();
            // Search state is cleared after base.Hide, so the panel reopens with no term.
            searchTerm = "";
            isSearching = false;
        }

        private void HandleFinishedDownloadingTagData(string groupID, SongInfo.TagName tag, List<UserSong> listOfUserSongs)
        {
            var filteredDatas = listOfUserSongs.Where(r => r.SongInfo.TagList.Contains(tag)).ToList();
            // List.Sort with no comparer orders by UserSong's own comparison.
            filteredDatas.Sort();
            HandleFinishedDownloadingGroupData(groupID, filteredDatas.Cast<IDisplayData>().ToList());
        }

        public override void HandleBackButton(bool usedBackIcon)
        {
            // Horizontal scroll positions are reset on every Back, even from Home.
            mainPanel.DalnodexViewScroller.ResetHorizontalScrollsPosition();
            if (currentGroupID != mainGroupID)
            {
                // Leaving a page whose first parent is Genres, that is a genre page, forces the
                // scroller to recycle its items.
                if (GetGroupByID(currentGroupID).ParentIDs.Count > 0 && GetGroupByID(currentGroupID).ParentIDs[0] == Genres)
                {
                    mainPanel.DalnodexViewScroller.ForceRecycle();
                }

                searchTerm = "";
                isSearching = false;
            }


            // Search state is cleared before base.HandleBackButton runs.
            base.HandleBackButton( usedBackIcon);
        }

        protected override void HandleCurrentListChanged(DisplayLoadType loadType = DisplayLoadType.LOAD)
        {
            // The base always receives LOAD, while the original loadType is still used in the
            // check below.
            base.HandleCurrentListChanged(DisplayLoadType.LOAD);
            // On entering a genre page with songs, while not searching and not returning from
            // playback, clears the term and moves the scroller to position 95.
            if (!isSearching && listOfGenres.Any(t => t.GenreName == currentGroupID) && loadType != DisplayLoadType.BACK_FROM_PLAYBACK && GetGroupByID(currentGroupID).ListOfDisplayDatas.Count > 0)
            {
                searchTerm = string.Empty;
                mainPanel.DalnodexViewScroller.SetPosition(95);
            }
        }
        protected override void SetDisplayObjectClickAction(DisplayObjectData objectCreated, DisplayGroup groupData = null)
        {
            base.SetDisplayObjectClickAction(objectCreated, groupData);
            switch (objectCreated.DisplayType)
            {
                case DisplayObjectType.HEADER:
                    // Replaces the base click action for every header. Only the Most Played,
                    // Recently Added and Albums headers open their hidden full-list groups.
                    objectCreated.OnClickAction = () =>
                    {
                        if (groupData.ID == MostPlayed)
                        {
                            ShowListAsCurrent(AllPopular, DisplayLoadType.LOAD);   
                        }else if (groupData.ID == RecentlyAdded)
                        {
                            ShowListAsCurrent(AllRecentlyAdded, DisplayLoadType.LOAD);
                        }else if (groupData.ID == Albums)
                        {
                            ShowListAsCurrent(AllAlbums, DisplayLoadType.LOAD);
                        }
                    };
                    break;
            }
        }

        /// <summary>
        /// Returns the same list object it received, after passing each song to
        /// Utilities.SplitSongName.
        /// </summary>
        private List<SongInfo> CheckArtitsNameToSplit(List<SongInfo> listSong)
        {
            foreach (SongInfo song in listSong)
            {
                Utilities.Utilities.SplitSongName(song);
            }

            return listSong;
        }

    }
}
