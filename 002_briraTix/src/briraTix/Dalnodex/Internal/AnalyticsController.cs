/*
 * Turns app events into calls on AnalyticsManager and keeps just enough state to measure durations
 * and counts between them. SearchEvent holds a search, and SearchReturnEvent reports it once
 * world-search results with the same string arrive; SearchSelectEvent then reports how many
 * reported result sets came before a selection and resets that count. Tab requests are queued, and
 * each is removed when a finished tab whose song has the same ServerGUID comes back. LoadSongEvent
 * closes the listening time of the previous song when a different song loads. BaseController gives
 * subclasses PostEvent, which forwards to the EventBus singleton.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using static briraTix.Dalnodex.Enum.Search;
using briraTix.Dalnodex.Events.Models;
using briraTix.Dalnodex.DalnodexAnalytics;
using briraTix.Dalnodex.Models;
using UnityEngine;

namespace briraTix.Dalnodex.Internal {
    public class AnalyticsController : BaseController {
        /// <summary>
        /// Pending tab requests in arrival order; each completion removes only the first match, so
        /// duplicate requests for one song are cleared one at a time.
        /// </summary>
        private List<SongRequestDataContainer> CurrentSongRequests;

        private SearchRequestDataContainer CurrentSearchRequest;
        private DateTime LoginStartTime;
        /// <summary>
        /// MinValue marks that no search start time has been taken yet; SearchEvent stamps the time
        /// only on the first search.
        /// </summary>
        private DateTime StartSearchTime = DateTime.MinValue;
        /// <summary>
        /// Counts reported world-search result sets since the last SearchSelectEvent, which sends
        /// this count and then sets it to zero.
        /// </summary>
        private int SongCountBeforeSelect;

        /// <summary>
        /// Empty means no song is being timed yet, so the first LoadSongEvent sends no listening
        /// length.
        /// </summary>
        private string CurrentlyListeningToSongId = String.Empty;
        private DateTime ListeningStartTime;
        private TimeSpan CurrentTimeSpan;

        public AnalyticsController() {
            CurrentSongRequests = new List<SongRequestDataContainer>();
            CurrentSearchRequest = new SearchRequestDataContainer();
        }

        /// <summary>
        /// Each call replaces the held search and restarts its timer, so only the latest search
        /// string can be matched.
        /// </summary>
        public void SearchEvent(OnSendSearchRequest OnSendSearchRequest) {
            CurrentSearchRequest.Assign(OnSendSearchRequest);
            if (StartSearchTime == DateTime.MinValue) {
                StartSearchTime = DateTime.Now;
            }
        }

        public void SearchReturnEvent(OnSendDisplayResults OnSendDisplayResults) {
            int songCount = 0;
            // Three guards must all pass: a search is held, the results come from a World search,
            // and their string equals the held one. Otherwise nothing is counted or sent, and the
            // held search stays.
            if (CurrentSearchRequest.HoldingSearch == false) {
                return;
            }
            if (OnSendDisplayResults.SearchType != SearchTypes.World) {
                return;
            }
            if (CurrentSearchRequest.Compare(OnSendDisplayResults) == false) {
                return;
            }
            SongCountBeforeSelect++;

            // Sums the songs across all sub-category lists, e.g. 3 song names and 2 artists give
            // 5; a total of zero flags the search as empty in the report.
            foreach (var list in OnSendDisplayResults.DictListsSearchedSongs) {
                songCount += list.Value.Count;
            }
            briraTix.Dalnodex.DalnodexAnalytics.AnalyticsManager.Instance.SearchEvent(OnSendDisplayResults.FoundString, songCount, CurrentSearchRequest.DeltaTimeInSeconds, songCount <= 0, OnSendDisplayResults.SearchString);
            // Discarding the held search stops later results for the same string from being
            // reported a second time.
            CurrentSearchRequest.Discard();
        }

        public void SearchSelectEvent() {
            briraTix.Dalnodex.DalnodexAnalytics.AnalyticsManager.Instance.SearchSelectEvent(SongCountBeforeSelect);
            SongCountBeforeSelect = 0;
        }


        /// <summary>
        /// Queues the request together with its time; duplicate requests for the same song each get
        /// their own entry.
        /// </summary>
        public void SongRequestEvent(OnRequestTabFromServer OnRequestTabFromServer) {
            CurrentSongRequests.Add(new SongRequestDataContainer(OnRequestTabFromServer));
        }

        public void SongRequestCompleteEvent(OnSendTabFromServerFinished OnSendTabFromServerFinished) {
            // -1 means no pending request matches, in which case the result is ignored and the
            // queue is left as it was.
            int tabIndex = -1;
            for (int i = 0; i < CurrentSongRequests.Count; i ++) {
                if (CurrentSongRequests[i].Compare(OnSendTabFromServerFinished)) {
                    tabIndex = i;
                    break;
                }
            }
            if (tabIndex > -1) {
                
                var UserSong = OnSendTabFromServerFinished.UserSong;

                briraTix.Dalnodex.DalnodexAnalytics.AnalyticsManager.Instance.SongPlaybackEvent(UserSong);
                CurrentSongRequests.RemoveAt(tabIndex);
            }
        }

        public void PurchaseDetailsEvent(string purchaseType, bool success, string details) {
            briraTix.Dalnodex.DalnodexAnalytics.AnalyticsManager.Instance.PointsPurchase(purchaseType, success, details);
        }

        public void LoadSongEvent(UserSong userSong) {
            // The load is reported first, with the play count that IncrementSongIDPlayCount
            // returns for this ServerGUID, before the previous song's listening time is closed
            // below.
            briraTix.Dalnodex.DalnodexAnalytics.AnalyticsManager.Instance.SongLoad(userSong.SongInfo.ServerGUID, PlayerPreferencesManager.IncrementSongIDPlayCount(userSong.SongInfo.ServerGUID));

            // Runs only when a song is already being timed and the newly loaded one has a
            // different ServerGUID.
            if (!String.IsNullOrEmpty(CurrentlyListeningToSongId) && CurrentlyListeningToSongId != userSong.SongInfo.ServerGUID) {
                // The previous song's time since it was loaded is added to its total, and both are
                // sent with its ID.
                CurrentTimeSpan = DateTime.Now - ListeningStartTime;
                PlayerPreferencesManager.AddTimeListeningToSong(CurrentlyListeningToSongId, (float)CurrentTimeSpan.TotalMinutes);
                briraTix.Dalnodex.DalnodexAnalytics.AnalyticsManager.Instance.ListenFinishLength(CurrentlyListeningToSongId, (float)CurrentTimeSpan.TotalMinutes, PlayerPreferencesManager.TimeListeningToSong(CurrentlyListeningToSongId));
            }

            // The new song becomes the one timed from now until a different song loads.
            CurrentlyListeningToSongId = userSong.SongInfo.ServerGUID;
            ListeningStartTime = DateTime.Now;
        }

        /// <summary>
        /// Records when a login attempt began so that LoginSuccessful can report how long it took.
        /// </summary>
        public void StartLogin() {
            LoginStartTime = DateTime.Now;
        }

        public void LoginSuccessful(UserProfile currentUser) {
            // Playback analytics is set up with the user's email before engagement tracking
            // starts.
            briraTix.Dalnodex.DalnodexAnalytics.PlaybackAnalyticsManager.Instance.Initialize(currentUser.Email);
            briraTix.Dalnodex.DalnodexAnalytics.AnalyticsManager.Instance.TrackTimeEngage(true);
            // default(DateTime) means StartLogin was never called; in that case no duration is
            // sent, and the login clock starts now instead.
            if (LoginStartTime != default(DateTime)) {
                briraTix.Dalnodex.DalnodexAnalytics.AnalyticsManager.Instance.LoginEvent(DateTime.Now - LoginStartTime);
            } else
                StartLogin();
        }

        /// <summary>
        /// Coroutine that waits half a second of scaled game time and then invokes the given
        /// action.
        /// </summary>
        private IEnumerator DelayTest(Action doThisForMe) {
            yield return new WaitForSeconds(0.5f);
            doThisForMe();
        }

        public void LogExperience(bool p_startTracking) {

            briraTix.Dalnodex.DalnodexAnalytics.AnalyticsManager.Instance.TrackTimeEngage(p_startTracking);
        }

        /// <summary>
        /// Sends the logout event first and then stops engagement tracking.
        /// </summary>
        public void Logout() {
            briraTix.Dalnodex.DalnodexAnalytics.AnalyticsManager.Instance.LogoutEvent();
            briraTix.Dalnodex.DalnodexAnalytics.AnalyticsManager.Instance.TrackTimeEngage(false);
        }

        public void ShareSongEvent(UserSong p_userSong) {
            briraTix.Dalnodex.DalnodexAnalytics.AnalyticsManager.Instance.ShareSongEvent(p_userSong);
        }

    }

    /// <summary>
    /// Holds the most recent search request and the time it was assigned; HoldingSearch is true
    /// from Assign until Discard.
    /// </summary>
    internal class SearchRequestDataContainer {
        private OnSendSearchRequest OnSendSearchRequest;
        public bool HoldingSearch { get { return holdingSearch; } }
        bool holdingSearch;

        private DateTime RequestTime;

        public void Assign (OnSendSearchRequest OnSendSearchRequest) {
            this.OnSendSearchRequest = OnSendSearchRequest;
            this.RequestTime = DateTime.Now;
            this.holdingSearch = true;
        }

        public void Discard () {
            this.OnSendSearchRequest = null;
            holdingSearch = false;
        }

        /// <summary>
        /// Compares the held SearchValue with the results' SearchString by ordinal string equality.
        /// Call it only while a search is held, because the held request is null after Discard;
        /// SearchReturnEvent checks HoldingSearch first.
        /// </summary>
        public bool Compare(OnSendDisplayResults OnSendDisplayResults) {
            return OnSendSearchRequest.SearchValue == OnSendDisplayResults.SearchString;
        }

        /// <summary>
        /// Seconds elapsed since Assign, e.g. results arriving 1.5 s after the request give 1.5.
        /// </summary>
        public float DeltaTimeInSeconds {
            get {
                return (float)(DateTime.Now - RequestTime).TotalSeconds;
            }
        }
    }

    /// <summary>
    /// Records a tab request and its time; requests and results are matched by the song's
    /// ServerGUID.
    /// </summary>
    internal class SongRequestDataContainer {
        private OnRequestTabFromServer OnRequestTabFromServer;
        private DateTime RequestTime;

        public SongRequestDataContainer(OnRequestTabFromServer OnRequestTabFromServer) {
            this.OnRequestTabFromServer = OnRequestTabFromServer;
            this.RequestTime = DateTime.Now;
        }

        public bool Compare(OnSendTabFromServerFinished OnSendTabFromServerFinished) {
            return OnRequestTabFromServer.Song.SongInfo.ServerGUID == OnSendTabFromServerFinished.UserSong.SongInfo.ServerGUID;
        }

        public bool Purchase { get {
                return false;
            } }

        public string Id { get {
                return OnRequestTabFromServer.Song.SongInfo.ServerGUID;
            } }

        public float DeltaTimeInSeconds {
            get {
                return (float)(DateTime.Now - RequestTime).TotalSeconds;
            }
        }
    }

    /// <summary>
    /// Base class that gives subclasses PostEvent, which forwards any class-typed message to the
    /// EventBus singleton.
    /// </summary>
    public class BaseController {
        protected void PostEvent<TEvent>( TEvent message ) where TEvent : class {
            briraTix.Dalnodex.Events.EventBus.Instance.PostEvent<TEvent>( message );
        }
    }
}
