/*
 * Keeps each user's per-song state in user_song, where a row is keyed by user profile GUID and
 * server GUID. Reads join that state with the tab_data catalogue. Writes are SQLite upserts:
 * AddSong overwrites the whole row, and SaveColumn sets one column.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using briraTix.Dalnodex.Models;

namespace briraTix.Dalnodex.DataAccess
{
    /// <summary>
    /// Each user's state of a song (favourite, completed, the downloaded file), read back joined
    /// with the catalogue that TabDataDao keeps.
    /// </summary>
    public class UserSongDao : BaseDAO
    {
        public List<UserSong> GetUserLocalPurchasedSongs(UserProfile profile)
        {
            // The inner join in ReadUserSongs leaves out any user song whose server GUID has no
            // tab_data row.
            return ReadUserSongs("u.user_profile_guid = @0", profile.ProfileGuid);
        }

        /// <summary>
        /// Null when the user has no such song or the catalogue lacks it.
        /// </summary>
        public UserSong GetUserSong(UserProfile profile, SongInfo song)
        {
            // The two values bind to @0 and @1 in the condition in this order.
            return ReadUserSongs("u.user_profile_guid = @0 AND u.server_guid = @1", profile.ProfileGuid, song.ServerGUID).FirstOrDefault();
        }

        /// <summary>
        /// The catalogue's song with this server GUID, or null.
        /// </summary>
        public SongInfo GetUserSongInfo(string serverGUID)
        {
            // ReadSongInfo reads the reader's current row, so it runs only after Read has returned
            // true.
            SongInfo song = null;
            ReadData("SELECT * FROM tab_data WHERE server_guid = @0", () =>
            {
                if (dbReader.Read())
                {
                    song = ReadSongInfo();
                }
            }, null, serverGUID);
            return song;
        }

        /// <summary>
        /// The path of the user's downloaded (encrypted) song file, or null.
        /// </summary>
        public string GetFilePath(UserSong song)
        {
            string path = null;
            // Only user_song is read here, so a path is found even when the catalogue lacks the
            // song, unlike in GetUserSong.
            ReadData("SELECT local_file_path FROM user_song WHERE user_profile_guid = @0 AND server_guid = @1", () =>
            {
                if (dbReader.Read())
                {
                    path = Text("local_file_path");
                }
            }, null, song.UserProfileGuid, song.SongInfo.ServerGUID);
            return path;
        }

        public void SaveSong(UserSong song)
        {
            PerformNonQueryTransaction(() => AddSong(song));
        }

        public void SaveSongList(List<UserSong> songs)
        {
            // An empty list opens no transaction.
            if (songs.Count == 0)
            {
                return;
            }
            // All the songs are saved inside a single PerformNonQueryTransaction call.
            PerformNonQueryTransaction(() => songs.ForEach(AddSong));
        }

        public void SaveFilePath(UserSong song)
        {
            // The column names passed here are fixed literals and are placed into the SQL text
            // unchanged.
            SaveColumn(song, "local_file_path", song.LocalFilePath);
        }

        public void SaveFavorite(UserSong song)
        {
            SaveColumn(song, "favorite", song.FavoriteFlag);
        }

        public void SaveCompleted(UserSong song)
        {
            SaveColumn(song, "is_completed", song.isCompleted);
        }

        /// <summary>
        /// Sets one column of the user's song, adding the song to the user's when it is not there yet.
        /// </summary>
        private void SaveColumn(UserSong song, string column, object value)
        {
            // The upsert needs a unique key on (user_profile_guid, server_guid). For a new pair it
            // inserts a row with only this column set. For an existing pair it sets only this
            // column, through excluded.
            PerformNonQueryTransaction(() => AddStatement("INSERT INTO user_song (user_profile_guid, server_guid, " + column + ") VALUES (@0, @1, @2) ON CONFLICT (user_profile_guid, server_guid) DO UPDATE SET " + column + " = excluded." + column,
                song.UserProfileGuid, song.SongInfo.ServerGUID, value));
        }

        /// <summary>
        /// A song saved without a file path keeps the path already stored for it.
        /// </summary>
        private void AddSong(UserSong song)
        {
            // favorite, transaction_date and is_completed are always overwritten. COALESCE keeps
            // the stored local_file_path when the new one is null; for example, saving with path
            // null over a stored path leaves that path as it was.
            AddStatement("INSERT INTO user_song (user_profile_guid, server_guid, favorite, transaction_date, local_file_path, is_completed) VALUES (@0, @1, @2, @3, @4, @5) "
                + "ON CONFLICT (user_profile_guid, server_guid) DO UPDATE SET favorite = excluded.favorite, transaction_date = excluded.transaction_date, "
                + "local_file_path = COALESCE(excluded.local_file_path, local_file_path), is_completed = excluded.is_completed",
                song.UserProfileGuid, song.SongInfo.ServerGUID, song.FavoriteFlag, DateText(song.TransactionDate), song.LocalFilePath, song.isCompleted);
        }

        private List<UserSong> ReadUserSongs(string condition, params object[] values)
        {
            var songs = new List<UserSong>();
            ReadData("SELECT * FROM user_song u JOIN tab_data t ON t.server_guid = u.server_guid WHERE " + condition, () =>
            {
                while (dbReader.Read())
                {
                    songs.Add(new UserSong
                    {
                        UserProfileGuid = Text("user_profile_guid"),
                        FavoriteFlag = Flag("favorite"),
                        TransactionDate = SafeDateTimeParse(Text("transaction_date")),
                        LocalFilePath = Text("local_file_path"),
                        isCompleted = Flag("is_completed"),
                        SongInfo = ReadSongInfo()
                    });
                }
            }, null, values);
            return songs;
        }

        /// <summary>
        /// The tags text is split on commas and each name is parsed with Enum.Parse, which throws
        /// on a name the enum lacks. A null or empty value gives an empty list.
        /// </summary>
        private SongInfo ReadSongInfo()
        {
            return new SongInfo
            {
                ServerGUID = Text("server_guid"),
                SongName = Text("song_name"),
                Artist = Text("artist"),
                MovieName = Text("movie_name"),
                MusicDirector = Text("music_director"),
                Year = Number("year"),
                AlbumArtUrl = Text("album_art_url"),
                AlbumArtThumbnailURI = Text("album_art_thumbnail_uri"),
                Lyricist = Text("lyricist"),
                Language = Text("language"),
                TagList = (Text("tags") ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries).Select(System.Enum.Parse<SongInfo.TagName>).ToList(),
                IsLessonFlag = Flag("is_lesson"),
                IsInAlbum = Flag("is_in_album"),
                IsPremium = Flag("is_premium")
            };
        }
    }
}
