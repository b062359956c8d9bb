using System.Collections.Generic;
using briraTix.Dalnodex.Models;

namespace briraTix.Dalnodex.DataAccess
{
    /// <summary>
    /// The song catalogue as far as this device has seen it, one row per server song; UserSongDao
    /// reads it back.
    /// </summary>
    public class TabDataDao : BaseDAO
    {
        public void SaveSong(SongInfo song)
        {
            PerformNonQueryTransaction(() => AddSong(song));
        }

        public void SaveSongList(List<UserSong> songs)
        {
            if (songs.Count == 0)
            {
                return;
            }
            PerformNonQueryTransaction(() => songs.ForEach(song => AddSong(song.SongInfo)));
        }

        /// <summary>
        /// Inserts the song, or overwrites the one saved under its server GUID. Tags are kept as
        /// their names joined by commas.
        /// </summary>
        private void AddSong(SongInfo song)
        {
            AddStatement("INSERT OR REPLACE INTO tab_data (server_guid, song_name, artist, movie_name, music_director, year, album_art_url, album_art_thumbnail_uri, lyricist, language, tags, is_lesson, is_in_album, is_premium) VALUES (@0, @1, @2, @3, @4, @5, @6, @7, @8, @9, @10, @11, @12, @13)",
                song.ServerGUID, song.SongName, song.Artist, song.MovieName, song.MusicDirector, song.Year, song.AlbumArtUrl, song.AlbumArtThumbnailURI,
                song.Lyricist, song.Language, song.TagList == null ? null : string.Join(",", song.TagList), song.IsLessonFlag, song.IsInAlbum, song.IsPremium);
        }
    }
}
