/*
 * Builds the song-request screen as a main "Requests" group with three child groups: trending
 * requests, the user's fulfilled songs and the user's own requests. Each child group is filled by
 * posting an event on the EventBus; the results come back later through
 * HandleReceiveDisplayObjectDatas, which filters and sorts them by search type and stores them
 * with HandleFinishedDownloadingGroupData. The shown list is reloaded only when it is the group
 * that just changed. Internet status switches the child groups and the request button on or off.
 * Logout clears every group and runs Setup again to rebuild them.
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
using UnityEngine.UI;

namespace briraTix.Dalnodex.Ui
{
    public class RequestsDisplayPanel : DisplayPanel
    {
        private const string Requests = "Requests";
        private const string UserRequests = "My Requests";
        private const string Trending = "Trending";
        private const string FulfilledRequests = "Fulfilled Requests";

        /// <summary>
        /// Set when a song request is clicked and cleared when the next trending result arrives.
        /// The blocker shown on click is hidden only while this flag is set.
        /// </summary>
        private bool requestingUpvote = false;

        [SerializeField]
        private Sprite TrendingButtonImage;
        [SerializeField]
        private Sprite FulfilledButtonImage;
        [SerializeField]
        private Button RequestButton;
        [SerializeField]
        private CustomDisplay RequestNewSongFooter;

        public override void Setup(MainPanel mainPanel)
        {
            base.Setup(mainPanel);

            // The panel starts out showing the main group.
            mainGroupID = Requests;
            currentGroupID = mainGroupID;

            InitializeListOfGroupDatas();
        }

        protected void InitializeListOfGroupDatas()
        {
            // The no-internet header shows only in offline mode, and the new-song footer only in
            // online mode.
            AddCustomDisplayObject(Requests, "No Internet", mainPanel.currentLayout.noConnection, 0, DisplayRegionType.HEADER, DisplayGroupInternetMode.OFFLINE);
            AddCustomDisplayObject(Requests, "Footer", RequestNewSongFooter, 0, DisplayRegionType.BOTTOM, DisplayGroupInternetMode.ONLINE);
            // The same footer is attached again, this time with a list of group ids that covers
            // both Requests and Trending.
            AddCustomDisplayObject(new List<string> { Requests, Trending }, "Footer", RequestNewSongFooter, 0, DisplayRegionType.BOTTOM, DisplayGroupInternetMode.ONLINE);

            // The Trending group is opened by the button in slot 0. Its loader ignores the
            // callback and only posts an event; the data arrives later as a TrendingRequests
            // result.
            CreateGroupAcessedByButton(Requests, Trending, 0, TrendingButtonImage
                , new Action<Action<bool>>((callback) =>
                {
                    EventBus.Instance.PostEvent(new OnRequestTrendingRequests());
                }), 0);

            CreateGroupAcessedByButton(Requests, FulfilledRequests, 1, FulfilledButtonImage
                , new Action<Action<bool>>((callback) =>
                {
                    EventBus.Instance.PostEvent(new OnRequestFulfiledUserSongs());
                }), 0
            ).TextDisplayedWhenEmpty = "No requests to display";

            // User requests are shown as a vertical header group in slot 2 with a "See More Songs"
            // link. The group's mask option is set to the request display age in days.
            CreateGroupWithHeader(Requests, UserRequests, 2, HeaderDisplayGroup.AxisType.VERTICAL, new Action<Action<bool>>((callback) =>
            {
                EventBus.Instance.PostEvent(new OnRequestUserRequests());
            }), 0, false, true, "See More Songs").MaskOptions = CreationOptionsMasked.CreationOptionsMaskedEnum.SongRequestDisplayAgeDays;


        }

        protected override void SetDisplayObjectClickAction(DisplayObjectData objectData, DisplayGroup groupData = null)
        {
            // The base class sets the default click actions first. For SONG_REQUEST items this
            // switch then replaces that action with a request selection that blocks the screen.
            base.SetDisplayObjectClickAction(objectData, groupData);

            switch (objectData.DisplayType)
            {
                case DisplayObjectType.SONG_REQUEST:
                    objectData.OnClickAction = delegate
                    {
                        SongSelectionManager.Instance.SelectSongRequest((SongRequest)objectData.ObjectData);
                        requestingUpvote = true;
                        Blocker.Instance.Show("Requesting");
                    };
                    break;
            }
        }

        public void UpdateAllRequests()
        {
            DownloadGroupDataById(Trending, false);
            DownloadGroupDataById(UserRequests, false);
            DownloadGroupDataById(FulfilledRequests, false);
        }

        /// <summary>
        /// Groups are enabled or disabled before the base class handles the change. Then the main
        /// group is shown and the current list is reloaded so the new state takes effect.
        /// </summary>
        public override void HandleChangedInternetStatus(bool internetIsUp, bool reload)
        {
            UpdateDisplayGroupsWithInternetStatus();
            base.HandleChangedInternetStatus(internetIsUp, reload);
            ShowListAsCurrent(mainGroupID, DisplayLoadType.LOAD);
            ReloadCurrentList(DisplayLoadType.RELOAD);
        }

        protected void UpdateDisplayGroupsWithInternetStatus()
        {
            // Before the groups are built, GetGroupByID would have no groups to look up, so the
            // method stops early.
            if (listOfDisplayGroups.Count == 0)
            {
                return;
            }
            GetGroupByID(Trending).Enabled = GuiManager.Instance.IsInternetUp;
            GetGroupByID(UserRequests).Enabled = GuiManager.Instance.IsInternetUp;
            GetGroupByID(FulfilledRequests).Enabled = GuiManager.Instance.IsInternetUp;
            UpdateRequestButton();
        }

        public override void HandleReceiveDisplayObjectDatas(OnSendDisplayResults message)
        {
            // This check runs before the success check, so the blocker is hidden even when the
            // trending search fails.
            if (message.SearchType == SearchTypes.TrendingRequests)
            {
                //if user requested an upvote, if returns will stop blocking the screen.
                if (requestingUpvote)
                {
                    Blocker.Instance.Hide();
                }
                requestingUpvote = false;
            }

            if (!message.Successfull)
            {
                return;
            }

            string groupId = "";
            switch (message.SearchType)
            {
            case SearchTypes.UsersRequests:
                // UsersRequests results replace only the regular half of the list. Fast-track
                // requests already in the group are kept and sorted by name, then unfulfilled
                // regular requests from the message are added, also sorted by name. Example: the
                // group holds fast-track "B" and "A", and the message holds unfulfilled regular
                // "C" and fulfilled "D"; the result is A, B, C.
                List<SongRequest> ListOfSongRequests = GetGroupByID(UserRequests).ListOfDisplayDatas.Cast<SongRequest>().Where(f => f.IsFastTrack).OrderBy(o => o.SongName).ToList();

                List<SongRequest> OrderedListOfSongRequests = message.DictOfDisplayDatas[DisplayObjectType.SONG_REQUEST].Cast<SongRequest>().ToList();
                OrderedListOfSongRequests = OrderedListOfSongRequests.Where(f => f.DateFullfilled == DateTime.MinValue && !f.IsFastTrack).OrderBy(o => o.SongName).ToList();
                ListOfSongRequests.AddRange(OrderedListOfSongRequests);
                groupId = UserRequests;

                HandleFinishedDownloadingGroupData(UserRequests, ListOfSongRequests.Cast<IDisplayData>().ToList());
                break;
            // This is the mirror of the case above. Unfulfilled fast-track requests from the
            // message come first, sorted by name, followed by the regular requests already in the
            // group. The two searches each refresh their own half of the shared list.
            case SearchTypes.UserFastTrackedRequests:
                List<SongRequest> ListOfRegularRequests = message.DictOfDisplayDatas[DisplayObjectType.SONG_REQUEST].Cast<SongRequest>().ToList();
                List<SongRequest> OrderedListOfRegularRequests = ((List<SongRequest>)ListOfRegularRequests).Cast<SongRequest>().Where(f => f.DateFullfilled == DateTime.MinValue && f.IsFastTrack).OrderBy(o => o.SongName).ToList();
                List<SongRequest> dd = GetGroupByID(UserRequests).ListOfDisplayDatas.Cast<SongRequest>().Where(f => !f.IsFastTrack).OrderBy(o => o.SongName).ToList();
                OrderedListOfRegularRequests.AddRange(dd);
                groupId = UserRequests;
                HandleFinishedDownloadingGroupData(UserRequests, OrderedListOfRegularRequests.Cast<IDisplayData>().ToList());
                break;
            case SearchTypes.RequestAllFullfilledSongs:
                // A new fulfilled list means the user's open requests may be out of date. Their
                // cache is emptied so that group downloads again.
                ClearCacheToDownloadUpdatedRequests();

                List<UserSong> allFullfilledSongs = message.DictOfDisplayDatas[DisplayObjectType.USER_SONG].Cast<UserSong>().ToList();

                HandleFinishedDownloadingGroupData(FulfilledRequests, allFullfilledSongs.Cast<IDisplayData>().ToList());
                groupId = FulfilledRequests;

                break;
            case SearchTypes.TrendingRequests:

                List<SongRequest> ListOfTrendingRequests = message.DictOfDisplayDatas[DisplayObjectType.SONG_REQUEST].Cast<SongRequest>().ToList();
                // Only unfulfilled requests are kept, ordered by RequestCount from most to fewest.
                ListOfTrendingRequests = ((List<SongRequest>)ListOfTrendingRequests.Cast<SongRequest>().ToList().Where(f => f.DateFullfilled == DateTime.MinValue).ToList()).Cast<SongRequest>().OrderByDescending(o => o.RequestCount).ToList();

                HandleFinishedDownloadingGroupData(Trending, ListOfTrendingRequests.Cast<IDisplayData>().ToList());
                groupId = Trending;

                break;
            }

            // When the search type matches no case, groupId stays an empty string and the shown
            // list is not reloaded.
            if (groupId == currentGroupID)
            {
                ReloadCurrentList(DisplayLoadType.RELOAD);
            }


            // This runs again because a result can arrive after the internet status has changed.
            UpdateDisplayGroupsWithInternetStatus();
        }

        private void ClearCacheToDownloadUpdatedRequests()
        {
            GetGroupByID(UserRequests).ListOfDisplayDatas = new List<IDisplayData>();
            // Setting the group back to NOT_DOWNLOADING lets it be downloaded again.
            GetGroupByID(UserRequests).DownloadState = DownloadState.NOT_DOWNLOADING;
        }

        public void ButtonOpenNewSongRequest()
        {
            // Nothing happens unless VerifyInternetConnection passes. The current group and panel
            // state are handed to the request panel so it can return to where the user was.
            if (VerifyInternetConnection())
            {
                var requestSongPanel = mainPanel.GetDisplay(MainPanel.MainPanelState.RequestSong) as RequestSongPanel;
                requestSongPanel.AssignText(string.Empty);
                requestSongPanel.PreviousGroupID = currentGroupID;
                requestSongPanel.PreviousMainPanelState = mainPanel.GetCurrentState();
                mainPanel.ChangeDisplayState(MainPanel.MainPanelState.RequestSong);
            }
        }

        protected override void HandleCurrentListChanged(DisplayLoadType loadType = DisplayLoadType.LOAD)
        {
            // The base class always gets LOAD here, whatever loadType was passed in.
            base.HandleCurrentListChanged(DisplayLoadType.LOAD);

            UpdateRequestButton();

            //if shown list is fulfilled requests, update as seen
            if (currentGroupID == FulfilledRequests)
            {
                // Opening the fulfilled list posts a notification that new requests have been
                // seen.
                EventBus.Instance.PostEvent(new OnNotificatedSeenNewRequests());
            }
        }

        protected void UpdateRequestButton()
        {
            // The button's parent object is hidden while the fulfilled list is shown. The button
            // can be pressed only while the internet is up.
            RequestButton.transform.parent.gameObject.SetActive(currentGroupID != FulfilledRequests);
            RequestButton.interactable = GuiManager.Instance.IsInternetUp;
        }

        public override void HandleLogout()
        {
            base.HandleLogout();

            // The group list is cleared so that Setup builds the groups again from nothing rather
            // than adding them to the old ones.
            listOfDisplayGroups.Clear();
            Setup(mainPanel);
        }
    }
}
