/*
 * Declares the analytics calls for searches, search selections, song playback and loads, point
 * purchases, listening time, engagement timing, login, logout, shares and the engagement session,
 * so that callers report these events through one interface whichever implementation receives
 * them.
 */
using System;
using briraTix.Dalnodex.Models;

namespace briraTix.Dalnodex.DalnodexAnalytics
{
	/// <summary>
	/// The analytics calls the controllers make; AnalyticsManager sends them, AnalyticsManagerSink
	/// drops them.
	/// </summary>
	public interface AnalyticsManagerInterface
	{
		void SearchEvent(bool p_searchSuccess, int p_searchResultCount,
			float p_searchResponceTimeSeconds, bool ServerFailure,
			string p_searchString);

		void SearchSelectEvent(int p_searchCountBeforeSelect);

		void SongPlaybackEvent(UserSong p_userSong);

		void PointsPurchase(string p_purchaseID, bool p_success, string p_details);

		void SongLoad(string p_songId, int p_loadCount);

		/// <summary>
		/// Takes the minutes of the current listen and the running total as separate values, so a
		/// caller reports both on each call.
		/// </summary>
		void ListenFinishLength(string p_songID, float p_currentMinutesSpentListening, float p_cumulativeMinutesSpentListening);

		void TrackTimeEngage(bool StartLogTorF);

		void LoginEvent(TimeSpan p_loginTime);

		void LogoutEvent();

		void ShareSongEvent(UserSong p_userSong);

		double GetEngagementSession();
	}
}
