/*
 * Holds one UserSong reference in the public UserSong field.
 */
using briraTix.Dalnodex.Models;

namespace briraTix.Dalnodex.Events.Models
{
    public class OnRequestFireStoredSessionsIfAny
    {
        public UserSong UserSong;
    }
}
