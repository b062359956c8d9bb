/*
 * Implements the same analytics interface but sends nothing to Unity Analytics. The search,
 * playback, login, logout and share methods do nothing at all. The points purchase, ad watch, song
 * load, purchase result and listen length methods only write a log line naming the method.
 * Engagement timing still runs locally, so GetEngagementSession keeps returning elapsed seconds.
 */
using System;
using UnityEngine;
using briraTix.Dalnodex.Models;

namespace briraTix.Dalnodex.DalnodexAnalytics
{
	public class AnalyticsManagerSink : AnalyticsManagerInterface
	{
        /// <summary>
        /// Set when the class is first initialized, so GetEngagementSession measures from then even
        /// if TrackTimeEngage is never called.
        /// </summary>
        private static DateTime EngagementStartTime = DateTime.Now;

        public void SearchEvent(bool p_searchSuccess, int p_searchResultCount,
			float p_searchResponceTimeSeconds, bool ServerFailure,
			string p_searchString)
		{
		}

		public void SearchSelectEvent(int p_searchCountBeforeSelect)
		{
		}

		public void SongPlaybackEvent(UserSong p_userSong)
		{
		}

		public void PointsPurchase(string p_purchaseID, bool p_success, string p_details)
		{
			Debug.Log ("AnalyticsManagerSink PointsPurchase");
		}

		public void AdWatchAttempt(bool p_adCompleted)
		{
			Debug.Log ("AnalyticsManagerSink AdWatchAttempt");
		}

        public void SongLoad(string p_songId, int p_loadCount)
		{
			Debug.Log ("AnalyticsManagerSink SongLoad");
		}

		public void SongPurchasePassFail(int p_purchaseState,
                                         int p_searchCount,
                                         int p_previewCount,
                                         TimeSpan p_searchTime)
        {
			Debug.Log ("AnalyticsManagerSink SongPurchasePassFail");
		}

        public void ListenFinishLength(string p_songID,
                                        float p_currentMinutesSpentListening,
                                        float p_cumulativeMinutesSpentListening)
        {
			Debug.Log ("AnalyticsManagerSink ListenFinishLength");
		}

        /// <summary>
        /// The flag is ignored: both true and false reset the start time. A stop call therefore
        /// restarts the session clock, and no length is reported anywhere.
        /// </summary>
        public void TrackTimeEngage(bool StartLogTorF)
		{
            EngagementStartTime = System.DateTime.Now;
		}       
        
        public void LoginEvent(TimeSpan p_loginTime)
        {
        }

        public void LogoutEvent()
        {
        }

        public void ShareSongEvent(UserSong p_userSong)
        {
        }

        public double GetEngagementSession()
        {
            return (DateTime.Now - EngagementStartTime).TotalSeconds;
        }
	}
}
