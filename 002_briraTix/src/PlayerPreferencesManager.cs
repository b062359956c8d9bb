/*
 * Persists app settings, per-user flags and per-song counters in Unity PlayerPrefs, each behind a
 * static property or method with its own key, and keeps a JSON list of practice session analytics
 * under one key. When their key is missing, many getters write their default and save it, while
 * others just return the default without storing anything. Most setters call PlayerPrefs.Save at
 * once. The song play count, the session list, the max stored songs, the free subscription date
 * and the region only change PlayerPrefs in memory and rely on a later Save. UpdateSessionData and
 * RemoveSessionFromList each load the whole session list, change it and write it all back, while
 * GetSessionListForID only reads it.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using briraTix.Login;
using briraTix.Dalnodex.DalnodexAnalytics;
using UnityEngine;

public static class PlayerPreferencesManager
{
    /// <summary>
    /// JsonUtility serializes objects rather than bare lists, so the stored sessions are wrapped in
    /// this class; this one list holds the sessions of every user.
    /// </summary>
    [Serializable]
    public class PlayerPrefsSessionsData
    {
        public List<PlayAnalytics> ListOfStoredSessions = new List<PlayAnalytics>();
    }
    
    /// <summary>
    /// Keys and defaults for each stored value. Keys with a {0} placeholder, and those used as
    /// prefixes, are combined with an email, a version or an axis suffix.
    /// </summary>
    private static readonly string VolumeSettingKey = "VolumeSetting";
    private static readonly float VolumeSettingDefault = 1f;
    private static readonly string MaxStoredSongsKey = "MaxStoredSongs";
    private static readonly string MusicMutedKey = "MusicMuted";
    private static readonly bool MusicMutedDefault = false;
    private static readonly string UserLoggedOutKey = "UserLoggedOut";
    private static readonly int UserLoggedOutDefault = 0;
    /// <summary>
    /// Formatted with the user's email, so each account keeps its own accepted legal text id; -1
    /// stands for none accepted.
    /// </summary>
    private static readonly string LoginNameAcceptedLegalPostKey = "{0}_AcceptedLegal";
    private static readonly int LoginNameAcceptedLegalPostDefault = -1;
    private static readonly string LoginSocialNetworkKey = "LoginNetwork";
    private static readonly SocialNetwork LoginSocialNetworkDefault = SocialNetwork.NONE;
    private static readonly string SearchLanguageKey = "DefaultSearchLanguage";
    private static readonly string SearchLanguageDefault = "all";
    /// <summary>
    /// Formatted with "_X" or "_Y", giving the two keys "PositionFPS_X" and "PositionFPS_Y".
    /// </summary>
    private static readonly string FPSLastPositionKey = "PositionFPS{0}";
    private static readonly string FPSLastPositionKeyExtensionX = "_X";
    private static readonly string FPSLastPositionKeyExtensionY = "_Y";
    private static readonly Vector2 FPSLastPositionDefault = new Vector2(10f, 10f);
    private static readonly string ServerOffsetKey = "ServerOffset";
    private static readonly string ShouldCheckVersionUpdateBaseKey = "ShouldCheckVersionUpdate";
    private static readonly bool ShouldCheckVersionUpdateDefault = true;
    private static readonly string EmailRegForNotifcationsPre = "RegisteredForNotifications";
    private static readonly int EmailRegForNotifcationsDefault = 0;
    private static readonly string TotalPlaytimeCountSecondsKey = "PlaytimeCountSeconds";
    private static readonly int TotalPlaytimeCountSecondsDefault = 0;
    private static readonly string TotalPlaytimeCountUpdateIndexSentKey = "PostedNoticeForPlaytime";
    private static readonly int TotalPlaytimeCountUpdateIndexSentDefault = 0;
    private static readonly string LastLoggedEmailKey = "LastLoggedInEmail";
    private static readonly string LastLoggedEmailDefault = string.Empty;
    private static readonly string LastLoggedDeviceKey = "LastLoggedInDevice";
    private static readonly string LastLoggedDeviceDefault = string.Empty;
    private static readonly string LastLoggedSessionTimeKey = "LastLoggedSessionTime";
    private static readonly int LastLoggedSessionTimeDefault = 0;
    private static readonly string PlayerRatedAppKey = "PlayerRatedApp";
    private static readonly bool PlayerRatedAppDefault = false;
    private static readonly string IsFirstTimeInPlaybackKey = "IsFirstTimeInPlayback";
    private static readonly bool IsFirstTimeInPlaybackDefault = true;
    private static readonly string SubscriptionsFreeEndDateKey = "SubscriptionsFreeEndDate";
    private static readonly string LastRegionKey = "LastRegion";

    /// <summary>
    /// A single key holds the whole session list as the JSON of PlayerPrefsSessionsData.
    /// </summary>
    private static readonly string StoredSessionToSendKey = "ListOfStoredSessions";

    private static readonly string AssignmentCountKey = "AssignmentCountSinceLastLogin";
    private static readonly int AssignmentCountDefault = 0;

    #region Getters and Setters

    public static float VolumeSetting
    {
        get
        {
            // On the first read the default is also stored and saved, so later HasKey checks find
            // the key.
            if (PlayerPrefs.HasKey(VolumeSettingKey))
            {
                return PlayerPrefs.GetFloat(VolumeSettingKey);
            }
                
            PlayerPrefs.SetFloat(VolumeSettingKey, VolumeSettingDefault);
            PlayerPrefs.Save();
            return VolumeSettingDefault;
        }

        set
        {
            PlayerPrefs.SetFloat(VolumeSettingKey, value);
            PlayerPrefs.Save();
        }
    }

    /// <summary>
    /// The key is the base key followed by the version text, so "1.2" gives
    /// "ShouldCheckVersionUpdate1.2" and each version has its own flag. The first query for a
    /// version stores 1 and returns true. After that the stored value decides, so
    /// SetIfShouldCheckUpdateForVersion(version, false) makes later queries return false.
    /// </summary>
    public static bool ShouldCheckUpdateForVersion( string p_version ) {
        if ( PlayerPrefs.HasKey( ShouldCheckVersionUpdateBaseKey + p_version ) ) {
            return PlayerPrefs.GetInt( ShouldCheckVersionUpdateBaseKey + p_version ) > 0;
        }

        PlayerPrefs.SetInt( ShouldCheckVersionUpdateBaseKey + p_version, 1 );
        PlayerPrefs.Save( );

        return true;
    }

    public static void SetIfShouldCheckUpdateForVersion( string version, bool shouldUpdate ) {
        PlayerPrefs.SetInt( ShouldCheckVersionUpdateBaseKey + version, shouldUpdate ? 1 : 0 );
        PlayerPrefs.Save( );
    }

    public static bool IsFirstTimeInPlayback
    {
        get
        {
            if (PlayerPrefs.HasKey(IsFirstTimeInPlaybackKey))
            {
                return PlayerPrefs.GetInt(IsFirstTimeInPlaybackKey) > 0;
            }

            PlayerPrefs.SetInt(IsFirstTimeInPlaybackKey, 1);
            PlayerPrefs.Save();
            return true;
        }
        set
        {
            PlayerPrefs.SetInt(IsFirstTimeInPlaybackKey, value ? 1 : 0);
            PlayerPrefs.Save();
        }
    }

    public static bool MusicMuted
    {
        get
        {
            if (PlayerPrefs.HasKey(MusicMutedKey))
            {
                return PlayerPrefs.GetInt(MusicMutedKey) > 0;
            }

			// Convert.ToInt32(false) stores 0, and any positive stored value reads back as true.
			PlayerPrefs.SetInt(MusicMutedKey, Convert.ToInt32(MusicMutedDefault));
            PlayerPrefs.Save();
            return MusicMutedDefault;
        }
        set
        {
            PlayerPrefs.SetInt(MusicMutedKey, value == false ? 0 : 1);
            PlayerPrefs.Save();
        }
    }

    /// <summary>
    /// A missing key and a stored 0 both count as not registered; the setter below only ever writes
    /// 1 for the given email.
    /// </summary>
    public static bool HasUserRegisteredForNotifications(string email) {
        string key = EmailRegForNotifcationsPre + email;
        return PlayerPrefs.HasKey( key ) && PlayerPrefs.GetInt( key ) != EmailRegForNotifcationsDefault;
    }

    public static void SetUserRegisteredFroNotifications(string email) {
        PlayerPrefs.SetInt( EmailRegForNotifcationsPre + email, 1 );
        PlayerPrefs.Save( );
    }

    public static SocialNetwork LastLoginSocialNetwork
    {
        get
        {
            // The enum is stored as its int value and cast back. When the key is absent the
            // default is returned but not written.
            if(PlayerPrefs.HasKey(LoginSocialNetworkKey))
                return (SocialNetwork)PlayerPrefs.GetInt(LoginSocialNetworkKey);
            else
                return LoginSocialNetworkDefault;
        }
        set
        {
            PlayerPrefs.SetInt(LoginSocialNetworkKey, (int) value);
            PlayerPrefs.Save();
        }
    }
    public static bool UserLoggedOut
    {
        // Reads false both when the key is missing and when 0 is stored.
        get { return PlayerPrefs.HasKey(UserLoggedOutKey) && PlayerPrefs.GetInt(UserLoggedOutKey) != UserLoggedOutDefault; }
        set
        {
            PlayerPrefs.SetInt( UserLoggedOutKey, value ? 1 : 0 );
            PlayerPrefs.Save();
        }
    }

    public static int AssignmentCountSinceLastLogin
    {
        get
        {
            // A missing key yields 0 without the key being written.
            if(PlayerPrefs.HasKey(AssignmentCountKey))
                return PlayerPrefs.GetInt(AssignmentCountKey);
            return AssignmentCountDefault;
        }
        set
        {
            PlayerPrefs.SetInt(AssignmentCountKey, value);
            PlayerPrefs.Save();
        }
    }

    public static TimeSpan ServerOffset
    {
        get
        {
            // Stored with TimeSpan.ToString and read back with TimeSpan.Parse, so 1 h 30 min is
            // kept as "01:30:00". With no key the offset is zero.
            if (PlayerPrefs.HasKey(ServerOffsetKey))
                return TimeSpan.Parse(PlayerPrefs.GetString(ServerOffsetKey));
            else
                return new TimeSpan();
        }
        set
        {
            PlayerPrefs.SetString(ServerOffsetKey, value.ToString());
            PlayerPrefs.Save();
        }
    }

    public static Vector2 FPSLastPosition
    {
        get
        {
            // Only the X key is checked here. Y is read with GetFloat, which returns 0 when its
            // own key is missing. The setter always writes both keys together.
            if(PlayerPrefs.HasKey(string.Format(FPSLastPositionKey, FPSLastPositionKeyExtensionX)))
                return new Vector2
                {
                    x = PlayerPrefs.GetFloat(string.Format(FPSLastPositionKey, FPSLastPositionKeyExtensionX)),
                    y = PlayerPrefs.GetFloat(string.Format(FPSLastPositionKey, FPSLastPositionKeyExtensionY))
                };
            else
                return FPSLastPositionDefault;
        }
        set
        {
            PlayerPrefs.SetFloat(string.Format(FPSLastPositionKey, FPSLastPositionKeyExtensionX), value.x);
            PlayerPrefs.SetFloat(string.Format(FPSLastPositionKey, FPSLastPositionKeyExtensionY), value.y);
            PlayerPrefs.Save();
        }
    }

    /// <summary>
    /// Returns -1 for an empty email or for an email with nothing stored, which is below any id
    /// that UserAcceptedLegal will store.
    /// </summary>
    public static int WhatIdHasUserAccepted( string p_email ) {
        if ( string.IsNullOrEmpty( p_email ) ) {
            Debug.LogError( "UserAcceptedLegalId email was empty!" );
            return LoginNameAcceptedLegalPostDefault;
        }

        string key = string.Format( LoginNameAcceptedLegalPostKey, p_email );

        if ( PlayerPrefs.HasKey( key ) ) {
            return PlayerPrefs.GetInt( key );
        }

        return LoginNameAcceptedLegalPostDefault;
    }

    public static void UserAcceptedLegal( string p_email, int p_legalTextId ) {
        if ( string.IsNullOrEmpty( p_email ) ) {
            Debug.LogError( "UserAcceptedLegal email was empty!" );
            return;
        }
        // Negative ids are rejected, so the stored value is either absent or a non-negative id.
        if ( p_legalTextId < 0 ) {
            Debug.LogError( "p_legalTextId was < 0!" );
            return;
        }

        string key = string.Format( LoginNameAcceptedLegalPostKey, p_email );
        int oldStoredTermsId = LoginNameAcceptedLegalPostDefault;
        
        if( PlayerPrefs.HasKey( key ) ) {
            oldStoredTermsId = PlayerPrefs.GetInt( key );
        }

        // The stored id only grows: with 3 stored, a call with 2 changes nothing and a call with 5
        // stores 5. Because the fallback is -1, id 0 is stored on the first call.
        if ( p_legalTextId > oldStoredTermsId ) {
            PlayerPrefs.SetInt( key, p_legalTextId );
            PlayerPrefs.Save();
        }
    }

    /// <summary>
    /// Unlike FPSLastPosition, each axis here checks its own key and falls back to its own default
    /// of 10.
    /// </summary>
    public static float FPSLastPositionX
    {
        get
        {
            if(PlayerPrefs.HasKey(string.Format(FPSLastPositionKey, FPSLastPositionKeyExtensionX)))
                return PlayerPrefs.GetFloat(string.Format(FPSLastPositionKey, FPSLastPositionKeyExtensionX));
            else
                return FPSLastPositionDefault.x;
        }
    }

    public static float FPSLastPositionY
    {
        get
        {
            if (PlayerPrefs.HasKey(string.Format(FPSLastPositionKey, FPSLastPositionKeyExtensionY)))
                return PlayerPrefs.GetFloat(string.Format(FPSLastPositionKey, FPSLastPositionKeyExtensionY));
            else
                return FPSLastPositionDefault.y;
        }
    }

    /// <summary>
    /// Returns the count after the increment, so the first play returns 1 and the second 2. Nothing
    /// is saved to disk here; this relies on a later Save.
    /// </summary>
    public static int IncrementSongIDPlayCount(string songID)
    {
        // Per-song counter key, separate from the "CompleteTime_" keys that hold listening
        // minutes.
        string key = "SongID_" + songID;
        if (PlayerPrefs.HasKey(key))
        {
            var songsPlayCount = PlayerPrefs.GetInt(key);
            PlayerPrefs.SetInt(key, songsPlayCount + 1);
            return songsPlayCount + 1;
        }
        else
        {
            PlayerPrefs.SetInt(key, 1);
            return 1;
        }
    }

    public static void AddTimeListeningToSong(string songId, float addMinutes)
    {
        // Minutes accumulate per song: adding 2.5 and then 1.5 leaves 4. TimeListeningToSong reads
        // the same key and returns 0 when nothing has been added yet.
        string key = "CompleteTime_" + songId;
        if (PlayerPrefs.HasKey(key))
        {
            var timePlayed = PlayerPrefs.GetFloat(key);
            PlayerPrefs.SetFloat(key, addMinutes + timePlayed);
        }
        else
        {
            PlayerPrefs.SetFloat(key, addMinutes);
        }

        PlayerPrefs.Save();
    }

    public static float TimeListeningToSong(string songId)
    {
        string key = "CompleteTime_" + songId;
        if (PlayerPrefs.HasKey(key))
        {
            return PlayerPrefs.GetFloat(key);
        }
        else
        {
            return 0;
        }
    }


    public static int TotalPlaytimeCountUpdateIndexSent
    {
        get
        {
            if (PlayerPrefs.HasKey(TotalPlaytimeCountUpdateIndexSentKey)) {
                return PlayerPrefs.GetInt(TotalPlaytimeCountUpdateIndexSentKey);
            }
            // On the first read the default 0 is written and saved. Any exception from that is
            // logged and rethrown with its original stack.
            try {
                PlayerPrefs.SetInt(TotalPlaytimeCountUpdateIndexSentKey, TotalPlaytimeCountUpdateIndexSentDefault);
                PlayerPrefs.Save();
            } catch(Exception e) {
                Debug.LogError("Exception");
                Debug.LogError(e);
                throw;
            }
            return TotalPlaytimeCountUpdateIndexSentDefault;
        }
        set
        {
            PlayerPrefs.SetInt(TotalPlaytimeCountUpdateIndexSentKey, value);
            PlayerPrefs.Save();
        }
    }

    public static int TotalPlaytimeCountSeconds
    {
        get
        {
            // Returns 0 when the key is missing, without writing it.
            if (PlayerPrefs.HasKey(TotalPlaytimeCountSecondsKey))
            {
                return PlayerPrefs.GetInt(TotalPlaytimeCountSecondsKey);
            }
            return TotalPlaytimeCountSecondsDefault;
        }
        set
        {
            PlayerPrefs.SetInt(TotalPlaytimeCountSecondsKey, value);
            PlayerPrefs.Save();
        }
    }

    public static string DefaultLanguage
    {
        get
        {
            // "all" is stored, saved and returned when no search language has been set.
            if (PlayerPrefs.HasKey(SearchLanguageKey))
            {
                return PlayerPrefs.GetString(SearchLanguageKey);
            }
            else
            {
                PlayerPrefs.SetString(SearchLanguageKey, SearchLanguageDefault);
                PlayerPrefs.Save();
                return SearchLanguageDefault;
            }
        }
        set
        {
            PlayerPrefs.SetString(SearchLanguageKey, value);
            PlayerPrefs.Save();
        }
    }

    /// <summary>
    /// This getter, like LastDevice and LastSessionTime below, stores and saves its default on the
    /// first read when the key is absent.
    /// </summary>
    public static string LastEmail
    {
        get
        {
            if (PlayerPrefs.HasKey(LastLoggedEmailKey))
            {
                return PlayerPrefs.GetString(LastLoggedEmailKey);
            }
            else
            {
                PlayerPrefs.SetString(LastLoggedEmailKey, LastLoggedEmailDefault);
                PlayerPrefs.Save();
                return LastLoggedEmailDefault;
            }
        }
        set
        {
            PlayerPrefs.SetString(LastLoggedEmailKey, value);
            PlayerPrefs.Save();
        }
    }

    public static string LastDevice
    {
        get
        {
            if (PlayerPrefs.HasKey(LastLoggedDeviceKey))
            {
                return PlayerPrefs.GetString(LastLoggedDeviceKey);
            }
            else
            {
                PlayerPrefs.SetString(LastLoggedDeviceKey, LastLoggedDeviceDefault);
                PlayerPrefs.Save();
                return LastLoggedDeviceDefault;
            }
        }
        set
        {
            PlayerPrefs.SetString(LastLoggedDeviceKey, value);
            PlayerPrefs.Save();
        }
    }

    public static int LastSessionTime
    {
        get
        {
            if (PlayerPrefs.HasKey(LastLoggedSessionTimeKey))
            {
                return PlayerPrefs.GetInt(LastLoggedSessionTimeKey);
            }
            else
            {
                PlayerPrefs.SetInt(LastLoggedSessionTimeKey, LastLoggedSessionTimeDefault);
                PlayerPrefs.Save();
                return LastLoggedSessionTimeDefault;
            }
        }
        set
        {
            PlayerPrefs.SetInt(LastLoggedSessionTimeKey, value);
            PlayerPrefs.Save();
        }
    }

    public static bool PlayerRatedApp
    {
        get
        {
            if (PlayerPrefs.HasKey(PlayerRatedAppKey))
            {
                return PlayerPrefs.GetInt(PlayerRatedAppKey) > 0;
            }

            PlayerPrefs.SetInt(PlayerRatedAppKey, Convert.ToInt32(PlayerRatedAppDefault));
            PlayerPrefs.Save();
            return PlayerRatedAppDefault;
        }
        set
        {
            PlayerPrefs.SetInt(PlayerRatedAppKey, value == false ? 0 : 1);
            PlayerPrefs.Save();
        }
    }

    #endregion

    #region Lesson Analytics Prefs

    /// <summary>
    /// Returns a new list built from the stored sessions by exact email match, or an empty list
    /// when no store exists. Changes made to the returned list are not written back.
    /// </summary>
    public static List<PlayAnalytics> GetSessionListForID(string p_userEmail)
    {
        List<PlayAnalytics> SessionsList = new List<PlayAnalytics>();

        if (PlayerPrefs.HasKey(StoredSessionToSendKey))
        {
            SessionsList = JsonUtility.FromJson<PlayerPrefsSessionsData>(PlayerPrefs.GetString(StoredSessionToSendKey))
                .ListOfStoredSessions.Where(session => session.userEmail == p_userEmail).ToList();
            
        }
        return SessionsList;
    }

    public static void UpdateSessionData(string p_userEmail, string p_songID, int p_lessionID, string p_dateTime, int p_sessionTime, int p_playAlongTime, bool p_playedFullSong)
    {
        // Seeds an empty store so that the read below always has JSON to parse.
        if (!PlayerPrefs.HasKey(StoredSessionToSendKey))
        {
            PlayerPrefs.SetString(StoredSessionToSendKey, JsonUtility.ToJson(new PlayerPrefsSessionsData()));
        }

        PlayerPrefsSessionsData sessionsData =
            JsonUtility.FromJson<PlayerPrefsSessionsData>(PlayerPrefs.GetString(StoredSessionToSendKey));
        // Entries are matched by email and practice date only, so a call with another song or
        // lesson on the same date updates that same entry. SingleOrDefault throws if more than one
        // stored entry matches.
        PlayAnalytics playSession = sessionsData.ListOfStoredSessions.SingleOrDefault(s => s.userEmail == p_userEmail && s.formatedDateOfPratice == p_dateTime);

        if (playSession == null)
        {
            playSession = new PlayAnalytics
            {
                userEmail = p_userEmail,
                songID = p_songID,
                lessonID = p_lessionID,
                formatedDateOfPratice = p_dateTime,
            };
            playSession.playAlongTime = p_playAlongTime;
            // A new entry starts with totalPracticeTime at 0, so this equals assigning
            // p_sessionTime.
            playSession.totalPracticeTime += p_sessionTime;
            Debug.Log( $"Session Empty: {playSession.totalPracticeTime} {playSession.playAlongTime} playedFullSong {p_playedFullSong.ToString()}" );
            // Copies the live playback flags onto the new entry, then the caller's own flag. This
            // requires PlaybackAnalyticsManager.Instance to exist, or it throws.
            SetAnalyticData(playSession);
            playSession.playedFullSong = p_playedFullSong;
            sessionsData.ListOfStoredSessions.Add(playSession);
        }
        else
        {
            // An existing entry is overwritten, not added to, so callers pass running totals:
            // sending 120 and then 300 leaves 300. Its songID and lessonID also stay as first
            // stored.
            playSession.playAlongTime = p_playAlongTime;
            playSession.totalPracticeTime = p_sessionTime;
            playSession.playedFullSong = p_playedFullSong;
            Debug.Log( $"Session Not Empty: {playSession.totalPracticeTime} {playSession.playAlongTime}" );
        }

        // The whole list is written back to PlayerPrefs, but nothing is saved to disk here.
        PlayerPrefs.SetString(StoredSessionToSendKey, JsonUtility.ToJson(sessionsData));
    }
    
    /// <summary>
    /// Copies the live session's flags and counters from PlaybackAnalyticsManager.Instance.
    /// sectionLoops is copied into a new list, so later changes to the live list do not alter the
    /// stored entry.
    /// </summary>
    public static void SetAnalyticData(PlayAnalytics session)
    {
        session.loopedSection = PlaybackAnalyticsManager.Instance.playAnalytics.loopedSection;
        session.recordingCreated = PlaybackAnalyticsManager.Instance.playAnalytics.recordingCreated;
        session.usedMetronome = PlaybackAnalyticsManager.Instance.playAnalytics.usedMetronome;
        session.sectionLoops = PlaybackAnalyticsManager.Instance.playAnalytics.sectionLoops.ToList();
        session.playedFullSong = PlaybackAnalyticsManager.Instance.playAnalytics.playedFullSong;
        session.speed = PlaybackAnalyticsManager.Instance.playAnalytics.speed;
        session.tempo = PlaybackAnalyticsManager.Instance.playAnalytics.tempo;
        session.numberOfShares = PlaybackAnalyticsManager.Instance.playAnalytics.numberOfShares;
    }

    public static void RemoveSessionFromList(string p_userEmail, string p_songID, int p_lessionID, string p_dateTime)
    {
        // Unlike UpdateSessionData, removal matches all four fields and drops every matching
        // entry, and it does not seed the store first.
        PlayerPrefsSessionsData sessionsData = JsonUtility.FromJson<PlayerPrefsSessionsData>(PlayerPrefs.GetString(StoredSessionToSendKey));
        sessionsData.ListOfStoredSessions.RemoveAll(s => s.userEmail == p_userEmail && s.songID == p_songID && s.lessonID == p_lessionID && s.formatedDateOfPratice == p_dateTime);
       
        PlayerPrefs.SetString(StoredSessionToSendKey, JsonUtility.ToJson(sessionsData));
    }
    #endregion

    #region Stored Songs Key
    /// <summary>
    /// Returns 50 when nothing is stored, without writing it. The setter below does not call Save.
    /// </summary>
    public static int GetMaxStoredSongs()
    {
        if (PlayerPrefs.HasKey(MaxStoredSongsKey))
            return PlayerPrefs.GetInt(MaxStoredSongsKey);

        return 50;
    }
    
    public static void SaveMaxStoredSongs(int maxStoredSongs)
    {
        PlayerPrefs.SetInt(MaxStoredSongsKey, maxStoredSongs);
    }
   
    
    #endregion
    
    #region FreeSubscriptions Key
    /// <summary>
    /// The date is written with DateTime.ToString and read with DateTime.Parse, both using the
    /// current culture's format. DateTime.MinValue is returned when no date is stored.
    /// </summary>
    public static DateTime GetSubscriptionFreeEndDate()
    {
        if (PlayerPrefs.HasKey(SubscriptionsFreeEndDateKey))
            return DateTime.Parse(PlayerPrefs.GetString(SubscriptionsFreeEndDateKey));

        return DateTime.MinValue;
    }
    
    public static void SaveSubscriptionFreeEndDate(DateTime freeSubscriptionDate)
    {
        PlayerPrefs.SetString(SubscriptionsFreeEndDateKey, freeSubscriptionDate.ToString());
    }
    #endregion
    
    #region Regions
    /// <summary>
    /// Returns an empty string when no region has been stored.
    /// </summary>
    public static string GetLastUserRegion()
    {
        if (PlayerPrefs.HasKey(LastRegionKey))
            return PlayerPrefs.GetString(LastRegionKey);

        return "";
    }
    
    public static void SetLastUserRegion(string userRegion)
    {
        PlayerPrefs.SetString(LastRegionKey, userRegion.ToString());
    }
    #endregion
}
