/*
 * Holds one UserSong reference in the public Song field.
 */
using briraTix.Dalnodex.Models;

namespace briraTix.Dalnodex.Events.Models
{
    public class OnRequestChangeFavorite
    {
        public UserSong Song;
    }
}
