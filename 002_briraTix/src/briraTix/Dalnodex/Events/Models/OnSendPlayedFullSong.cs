/*
 * Event carrying the user song that was played in full.
 */
using briraTix.Dalnodex.Models;
namespace briraTix.Dalnodex.Events.Models
{
    public class OnSendPlayedFullSong
    {
        public UserSong Song { get; set; }
    }
}
