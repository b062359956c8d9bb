/*
 * Holds a song's descriptive fields, Year included, as free-form strings, each of them null when
 * unset.
 */
namespace briraTix.Dalnodex.Events.Models {
    public class OnSendSongRequest {
        public string SongName;
        public string MusicDirector;
        public string SongArtist;
        public string Album;
        public string Lyricist;
        public string Movie;
        public string Year;
    }
}
