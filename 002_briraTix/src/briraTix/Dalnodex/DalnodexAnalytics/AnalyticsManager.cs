/*
 * Reports app usage to Unity Analytics. Each public method packs its arguments into a dictionary
 * under fixed parameter keys and passes it to Analytics.CustomEvent with a fixed event name.
 * Callers reach it through the static Instance property, which returns either this class or
 * AnalyticsManagerSink (which sends nothing), depending on an environment flag. Engagement timing
 * keeps its start in a static field shared by every instance, so the start and stop calls may come
 * through different objects. A private recursive helper spells integers as English words.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;
using briraTix.Dalnodex.Models;

namespace briraTix.Dalnodex.DalnodexAnalytics
{
	public class AnalyticsManager : AnalyticsManagerInterface
	{
		/// <summary>
		/// Event names and parameter keys. A key only has meaning inside its own event, so the same
		/// text, such as identifier, is reused by several constants.
		/// </summary>
		private static readonly string SearchString = "search_string";
		private static readonly string SearchResultEventName = "search_result";
		private static readonly string SearchResultSuccessDataName = "search_success";
		private static readonly string SearchResultCountDataName = "search_count";
		private static readonly string SearchResultResponceTimeDataName = "responce_time";
		private static readonly string SearchResultResponceFailedDataName = "responce_failed";
		private static readonly string SongPlaybackEventName = "song_playback";

		private static readonly string SearchSelectEventName = "search_select";
		private static readonly string SearchCountBeforeSelect = "search_count_before_select";

		private static readonly string SongLoadEventName = "song_load";
		private static readonly string SongLoadCountDataName = "load_count";
		private static readonly string SongLoadIdentifierDataName = "identifier";

		private static readonly string SongListenFinishEventName = "listen";
		private static readonly string SongListenIdentifierDataName = "identifier";
		private static readonly string SongListenTimeCurrentDataName = "current";
		private static readonly string SongListenTimeCumulativeDataName = "cumulative";

		private static readonly string AdWatchAttemptEventName = "ad_attempt";
		private static readonly string AdWatchAttemptCompletedDataName = "completed";

		private static readonly string PointsPuchaseEventName = "points_purchase";
		private static readonly string PointsPuchaseSuccessDataName = "success";
		private static readonly string PointsPuchaseIdentifierDataName = "identifier";
		private static readonly string PointsPuchaseDetailsDataName = "details";

        private static readonly string SearchResultSelectedToPurchaseEventName = "song_purchase";
        private static readonly string SearchSelectedCountDataName = "selected_count";
        private static readonly string SearchToPurchaseTimeDataName = "purchase_time";

        private static readonly string LoginEventName = "login";
        private static readonly string LoginTimeEventName = "wait_time";
        private static readonly string LoginDeviceName = "device";
        private static readonly string LoginOSName = "os";

        private static readonly string LogoutEventName = "logout";
        private static readonly string EngagementEndEventName = "engagement";
        private static readonly string EngagementEndLengthName = "length";

        private static readonly string ShareSongEventName = "shareSong";
        private static readonly string UserId = "user_identifier";
        private static readonly string SongName = "song_name";
        private static readonly string AlbumName = "album_name";
        private static readonly string ShareTime = "date_time";

		private static DateTime EngagementStartTime;
        private TimeSpan CurrentTimeSpan;

        private static AnalyticsManagerInterface instance;
		/// <summary>
		/// Each read creates a new object and overwrites the static field with it. It picks this
		/// class when EnvironmentVariables.UseAnalytics is true and AnalyticsManagerSink otherwise.
		/// Because the engagement start time is static, a session started through one returned
		/// object is still measured by the next one.
		/// </summary>
		public static AnalyticsManagerInterface Instance
		{
			get
			{	
				if (EnvironmentVariables.UseAnalytics)
					instance = new AnalyticsManager();
				else
					instance = new AnalyticsManagerSink();
				return instance; 
			}
		}

		/// <summary>
		/// The response time is sent in seconds as given. ServerFailure travels as its own flag
		/// beside the success flag, so the two booleans are reported independently.
		/// </summary>
		public void SearchEvent(bool p_searchSuccess, int p_searchResultCount,
			float p_searchResponceTimeSeconds, bool ServerFailure,
			string p_searchString)
		{
			Analytics.CustomEvent (
				SearchResultEventName, 
				new Dictionary<string, object>
				{
					{ SearchString, p_searchString },
					{ SearchResultSuccessDataName, p_searchSuccess },
					{ SearchResultCountDataName, p_searchResultCount },
					{ SearchResultResponceTimeDataName, p_searchResponceTimeSeconds },
					{ SearchResultResponceFailedDataName, ServerFailure }
				});
		}

		public void SearchSelectEvent(int p_searchCountBeforeSelect)
		{
			Analytics.CustomEvent (
				SearchSelectEventName, 
				new Dictionary<string, object>
				{
					{ SearchCountBeforeSelect, p_searchCountBeforeSelect }
				});
		}

		/// <summary>
		/// Sends only the song name, read through p_userSong.SongInfo. A null song or a null
		/// SongInfo throws NullReferenceException before anything is sent.
		/// </summary>
		public void SongPlaybackEvent(UserSong p_userSong)
		{    
			Analytics.CustomEvent (
				SongPlaybackEventName, 
				new Dictionary<string, object>
				{
					{ SongName, p_userSong.SongInfo.SongName }
				});
		}

		public void PointsPurchase(string p_purchaseID, bool p_success, string p_details)
		{
			Analytics.CustomEvent (
				PointsPuchaseEventName, 
				new Dictionary<string, object>
				{
					{ PointsPuchaseSuccessDataName, p_success },
					{ PointsPuchaseIdentifierDataName, p_purchaseID },
					{ PointsPuchaseDetailsDataName, p_details }
				});

		}

		public void AdWatchAttempt (bool p_adCompleted)
		{
			Analytics.CustomEvent (
				AdWatchAttemptEventName, 
				new Dictionary<string, object>
				{
					{ AdWatchAttemptCompletedDataName, p_adCompleted }
				});
		}

        public void SongLoad(string p_songId, int p_loadCount)
		{
			Analytics.CustomEvent (
				SongLoadEventName, 
				new Dictionary<string, object>
				{
                    { SongLoadIdentifierDataName, p_songId.ToString() },
					{ SongLoadCountDataName, p_loadCount }
				});
		}

        /// <summary>
        /// Converts the search time to total minutes, so 90 seconds is sent as 1.5. The purchase
        /// state and the search count go under the key constants that the song_load event also
        /// uses.
        /// </summary>
        public void SongPurchasePassFail(int p_purchaseState,
                                         int p_searchCount,
                                         int p_previewCount,
                                         TimeSpan p_searchTime)
        {
            Analytics.CustomEvent(
                SearchResultSelectedToPurchaseEventName,
                new Dictionary<string, object>
                {
                    { SongLoadIdentifierDataName, p_purchaseState },
                    { SongLoadCountDataName, p_searchCount },
                    { SearchSelectedCountDataName, p_previewCount},
                    { SearchToPurchaseTimeDataName, p_searchTime.TotalMinutes }
                });
        }    
        
        /// <summary>
        /// Sends the current and cumulative listening minutes unchanged, alongside the song id.
        /// </summary>
        public void ListenFinishLength(string p_songID,
                                       float p_currentMinutesSpentListening,
                                       float p_cumulativeMinutesSpentListening)
        {
			Analytics.CustomEvent (
				SongListenFinishEventName, 
				new Dictionary<string, object>
				{
                    { SongListenIdentifierDataName, p_songID },
					{ SongListenTimeCurrentDataName, p_currentMinutesSpentListening },
					{ SongListenTimeCumulativeDataName, p_cumulativeMinutesSpentListening }
				});
		}

        /// <summary>
        /// Returns the seconds since the last TrackTimeEngage(true) on any instance. Before any
        /// start, the static field holds DateTime's default (year 1), which gives a very large
        /// number.
        /// </summary>
        public double GetEngagementSession()
        { 
            return (DateTime.Now - EngagementStartTime).TotalSeconds;
        }
        
        /// <summary>
        /// True only records the start time and sends nothing. False sends the engagement event
        /// with the seconds elapsed since that start: a stop 90 s after the start reports 90.
        /// Stopping does not clear the start, so a second stop reports the time since the same
        /// start.
        /// </summary>
        public void TrackTimeEngage(bool StartLogTorF)
		{
            if (StartLogTorF == true)
            {
                EngagementStartTime = System.DateTime.Now;
            }
            else
            {
                Analytics.CustomEvent(
                    EngagementEndEventName,
                    new Dictionary<string, object>
                    {
                    { EngagementEndLengthName, (System.DateTime.Now - EngagementStartTime).TotalSeconds },
                    });
            }
		}       
        
        /// <summary>
        /// Sends the login wait in seconds, together with the device model and operating system
        /// from Unity's SystemInfo.
        /// </summary>
        public void LoginEvent(TimeSpan p_loginTime)
        {
            Analytics.CustomEvent(
                LoginEventName,
                new Dictionary<string, object>
                {
                    { LoginTimeEventName, p_loginTime.TotalSeconds },
                    { LoginDeviceName, SystemInfo.deviceModel },
                    { LoginOSName, SystemInfo.operatingSystem }
                });
        }

        public void LogoutEvent()
        {
            Analytics.CustomEvent(
                LogoutEventName,
                new Dictionary<string, object>
                { 
                });
        }

        /// <summary>
        /// The share time is the local clock formatted as month/day/year with a 12-hour time and
        /// AM/PM designator. The current culture decides the separators and the designator. The
        /// album key carries SongInfo.MovieName.
        /// </summary>
        public void ShareSongEvent(UserSong p_userSong)
        {
            var shareTime = System.DateTime.Now.ToString("MM/dd/yyyy h:mm tt");

            Analytics.CustomEvent(
                ShareSongEventName,
                new Dictionary<string, object>
                {
                    { UserId, p_userSong.UserProfileGuid },
                    { SongName, p_userSong.SongInfo.SongName },
                    { AlbumName, p_userSong.SongInfo.MovieName },
                    { ShareTime, shareTime }
                });
        }

        /// <summary>
        /// Spells an integer in English words by recursion. It peels off millions, thousands and
        /// hundreds, spelling each group count with a recursive call. If earlier words exist, it
        /// adds "and" before a remainder under 100. Example 1234: "one thousand " leaves 234, which
        /// gives "two hundred " and leaves 34, which gives "and thirty-four". The result is "one
        /// thousand two hundred and thirty-four".
        /// </summary>
        static string NumberToWords(int number)
        {
            if (number == 0)
                return "zero";

            // Negative input recurses on the absolute value. int.MinValue has no positive
            // counterpart, so Math.Abs throws OverflowException for it.
            if (number < 0)
                return "minus " + NumberToWords(Math.Abs(number));
            string words = "";

            // Each group keeps its trailing space, so round numbers end with a space: 2000 gives
            // "two thousand " and 100 gives "one hundred ".
            if ((number / 1000000) > 0)
            {
                words += NumberToWords(number / 1000000) + " million ";
                number %= 1000000;
            }
            if ((number / 1000) > 0)
            {
                words += NumberToWords(number / 1000) + " thousand ";
                number %= 1000;
            }
            if ((number / 100) > 0)
            {
                words += NumberToWords(number / 100) + " hundred ";
                number %= 100;
            }
            if (number > 0)
            {
                if (words != "")
                    words += "and ";
                var unitsMap = new[] { "zero", "one", "two", "three", "four", "five", "six", "seven", "eight", "nine", "ten", "eleven", "twelve", "thirteen", "fourteen", "fifteen", "sixteen", "seventeen", "eighteen", "nineteen" };
                var tensMap = new[] { "zero", "ten", "twenty", "thirty", "forty", "fifty", "sixty", "seventy", "eighty", "ninety" };

                // Values under 20 use the irregular unit names. Larger values join a tens word and
                // a hyphenated unit: 40 gives "forty" and 47 gives "forty-seven".
                if (number < 20)
                    words += unitsMap[number];
                else
                {
                    words += tensMap[number / 10];
                    if ((number % 10) > 0)
                        words += "-" + unitsMap[number % 10];
                }
            }
            return words;
        }
    }
}
